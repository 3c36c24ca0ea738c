/*
 * Signs in a user with a login bonus count of 2, lists the lottery's boxes, opens box 2, and then
 * checks that opening box 2 again, or opening box 3, is refused. With two login days, boxes 1 and
 * 2 are reached but not yet received, and box 3 is not achieved.
 */
using System.Linq;
using Wizard.Lottery;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>The lottery's boxes through the lottery tasks: a box whose login day is reached opens once and gives its rupies.</summary>
    public sealed class LotteryTests
    {
        [Fact]
        public void AReachedBoxOpensOnceAndGivesItsRupies()
        {
            using (var session = new ServerSession(u => u.LoginBonusCount = 2))
            {
                var info = new LotteryInfoTask();
                info.SetParameter(GameServer.Apis.LOTTERY_CAMPAIGN_ID);
                session.ConnectOk(info);
                var boxes = info.Result.LotteryRewardList;
                Assert.Equal(GameServer.Apis.LOTTERY_BOXES, boxes.Count);
                Assert.Equal(new[] { LotteryRewardData.eLotteryRewardState.NotReceived, LotteryRewardData.eLotteryRewardState.NotReceived, LotteryRewardData.eLotteryRewardState.NotAchieved },
                    boxes.Take(3).Select(b => b.state));
                Assert.True(boxes[0].IsCurrent);
                Assert.True(info.Result.EndTime > info.Result.StartTime);

                var receive = new LotteryReceiveTask();
                // Box 2 gives 2 × LOTTERY_RUPY, and the balance equals that reward, which shows
                // the user began with no rupies.
                receive.SetParameter(2);
                session.ConnectOk(receive);
                Assert.Equal(LotteryRewardData.eLotteryRewardState.Received, receive.Result.state);
                var got = receive.Result.NormalGotRewardList.Single();
                Assert.Equal(UserGoods.Type.Rupy, got.RewardType);
                Assert.Equal(2 * GameServer.Apis.LOTTERY_RUPY, got.RewardGotNum);
                Assert.Equal(2 * GameServer.Apis.LOTTERY_RUPY, session.User.Rupy);

                // opened already, or its day not reached: refused
                foreach (int missionId in new[] { 2, 3 })
                {
                    var again = new LotteryReceiveTask();
                    again.SetParameter(missionId);
                    // Connect rather than ConnectOk records the refusal instead of failing the
                    // test, and each pass expects exactly one code, so ErrorCodes holds only the
                    // latest call's codes.
                    session.Connect(again);
                    Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);
                }
            }
        }
    }
}
