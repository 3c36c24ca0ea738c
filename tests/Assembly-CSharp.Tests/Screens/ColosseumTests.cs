using System;
using LitJson;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// The colosseum's entry info as the arena page reads it: the colosseum held, its round under
    /// way with the round's end, its rule, and whether the player may enter; and its details.
    /// </summary>
    public sealed class ColosseumTests
    {
        [Fact]
        public void TheEntryInfoAndDetailsTellTheRoundsAndWhetherThePlayerMayEnter()
        {
            using (var session = new ServerSession())
            {
                Wizard.Data.SystemText = new SystemText();
                Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject(
                    "{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));
                session.ConnectOk(new ColosseumEntryInfoTask());

                // the first round, from the server's opening day (server time, UTC+8), for ten days
                DateTimeOffset now = DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(8));
                int round = 1;
                DateTimeOffset end = new DateTimeOffset(now.Year, now.Month, now.Day, 0, 0, 0, now.Offset).AddDays(10);
                ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                Assert.True(colosseum.IsColosseumPeriod);
                Assert.True(colosseum.IsRoundPeriod);
                Assert.Equal((ArenaColosseum.eStageNo)round, colosseum.StageNo);
                Assert.Equal(end.ToUnixTimeSeconds(), colosseum.RemainingUnixTime);
                Assert.Equal(ArenaColosseum.eRule.UnlimitedBo1, colosseum.Rule);
                Assert.Equal(150, colosseum.rupyCost);
                Assert.False(colosseum.isJoin);
                // the first round is open to a player who has entered none; a later one is not
                Assert.Equal(round == 1, colosseum.IsRetry);
                Assert.Equal(round == 1 ? ArenaColosseum.eRound.Round1 : ArenaColosseum.eRound.Lose, colosseum.Round);

                // the details: the stage under way, and the groups of each stage (the first
                // round's, which the server names not, by the game's own name)
                session.ConnectOk(new ColosseumDetailTask());
                Assert.Equal((ArenaColosseum.eStageNo)round, colosseum.FocusStageNo);
                Assert.Equal(new[] { "Colosseum_0079", "B", "A", "B", "A" }, Array.ConvertAll(colosseum.DetailData, d => d.GroupName));
                // (the final's groups have battles of their own)
                Assert.Equal(new[] { GameServer.Apis.COLOSSEUM_BATTLE_NUM, GameServer.Apis.COLOSSEUM_BATTLE_NUM, GameServer.Apis.COLOSSEUM_BATTLE_NUM,
                    GameServer.Apis.COLOSSEUM_FINAL_BATTLE_NUM, GameServer.Apis.COLOSSEUM_FINAL_BATTLE_NUM }, Array.ConvertAll(colosseum.DetailData, d => d.MaxBattleNum));
                Assert.Equal(GameServer.Apis.COLOSSEUM_FINAL_ELIMINATE_COUNT, colosseum.FinalRoundEliminateCount);
            }
        }
    }
}
