/*
 * Builds a three-card master for each test and checks lookups against it: by card id, by base card
 * for another art along with owned counts, by the master a battle names, and by loading a master
 * saved on disk. The battle master id and the master registered for each id are shared static
 * state, so the tests put them back in Dispose or in a finally block. The disk test points
 * Application.dataPath at a temp folder, and Dispose restores the path and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Data
{
    /// <summary>
    /// Looking cards up in the card master: by card id, in the master a battle names, by base card;
    /// and the master kept on the device taken when the load says it is current.
    /// </summary>
    public sealed class CardMasterLookupTests : IDisposable
    {
        private const int GOBLIN = 1;
        private const int GOBLIN_FOIL = 2;
        private const int KNIGHT = 3;

        private readonly CardMaster _master;
        private readonly string _dataPath;
        /// <summary>
        /// A new folder name for each test instance keeps saved masters apart. The folder exists
        /// only once the disk test has saved into it, which is why Dispose checks Exists first.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cardmaster-" + Guid.NewGuid().ToString("N"));

        public CardMasterLookupTests()
        {
            TestGame.Start();
            _master = TestGame.CardMaster(new[]
            {
                TestGame.Card(GOBLIN, CardBasePrm.ClanType.ELF, 100, new { cost = 2, atk = 1, life = 2, skill_disc = "Fanfare<br>Draw a card." }),
                TestGame.Card(GOBLIN_FOIL, CardBasePrm.ClanType.ELF, 100, new { base_card_id = GOBLIN, is_foil = true }),
                TestGame.Card(KNIGHT, CardBasePrm.ClanType.ROYAL, 100),
            });
            // The real data path is kept so that Dispose can put it back.
            _dataPath = Application.dataPath;
        }

        public void Dispose()
        {
            Application.dataPath = _dataPath;
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
            // The battle master id is static and would otherwise carry over into other tests.
            CardMaster.SetBattleCardMasterId(CardMaster.CardMasterId.Default);
        }

        [Fact]
        public void ACardIsFoundByItsIdAndAnUnknownIdFindsNone()
        {
            CardParameter goblin = _master.GetCardParameterFromId(GOBLIN);
            // The name comes from the test card builder, and <br> in the skill text becomes a
            // newline.
            Assert.Equal("card1", goblin.CardName);
            Assert.Equal(CardBasePrm.ClanType.ELF, goblin.Clan);
            Assert.Equal(2, goblin.Cost);
            Assert.Equal("Fanfare\nDraw a card.", goblin.ConvertedSkillDescription);
            // An unknown id gives null, and CardExists agrees.
            Assert.Null(_master.GetCardParameterFromId(99));
            Assert.False(_master.CardExists(99));
            // Ids come back in the order the cards were given.
            Assert.Equal(new[] { GOBLIN, GOBLIN_FOIL, KNIGHT }, _master.GetAllCardIds());
        }

        [Fact]
        public void AnotherArtOfACardSharesItsBaseCardAndItsOwnedCount()
        {
            CardParameter foil = _master.GetCardParameterFromId(GOBLIN_FOIL);
            Assert.Equal(GOBLIN, foil.BaseCardId);
            // A card with no base_card_id reports its own id as its base.
            Assert.Equal(GOBLIN, _master.GetCardParameterFromId(GOBLIN).BaseCardId);
            Assert.True(foil.IsFoil);

            TestGame.DataMgr.SetUserOwnCardData(new System.Collections.Generic.Dictionary<int, int> { { GOBLIN, 2 }, { GOBLIN_FOIL, 1 }, { KNIGHT, 3 } });
            // GetPossessionBaseCardNum adds up the copies across every art of a base card, 2 + 1 =
            // 3. GetPossessionCardNum counts only the exact id, which gives 1.
            Assert.Equal(3, TestGame.DataMgr.GetPossessionBaseCardNum(GOBLIN));
            Assert.Equal(1, TestGame.DataMgr.GetPossessionCardNum(GOBLIN_FOIL));
        }

        [Fact]
        public void ABattleTakesTheCardMasterItNamesOrElseTheDefaultOne()
        {
            const int EVENT_MASTER_ID = 7;
            // No master is registered for id 7 yet, so the battle lookup falls back to the default
            // master.
            CardMaster.SetBattleCardMasterId(EVENT_MASTER_ID);
            Assert.Same(_master, CardMaster.GetInstanceForBattle());

            CardMaster eventMaster = new CardMaster(JsonMapper.ToObject("{\"card_list\":[{\"card_id\":9,\"card_name\":\"event\"}]}"));
            CardMaster.SetInstance((CardMaster.CardMasterId)EVENT_MASTER_ID, eventMaster);
            try
            {
                Assert.Same(eventMaster, CardMaster.GetInstanceForBattle());
                Assert.Equal("event", CardMaster.GetInstanceForBattle().GetCardParameterFromId(9).CardName);
                // Registering a battle master leaves the default instance unchanged.
                Assert.Same(_master, CardMaster.GetInstance());
            }
            finally
            {
                // no master of the id is left to later tests but the default one
                CardMaster.SetInstance((CardMaster.CardMasterId)EVENT_MASTER_ID, _master);
            }
        }

        [Fact]
        public void TheMasterKeptOnTheDeviceIsTakenWhenTheLoadSaysItIsCurrent()
        {
            Application.dataPath = _folder;
            // With dataPath moved to the temp folder, the master and its hash are written there.
            CardMasterLocalFileUtility.SaveCardMaster("hash1", "{\"card_list\":[{\"card_id\":5,\"card_name\":\"kept\"}]}");
            Assert.Equal("hash1", CardMasterLocalFileUtility.GetCardMasterHash());

            // no server is asked: the network manager is not there
            Cute.Toolbox.NetworkManager = null;
            bool isDone = false;
            // The update info carries the same hash as the saved file, so the kept master is
            // loaded. The callback has already run when InitializeCardMaster returns, since isDone
            // is checked right after the call.
            CardMaster.InitializeCardMaster(new CardMasterUpdateInfo("hash1", false), () => isDone = true);

            Assert.True(isDone);
            Assert.Equal("kept", CardMaster.GetInstance().GetCardParameterFromId(5).CardName);
            // Deleting the local files also removes the stored hash.
            CardMasterLocalFileUtility.DeleteAllCardMasterLocalFile();
            Assert.Equal("", CardMasterLocalFileUtility.GetCardMasterHash());
        }
    }
}
