using System.Linq;
using UnityEngine;
using Wizard.Battle.Phase;
using Wizard.Battle.Tutorial;
using Wizard.BattleMgr;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Story
{
    /// <summary>The story's first chapter of a class: its scenario leads to the class's tutorial battle.</summary>
    public sealed class StoryTutorialBattleTests
    {
        private static TutorialAction CurrentAction(BattleManagerBase mgr)
        {
            return (TutorialAction)typeof(TutorialBattleMgrBase).GetField("currentAction", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mgr);
        }

        /// <summary>
        /// Section 1 chapter 1 of the class: the card master (the tutorial's cards among them), as the first
        /// scene readies it, and the container the tutorial's effects go in, made as the boot readies the
        /// game data; the chapter's scenario tapped through until its battle's manager is the class's
        /// tutorial, its mulligan submitted.
        /// </summary>
        private static BattleManagerBase OpenChaptersBattle<T>(GameAtMyPage game, int classId) where T : BattleManagerBase
        {
            bool isReady = false;
            CardMaster.InitializeCardMaster(Wizard.Data.Load.data.CardMasterUpdateInfo, () => isReady = true);
            game.RunUntil(() => isReady);
            GameMgr.GetIns().GetEffectMgr().InitTouchEffect();
            var info = new StoryInfoTask(false);
            info.SetParameter(1, classId);
            game.Session.ConnectOk(info);
            AreaSelectUI._selectSectionId = 1;
            AreaSelectUI.SetSelectStoryData(Wizard.Data.StoryInfo.DataList[0]);
            AreaSelectUI._selectStoryType = AreaSelectUI.StoryType.BeforeBattle;
            Assert.True(AreaSelectUI.IsClassTutorial);

            ScenarioUI scenario = game.Open<ScenarioUI>(UIManager.ViewScene.Scenario);
            GameObject background = PrefabBuilder.Get<GameObject>(scenario.Background, "_collider");
            UIManager ui = UIManager.GetInstance();
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                if (ui.GetCurrentScene() == UIManager.ViewScene.Scenario && !ui.isFading() && !ui.IsLocked())
                {
                    UICamera.Notify(background, "OnClick", null);
                }
                return BattleManagerBase.GetIns() is T && (BattleManagerBase.GetIns().GetCurrentPhase() is MulliganPhase || BattleManagerBase.GetIns().BattlePlayer.Turn > 0);
            }, 60f));
            var mgr = BattleManagerBase.GetIns();
            if (mgr.GetCurrentPhase() is MulliganPhase)
            {
                mgr.MulliganSubmit();
            }
            return mgr;
        }

        /// <summary>The story's statics the chapter set, and the battle, left as before.</summary>
        private static void LeaveChapter()
        {
            GameMgr.GetIns().DestroyBattleManagements();
            AreaSelectUI.ResetStoryParameters();
            AreaSelectUI._selectSectionId = 1;
            Wizard.Data.StoryInfo.DataList.Clear();
        }

        /// <summary>
        /// Section 1 chapter 1 of the first class: the scenario's end opens the battle with the
        /// class's tutorial manager, whose first turn shows its pop-up, then asks for its card to
        /// be played, then waits.
        /// </summary>
        [Fact]
        public void TheFirstChaptersBattleIsItsClasssTutorialDrivenStepByStep()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    var mgr = OpenChaptersBattle<StoryTutorialElfBattleMgr>(game, 1);
                    UIManager ui = UIManager.GetInstance();

                    // the first turn's pop-up, closed by its button
                    DialogBase popup = null;
                    Assert.True(PlayerLoop.RunUntil(() => (popup = ui.NowOpenDialog) != null && popup.GetNowScene() == DialogBase.DialogScene.WAIT, 30f));
                    Assert.Equal(TutorialAction.ActionType.POPUP, CurrentAction(mgr).actionType);
                    UICamera.Notify(popup.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                    Assert.True(PlayerLoop.RunUntil(() => CurrentAction(mgr).actionType == TutorialAction.ActionType.PLAY && mgr.VfxMgr.IsEnd, 20f));

                    // the card it names played as a card let go past the play line is: the script waits
                    var card = mgr.BattlePlayer.HandCardList.First(c => c.BaseParameter.BaseCardId == CurrentAction(mgr).targetCardID1);
                    mgr.TouchControl.RegisterTouchProcessor(mgr.TouchControl.CreateSetCardProcessor(card));
                    Assert.True(PlayerLoop.RunUntil(() => CurrentAction(mgr).actionType == TutorialAction.ActionType.WAIT, 20f));
                    Assert.Contains(card, mgr.BattlePlayer.InPlayCards);
                }
                finally
                {
                    LeaveChapter();
                }
            }
        }

        /// <summary>
        /// Section 1 chapter 1 of the second class: its tutorial manager is the class's own, whose
        /// script deals a card of its own into the opening hand beside the one drawn; both are
        /// played on the first turn, and the enemy's scripted spell on its turn destroys the card
        /// its action names, leaving the other.
        /// </summary>
        [Fact]
        public void TheSecondClasssTutorialDealsItsOwnHandAndTheEnemysSpellHitsTheNamedCard()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    var mgr = OpenChaptersBattle<StoryTutorialRoyalBattleMgr>(game, 2);
                    UIManager ui = UIManager.GetInstance();

                    // the first turn: the script's own card (not in the deck) in hand with the drawn one
                    System.Action closePopup = () =>
                    {
                        DialogBase popup = null;
                        Assert.True(PlayerLoop.RunUntil(() => (popup = ui.NowOpenDialog) != null && popup.GetNowScene() == DialogBase.DialogScene.WAIT, 30f));
                        UICamera.Notify(popup.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                    };
                    closePopup();
                    Assert.Equal(new[] { 100011020, 100211050 }, mgr.BattlePlayer.HandCardList.Select(c => c.BaseParameter.BaseCardId).OrderBy(id => id));
                    Assert.DoesNotContain(mgr.BattlePlayer.DeckCardList, c => c.BaseParameter.BaseCardId == 100011020);
                    foreach (int cardId in new[] { 100211050, 100011020 })
                    {
                        Assert.True(PlayerLoop.RunUntil(() => CurrentAction(mgr) != null && CurrentAction(mgr).actionType == TutorialAction.ActionType.PLAY && mgr.VfxMgr.IsEnd && ui.NowOpenDialog == null, 20f));
                        Assert.Equal(cardId, CurrentAction(mgr).targetCardID1);
                        var card = mgr.BattlePlayer.HandCardList.First(c => c.BaseParameter.BaseCardId == cardId);
                        mgr.TouchControl.RegisterTouchProcessor(mgr.TouchControl.CreateSetCardProcessor(card));
                        if (cardId == 100211050)
                        {
                            closePopup();
                        }
                    }
                    Assert.True(PlayerLoop.RunUntil(() => CurrentAction(mgr) == null && mgr.VfxMgr.IsEnd, 20f));
                    Assert.Equal(2, mgr.BattlePlayer.InPlayCards.Count);

                    // the enemy's turn: its spell destroys the follower its action names
                    mgr.VfxMgr.RegisterSequentialVfx(mgr.OperateMgr.TurnEndOperation(true));
                    Assert.True(PlayerLoop.RunUntil(() =>
                    {
                        // the pop-up the enemy's script shows after its spell, closed
                        DialogBase shown = ui.NowOpenDialog;
                        if (!mgr.BattlePlayer.IsSelfTurn && shown != null && shown.GetNowScene() == DialogBase.DialogScene.WAIT)
                        {
                            UICamera.Notify(shown.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                        }
                        return mgr.BattlePlayer.Turn == 2 && mgr.BattlePlayer.IsSelfTurn && mgr.VfxMgr.IsEnd;
                    }, 30f));
                    Assert.Equal(new[] { 100211050 }, mgr.BattlePlayer.InPlayCards.Select(c => c.BaseParameter.BaseCardId));
                    Assert.Contains(mgr.BattlePlayer.CemeteryList, c => c.BaseParameter.BaseCardId == 100011020);
                }
                finally
                {
                    LeaveChapter();
                }
            }
        }

        /// <summary>
        /// A tutorial step's panel and arrow, made by the tutorial's guide on the control it points
        /// at, finished by a tap on its button: its step's callback runs once, the step finished.
        /// </summary>
        [Fact]
        public void AnArrowPanelsStepFinishedByItsButtonCallsBackOnce()
        {
            TestGame.Start();
            GameObject target = new GameObject("Target");
            // the table's row: step 1, an arrow panel (UI type 1) finished by a tap (emerce_type 1)
            var data = new ZenvalorTutorialData("1,0,1,0,0,,,,1,,,,,,,,,,,,,,,,,0,0,0,0,0,0".Split(','));
            global::Tutorial.NtTutorialPanelArrow arrow = global::Tutorial.NtTutorialMgr.Instance.CreatePanelAndArrow(target, data);
            int calls = 0;
            arrow.SetCallBack(() => calls++);
            UICamera.Notify(PrefabBuilder.Get<UIButton>(arrow, "mButton").gameObject, "OnClick", null);
            Assert.Equal(1, calls);
            Assert.True(arrow.isFinised());
        }
    }
}
