using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.Phase;
using Wizard.Battle.Recovery;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Missions
{
    /// <summary>A quest battle from the quest page: its opponent, its deck, its start against the computer and its finish.</summary>
    public sealed class QuestBattleTests : IDisposable
    {
        public void Dispose()
        {
            // the battle left unfinished leaves its record, which a later recovery would take up
            RecoveryRecordManagerBase.DeleteRecoveryFile();
        }

        private static void Tap(UnityEngine.Component target)
        {
            UICamera.Notify(target.gameObject, "OnClick", null);
        }

        /// <summary>
        /// The first opponent of the quest page makes the battle a quest battle of its stage; a
        /// deck of its deck list, decided, starts the stage on the server and the battle against
        /// the computer of the stage's AI setting; the won battle's finish gives the user the
        /// stage's points and the mission of a win, and the reward of the point line reached. The
        /// stage's missions are loaded before the battle.
        /// </summary>
        [Fact]
        public void AQuestBattleFromTheQuestPageReachesTheServersState()
        {
            using (var game = new GameAtMyPage())
            {
                Wizard.Data.QuestMissionInfo = null;
                DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
                OpenFirstOpponent(game);
                DecideFirstDeck(game);
                Assert.Equal(DataMgr.BattleType.Quest, dataMgr.m_BattleType);
                Assert.Equal(1, dataMgr.QuestBattleData.QuestStageId);
                Assert.Equal(1, game.User.QuestStageId);
                Assert.True(game.User.QuestUnderWay);
                Assert.Equal(1, dataMgr.GetEnemyClassId());
                Assert.Equal(Wizard.Data.Master.QuestAISettingList.GetSettingData(1).DeckId, dataMgr.m_EnemyAIDeckId);
                Assert.NotEmpty(dataMgr.GetCurrentEnemyDeckData());
                // the stage's missions, loaded for the battle's menu and result
                Assert.Equal(new[] { "Win the battle", "Evolve 2 followers" }, Wizard.Data.QuestMissionInfo.MissionDataList.Select(m => m.Name));

                // the battle won: its finish as the result screen reports it
                var reporter = new QuestResultReporter();
                reporter.Report(true);
                game.RunUntil(() => reporter.IsEnd);
                var finish = Wizard.Data.QuestFinish.data;
                var win = Assert.Single(finish.CharacterMissionClearInfoList);
                Assert.Equal("Win the battle", win.MissionText);
                Assert.Equal(game.User.QuestPoint, finish.CurrentPoint);
                Assert.Equal(GameServer.Apis.QUEST_POINT_WIN + win.MissionPoint + finish.GetTotalBonusPoint(), finish.CurrentPoint);
                Assert.Equal(GameServer.Apis.QUEST_POINT_WIN, finish.AddPoint);
                Assert.Equal(1, game.User.QuestMissionCounts[101]);
                Assert.False(game.User.QuestUnderWay);
                // the first point line reached: its reward waits in the present box
                var reward = Assert.Single(finish.Rewards);
                Assert.Contains(game.User.Presents, p => p.RewardType == reward.reward_type && p.RewardCount == reward.reward_count);
                reporter.Destroy();
            }
        }

        /// <summary>
        /// The quest battle given up, tried again from its result's retry button with the first
        /// deck of the stage's deck list: the battle starts again against the same opponent.
        /// </summary>
        [Fact]
        public void AQuestBattleTriedAgainFromItsResultMeetsTheSameOpponent()
        {
            using (var game = new GameAtMyPage())
            {
                DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
                OpenFirstOpponent(game);
                var first = DecideFirstDeck(game);
                int enemy = dataMgr.GetEnemyCharaId();
                first.MulliganSubmit();
                first.PlayRetire();
                UIButton retry = null;
                game.Settle(() => first.IsBattleEnd && (retry = first.BattleResultControl.RetryBtnObj.buttons[0]).onClick.Count > 0 && retry.gameObject.activeInHierarchy);
                Tap(retry);
                DecideFirstDeck(game);
                Assert.NotEqual(0, enemy);
                Assert.Equal(enemy, dataMgr.GetEnemyCharaId());
            }
        }

        /// <summary>The card master, as the title loads it; the quest page's first opponent tapped: its deck list.</summary>
        private static void OpenFirstOpponent(GameAtMyPage game)
        {
            var cardMaster = new GetCardMasterTask("");
            game.Session.ConnectOk(cardMaster);
            CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
            var page = game.Open<QuestSelectionPage>(UIManager.ViewScene.QuestSelectionPage);
            Tap(PrefabBuilder.Get<UIButton>(PrefabBuilder.Get<List<QuestClassSelectionButton>>(page, "_stageButtons")[0], "_button"));
        }

        /// <summary>The first deck of the deck list shown (a class's default deck), decided: the battle it starts, at its mulligan.</summary>
        private static BattleManagerBase DecideFirstDeck(GameAtMyPage game)
        {
            UIManager ui = UIManager.GetInstance();
            game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
            var menu = UnityEngine.Object.FindObjectOfType<DeckListMenuUI>();
            var deck = PrefabBuilder.Get<List<KeyValuePair<UIButton, DeckData>>>(menu, "_frames").First(f => f.Key.gameObject.activeInHierarchy && f.Value.IsUsable());
            var deckList = ui.NowOpenDialog;
            Tap(deck.Key);
            game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog != deckList && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
            var before = BattleManagerBase.GetIns();
            Tap(ui.NowOpenDialog.transform.Find("ButtonBase/Button1"));
            game.RunUntil(() => BattleManagerBase.GetIns() != before && BattleManagerBase.GetIns() != null
                && BattleManagerBase.GetIns().GetCurrentPhase() is MulliganPhase);
            return BattleManagerBase.GetIns();
        }
    }
}
