using System;
using GameServer;
using Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>A built deck bought (BuildDeckBuyTask) with crystals the user holds.</summary>
    public sealed class BuildDeckBuyTests : IDisposable
    {
        private const int PRODUCT = 1001;
        private const int CRYSTALS = 500;
        private const int GOBLIN = 100011010;

        private readonly ShopClient _client;

        public BuildDeckBuyTests()
        {
            _client = new ShopClient(u => u.Crystal = CRYSTALS);
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void BuyingABuiltDeckTakesItsCrystalsAndGivesItsCards()
        {
            int before = _client.DataMgr.GetPossessionCardNum(GOBLIN);
            BuildDeckBuyTask task = new BuildDeckBuyTask();
            task.SetParameter(PRODUCT, ShopCommonUtility.SalesType.crystal);
            Assert.Equal(Apis.OK, _client.Connect(task));

            // the deck's three goblins are the user's, on the server and in the game's data
            Assert.Equal(0, _client.User.Crystal);
            Assert.Equal(before + 3, _client.User.Cards[GOBLIN]);
            Assert.Equal(before + 3, _client.DataMgr.GetPossessionCardNum(GOBLIN));
            Assert.Equal(0, PlayerStaticData.UserCrystalCount);
            Assert.Contains(task.RewardList, r => r.rewardUserGoodsId == GOBLIN && r.reward_count == 3);

            // a built deck is sold once: a second purchase is refused and takes nothing
            BuildDeckBuyTask again = new BuildDeckBuyTask();
            again.SetParameter(PRODUCT, ShopCommonUtility.SalesType.crystal);
            Assert.Equal(Apis.INVALID_PARAMETER, _client.Connect(again));
            Assert.Equal(before + 3, _client.User.Cards[GOBLIN]);
        }
    }
}
