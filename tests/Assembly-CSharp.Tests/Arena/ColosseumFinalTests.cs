/*
 * Sets up three players who reached the second round's group A, two of them sent on to the final
 * and one not. The server then holds the final, and the test runs it through the colosseum's
 * tasks. Each step signs in as one player and reads that player's data into the shared client
 * object, so it always shows the last player signed in. The held round is a static setting of the
 * test server and is restored in finally.
 */
using System.Linq;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// The colosseum's final through the colosseum's tasks: held after the second round, it takes
    /// the one free entry of those whose runs went through to it and refuses those whose runs did
    /// not; its battles make the one who plays them all without being put out the champion.
    /// </summary>
    public sealed class ColosseumFinalTests
    {
        [Fact]
        public void TheFinalTakesThoseWhoWentThroughAndItsRunEndsWithTheChampion()
        {
            // The players' records are written while round 2 is held; raising it to 3 below is
            // what opens the final.
            GameServer.Apis.HeldColosseumRound = 2;
            try
            {
                using (var session = new ServerSession())
                {
                    GameServer.User first = session.User;
                    GameServer.User second = session.Server.Users.SignUp("second-udid", u => { });
                    GameServer.User third = session.Server.Users.SignUp("third-udid", u => { });
                    Wizard.Data.Load.data = new LoadDetail();
                    Wizard.Data.SystemText = new SystemText();
                    // A small arena data with take-two costs, so the client's colosseum object
                    // exists before the tasks fill it.
                    Wizard.Data.ArenaData = new ArenaData(LitJson.JsonMapper.ToObject(
                        "{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));
                    ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                    // the second round's group A: the first's and the third's runs went through (all won) to the final's, the second's did not
                    foreach (GameServer.User user in new[] { first, second, third })
                    {
                        session.SignInAs(user);
                        // Each player fetches entry info before the server's record of that player
                        // is rewritten directly through Users.Update.
                        session.ConnectOk(new ColosseumEntryInfoTask());
                        session.Server.Users.Update(user, u =>
                        {
                            u.Colosseum.Round = GameServer.Apis.COLOSSEUM_ROUND_SECOND_A;
                            u.Colosseum.NextRound = user == second ? 0 : GameServer.Apis.COLOSSEUM_ROUND_FINAL_A;
                            // All COLOSSEUM_BREAKTHROUGH_NUM results are wins for the first and
                            // third and losses for the second, whose next round is 0.
                            u.Colosseum.Results = Enumerable.Repeat(user != second, GameServer.Apis.COLOSSEUM_BREAKTHROUGH_NUM).ToList();
                        });
                    }

                    GameServer.Apis.HeldColosseumRound = 3;
                    session.SignInAs(second);
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    Assert.Equal(ArenaColosseum.eStageNo.FinalStage, colosseum.StageNo);
                    Assert.Equal(ArenaColosseum.eRound.Lose, colosseum.Round);
                    Assert.False(colosseum.IsRetry);
                    var refused = new ColosseumEntryTask();
                    refused.SetParameter(ArenaData.eARENA_PAY.Free);
                    // Connect is used rather than ConnectOk because the entry is expected to fail;
                    // the error codes the session keeps must be exactly INVALID_PARAMETER.
                    session.Connect(refused);
                    Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);

                    foreach (GameServer.User user in new[] { first, third })
                    {
                        session.SignInAs(user);
                        session.ConnectOk(new ColosseumEntryInfoTask());
                        Assert.Equal(ArenaColosseum.eRound.FinalA, colosseum.Round);
                        Assert.True(colosseum.IsFreeEntry);
                        Assert.Equal(GameServer.Apis.COLOSSEUM_FINAL_ENTRY_NUM, colosseum.RetryRemainingNum);
                        Assert.False(colosseum.IsFinalRoundTry);
                        Assert.False(colosseum.IsClear);
                        var entry = new ColosseumEntryTask();
                        entry.SetParameter(ArenaData.eARENA_PAY.Free);
                        session.ConnectOk(entry);
                        ColosseumRunTests.RegisterDefaultDeck(session, user == first ? 1 : 2);
                        session.ConnectOk(new ColosseumEntryInfoTask());
                        Assert.True(colosseum.IsFinalRoundTry);
                    }

                    // the first wins each battle of the pair: the third is put out, the first plays all the final's battles
                    for (int battle = 0; battle < GameServer.Apis.COLOSSEUM_FINAL_BATTLE_NUM; battle++)
                    {
                        // Both players are matched before either reports, so both are in matching
                        // together for each battle.
                        foreach (GameServer.User user in new[] { first, third })
                        {
                            session.SignInAs(user);
                            var matching = new ColosseumDoMatchingTask();
                            matching.SetParameter(user.Colosseum.DeckNo, 1, 0);
                            session.ConnectOk(matching);
                        }
                        foreach (GameServer.User user in new[] { first, third })
                        {
                            session.SignInAs(user);
                            var finish = new ColosseumBattleFinishTask();
                            // The fifth value is 1 for the first and 0 for the third, recording
                            // the first as winner of every battle; the other values are the same
                            // for both.
                            finish.SettingFinishBattleParameter(user.Colosseum.ClassId, 7, 0, 0, user == first ? 1 : 0, 0);
                            session.ConnectOk(finish);
                        }
                    }
                    session.SignInAs(third);
                    session.ConnectOk(new ColosseumTopTask());
                    Assert.True(colosseum.IsFinalRound());
                    Assert.True(colosseum.IsFinish);
                    // The third's losses must number exactly COLOSSEUM_FINAL_ELIMINATE_COUNT, even
                    // though a losing result was sent for every battle of the loop.
                    Assert.Equal(GameServer.Apis.COLOSSEUM_FINAL_ELIMINATE_COUNT, colosseum.BattleResultList.Count(won => !won));
                    Assert.False(colosseum.IsClear);

                    session.SignInAs(first);
                    session.ConnectOk(new ColosseumTopTask());
                    Assert.True(colosseum.IsFinish);
                    Assert.Equal(GameServer.Apis.COLOSSEUM_FINAL_BATTLE_NUM, colosseum.BattleMax);
                    Assert.Equal(GameServer.Apis.COLOSSEUM_FINAL_ELIMINATE_COUNT, colosseum.FinalRoundEliminateCount);
                    Assert.True(colosseum.IsClear);
                    session.ConnectOk(new ColosseumFinishAttachedRewardTask());
                    // The single reward equals COLOSSEUM_BOX_RUPY times one more than
                    // COLOSSEUM_FINAL_BATTLE_NUM; with a battle count of 5, for example, it would
                    // be six boxes' worth.
                    Assert.Equal(GameServer.Apis.COLOSSEUM_BOX_RUPY * (GameServer.Apis.COLOSSEUM_FINAL_BATTLE_NUM + 1), colosseum.RewardList.Single().reward_count);
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    Assert.True(colosseum.IsClear);
                    Assert.StartsWith("Colosseum ", colosseum.Name);
                    Assert.False(colosseum.IsRetry);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so later tests start from round 0.
                GameServer.Apis.HeldColosseumRound = 0;
            }
        }
    }
}
