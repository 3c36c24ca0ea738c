using UnityEngine;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>A room the program's end left, offered again at the next start.</summary>
    public sealed class RoomRecoveryTests
    {
        /// <summary>
        /// The owner's program ends while its room waits for an opponent (its node connection
        /// gone). At the next start the load tells of the room, the title's room recovery asks, and
        /// its first button takes the owner back: the room, connected again, shows under its id.
        /// </summary>
        [Fact]
        public void ARoomLeftByTheProgramsEndIsOfferedAgainAndEnteredAgain()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    var myPage = new MyPageTask();
                    myPage.SetParameter();
                    game.Session.ConnectOk(myPage);
                    UIManager ui = UIManager.GetInstance();
                    var param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.OWNER, new RoomRuleSetting().BattleParameterInstance);
                    // the room's node connection answers in real time: frames run at its pace
                    PlayerLoop.FixedStep = 0f;
                    ui.StartCoroutine(MyPageItemBattle.JoinRoomSub(param, false));
                    game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Room && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone);
                    string roomId = RoomBase.GetInstance().m_labelRoomID.text;

                    // the program ends: its room's connection goes, and its views
                    RoomBase.OnSoftwareReset();
                    ui.DestroyViewAll();
                    // the next start: the load, and the title's room recovery answered by its first button
                    var load = new LoadTask();
                    load.SetParameter();
                    game.Session.ConnectOk(load);
                    Assert.Equal(Wizard.Title.RoomRecovery.STATUS_RECOVERY_ENABLE, Wizard.Data.Load.data.RoomRecoveryStatus);
                    var step = new Wizard.Title.RoomRecovery();
                    step.Start();
                    game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
                    UICamera.Notify(ui.NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                    game.Settle(() => step.IsFinished);
                    Assert.True(ui.IsRoomRecovery);

                    // the title's last step shows the room
                    ui.ChangeViewScene(UIManager.ViewScene.Room, new UIManager.ChangeViewSceneParam(), null);
                    game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Room && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone);
                    Assert.Equal(roomId, RoomBase.GetInstance().m_labelRoomID.text);
                    Assert.Equal(RoomConnectController.PositionMode.OWNER, RoomBase.ConnectController.PositionModeValue);
                    Assert.True(RoomBase.ConnectController.NetworkAgent.IsOpen());
                }
                finally
                {
                    RoomBase.OnSoftwareReset();
                    UIManager.GetInstance().IsRoomRecovery = false;
                    GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
                }
            }
        }
    }
}
