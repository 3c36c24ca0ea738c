/*
 * Seeds each ServerSession's account through the constructor's lambda, then sends mission tasks
 * and checks both the client's Wizard.Data.MissionInfo and the server's user record. The first
 * test sets manual receiving, plays a practice battle to clear mission 7 and receives its reward
 * into the present box. The second switches to automatic receiving and expects both counted
 * missions to leave the list. The third reaches the first card-collection achievement level and
 * receives it once, as rupies. Refusals are checked with Connect and ErrorCodes, successes with
 * ConnectOk.
 */
using System.Linq;
using GameServer;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Missions
{
    /// <summary>
    /// Missions cleared by what the player does, their rewards received one by one or at once as
    /// the player's receive setting says, and the achievements' rewards.
    /// </summary>
    public sealed class MissionRewardTests
    {
        /// <summary>
        /// Mission ids as the server knows them. The reward message checked below shows that 7 is
        /// the practice battle mission.
        /// </summary>
        private const int PRACTICE_MISSION = 7;
        private const int FRIEND_MISSION = 3;

        [Fact]
        public void APracticeBattleClearsThePracticeMissionWhoseRewardIsReceivedIntoThePresentBox()
        {
            // The account starts with mission 7 held at the default count of zero.
            using (var session = new ServerSession(u => u.Missions.Add(new MissionState { MissionId = PRACTICE_MISSION })))
            {
                // Manual receiving is set first, so clearing the mission leaves its reward waiting
                // instead of taking it straight away.
                var manual = new MissionChangeReceiveSettingTask();
                manual.SetParameter(MissionInfoDetail.eMissionReceiveType.Manual);
                session.ConnectOk(manual);

                // not yet cleared: refused
                var early = new MissionReceiveRewardTask();
                early.SetParameter(PRACTICE_MISSION);
                // Receiving before the mission is counted gets exactly INVALID_PARAMETER.
                session.Connect(early);
                Assert.Equal(new[] { Apis.INVALID_PARAMETER }, session.ErrorCodes);

                var start = new PracticeStartTask();
                start.SetParameter(1, 2, 1, 0, 0, Format.Rotation);
                // A practice battle started and finished in Rotation format. The arguments are
                // passed as the tasks take them, and the finish is what counts toward the mission.
                session.ConnectOk(start);
                var finish = new PracticeFinishTask();
                finish.SetParameter(1, 0, 0, 5, 2, 1, Format.Rotation, 1, 0, 0, 0, 0, 0, 0, 0, 0, 1, 5);
                session.ConnectOk(finish);

                var info = new MissionInfoTask();
                info.SetParameter();
                session.ConnectOk(info);
                // The mission stays in the client's list with total_count 1, and no present
                // mentions practice yet, because manual receiving holds the reward back.
                UserMission practice = Wizard.Data.MissionInfo.data.user_mission_list.Single(m => m.id == PRACTICE_MISSION);
                Assert.Equal(1, practice.total_count);
                Assert.Empty(session.User.Presents.Where(p => p.Message.Contains("practice")));
                // my page's mission button counts it as a reward to receive
                Assert.Equal(1, GameServer.Missions.UnreceivedRewardCount(session.User));

                var receive = new MissionReceiveRewardTask();
                receive.SetParameter(PRACTICE_MISSION);
                session.ConnectOk(receive);
                // After receiving, mission 7 leaves the list. Exactly one present carries
                // REWARD_MESSAGE followed by the mission's text, worth 100 of GOODS_RUPY.
                Assert.DoesNotContain(Wizard.Data.MissionInfo.data.user_mission_list, m => m.id == PRACTICE_MISSION);
                Present present = session.User.Presents.Single(p => p.Message == GameServer.Missions.REWARD_MESSAGE + "Play a practice battle");
                Assert.Equal(PresentBox.GOODS_RUPY, present.RewardType);
                Assert.Equal(100, present.RewardCount);
            }
        }

        [Fact]
        public void ReceivingAtOnceTakesTheRewardsOfEveryClearedMission()
        {
            using (var session = new ServerSession(u =>
            {
                // The account starts in manual mode with both missions already counted once.
                u.MissionReceiveType = GameServer.Missions.RECEIVE_MANUAL;
                u.Missions.Add(new MissionState { MissionId = FRIEND_MISSION, Count = 1 });
                u.Missions.Add(new MissionState { MissionId = PRACTICE_MISSION, Count = 1 });
            }))
            {
                var auto = new MissionChangeReceiveSettingTask();
                auto.SetParameter(MissionInfoDetail.eMissionReceiveType.Auto);
                // The switch to Auto is the only request before the info. The info then reports
                // Auto, neither mission is in the list, and UnreceivedRewardCount reports 2 for
                // the account, one per mission.
                session.ConnectOk(auto);

                var info = new MissionInfoTask();
                info.SetParameter();
                session.ConnectOk(info);
                Assert.Equal(MissionInfoDetail.eMissionReceiveType.Auto, Wizard.Data.MissionInfo.data.mission_receive_type);
                Assert.DoesNotContain(Wizard.Data.MissionInfo.data.user_mission_list, m => m.id == FRIEND_MISSION || m.id == PRACTICE_MISSION);
                Assert.Equal(2, GameServer.Missions.UnreceivedRewardCount(session.User));
            }
        }

        [Fact]
        public void AReachedAchievementLevelIsReceivedIntoTheGoodsOnce()
        {
            using (var session = new ServerSession(u =>
            {
                // Rupy starts at 0, so the 100 after receiving is exactly the reward. Ten
                // consecutive card ids, one copy each, are what the card achievement counts.
                u.Rupy = 0;
                for (int i = 0; i < 10; i++)
                {
                    u.Cards[100011010 + i] = 1;
                }
            }))
            {
                var info = new MissionInfoTask();
                info.SetParameter();
                session.ConnectOk(info);
                UserAchievement cards = Wizard.Data.MissionInfo.data.user_achievement_list.Single(a => a.achievement_type == GameServer.Missions.ACHIEVEMENT_CARDS);
                // The level is 1 and total_count equals require_number, so level 1 is reached and
                // can be received below.
                Assert.Equal(1, cards.level);
                Assert.Equal(cards.require_number, cards.total_count);

                // a level not reached: refused
                var friends = new AchievementReceiveRewardTask();
                // The friends achievement has nothing seeded for it, so asking for its level 1 is
                // refused.
                friends.SetParameter(GameServer.Missions.ACHIEVEMENT_FRIENDS, 1);
                session.Connect(friends);
                Assert.Equal(new[] { Apis.INVALID_PARAMETER }, session.ErrorCodes);

                var receive = new AchievementReceiveRewardTask();
                receive.SetParameter(GameServer.Missions.ACHIEVEMENT_CARDS, 1);
                // Receiving adds 100 rupies both on the server and in the client's
                // PlayerStaticData, and the achievement moves on to level 2.
                session.ConnectOk(receive);
                Assert.Equal(100, session.User.Rupy);
                Assert.Equal(100, PlayerStaticData.UserRupyCount);
                Assert.Equal(2, Wizard.Data.MissionInfo.data.user_achievement_list.Single(a => a.achievement_type == GameServer.Missions.ACHIEVEMENT_CARDS).level);

                // received once
                var again = new AchievementReceiveRewardTask();
                // Asking for level 1 a second time is refused, so each level pays only once.
                again.SetParameter(GameServer.Missions.ACHIEVEMENT_CARDS, 1);
                session.Connect(again);
                Assert.Equal(new[] { Apis.INVALID_PARAMETER }, session.ErrorCodes);
            }
        }
    }
}
