/*
 * Builds decks on DeckCardEditUI and saves them to the server, then reads back the decks held by
 * the server's user. The deck to edit is handed over through a static setter before the component
 * is added and set up. Save starts SaveDeck and runs the client until its callback reports success
 * or failure. The user owns three GOBLIN, three FIGHTER, three WATER_FAIRY and one GOLEM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Wizard.DeckCardEdit;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>
    /// A deck built on the deck edit screen (DeckCardEditUI, its cards under CardBundleController's
    /// rules) and saved with DeckUpdateTask to the server, which keeps it.
    /// </summary>
    public sealed class DeckEditTests : IDisposable
    {
        private const int GOBLIN = 100011010;
        private const int FIGHTER = 100011020;
        private const int SWORD_SAGE = 100011040;
        private const int WATER_FAIRY = 100021010;
        private const int GOLEM = 900011010;

        private readonly ShopClient _client;

        public DeckEditTests()
        {
            _client = new ShopClient(u =>
            {
                u.Cards[GOBLIN] = 3;
                u.Cards[FIGHTER] = 3;
                u.Cards[WATER_FAIRY] = 3;
                u.Cards[GOLEM] = 1;
            });
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        /// <summary>The edit screen opened on a new deck of the class.</summary>
        private static DeckCardEditUI OpenNewDeck(CardBasePrm.ClanType classType, string name)
        {
            DeckData deck = new DeckData(Format.Rotation);
            deck.SetDeckClassID((int)classType);
            deck.SetDeckName(name);
            // Handed over statically before the component exists and before Setup runs.
            DeckCardEditUI.SetDeckEditParameter(deck);
            DeckCardEditUI edit = new GameObject("DeckCardEditUI").AddComponent<DeckCardEditUI>();
            edit.Setup();
            return edit;
        }

        private bool? Save(DeckCardEditUI edit)
        {
            // Stays null until the callback runs, and the loop below waits for it to become true
            // or false.
            bool? isSaved = null;
            edit.SaveDeck(saved => isSaved = saved);
            _client.RunUntil(() => isSaved.HasValue);
            return isSaved;
        }

        [Fact]
        public void ABuiltDeckIsSavedInAFreePlaceAndKeptByTheServer()
        {
            DeckCardEditUI edit = OpenNewDeck(CardBasePrm.ClanType.ELF, "Goblins");
            foreach (int id in new[] { GOBLIN, GOBLIN, GOBLIN, FIGHTER, GOLEM })
            {
                // Three GOBLIN and one GOLEM, all within what the user owns, are each accepted.
                Assert.Equal(CardBundleController.InsertResult.Success, edit.InsertCard(id));
            }
            // Takes the one FIGHTER back out, leaving four cards.
            Assert.True(edit.RemoveCard(FIGHTER));

            Assert.True(Save(edit));

            Deck kept = _client.User.Decks.Single();
            // The user had no deck, so the first free place is 1, which also becomes the current
            // deck id.
            Assert.Equal(1, kept.DeckNo);
            // The server keeps the format in its API form, as converted by FormatConvertApi.
            Assert.Equal(Wizard.Data.FormatConvertApi(Format.Rotation), kept.Format);
            Assert.Equal((int)CardBasePrm.ClanType.ELF, kept.ClassId);
            Assert.Equal("Goblins", kept.Name);
            Assert.Equal(new[] { GOBLIN, GOBLIN, GOBLIN, GOLEM }, kept.CardIds.OrderBy(id => id));
            Assert.Equal(1, DeckCardEditUI.CurrentDeckId);
        }

        [Fact]
        public void ADeckFromADeckCodeIsSavedWithTheCardsNotOwned()
        {
            DeckData fromCode = new DeckData(Format.Max, DeckAttributeType.Invalid);
            fromCode.SetDeckClassID((int)CardBasePrm.ClanType.ELF);
            // A deck as read from a code: it has no name and holds two SWORD_SAGE that the user
            // does not own.
            fromCode.SetCardIdList(new List<int> { SWORD_SAGE, SWORD_SAGE, GOBLIN }, false);
            DeckCardEditUI.SetBuildDeckEditParameter(fromCode, null, null);
            DeckCardEditUI edit = new GameObject("DeckCardEditUI").AddComponent<DeckCardEditUI>();
            edit.Setup();
            Assert.Equal(3, edit.DeckCardNum);

            Assert.True(Save(edit));

            Deck kept = _client.User.Decks.Single();
            Assert.Equal(new[] { GOBLIN, SWORD_SAGE, SWORD_SAGE }, kept.CardIds.OrderBy(id => id));
            // Saving the deck does not give the user the cards it lacks.
            Assert.False(_client.User.Cards.ContainsKey(SWORD_SAGE));
            // a deck without a name gets the default one
            Assert.Equal("Nt_DeckEdit_052", kept.Name);
        }

        [Fact]
        public void ANewDeckIsNotSavedWhenEveryPlaceIsTaken()
        {
            // Fills every place from 1 to DECK_NUM_MAX on the server before the screen opens.
            _client.Server.Users.Update(_client.User, u =>
            {
                for (int deckNo = 1; deckNo <= Apis.DECK_NUM_MAX; deckNo++)
                {
                    u.Decks.Add(new Deck { DeckNo = deckNo, ClassId = 1, Format = Apis.FORMAT_ROTATION });
                }
            });
            DeckCardEditUI edit = OpenNewDeck(CardBasePrm.ClanType.ELF, "One too many");
            edit.InsertCard(GOBLIN);

            // With no free place the save fails. No deck is added, IsSaving is cleared and no
            // current deck id is set.
            Assert.False(Save(edit));

            Assert.Equal(Apis.DECK_NUM_MAX, _client.User.Decks.Count);
            Assert.False(edit.IsSaving);
            Assert.Equal(0, DeckCardEditUI.CurrentDeckId);
        }
    }
}
