/*
 * Takes two players through a whole first colosseum round on one server session and then into the
 * second round. SignInAs switches which user the tasks act for, and each task's reply refreshes
 * the client's Wizard.Data.ArenaData.ColosseumData for that user. The static
 * GameServer.Apis.HeldColosseumRound decides which round the server holds, so the test sets it to
 * 1, moves it to 2 partway through, and puts it back to 0 in the finally block. Entering and deck
 * registration come from the ColosseumRunTests helpers.
 */
using System.Linq;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// The colosseum's rounds through the colosseum's tasks: a first round's run whose wins go
    /// through, its box; the second round then held, which the player enters as the group gone on
    /// to, free and with its entries anew, and the player whose runs went through none is out of.
    /// </summary>
    public sealed class ColosseumRoundsTests
    {
        [Fact]
        public void TheFirstRoundsWinsGoOnToTheSecondRoundsGroup()
        {
            // The held round is static and shared with every other test, so only the finally block
            // below may end this test's change to it.
            GameServer.Apis.HeldColosseumRound = 1;
            try
            {
                using (var session = new ServerSession())
                {
                    GameServer.User first = session.User;
                    // The second user is signed up on the same server so that the matching can
                    // pair it with the first user.
                    GameServer.User second = session.Server.Users.SignUp("second-udid", u => { });
                    Wizard.Data.Load.data = new LoadDetail();
                    foreach (GameServer.User user in new[] { first, second })
                    {
                        session.SignInAs(user);
                        ColosseumRunTests.Enter(session);
                        session.ConnectOk(new ColosseumEntryInfoTask());
                        // Class ids 1 and 2 give the two players different decks, and each deck_no
                        // comes from DEFAULT_DECK_NO_OFFSET plus the class id.
                        ColosseumRunTests.RegisterDefaultDeck(session, user == first ? 1 : 2);
                    }

                    // the first wins each battle of the pair until its wins go through
                    ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                    // Each pass matches both players first and then reports both finishes, so each
                    // battle is paired before either side ends it. After
                    // COLOSSEUM_BREAKTHROUGH_NUM passes the first player has that many wins and
                    // the second none.
                    for (int battle = 0; battle < GameServer.Apis.COLOSSEUM_BREAKTHROUGH_NUM; battle++)
                    {
                        foreach (GameServer.User user in new[] { first, second })
                        {
                            session.SignInAs(user);
                            var matching = new ColosseumDoMatchingTask();
                            matching.SetParameter(user.Colosseum.DeckNo, 1, 0);
                            session.ConnectOk(matching);
                        }
                        foreach (GameServer.User user in new[] { first, second })
                        {
                            session.SignInAs(user);
                            var finish = new ColosseumBattleFinishTask();
                            // The fifth argument is 1 for the first player and 0 for the second,
                            // which the battle-finish test shows becomes a WIN for the first and a
                            // LOSE for the second.
                            finish.SettingFinishBattleParameter(user.Colosseum.ClassId, 7, 0, 0, user == first ? 1 : 0, 0);
                            session.ConnectOk(finish);
                        }
                    }
                    session.SignInAs(first);
                    // The top task pulls the finished run into the client's colosseum data before
                    // the round fields are checked.
                    session.ConnectOk(new ColosseumTopTask());
                    Assert.True(colosseum.IsFinish);
                    Assert.Equal(ArenaColosseum.eRound.Round1, colosseum.Round);
                    Assert.Equal(ArenaColosseum.eRound.Round2A, colosseum.NextRound);
                    Assert.Equal(ArenaColosseum.eResultEffect.GroupA, colosseum.ResultEffect);
                    session.ConnectOk(new ColosseumFinishAttachedRewardTask());
                    // The box pays COLOSSEUM_BOX_RUPY times the wins plus one. With 3 breakthrough
                    // wins that is four boxes' worth; a retired run with no wins pays exactly one
                    // box, as the retire test checks.
                    Assert.Equal(GameServer.Apis.COLOSSEUM_BOX_RUPY * (GameServer.Apis.COLOSSEUM_BREAKTHROUGH_NUM + 1), colosseum.RewardList.Single().reward_count);
                    // Only the free entry made in Enter has been used in this round.
                    Assert.Equal(GameServer.Apis.COLOSSEUM_ENTRY_NUM - 1, colosseum.RetryRemainingNum);

                    // the second round: the group gone on to, its first entry free, its entries anew
                    GameServer.Apis.HeldColosseumRound = 2;
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    Assert.Equal(ArenaColosseum.eStageNo.Stage2, colosseum.StageNo);
                    Assert.Equal(ArenaColosseum.eRound.Round2A, colosseum.Round);
                    Assert.Equal(ArenaColosseum.eRound.Undecided, colosseum.NextRound);
                    Assert.True(colosseum.IsFreeEntry);
                    // The entries count starts over for the new round instead of carrying the one
                    // used in round 1.
                    Assert.Equal(GameServer.Apis.COLOSSEUM_ENTRY_NUM, colosseum.RetryRemainingNum);
                    session.ConnectOk(new ColosseumDetailTask());
                    Assert.Equal(ArenaColosseum.eStageNo.Stage2, colosseum.FocusStageNo);
                    Assert.Equal("A", colosseum.GetGroupText(colosseum.Round));
                    // The group text follows the round: Round2A shows "A" and Round2B shows "B".
                    Assert.Equal("B", colosseum.GetGroupText(ArenaColosseum.eRound.Round2B));

                    var entry = new ColosseumEntryTask();
                    entry.SetParameter(ArenaData.eARENA_PAY.Free);
                    session.ConnectOk(entry);
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    // Class 3 sets the round-2 deck apart from the class-1 deck of round 1, so the
                    // class check below proves the new registration took effect.
                    ColosseumRunTests.RegisterDefaultDeck(session, 3);
                    session.ConnectOk(new ColosseumTopTask());
                    Assert.Equal(ArenaColosseum.eRound.Round2A, colosseum.Round);
                    // No battles from round 1 carry over into the second round's run.
                    Assert.Empty(colosseum.BattleResultList);
                    Assert.Equal(3, colosseum.DeckList[0].GetDeckClassID());

                    // the other, whose run went through none, is out of the second round
                    session.SignInAs(second);
                    // The second player retires its round-1 run with no wins, and the following
                    // entry info then places it at Lose.
                    session.ConnectOk(new ColosseumRetireTask());
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    Assert.Equal(ArenaColosseum.eRound.Lose, colosseum.Round);
                    Assert.False(colosseum.IsRetry);
                    var refused = new ColosseumEntryTask();
                    refused.SetParameter(ArenaData.eARENA_PAY.Free);
                    // Connect, unlike ConnectOk, lets the task fail and records its error codes.
                    // Exactly one INVALID_PARAMETER shows the free entry was refused.
                    session.Connect(refused);
                    Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);
                }
            }
            finally
            {
                // Putting the held round back to 0 keeps later tests out of round mode even when
                // an assertion above has failed.
                GameServer.Apis.HeldColosseumRound = 0;
            }
        }
    }
}
