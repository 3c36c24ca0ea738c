/*
 * Seeds the account with a count of 1 for quest mission 101 and checks the QuestInfoTask answer:
 * two stages in id order, the first being Forest Trial with its enemy class, quest and clear
 * counts and bonus lists, and the second with no clears.
 */
using System.Linq;
using Xunit;
using Wizard.Tests.Screens;

namespace Wizard.Tests.Missions
{
    /// <summary>The quest page's opponents, as the quest information brings them.</summary>
    public sealed class QuestPageTests
    {
        [Fact]
        public void TheQuestStagesComeWithTheMissionsThePlayerCleared()
        {
            // Only the first stage shows ClearNum 1, so mission 101 counts toward that stage
            // alone.
            using (var session = new ServerSession(u => u.QuestMissionCounts[101] = 1))
            {
                var info = new QuestInfoTask();
                session.ConnectOk(info);
                Assert.Equal(new[] { 1, 2 }, info.OpponentList.Select(o => o.BattleData.QuestStageId));
                QuestOpponentData forest = info.OpponentList[0];
                Assert.Equal("Forest Trial", forest.Name);
                Assert.Equal(1, forest.BattleData.EnemyClass);
                Assert.Equal(2, forest.QuestNum);
                Assert.Equal(1, forest.ClearNum);
                Assert.Equal(new[] { Format.Rotation }, forest.BonusFormatList);
                Assert.Equal(new[] { (CardBasePrm.ClanType)2 }, forest.BonusClassList);
                Assert.Equal(0, info.OpponentList[1].ClearNum);
            }
        }
    }
}
