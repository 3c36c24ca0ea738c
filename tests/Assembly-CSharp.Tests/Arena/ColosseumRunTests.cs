/*
 * Covers a single colosseum run: entering it, registering a deck, being matched, finishing a
 * battle and retiring. Enter and RegisterDefaultDeck are shared helpers that ColosseumRoundsTests
 * also uses. Each test sends tasks through a ServerSession, then checks both the server's record
 * of the user (session.User.Colosseum) and the client's Wizard.Data.ArenaData.ColosseumData that
 * the replies fill in. Tests with two players switch between them with SignInAs on one session.
 */
using System.Linq;
using LitJson;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// A colosseum run through the colosseum's tasks: the free first entry, the deck registered and
    /// the run's page; the matching of two players of the colosseum, and their battle's finish in
    /// their runs; and the run retired with its reward box, after which an entry the player cannot
    /// pay is refused.
    /// </summary>
    public sealed class ColosseumRunTests
    {
        /// <summary>
        /// Replaces the client's SystemText and ArenaData with fresh objects, so each run starts
        /// from new colosseum data. It then reads the entry info and spends the free entry. It
        /// requires that the signed-in user has not used its free entry yet; if it has, the
        /// IsFreeEntry assertion fails.
        /// </summary>
        internal static void Enter(ServerSession session)
        {
            Wizard.Data.SystemText = new SystemText();
            // The arena JSON has only a two_pick part that is not joined, and the colosseum data
            // then fills in from the entry info reply.
            Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject(
                "{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));
            session.ConnectOk(new ColosseumEntryInfoTask());
            Assert.True(Wizard.Data.ArenaData.ColosseumData.IsFreeEntry);
            var entry = new ColosseumEntryTask();
            entry.SetParameter(ArenaData.eARENA_PAY.Free);
            session.ConnectOk(entry);
        }

        /// <summary>
        /// Sends the server exactly one deck. Its deck_no is DEFAULT_DECK_NO_OFFSET plus classId,
        /// so classId 1 gives DeckEntryId OFFSET+1 and deck class 1, as the first test checks.
        /// </summary>
        internal static void RegisterDefaultDeck(ServerSession session, int classId)
        {
            ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
            // Clearing the list first means only this one deck is sent, whatever an earlier run
            // left in it.
            colosseum.DeckList.Clear();
            colosseum.DeckList.Add(new DeckData(colosseum.DeckFormat, DeckAttributeType.Invalid));
            colosseum.DeckList[0].Initialize(JsonMapper.ToObject("{\"deck_no\":" + (GameServer.Apis.DEFAULT_DECK_NO_OFFSET + classId) + "}"));
            var register = new ColosseumDeckEntryTask();
            register.SetParameter(colosseum.DeckList, false);
            session.ConnectOk(register);
        }

        [Fact]
        public void TheFreeEntryRegistersADeckAndOpensTheRunsPage()
        {
            using (var session = new ServerSession())
            {
                Enter(session);
                // On the server, the entry both joins the run and uses up the free entry.
                Assert.True(session.User.Colosseum.IsJoin && session.User.Colosseum.FreeEntryUsed);

                // the entry info tells the run waits for its deck, then the deck registered
                session.ConnectOk(new ColosseumEntryInfoTask());
                ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                Assert.True(colosseum.isJoin);
                // Once entered, the run is waiting for its deck, and the free entry is no longer
                // offered.
                Assert.False(colosseum.IsDeckEntry);
                Assert.False(colosseum.IsFreeEntry);
                RegisterDefaultDeck(session, 1);

                session.ConnectOk(new ColosseumTopTask());
                Assert.Equal(GameServer.Apis.DEFAULT_DECK_NO_OFFSET + 1, colosseum.DeckEntryId);
                Assert.Equal(1, colosseum.DeckList[0].GetDeckClassID());
                // The deck the client shows holds the cards the server keeps for the run.
                Assert.Equal(session.User.Colosseum.CardIds, colosseum.DeckList[0].GetCardIdList());
                Assert.Equal(GameServer.Apis.COLOSSEUM_BATTLE_NUM, colosseum.BattleMax);
                Assert.Empty(colosseum.BattleResultList);
                Assert.False(colosseum.IsFinish);
                // The grade list has one more entry than there are battles. For example, 5 battles
                // would give 6 grades.
                Assert.Equal(GameServer.Apis.COLOSSEUM_BATTLE_NUM + 1, colosseum.BoxGradeList.Count);
                // The free entry counts against the entries, so one is used up.
                Assert.Equal(GameServer.Apis.COLOSSEUM_ENTRY_NUM - 1, colosseum.RetryRemainingNum);
            }
        }

        [Fact]
        public void TwoPlayersOfTheColosseumAreMatched()
        {
            using (var session = new ServerSession())
            {
                GameServer.User first = session.User;
                GameServer.User second = session.Server.Users.SignUp("second-udid", u => { });
                // Neither player enters here: matching alone is under test, so only the arena data
                // is set up and the deck numbers are passed directly.
                Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject(
                    "{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));
                var waiting = new ColosseumDoMatchingTask();
                waiting.SetParameter(GameServer.Apis.DEFAULT_DECK_NO_OFFSET + 1, 1, 0);
                session.ConnectOk(waiting);
                // The first to ask finds no opponent yet and is left waiting.
                Assert.Equal(GameServer.Matchmaking.MATCHING_WAITING, Wizard.Data.DoMatchingDetail.data.matchingState);

                session.SignInAs(second);
                var matched = new ColosseumDoMatchingTask();
                matched.SetParameter(GameServer.Apis.DEFAULT_DECK_NO_OFFSET + 2, 1, 0);
                session.ConnectOk(matched);
                Assert.NotEqual(GameServer.Matchmaking.MATCHING_WAITING, Wizard.Data.DoMatchingDetail.data.matchingState);
                // The server pairs the second user with the one already waiting.
                Assert.Equal(first.ViewerId, session.Server.Matching.Opponent(second.ViewerId).ViewerId);
            }
        }

        /// <summary>
        /// Two entered players are paired by the colosseum's matching; each reports the battle's
        /// end, which goes into its run's battles (the winner's and the loser's), once.
        /// </summary>
        [Fact]
        public void AColosseumBattlesFinishGoesIntoEachPlayersRun()
        {
            using (var session = new ServerSession())
            {
                GameServer.User first = session.User;
                GameServer.User second = session.Server.Users.SignUp("second-udid", u => { });
                // Gives the client a new LoadDetail before the tasks below run.
                Wizard.Data.Load.data = new LoadDetail();
                foreach (GameServer.User user in new[] { first, second })
                {
                    session.SignInAs(user);
                    Enter(session);
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    RegisterDefaultDeck(session, user == first ? 1 : 2);
                    var matching = new ColosseumDoMatchingTask();
                    matching.SetParameter(user.Colosseum.DeckNo, 1, 0);
                    session.ConnectOk(matching);
                }
                // Both matched in turn, so the second player's opponent is the first.
                Assert.Equal(first.ViewerId, session.Server.Matching.Opponent(second.ViewerId).ViewerId);

                // the second's leader fell, the first's stood
                foreach (GameServer.User user in new[] { second, first })
                {
                    session.SignInAs(user);
                    var finish = new ColosseumBattleFinishTask();
                    finish.SettingFinishBattleParameter(user.Colosseum.ClassId, 7, 0, 0, user == first ? 1 : 0, 0);
                    session.ConnectOk(finish);
                    Assert.Equal(user == first ? BattleManagerBase.BATTLE_RESULT_TYPE.WIN : BattleManagerBase.BATTLE_RESULT_TYPE.LOSE,
                        Wizard.Data.ColosseumBattleFinish.data.battleResult);
                    session.ConnectOk(new ColosseumTopTask());
                    // BattleResultList holds one flag per battle, true for a win, so each player
                    // has exactly one entry.
                    Assert.Equal(new[] { user == first }, Wizard.Data.ArenaData.ColosseumData.BattleResultList);
                    Assert.Equal(user == first ? 1 : 0, Wizard.Data.ArenaData.ColosseumData.WinBattleNum);
                }

                // the battle is over: its finish goes in once
                var again = new ColosseumBattleFinishTask();
                again.SettingFinishBattleParameter(first.Colosseum.ClassId, 7, 0, 0, 1, 0);
                // A second report for a battle already finished is refused, and the first player's
                // results still hold a single battle.
                session.Connect(again);
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);
                Assert.Single(first.Colosseum.Results);
            }
        }

        [Fact]
        public void TheRetiredRunGivesItsBoxAndAnEntryThePlayerCannotPayIsRefused()
        {
            using (var session = new ServerSession())
            {
                Wizard.Data.Load.data = new LoadDetail();
                Enter(session);
                session.ConnectOk(new ColosseumEntryInfoTask());
                RegisterDefaultDeck(session, 2);

                // Retiring with no wins pays one box of COLOSSEUM_BOX_RUPY. The server's rupies
                // and the client's PlayerStaticData both show it.
                session.ConnectOk(new ColosseumRetireTask());
                ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                Assert.False(session.User.Colosseum.IsJoin);
                Assert.Equal(GameServer.Apis.COLOSSEUM_BOX_RUPY, colosseum.RewardList.Single().reward_count);
                Assert.Equal(GameServer.Apis.COLOSSEUM_BOX_RUPY, session.User.Rupy);
                Assert.Equal(GameServer.Apis.COLOSSEUM_BOX_RUPY, PlayerStaticData.UserRupyCount);

                // the free entry is used and the player holds too few rupies and no crystals
                session.ConnectOk(new ColosseumEntryInfoTask());
                Assert.False(colosseum.IsFreeEntry);
                var entry = new ColosseumEntryTask();
                entry.SetParameter(ArenaData.eARENA_PAY.Rupy);
                // The refused entry leaves the player out of any run and counts no second entry.
                session.Connect(entry);
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);
                Assert.False(session.User.Colosseum.IsJoin);
                Assert.Equal(1, session.User.Colosseum.Entries);
            }
        }
    }
}
