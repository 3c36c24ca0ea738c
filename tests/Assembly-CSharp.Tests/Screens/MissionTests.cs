/*
 * Reads the player's missions through the mission info task, retires mission 1 and checks the list
 * given in its place, where missions 1, 2 and 3 become 2, 3 and 4.
 */
using System.Linq;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>The mission screen's missions, as the server gives them, and retiring one.</summary>
    public sealed class MissionTests
    {
        [Fact]
        public void ThePlayersMissionsComeFromTheServerAndARetiredOneIsReplaced()
        {
            using (var session = new ServerSession())
            {
                var info = new MissionInfoTask();
                info.SetParameter();
                session.ConnectOk(info);
                var missions = Wizard.Data.MissionInfo.data.user_mission_list;
                Assert.Equal(new[] { 1, 2, 3 }, missions.Select(m => m.id));
                Assert.Equal("Log in on 3 days", missions[0].mission_name);
                Assert.Equal(3, missions[0].require_number);

                var retire = new MissionRetireTask();
                retire.SetParameter(1);
                session.ConnectOk(retire);
                // The retire task's answer refreshes MissionInfo by itself, and no second info
                // call is made.
                Assert.Equal(new[] { 2, 3, 4 }, Wizard.Data.MissionInfo.data.user_mission_list.Select(m => m.id));
            }
        }
    }
}
