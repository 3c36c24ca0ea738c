using LitJson;
using Wizard.Scripts.Network.Data.TableData.Ranking;
using Wizard.UI.Ranking;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// A past master ranking: the period, and the player's record the format's histories hold
    /// under the period's id; and the ranking screen, opened a second time, listing its players again.
    /// </summary>
    public sealed class MasterRankingTests
    {
        [Fact]
        public void APastPeriodKeepsItsSpanAndThePlayersRecordInIt()
        {
            JsonData period = JsonMapper.ToObject("{\"id\":12,\"begin_time\":1700000000,\"end_time\":1702592000}");
            JsonData histories = JsonMapper.ToObject(
                "{\"11\":{\"score\":100,\"rank\":50,\"is_calculated\":true,\"master_rank_id\":1}," +
                "\"12\":{\"score\":2450,\"rank\":7,\"is_calculated\":true,\"master_rank_id\":3}}");

            var ranking = new MyMasterRanking(period, histories);

            Assert.Equal(12, ranking.periodNum);
            Assert.Equal(2023, ranking.beginTime.Year);
            Assert.True(ranking.endTime > ranking.beginTime);
            Assert.Equal(2450, ranking.score);
            Assert.Equal(7, ranking.rank);
            Assert.True(ranking.isCalculated);
            Assert.Equal(3, ranking._masterRankId);

            var unplayed = new MyMasterRanking(JsonMapper.ToObject("{\"id\":13}"), histories);
            Assert.Equal(0, unplayed.score);
            Assert.Equal(0, unplayed._masterRankId);
        }

        [Fact]
        public void TheRankingOpenedAgainShowsItsPlayers()
        {
            using (var game = new GameAtMyPage())
            {
                // another player with master points, whom the ranking lists
                game.Session.Server.Users.SignUp("rival-device", u =>
                {
                    u.Name = "Rival";
                    u.Ranks[GameServer.Apis.FORMAT_ROTATION] = new GameServer.RankState { MasterPoint = 1000 };
                });
                game.Open<RankingUI>(UIManager.ViewScene.Ranking);
                game.Open<Mission>(UIManager.ViewScene.Mission);

                RankingUI ranking = game.Open<RankingUI>(UIManager.ViewScene.Ranking);
                game.Settle(() => GameAtMyPage.Texts(ranking).Contains("Rival"));
            }
        }
    }
}
