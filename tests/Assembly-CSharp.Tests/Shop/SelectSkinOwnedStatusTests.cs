using System;
using System.Linq;
using GameServer;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>The skin cards of a select-skin pack (GetSelectSkinOwnedStatusTask) by class, each with whether the user owns its leader skin.</summary>
    public sealed class SelectSkinOwnedStatusTests : IDisposable
    {
        private const int SELECT_SKIN_PACK = 8001;
        private const int PACK = 10000;
        private const int GRAND_KNIGHT = 100011050;
        private const int SKIN = 101;
        private const int TIDE_DRAGON = 100021030;

        private readonly ShopClient _client;

        public SelectSkinOwnedStatusTests()
        {
            _client = new ShopClient(u => u.LeaderSkins.Add(SKIN));
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void SkinCardsAreListedByClassWithTheSkinsOwned()
        {
            GetSelectSkinOwnedStatusTask task = new GetSelectSkinOwnedStatusTask();
            task.SetParameter(SELECT_SKIN_PACK);
            Assert.Equal(Apis.OK, _client.Connect(task));

            // every class has its list; each card is in its class's, the skin of the first owned
            Assert.Equal(8, task.SkinCardListInClassDic.Count);
            SelectSkinCardInfo card = Assert.Single(task.SkinCardListInClassDic[CardBasePrm.ClanType.ELF]);
            Assert.Equal(GRAND_KNIGHT, card.CardId);
            Assert.Equal(SKIN, card.SkinId);
            Assert.True(card.HasSkin);
            Assert.False(Assert.Single(task.SkinCardListInClassDic[CardBasePrm.ClanType.ROYAL], c => c.CardId == TIDE_DRAGON).HasSkin);
            Assert.Empty(task.SkinCardListInClassDic[CardBasePrm.ClanType.WITCH]);

            // without the skin the card is not owned
            _client.Server.Users.Update(_client.User, u => u.LeaderSkins.Remove(SKIN));
            GetSelectSkinOwnedStatusTask again = new GetSelectSkinOwnedStatusTask();
            again.SetParameter(SELECT_SKIN_PACK);
            Assert.Equal(Apis.OK, _client.Connect(again));
            Assert.False(again.SkinCardListInClassDic[CardBasePrm.ClanType.ELF].Single().HasSkin);

            // a pack without skin cards is refused, and the task holds no list
            GetSelectSkinOwnedStatusTask plain = new GetSelectSkinOwnedStatusTask();
            plain.SetParameter(PACK);
            Assert.Equal(Apis.INVALID_PARAMETER, _client.Connect(plain));
            Assert.Null(plain.SkinCardListInClassDic);
        }
    }
}
