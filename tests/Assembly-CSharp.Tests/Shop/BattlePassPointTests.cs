using System;
using System.Linq;
using GameServer;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>
    /// A battle's points for the battle pass (a practice's finish, PracticeFinishTask): the gauge
    /// the finish tells, the free track's rewards of the levels reached given, the rest not.
    /// </summary>
    public sealed class BattlePassPointTests : IDisposable
    {
        private readonly ShopClient _client;

        public BattlePassPointTests()
        {
            _client = new ShopClient(u => { });
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void AWinReachesLevelThreeAndGivesTheRewardsReachedAlone()
        {
            PracticeStartTask start = new PracticeStartTask();
            start.SetParameter(1, 2, 1, 0, 0, Format.Rotation);
            Assert.Equal(Apis.OK, _client.Connect(start));
            PracticeFinishTask finish = new PracticeFinishTask();
            finish.SetParameter(1, 1, 0, 5, 2, 1, Format.Rotation, 1, 0, 0, 0, 0, 20, 0, 0, 0, 1, 5);
            Assert.Equal(Apis.OK, _client.Connect(finish));

            BattlePassGaugeInfo gauge = new BattlePassGaugeInfo(Wizard.Data.PracticeFinish.data._responseData["data"]["battle_pass_gauge_info"]);
            Assert.Equal(Apis.BATTLE_PASS_WIN_POINT, gauge.PointAdd);
            Assert.Equal(1, gauge.BeforeCurrentLevel);
            Assert.Equal(3, gauge.CurrentLevel);
            Assert.Equal(2 * Apis.BATTLE_PASS_NORMAL_RUPY, PlayerStaticData.UserRupyCount);

            // the pass shows levels 2 and 3's free rewards given; level 4's, not reached, and the premium track's, not bought, are not
            BattlePassInfoTask info = new BattlePassInfoTask();
            Assert.Equal(Apis.OK, _client.Connect(info));
            Assert.True(info.CanPurchase);
            Assert.Equal(3, info.BattlePassGaugeInfo.CurrentLevel);
            var normal = info.BattlePassRewardInfos[BattlePassType.Normal].RewardList;
            Assert.Equal(new[] { 2, 3 }, normal.Where(r => r.IsReceived).Select(r => r.RewardLevel));
            Assert.False(info.BattlePassRewardInfos[BattlePassType.Premium].RewardList.Single(r => r.RewardLevel == 2).IsReceived);
            Assert.Equal(2 * Apis.BATTLE_PASS_NORMAL_RUPY, _client.User.Rupy);
            Assert.Equal(0, _client.User.RedEther);
        }
    }
}
