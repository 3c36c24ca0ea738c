/*
 * Builds an Elf card pool, gives the player three copies of every card, and names ROTATION_SET as
 * the only rotation set. Decks are then judged through DeckData.IsUsable, and the editor through
 * CardBundleController. Each deck starts from thirty-nine cards, three each of cards 1 to 13, and
 * With adds the card a test is about. That way each test changes one thing from a legal forty-card
 * deck.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.DeckCardEdit;
using Xunit;
using Reason = DeckData.UnusableReason;

namespace Wizard.Tests.Data
{
    /// <summary>
    /// The rules a deck is judged by in its format (DeckData.IsUsable, and CardBundleController as
    /// the deck editor puts cards in): deck size, the card sets each format takes, copies of a
    /// card, the deck's class and the cards owned.
    /// </summary>
    public sealed class DeckFormatTests
    {
        /// <summary>
        /// ROTATION_SET is the only set in the rotation list, and OLD_SET is outside it.
        /// </summary>
        private const int ROTATION_SET = 100;
        private const int OLD_SET = 200;
        // cards 1 to 14 of the rotation's set, of the deck's class
        private const int OLD = 20;
        /// <summary>
        /// BASIC is in the old set but is flagged as basic.
        /// </summary>
        private const int BASIC = 21;
        /// <summary>
        /// RESTRICTED allows one copy in Unlimited, and BANNED is banned in Unlimited only.
        /// </summary>
        private const int RESTRICTED = 30;
        private const int BANNED = 31;
        private const int NEUTRAL = 40;
        private const int ROYAL = 50;
        // another art of card 1
        private const int ALTERNATE = 101;

        public DeckFormatTests()
        {
            TestGame.Start();
            List<LitJson.JsonData> rows = Enumerable.Range(1, 14).Select(id => TestGame.Card(id, CardBasePrm.ClanType.ELF, ROTATION_SET)).ToList();
            rows.Add(TestGame.Card(OLD, CardBasePrm.ClanType.ELF, OLD_SET));
            rows.Add(TestGame.Card(BASIC, CardBasePrm.ClanType.ELF, OLD_SET, new { is_basic = true }));
            rows.Add(TestGame.Card(RESTRICTED, CardBasePrm.ClanType.ELF, ROTATION_SET, new { restricted_count = 1 }));
            rows.Add(TestGame.Card(BANNED, CardBasePrm.ClanType.ELF, ROTATION_SET, new { is_unlimited_banned = true }));
            rows.Add(TestGame.Card(NEUTRAL, CardBasePrm.ClanType.NEUTRAL, ROTATION_SET));
            rows.Add(TestGame.Card(ROYAL, CardBasePrm.ClanType.ROYAL, ROTATION_SET));
            rows.Add(TestGame.Card(ALTERNATE, CardBasePrm.ClanType.ELF, ROTATION_SET, new { base_card_id = 1 }));
            CardMaster master = TestGame.CardMaster(rows);
            // Three copies of every card are owned, so ownership never stops a deck unless a test
            // lowers a count.
            TestGame.DataMgr.SetUserOwnCardData(master.GetAllCardIds().ToDictionary(id => id, id => 3));
            // Only ROTATION_SET counts as current for Rotation.
            Wizard.Data.Load.data.RotationCardSetList = new List<int> { ROTATION_SET };
        }

        /// <summary>Three each of cards 1 to 13.</summary>
        private static List<int> ThirtyNine()
        {
            return Enumerable.Range(1, 13).SelectMany(id => Enumerable.Repeat(id, 3)).ToList();
        }

        private static List<int> With(List<int> cards, params int[] more)
        {
            return cards.Concat(more).ToList();
        }

        private static Reason Judge(Format format, List<int> cards, DeckAttributeType type = DeckAttributeType.CustomDeck)
        {
            // Every deck judged here is of the Elf class, the class of the pool's cards.
            DeckData deck = new DeckData(format, type);
            deck.SetDeckClassID((int)CardBasePrm.ClanType.ELF);
            deck.SetCardIdList(cards);
            Reason reason;
            bool isUsable = deck.IsUsable(out reason);
            // The bool and the reason must agree: the deck is usable exactly when the reason is
            // None.
            Assert.Equal(reason == Reason.None, isUsable);
            return reason;
        }

        [Fact]
        public void ADeckMustHoldFortyCards()
        {
            // 39 + 1 = 40 is the size both formats accept.
            Assert.Equal(Reason.None, Judge(Format.Rotation, With(ThirtyNine(), 14)));
            Assert.Equal(Reason.None, Judge(Format.Unlimited, With(ThirtyNine(), 14)));
            Assert.Equal(Reason.TooLittleCards, Judge(Format.Rotation, ThirtyNine()));
            // 39 + 2 = 41 is refused as too many cards.
            Assert.Equal(Reason.TooMuchCards, Judge(Format.Unlimited, With(ThirtyNine(), 14, 14)));
        }

        [Fact]
        public void RotationTakesItsCardSetsAndBasicCardsAndUnlimitedAllButItsBannedCards()
        {
            // OLD's set is not in the rotation list, so Rotation refuses it while Unlimited
            // accepts it.
            Assert.Equal(Reason.FormatRestrictCard, Judge(Format.Rotation, With(ThirtyNine(), OLD)));
            Assert.Equal(Reason.None, Judge(Format.Unlimited, With(ThirtyNine(), OLD)));
            // The basic flag lets a card from outside the rotation sets into Rotation.
            Assert.Equal(Reason.None, Judge(Format.Rotation, With(ThirtyNine(), BASIC)));
            Assert.Equal(Reason.None, Judge(Format.Rotation, With(ThirtyNine(), BANNED)));
            Assert.Equal(Reason.FormatRestrictCard, Judge(Format.Unlimited, With(ThirtyNine(), BANNED)));
        }

        [Fact]
        public void CopiesCountByBaseCardAndARestrictedCardHasFewerInUnlimited()
        {
            // ALTERNATE counts as card 1, its base card, so with three copies of card 1 already in
            // the deck it is a fourth copy.
            Assert.Equal(Reason.FormatRestrictCard, Judge(Format.Rotation, With(ThirtyNine(), ALTERNATE)));

            // Dropping one copy of card 1 leaves 38 cards, and two RESTRICTED bring the deck to
            // 40. Unlimited allows only one copy, so the two copies pass in Rotation only.
            List<int> twoRestricted = With(ThirtyNine().Skip(1).ToList(), RESTRICTED, RESTRICTED);
            Assert.Equal(Reason.None, Judge(Format.Rotation, twoRestricted));
            Assert.Equal(Reason.FormatRestrictCard, Judge(Format.Unlimited, twoRestricted));
        }

        [Fact]
        public void CardsNotOwnedAreRefusedInThePlayersOwnDecksOnly()
        {
            // The player now owns no copy of card 14.
            TestGame.DataMgr.SetUserOwnCardData(new Dictionary<int, int>(TestGame.DataMgr.GetUserOwnCardData(false)) { [14] = 0 });

            Assert.Equal(Reason.NonPossessionCard, Judge(Format.Rotation, With(ThirtyNine(), 14)));
            // A trial deck is not held to the cards the player owns.
            Assert.Equal(Reason.None, Judge(Format.Rotation, With(ThirtyNine(), 14), DeckAttributeType.TrialDeck));
            // the colosseum's lent decks of the hall of fame and the windfall
            Assert.Equal(Reason.None, Judge(Format.Hof, With(ThirtyNine(), 14)));
            Assert.Equal(Reason.None, Judge(Format.Windfall, With(ThirtyNine(), 14)));
        }

        [Fact]
        public void ACardUnderMaintenanceTakesTheDeckOutOfPlay()
        {
            TestGame.DataMgr.SetMaintenanceCardIds(new[] { 14 });

            // Maintenance refuses the deck even in Unlimited, which would otherwise accept card
            // 14.
            Assert.Equal(Reason.MaintenanceCard, Judge(Format.Unlimited, With(ThirtyNine(), 14)));
        }

        [Fact]
        public void TheDeckEditorTakesCardsOfTheDecksClassAndFormatUpToItsLimits()
        {
            CardBundleController deck = new CardBundleController(FormatBehaviorManager.GetDefaultBehaviour(Format.Rotation), Format.Rotation, CardBasePrm.ClanType.ELF);

            Assert.Equal(CardBundleController.InsertResult.OtherClass, deck.Insert(ROYAL));
            Assert.Equal(CardBundleController.InsertResult.NotInFormat, deck.Insert(OLD));
            Assert.Equal(CardBundleController.InsertResult.Success, deck.Insert(NEUTRAL));
            // ALTERNATE makes three copies of base card 1 together with the two before it. The
            // last 1 in the list is therefore refused, and only three cards go in.
            Assert.Equal(3, deck.InsertAll(new[] { 1, 1, ALTERNATE, 1 }));
            Assert.Equal(CardBundleController.InsertResult.SameKindMax, deck.Insert(ALTERNATE));
            Assert.Equal(3, deck.CountSameKind(1));

            // Owning one copy of card 2 lets that one in, and the second is refused as not owned.
            TestGame.DataMgr.SetUserOwnCardData(new Dictionary<int, int>(TestGame.DataMgr.GetUserOwnCardData(false)) { [2] = 1 });
            Assert.Equal(CardBundleController.InsertResult.Success, deck.Insert(2));
            Assert.Equal(CardBundleController.InsertResult.NotOwned, deck.Insert(2));

            // Five cards are in so far: the neutral card, three of base card 1 and one of card 2.
            // Of the 36 offered here only 35 fit, stopping at 40.
            deck.InsertAll(Enumerable.Range(3, 12).SelectMany(id => Enumerable.Repeat(id, 3)));
            Assert.Equal(40, deck.DeckCardNum);
            // A full deck refuses even a card that would otherwise pass.
            Assert.Equal(CardBundleController.InsertResult.DeckFull, deck.Insert(NEUTRAL));
        }
    }
}
