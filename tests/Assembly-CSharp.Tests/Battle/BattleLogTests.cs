using System.Linq;
using UnityEngine;
using Wizard.Battle.Phase;
using Wizard.Battle.UI;
using Xunit;

namespace Wizard.Tests.Battle
{
    /// <summary>The battle's log in the battle view, opened by its button.</summary>
    public sealed class BattleLogTests
    {
        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        /// <summary>A practice in the battle view, the hands kept, at the player's first turn.</summary>
        private static BattleManagerBase AtPlayersTurn()
        {
            var t = new BattleTestHelper().Card(70, "fighter", 1, 1, 1, 2);
            t.Prepare(Enumerable.Repeat(70, 30), Enumerable.Repeat(70, 30)).Leaders();
            Wizard.Data.SystemText = new SystemText();
            Global.IS_LOAD_ALLDONE = true;
            GameMgr.GetIns().DestroyBattleManagements();
            var before = BattleManagerBase.GetIns();
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle);
            Assert.True(PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() != before && BattleManagerBase.GetIns() != null
                && BattleManagerBase.GetIns().GetCurrentPhase() is MulliganPhase && BattleManagerBase.GetIns().VfxMgr.IsEnd, 60f));
            var mgr = BattleManagerBase.GetIns();
            mgr.MulliganSubmit();
            Assert.True(PlayerLoop.RunUntil(() => mgr.BattlePlayer.IsSelfTurn && mgr.VfxMgr.IsEnd, 60f));
            return mgr;
        }

        /// <summary>
        /// The log from its button, its next page: the play tab lists the card the player played;
        /// closed, the battle goes on.
        /// </summary>
        [Fact]
        public void TheLogsPlayTabListsTheCardsPlayed()
        {
            var mgr = AtPlayersTurn();
            var card = mgr.BattlePlayer.HandCardList.First();
            mgr.VfxMgr.RegisterSequentialVfx(mgr.OperateMgr.InitSetCard(card, true, false));
            Assert.True(PlayerLoop.RunUntil(() => mgr.VfxMgr.IsEnd, 20f));

            Tap(PrefabBuilder.Get<UIButton>(mgr.BattleUIContainer.GetComponentInChildren<BattleLogButton>(), "_button").gameObject);
            var log = BattleLogManager.GetInstance();
            Tap(log._logWindow._rightArrow.gameObject);
            Assert.True(log._logWindow._playCardLogTab.GetComponent<UIPanel>().enabled);
            var tab = log.GetLogObject(BattleLogWindow.BattleLogType.PlayCardLog, true).GetComponent<BattleLogTabCardLog>();
            Assert.Equal(new[] { card }, tab.LogGrid.GetChildList().Select(t => t.GetComponent<BattleLogItem>()).Where(i => i != null).Select(i => i.GetCard()));

            Tap(log._logWindow._closeButton.gameObject);
            Assert.False(log.IsOpen);
            Assert.False(mgr.IsBattleEnd);
        }
    }
}
