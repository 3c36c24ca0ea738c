using System;
using System.Linq;
using Wizard.Battle.Phase;
using Wizard.Battle.Recovery;
using Wizard.Tests.Battle;
using Xunit;

namespace Wizard.Tests.Story
{
    /// <summary>A battle's cards played as the player's touches play them.</summary>
    public sealed class BattleTouchPlayTests : IDisposable
    {
        public void Dispose()
        {
            // the battle left unfinished leaves its record, which a later recovery would take up
            RecoveryRecordManagerBase.DeleteRecoveryFile();
        }

        /// <summary>
        /// In the battle view, a card of the hand let go past the play line: the set card's
        /// processor, then the play's, put it on the field, pay its cost once and run its fanfare once.
        /// </summary>
        [Fact]
        public void ACardLetGoPastThePlayLineIsPlayedOnce()
        {
            var t = new BattleTestHelper().Card(20, "knight", 1, 1, 1, 1, "damage", "timing=when_play", "character=op&target=inplay&card_type=class", "damage=2");
            var deck = Enumerable.Repeat(20, 30).ToList();
            // the leaders and the system texts the battle log's lines of the play read
            t.Prepare(deck, Enumerable.Repeat(BattleTestHelper.FILLER_ID, 30).ToList()).Leaders();
            Wizard.Data.SystemText = new SystemText();
            Global.IS_LOAD_ALLDONE = true;
            GameMgr.GetIns().DestroyBattleManagements();
            var before = BattleManagerBase.GetIns();
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle);
            Assert.True(UnityEngine.PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() != before && BattleManagerBase.GetIns().GetCurrentPhase() is MulliganPhase, 60f));
            var mgr = BattleManagerBase.GetIns();
            var player = mgr.BattlePlayer;
            mgr.MulliganSubmit();
            // the player's first turn, with its effects played (the computer plays its turn before, if first)
            Assert.True(UnityEngine.PlayerLoop.RunUntil(() => player.IsSelfTurn && mgr.VfxMgr.IsEnd && player.Pp == 1, 60f));
            int life = mgr.BattleEnemy.Class.Life;
            var knight = player.HandCardList.First();
            mgr.TouchControl.RegisterTouchProcessor(mgr.TouchControl.CreateSetCardProcessor(knight));
            Assert.True(UnityEngine.PlayerLoop.RunUntil(() => !mgr.TouchControl.HasTouchProcessor && mgr.VfxMgr.IsEnd, 20f));
            Assert.Contains(knight, player.InPlayCards);
            Assert.Equal(0, player.Pp);
            Assert.Equal(life - 2, mgr.BattleEnemy.Class.Life);

            // the battle left for another screen, so that the next battle opens a view of its own
            GameMgr.GetIns().DestroyBattleManagements();
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.ClassSelectionPage);
            Assert.True(UnityEngine.PlayerLoop.RunUntil(() => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.ClassSelectionPage && !UIManager.GetInstance().IsLocked(), 20f));
        }
    }
}
