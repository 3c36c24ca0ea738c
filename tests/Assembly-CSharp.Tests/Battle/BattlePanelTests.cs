using System.Collections.Generic;
using System.Linq;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Battle
{
    /// <summary>The panels a card's detail opens in a battle: its keyword information and its skill lines.</summary>
    public sealed class BattlePanelTests
    {
        private static void Tap(UnityEngine.Component target)
        {
            UICamera.Notify(target.gameObject, "OnClick", null);
        }

        /// <summary>
        /// The first puzzle's storm follower, in the hand, shown on the battle's detail panel: a tap
        /// on its text opens the keyword information, which tells what its keyword means (the
        /// keyword master the resource server serves).
        /// </summary>
        [Fact]
        public void ATapOnACardsTextOnTheDetailPanelShowsWhatItsKeywordMeans()
        {
            using (var game = new GameAtMyPage())
            {
                var cardMaster = new GetCardMasterTask("");
                game.Session.ConnectOk(cardMaster);
                CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
                UIManager ui = UIManager.GetInstance();
                var page = game.Open<QuestSelectionPage>(UIManager.ViewScene.QuestSelectionPage);
                Tap(PrefabBuilder.Get<UIButton>(Assert.Single(PrefabBuilder.Get<List<QuestClassSelectionButton>>(page, "_puzzleButtons")), "_button"));
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
                var grid = PrefabBuilder.Get<UIGrid>(ui.NowOpenDialog.GetComponentInChildren<PuzzleQuestSelectDialog>(), "_grid");
                // a battle an earlier test left is not this one
                BattleManagerBase earlier = BattleManagerBase.GetIns();
                Tap(grid.GetComponentsInChildren<UIButton>().First(b => b.gameObject.activeInHierarchy));
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() != earlier && BattleManagerBase.GetIns() is PuzzleBattleManager && BattleManagerBase.GetIns().BattlePlayer.IsSelfTurn
                    && BattleManagerBase.GetIns().VfxMgr.IsEnd, 60f));
                var battle = BattleManagerBase.GetIns();
                var striker = battle.BattlePlayer.HandCardList.Single(c => c.CardId == 900011510);

                battle.TouchControl.StartOpenHandDetail(striker, false);
                DetailPanelControl detail = battle.DetailMgr.DetailPanelControl;
                UILabel text = PrefabBuilder.Get<CardDetailBase.DetailPanelInfo>(detail, "_followerPanel")._detailLabel;
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => detail.IsShow && detail._card == striker && UIEventListener.Get(text.gameObject).onClick != null, 10f));
                Tap(text);
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT, 10f));
                var keyword = Assert.Single(ui.NowOpenDialog.GetComponentInChildren<BattleKeywordInfoListMgr>().GetSkillInfoList());
                Assert.Equal("Storm", keyword.labels[0].text);
                Assert.Equal("Can attack on the turn it is played.", keyword.labels[1].text.Replace("\n", " "));
            }
        }

        /// <summary>
        /// The detail panel's skill lines of a follower played with storm: the title, and the line
        /// of what its storm gives it.
        /// </summary>
        [Fact]
        public void TheSkillLinesOfAFollowerWithStormTellItsStorm()
        {
            var t = new BattleTestHelper().Card(70, "striker", 1, 2, 3, 1, "quick");
            Wizard.Data.SystemText = new SystemText();
            t.Start();
            t.StartTurn(true, 2);
            var striker = t.InHand(70);
            t.Run(t.Mgr.OperateMgr.InitSetCard(striker, true, false));
            Assert.True(BuffDetailInfoUI.NeedBuffDetailText(striker));

            var lines = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(BattlePanelPrefabs.SKILL_DETAIL_LABEL_PATH))).GetComponent<BuffDetailInfoUI>();
            lines.Initialize();
            lines.SetBuffDetailLabel(striker);
            Assert.Equal("BattleLog_0268", PrefabBuilder.Get<UILabel>(lines, "_titleLabel").text);
            Assert.Equal("BattleLog_0011", PrefabBuilder.Get<UILabel>(lines, "_buffLabel").text);
        }
    }
}
