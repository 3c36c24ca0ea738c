/*
 * Starts a quest through the quest start task, first with an unknown id that the server refuses
 * and then with quest 2, and reads the missions of the stage started. Quest 2's missions are 201
 * and 202, and the second is worth 80 points, has no progress and is not cleared.
 */
using System.Linq;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>A quest started through the quest tasks, and the missions of the stage started.</summary>
    public sealed class QuestTests
    {
        [Fact]
        public void AStartedQuestGivesTheMissionsOfItsStage()
        {
            using (var session = new ServerSession())
            {
                var unknown = new QuestStartTask();
                unknown.SetParameter(99, 0);
                // Connect records the refusal instead of failing, since quest 99 is unknown to the
                // server.
                session.Connect(unknown);
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);

                var start = new QuestStartTask();
                start.SetParameter(2, 0);
                session.ConnectOk(start);

                // Mission info is asked after the start, so it answers for the stage just started.
                session.ConnectOk(new QuestMissionInfoTask());
                var missions = Wizard.Data.QuestMissionInfo.MissionDataList;
                Assert.Equal(new[] { 201, 202 }, missions.Select(m => m.MissionId));
                Assert.Equal("Win by turn 8", missions[1].Name);
                Assert.Equal(80, missions[1].Point);
                Assert.Equal(0, missions[1].CurrentNum);
                Assert.False(missions[1].IsClear);
            }
        }
    }
}
