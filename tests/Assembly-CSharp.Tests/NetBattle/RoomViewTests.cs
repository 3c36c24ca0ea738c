using UnityEngine;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// A room made as the battle page's room creation makes it (its rules as the rule dialog
    /// starts from them, joined by the page's JoinRoomSub) against the server stand-in: the room
    /// view shows the room the server made, its owner waiting for an opponent.
    /// </summary>
    public sealed class RoomViewTests
    {
        [Fact]
        public void ARoomMadeAsTheBattlePageMakesItShowsTheServersRoomWithItsOwnerWaiting()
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
                    GameServer.Matchmaking.Entry entry = game.Session.Server.Matching.Find(game.User.ViewerId);
                    Assert.True(entry.IsOwner);
                    Assert.Equal(entry.BattleId, RoomBase.GetInstance().m_labelRoomID.text);
                    Assert.Equal(RoomConnectController.PositionMode.OWNER, RoomBase.ConnectController.PositionModeValue);
                    Assert.IsType<RoomBo1UI>(RoomBase.GetInstance());
                    Assert.False(RoomBase.GetInstance().IsExistOppo);
                }
                finally
                {
                    RoomBase.OnSoftwareReset();
                    GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
                }
            }
        }
    }
}
