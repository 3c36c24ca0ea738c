using System.Linq;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>What a colosseum battle's result shows of the run, and the run's end it leads to.</summary>
    public sealed class ColosseumResultTests
    {
        /// <summary>
        /// The battle that brings the run's wins through: its finish, as the result screen reports
        /// it, tells the run is over and goes on to the second round's group A (the result's
        /// banner); the loser's run goes on with no banner. The run over takes the box of its
        /// wins, and its next round stays.
        /// </summary>
        [Fact]
        public void TheWinThatGoesThroughShowsTheNextRoundsBannerAndTheRunTakesItsBox()
        {
            using (var session = new ServerSession())
            {
                GameServer.User first = session.User;
                GameServer.User second = session.Server.Users.SignUp("second-udid", u => { });
                Wizard.Data.Load.data = new LoadDetail();
                foreach (GameServer.User user in new[] { first, second })
                {
                    session.SignInAs(user);
                    ColosseumRunTests.Enter(session);
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    ColosseumRunTests.RegisterDefaultDeck(session, user == first ? 1 : 2);
                    var matching = new ColosseumDoMatchingTask();
                    matching.SetParameter(user.Colosseum.DeckNo, 1, 0);
                    session.ConnectOk(matching);
                }
                // the first has won all but the last of the wins that go through
                session.Server.Users.Update(first, u => u.Colosseum.Results.AddRange(Enumerable.Repeat(true, GameServer.Apis.COLOSSEUM_BREAKTHROUGH_NUM - 1)));

                foreach (GameServer.User user in new[] { second, first })
                {
                    session.SignInAs(user);
                    session.ConnectOk(new ColosseumTopTask());
                    ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                    Assert.False(colosseum.IsFinish);
                    var finish = new ColosseumBattleFinishTask();
                    finish.SettingFinishBattleParameter(user.Colosseum.ClassId, 7, 0, 0, user == first ? 1 : 0, 0);
                    session.ConnectOk(finish);
                    var reporter = new ColosseumResultReporter();
                    Assert.True(reporter.IsEnd && reporter.IsDataExist);
                    Assert.Equal(user == first ? GameServer.BattleFinish.CLASS_EXP_WIN : GameServer.BattleFinish.CLASS_EXP_LOSE, reporter.ClassExp);
                    Assert.Equal(user == first, colosseum.IsFinish);
                    Assert.Equal(user == first ? ArenaColosseum.eRound.Round2A : ArenaColosseum.eRound.Undecided, colosseum.NextRound);
                    Assert.Equal(user == first ? ArenaColosseum.eResultEffect.GroupA : ArenaColosseum.eResultEffect.None, colosseum.ResultEffect);
                }

                // back on the colosseum's page, the run over takes its box
                session.ConnectOk(new ColosseumTopTask());
                Assert.True(Wizard.Data.ArenaData.ColosseumData.IsFinish);
                int held = first.Rupy;
                session.ConnectOk(new ColosseumFinishAttachedRewardTask());
                int rupies = GameServer.Apis.COLOSSEUM_BOX_RUPY * (GameServer.Apis.COLOSSEUM_BREAKTHROUGH_NUM + 1);
                Assert.Equal(rupies, Wizard.Data.ArenaData.ColosseumData.RewardList.Single().reward_count);
                Assert.Equal(held + rupies, first.Rupy);
                Assert.False(first.Colosseum.IsJoin);
                Assert.Equal(ArenaColosseum.eRound.Round2A, Wizard.Data.ArenaData.ColosseumData.NextRound);

                // the loser's run is not over: its box is not taken so
                session.SignInAs(second);
                session.Connect(new ColosseumFinishAttachedRewardTask());
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);
                Assert.True(second.Colosseum.IsJoin);
                Wizard.Data.ColosseumBattleFinish = null;
            }
        }
    }
}
