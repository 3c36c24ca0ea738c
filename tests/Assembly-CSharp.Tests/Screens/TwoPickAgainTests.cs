using UnityEngine;
using Wizard.Scripts.Network.Task.Arena.TwoPick;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// Take two entered twice in one session: a class decided in the first run, the run given up
    /// and take two entered again; the second run's class choice offers its three classes whole
    /// (shown, at full size, each taking its click once).
    /// </summary>
    public sealed class TwoPickAgainTests
    {
        [Fact]
        public void TakeTwoEnteredAgainOffersItsClassesAnew()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    game.Session.Server.Users.Update(game.User, u => u.Rupy = 2 * GameServer.Apis.TWO_PICK_RUPY_COST);
                    TwoPickUI.mode = TwoPickUI.eARENA_MODE.TWOPICK;
                    TwoPickUI.payType = ArenaData.eARENA_PAY.Rupy;
                    // the card master the picks that follow the class show their cards from
                    bool isReady = false;
                    CardMaster.InitializeCardMaster(Wizard.Data.Load.data.CardMasterUpdateInfo, () => isReady = true);
                    game.RunUntil(() => isReady);

                    TwoPickClassSelectView classes = Offered(game);
                    UICamera.Notify(classes.ClassObjs[1].gameObject, "OnClick", null);
                    game.Settle(() => classes.ChoiceBaseObject.activeInHierarchy);
                    UICamera.Notify(classes.DecideButton.gameObject, "OnClick", null);
                    game.Settle(() => TwoPickUI.GetInstance().Step == TwoPickUI.STEP.SCENE_CARD_PICK);
                    Assert.True(game.User.TwoPick.ClassId > 0);

                    var retire = new RetireTask();
                    retire.SetParameter();
                    game.Session.ConnectOk(retire);
                    // another screen between the two
                    game.Open<Wizard.UIFriend.Friend>(UIManager.ViewScene.Friend);

                    classes = Offered(game);
                    foreach (NguiObjs offered in classes.ClassObjs)
                    {
                        Assert.Equal(Vector3.one, offered.transform.localScale);
                        Assert.Single(offered.GetComponent<UIButton>().onClick);
                    }
                    Assert.Single(classes.DecideButton.onClick);
                }
                finally
                {
                    TwoPickUI.mode = TwoPickUI.eARENA_MODE.NONE;
                    TwoPickUI.payType = ArenaData.eARENA_PAY.None;
                }
            }
        }

        /// <summary>Take two opened from my page, its entry paid, and its class choice shown.</summary>
        private static TwoPickClassSelectView Offered(GameAtMyPage game)
        {
            TwoPickUI twoPick = game.Open<TwoPickUI>(UIManager.ViewScene.TwoPick);
            TwoPickClassSelectView classes = twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>();
            game.Settle(() => twoPick.Step == TwoPickUI.STEP.SCENE_CLASS_SEL
                && System.Array.TrueForAll(classes.ClassObjs, c => c.GetComponent<UIPanel>().alpha >= 1f));
            return classes;
        }
    }
}
