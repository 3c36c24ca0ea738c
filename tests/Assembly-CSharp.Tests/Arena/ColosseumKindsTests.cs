/*
 * Runs three other colosseum formats against the test server through the client's colosseum tasks.
 * In take two, the draft is done inside the colosseum and becomes the run's deck. In hall of fame,
 * lent decks are listed and one is registered and used in matching. In windfall, decks are dealt
 * anew on every request. Each test goes through Held, which sets the server's format, opens a
 * session already entered free, runs the body and restores the default format whatever happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// The colosseums of other kinds through the colosseum's tasks: take two, whose deck is
    /// drafted in the colosseum; the hall of fame, whose lent decks are offered and one registered
    /// and played; the windfall, whose decks are dealt anew each time they are asked for.
    /// </summary>
    public sealed class ColosseumKindsTests
    {
        /// <summary>A session whose server holds a colosseum of the kind, the player entered free.</summary>
        private static ServerSession EnteredOf(int format)
        {
            // The format is set before the session is made and before Enter, so the entry is made
            // under it.
            GameServer.Apis.HeldColosseumFormat = format;
            ServerSession session = new ServerSession();
            Wizard.Data.Load.data = new LoadDetail();
            ColosseumRunTests.Enter(session);
            // The session is returned open; Held disposes of it through its using block.
            return session;
        }

        private static void Held(int format, Action<ServerSession> run)
        {
            try
            {
                using (ServerSession session = EnteredOf(format))
                {
                    run(session);
                }
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave the next test on this
                // format.
                GameServer.Apis.HeldColosseumFormat = GameServer.Apis.COLOSSEUM_DECK_FORMAT;
            }
        }

        [Fact]
        public void TakeTwosDeckIsDraftedInTheColosseumAndIsTheRunsDeck()
        {
            Held(GameServer.Apis.COLOSSEUM_FORMAT_TWO_PICK, session =>
            {
                ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                Assert.Equal(ArenaColosseum.eRule.TwoPick, colosseum.Rule);
                session.ConnectOk(new ColosseumEntryInfoTask());
                Assert.False(colosseum.IsDeckEntry);
                Assert.Equal(ArenaColosseum.eEntryStatus.TwoPickClassSelect, colosseum.EntryStatus);

                session.ConnectOk(new ColosseumTwoPickClassInitTask());
                var offered = colosseum.TwoPickData.CandidateClass;
                Assert.Equal(3, new[] { offered.classId1, offered.classId2, offered.classId3 }.Distinct().Count());
                var classSet = new ColosseumTwoPickClassSetTask();
                // The second of the three distinct classes is chosen, so recording the first offer
                // by mistake would fail the check.
                classSet.SetParameter(offered.classId2);
                session.ConnectOk(classSet);
                Assert.Equal(offered.classId2, colosseum.DeckList[0].GetDeckClassID());

                // the draft left at its picks goes on there
                session.ConnectOk(new ColosseumEntryInfoTask());
                Assert.Equal(ArenaColosseum.eEntryStatus.TwoPickCardSelect, colosseum.EntryStatus);
                session.ConnectOk(new ColosseumTwoPickCardGetTask());
                List<int> picked = new List<int>();
                while (!colosseum.TwoPickData.DeckData.isSelectCompleted)
                {
                    // picked.Count / 2 % 2 alternates the pair taken: 0 cards picked gives 0, 2
                    // gives 1, 4 gives 2%2 = 0, 6 gives 1, so the first and second pairs are taken
                    // in turn.
                    var pair = colosseum.TwoPickData.CandidateCard.candidateCards[picked.Count / 2 % 2];
                    var cardSet = new ColosseumTwoPickCardSetTask();
                    cardSet.SetParameter(pair.id);
                    session.ConnectOk(cardSet);
                    picked.AddRange(new[] { pair.cardId1, pair.cardId2 });
                    // After every step the deck must equal the picks in order, with both cards of
                    // a pair added together.
                    Assert.Equal(picked, colosseum.TwoPickData.DeckData.cardIds);
                }
                Assert.Equal(ArenaColosseum.TWO_PICK_DECK_CARD_NUM, picked.Count);

                // whole, the deck is the run's: the entry info and the page tell it
                session.ConnectOk(new ColosseumEntryInfoTask());
                Assert.True(colosseum.IsDeckEntry);
                session.ConnectOk(new ColosseumTopTask());
                // A drafted deck is entered under COLOSSEUM_DRAFT_DECK_NO, and its card list is
                // the picks in order.
                Assert.Equal(GameServer.Apis.COLOSSEUM_DRAFT_DECK_NO, colosseum.DeckEntryId);
                Assert.Equal(offered.classId2, colosseum.DeckList[0].GetDeckClassID());
                Assert.Equal(picked, colosseum.DeckList[0].GetCardIdList());
            });
        }

        [Fact]
        public void TheHallOfFameLendsADeckOfEachClassWhichTheRunRegistersAndPlays()
        {
            Held(GameServer.Apis.COLOSSEUM_FORMAT_HOF, session =>
            {
                ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                Assert.Equal(ArenaColosseum.eRule.HOF, colosseum.Rule);
                var decks = new ColosseumHOFDeckInfoTask();
                session.ConnectOk(decks);
                Assert.NotEmpty(decks.DeckList);
                // As many distinct classes as decks means one lent deck per class.
                Assert.Equal(decks.DeckList.Count, decks.DeckList.Select(d => d.GetDeckClassID()).Distinct().Count());
                // Format and card count are compared as one tuple, so a failure shows both.
                Assert.All(decks.DeckList, d => Assert.Equal((Format.Hof, ArenaColosseum.DECK_CARD_NUM), (d.Format, d.GetCardIdList().Count)));

                // The last lent deck is taken rather than the first, so a registration that fell
                // back to the first deck would fail the checks.
                DeckData lent = decks.DeckList.Last();
                var register = new ColosseumDeckEntryHOFTask();
                register.SetParameter(new List<DeckData> { lent });
                session.ConnectOk(register);
                session.ConnectOk(new ColosseumTopTask());
                Assert.Equal(lent.GetDeckID(), colosseum.DeckEntryId);
                Assert.Equal(lent.GetCardIdList(), colosseum.DeckList[0].GetCardIdList());

                // its battles are matched with the lent deck, which is none of the player's
                var matching = new ColosseumDoMatchingTask();
                matching.SetParameter(colosseum.DeckEntryId, 1, 0);
                session.ConnectOk(matching);
                // The server's matching record for this viewer carries the lent deck's cards.
                Assert.Equal(lent.GetCardIdList(), session.Server.Matching.Find(session.User.ViewerId).Deck.CardIds);
            });
        }

        [Fact]
        public void TheWindfallDealsItsDecksAnewAndRegistersOneOfThoseLastDealt()
        {
            Held(GameServer.Apis.COLOSSEUM_FORMAT_WINDFALL, session =>
            {
                var first = new ColosseumWindFallDeckInfoTask();
                session.ConnectOk(first);
                // Two deals are asked for; the second is the last deal, and registration is
                // checked against it.
                var dealt = new ColosseumWindFallDeckInfoTask();
                session.ConnectOk(dealt);
                Assert.NotEmpty(dealt.DeckList);
                Assert.All(dealt.DeckList, d =>
                {
                    Assert.Equal(ArenaColosseum.DECK_CARD_NUM, d.GetCardIdList().Count);
                    // No card id may appear more than three times in a dealt deck.
                    Assert.True(d.GetCardIdList().GroupBy(id => id).All(copies => copies.Count() <= 3));
                });

                // a deck is known by its class's number: the one registered is the last deal's
                var register = new ColosseumWindFallDeckEntry();
                // The deck sent comes from the first deal, yet the cards stored for the user, and
                // shown after a top fetch, are those of the last deal's first deck.
                register.SetParameter(new List<DeckData> { first.DeckList[0] });
                session.ConnectOk(register);
                Assert.Equal(dealt.DeckList[0].GetCardIdList(), session.User.Colosseum.CardIds);
                session.ConnectOk(new ColosseumTopTask());
                Assert.Equal(dealt.DeckList[0].GetCardIdList(), Wizard.Data.ArenaData.ColosseumData.DeckList[0].GetCardIdList());
            });
        }
    }
}
