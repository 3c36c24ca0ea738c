using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>The finish of a ranked battle: the rank points it moves in the format played.</summary>
    public sealed class RankMatchFinishTests
    {
        /// <summary>
        /// A ranked win, then a ranked loss, each reported by the client's ranked finish and read as
        /// its result screen reads it: the win adds the points the rank master gives a win at the
        /// first rank, the loss takes what it takes a loss at the second, and the rank after is the
        /// one the points reach in the master the client loaded; the format's rank state counts both.
        /// </summary>
        [Fact]
        public void AWinAddsAndALossTakesThePointsOfTheRankMaster()
        {
            using (var session = new NetBattleSession())
            {
                GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RankBattle;
                // a new player's rank: the first, no points
                session.Server.Users.Update(session.Player, u => u.Ranks[GameServer.Apis.FORMAT_UNLIMITED] = new GameServer.RankState());
                JsonArray master = GameServer.BattleFinish.RankMaster();
                foreach (int result in new[] { 1, 0 })
                {
                    session.LoadUserData();
                    int rank = PlayerStaticData.UserRank(Format.Unlimited);
                    var finish = new RankBattleFinishTask();
                    finish.SettingFinishBattleParameter(NetBattleSession.CLASS_ID, 7, 0, 0, result, 0);
                    session.ConnectOk(finish);

                    var reporter = new RankMatchResultReporter();
                    Assert.True(reporter.IsEnd && reporter.IsDataExist);
                    Assert.Equal(result == 1 ? (int)master[rank - 1]["win_point"] : -(int)master[rank - 1]["lose_point"], reporter.RankExp);
                    Assert.Equal(1 + Wizard.Data.Load.data.RankInfoList.Count(r => reporter.AfterRankExp >= r.accumulate_point), Wizard.Data.RankMatchFinish.data.user_rank);
                    Assert.Equal(result == 1 ? 2 : 1, Wizard.Data.RankMatchFinish.data.user_rank);
                }
                GameServer.RankState state = session.Player.Ranks[GameServer.Apis.FORMAT_UNLIMITED];
                Assert.Equal(new[] { 1, 1 }, new[] { state.Wins, state.Losses });
            }
        }
    }
}
