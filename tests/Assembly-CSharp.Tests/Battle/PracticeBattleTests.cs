using System.Linq;
using Wizard.Battle.Phase;
using Wizard.Battle.UI;
using Xunit;

namespace Wizard.Tests.Battle
{
    /// <summary>A practice battle against the computer, from the battle view's opening to its result.</summary>
    public sealed class PracticeBattleTests
    {
        [Fact]
        public void APracticeBattleOpensInTheBattleViewAndPlaysToAResult()
        {
            var t = new BattleTestHelper().Card(70, "fighter", 1, 2, 2, 2).Card(71, "brute", 1, 3, 3, 3);
            var deck = Enumerable.Range(0, 30).Select(i => i % 2 == 0 ? 70 : 71).ToList();
            t.Prepare(deck, deck);
            Global.IS_LOAD_ALLDONE = true;
            GameMgr.GetIns().DestroyBattleManagements();
            var before = BattleManagerBase.GetIns();
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle);
            UnityEngine.PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() != before && BattleManagerBase.GetIns().GetCurrentPhase() is MulliganPhase, 60f);
            var mgr = BattleManagerBase.GetIns();
            Assert.IsType<SingleBattleMgr>(mgr);
            Assert.IsType<MulliganPhase>(mgr.GetCurrentPhase());

            var player = mgr.BattlePlayer;
            var enemy = mgr.BattleEnemy;
            mgr.MulliganSubmit();
            for (int frame = 0; frame < 20000 && !(mgr.GetCurrentPhase() is ResultPhase); frame++)
            {
                UnityEngine.PlayerLoop.RunFrame();
                if (!mgr.VfxMgr.IsEnd || !player.IsSelfTurn || mgr.IsBattleEnd)
                {
                    continue;
                }
                // the player plays what it can, sends its followers at the enemy's leader, and ends its turn
                foreach (var card in player.HandCardList.Where(c => c.Cost <= player.Pp).ToList())
                {
                    mgr.VfxMgr.RegisterSequentialVfx(mgr.OperateMgr.InitSetCard(card, true, false));
                }
                foreach (var unit in player.InPlayCards.Where(c => mgr.OperateMgr.CanAttack(c, enemy.Class)).ToList())
                {
                    mgr.VfxMgr.RegisterSequentialVfx(mgr.OperateMgr.Attack(unit, enemy.Class, true));
                }
                if (!mgr.IsBattleEnd)
                {
                    mgr.VfxMgr.RegisterSequentialVfx(mgr.OperateMgr.TurnEndOperation(true));
                }
            }
            Assert.True(mgr.IsBattleEnd);
            Assert.IsType<ResultPhase>(mgr.GetCurrentPhase());
            // the computer played its side: it put cards in play
            Assert.Contains(BattleLogManager.GetInstance().Entries, e => e.LogType == LogType.Play && !e.Card.IsPlayer);
        }
    }
}
