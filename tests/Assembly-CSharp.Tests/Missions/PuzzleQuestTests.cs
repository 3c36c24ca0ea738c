using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.Phase;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Missions
{
    /// <summary>A puzzle quest from the quest page: its set board, its one turn, its finish, and the quest battle after it.</summary>
    public sealed class PuzzleQuestTests
    {
        private static void Tap(UnityEngine.Component target)
        {
            UICamera.Notify(target.gameObject, "OnClick", null);
        }

        /// <summary>
        /// The quest page's puzzle opponent lists its quests; the first one chosen starts on the
        /// server and its battle begins from the quest's board, the player's turn without a
        /// mulligan. Ending the turn with the enemy leader standing fails the quest: the battle is
        /// lost, its finish leaves the quest uncleared on the server, and the result leads back
        /// to the quest page, after which a quest battle is a plain one again.
        /// </summary>
        [Fact]
        public void APuzzleTurnEndedWithTheEnemyLeaderStandingFailsTheQuest()
        {
            using (var game = new GameAtMyPage())
            {
                var cardMaster = new GetCardMasterTask("");
                game.Session.ConnectOk(cardMaster);
                CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
                Wizard.Data.QuestFinish.data = new QuestFinishDetail();
                UIManager ui = UIManager.GetInstance();
                DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
                var page = game.Open<QuestSelectionPage>(UIManager.ViewScene.QuestSelectionPage);
                var puzzles = PrefabBuilder.Get<List<QuestClassSelectionButton>>(page, "_puzzleButtons");
                Tap(PrefabBuilder.Get<UIButton>(Assert.Single(puzzles), "_button"));
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
                var grid = PrefabBuilder.Get<UIGrid>(ui.NowOpenDialog.GetComponentInChildren<PuzzleQuestSelectDialog>(), "_grid");
                // a battle an earlier test left is not this one
                BattleManagerBase earlier = BattleManagerBase.GetIns();
                Tap(grid.GetComponentsInChildren<UIButton>().First(b => b.gameObject.activeInHierarchy));

                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() != earlier && BattleManagerBase.GetIns() is PuzzleBattleManager && BattleManagerBase.GetIns().BattlePlayer.IsSelfTurn
                    && BattleManagerBase.GetIns().VfxMgr.IsEnd, 60f));
                var battle = (PuzzleBattleManager)BattleManagerBase.GetIns();
                Assert.Equal(1, game.User.PuzzleQuestId);
                Assert.IsType<MainPhase>(battle.GetCurrentPhase());
                Assert.Equal(1, battle.PuzzleQuestData.Id);
                Assert.Equal(5, battle.BattleEnemy.Class.Life);
                Assert.True(Assert.Single(battle.BattleEnemy.InPlayCards).SkillApplyInformation.IsGuard);
                Assert.Equal(new[] { 100011040, 900011060 }, battle.BattlePlayer.InPlayCards.Select(c => c.CardId));
                Assert.Equal(2, battle.BattlePlayer.Pp);

                battle.VfxMgr.RegisterSequentialVfx(battle.OperateMgr.TurnEndOperation(true));
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => battle.IsBattleEnd, 10f));
                Assert.False(battle.IsPlayerWin);
                Assert.Equal(5, battle.BattleEnemy.Class.Life);
                Assert.Equal(0, battle.BattleEnemy.Turn);

                // the result reports the failed quest and goes back to the quest page
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => ui.GetCurrentScene() == UIManager.ViewScene.QuestSelectionPage, 60f));
                Assert.Equal(0, game.User.PuzzleQuestId);
                Assert.Empty(game.User.PuzzlesCleared);
                Assert.Equal(new[] { false, false }, Wizard.Data.QuestFinish.data.PuzzleQuest.Select(p => p.IsCleared));
                Assert.Equal(0, dataMgr.PuzzleQuestId);
                Assert.IsNotType<PuzzleBattleManager>(BattleManagerBase.Create(DataMgr.BattleType.Quest));
            }
        }
    }
}
