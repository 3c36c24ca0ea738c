using System.Linq;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Missions
{
    /// <summary>The beginner missions: their progress from what the player has done, each cleared one's reward sent to the present box once.</summary>
    public sealed class BeginnerMissionTests
    {
        [Fact]
        public void ABeginnersClearedMissionsSendTheirRewardsToThePresentBoxOnce()
        {
            using (var session = new ServerSession(u =>
            {
                u.TutorialStep = GameServer.Apis.TUTORIAL_CLEAR_STEP;
                u.Decks.Add(new GameServer.Deck { DeckNo = 1, ClassId = 1, Name = "Deck" });
            }))
            {
                var info = new BeginnerMissionInfoTask();
                session.ConnectOk(info);
                Assert.Equal(new[] { true, true, false, false }, info.BeginnerMissionInfo.MissionList.Select(m => m.IsClear));
                Assert.Equal(2, info.BeginnerMissionInfo.ClearedMissionNum);
                // the friend mission's row: no friend made or asked yet
                Assert.Equal(BeginnerMissionData.FriendData.State.NotFriend, info.BeginnerMissionInfo.MissionList[3].FriendData.FriendState);
                Assert.Equal(0, info.FriendMissionInfo.ClearedMissionNum);
                Assert.Equal(new[] { "Finish the tutorial", "Build a deck of your own" }, session.User.Presents.Select(p => p.Message));

                session.ConnectOk(new BeginnerMissionInfoTask());
                Assert.Equal(2, session.User.Presents.Count);
            }
        }
    }
}
