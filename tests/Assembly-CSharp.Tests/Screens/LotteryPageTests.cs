using System.Linq;
using Wizard.Lottery;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>The lottery page: its campaign's boxes, a reached box tapped opens and shows what it gave.</summary>
    public sealed class LotteryPageTests
    {
        [Fact]
        public void TheLotteryPageShowsItsBoxesAndATappedReachedBoxOpens()
        {
            using (var game = new GameAtMyPage())
            {
                LotteryPage.ChangeSceneLotteryPage(GameServer.Apis.LOTTERY_CAMPAIGN_ID);
                game.Settle(() => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.LotteryPage);
                LotteryTreasureBox[] boxes = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.LotteryPage).GetComponentsInChildren<LotteryTreasureBox>()
                    .Where(b => b.LotteryRewardData != null && b.gameObject.activeInHierarchy).ToArray();
                Assert.Equal(GameServer.Apis.LOTTERY_BOXES, boxes.Length);
                // the new player has logged in on one day: the first box may be opened
                LotteryTreasureBox first = boxes.Single(b => b.LotteryRewardData.state == LotteryRewardData.eLotteryRewardState.NotReceived);
                Assert.Equal(1, first.LotteryRewardData.MissionId);

                UICamera.Notify(first.gameObject, "OnClick", null);
                game.Settle(() => first.LotteryRewardData.state == LotteryRewardData.eLotteryRewardState.Received && UIManager.GetInstance().NowOpenDialog != null);
                Assert.Equal(GameServer.Apis.LOTTERY_RUPY, game.User.Rupy);
                Assert.Equal(new[] { 1 }, game.User.LotteryReceived);
            }
        }
    }
}
