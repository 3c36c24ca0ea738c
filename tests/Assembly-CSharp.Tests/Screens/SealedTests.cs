using System.Collections.Generic;
using System.Linq;
using LitJson;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// A sealed run through the sealed tasks: paid entry, class and packs, a deck of the drawn and
    /// lent cards, and retirement with its reward and the cards offered.
    /// </summary>
    public sealed class SealedTests
    {
        [Fact]
        public void ARunIsEnteredBuiltAndRetiredWithItsReward()
        {
            using (var session = new ServerSession(u => u.Rupy = 200))
            {
                Wizard.Data.Load.data = new LoadDetail();
                var cardMaster = new GetCardMasterTask("");
                session.ConnectOk(cardMaster);
                CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
                Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject(
                    "{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));

                session.ConnectOk(new SealedEntryTask(ArenaData.eARENA_PAY.Rupy));
                SealedData sealedData = Wizard.Data.ArenaData.SealedData;
                Assert.True(sealedData.IsJoin);
                Assert.Equal(40, sealedData.DeckCardNumMax);
                Assert.Equal(50, session.User.Rupy);
                Assert.Equal(50, Wizard.Data.Load.data._userCrystalCount.rupy);

                session.ConnectOk(new SealedSelectClassTask(1));
                Assert.Equal(1, sealedData.SelectedClassId);
                Assert.Equal(48, sealedData.GachaCardList.Count);
                List<int> own = sealedData.SortedOwnSealedCardList;
                Assert.Equal(50, own.Count);
                Assert.Equal(2, own.Count(id => sealedData.GetSealedCardInfo(id).IsPhantom));

                // A deck of the first cards owned, a phantom one among them.
                List<int> deck = own.Where(id => !sealedData.GetSealedCardInfo(id).IsPhantom).Take(39).ToList();
                deck.Add(own.First(id => sealedData.GetSealedCardInfo(id).IsPhantom));
                session.ConnectOk(new SealedUpdateDeckTask(deck));
                Assert.True(sealedData.IsDeckCompleted);
                Assert.Equal(deck.OrderBy(id => id), session.User.Sealed.DeckCardIds.OrderBy(id => id));

                session.ConnectOk(new SealedRetireTask());
                Assert.True(sealedData.IsRetired);
                Assert.Equal(3, sealedData.RewardCardCandidates.Count);
                Assert.Equal(100, session.User.Rupy);
                Assert.Equal(100, Wizard.Data.Load.data._userCrystalCount.rupy);
            }
        }
    }
}
