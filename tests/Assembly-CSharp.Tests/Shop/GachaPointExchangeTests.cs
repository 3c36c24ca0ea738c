using System;
using System.Linq;
using GameServer;
using Wizard.Scripts.Network.Data.TaskData.SpotCardExchange;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>A card pack's points exchanged (GachaPointExchangeTask) for a card of the pack's exchange.</summary>
    public sealed class GachaPointExchangeTests : IDisposable
    {
        private const int PACK = 10000;
        private const int LEGEND = 100011050;

        private readonly ShopClient _client;

        public GachaPointExchangeTests()
        {
            _client = new ShopClient(u => u.GachaPoints[PACK] = 150);
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void ThePackCardIsListedUnderAllAndItsClass()
        {
            GachaPointExchangeInfoTask task = new GachaPointExchangeInfoTask();
            task.SetParameter(PACK);
            Assert.Equal(Apis.OK, _client.Connect(task));

            // the first tab (ALL, index 0 of the server's list) and the card's class (ELF) list it; others are empty
            Assert.Equal(new[] { LEGEND }, task.ExchangeableRewardListInClassDict[CardBasePrm.ClanType.ALL].Select(c => c.CardId));
            Assert.Equal(new[] { LEGEND }, task.ExchangeableRewardListInClassDict[CardBasePrm.ClanType.ELF].Select(c => c.CardId));
            Assert.Empty(task.ExchangeableRewardListInClassDict[CardBasePrm.ClanType.ROYAL]);
        }

        [Fact]
        public void PackPointsAreTradedForTheirCardOnce()
        {
            int before = _client.DataMgr.GetPossessionCardNum(LEGEND);
            GachaPointExchangeTask task = new GachaPointExchangeTask();
            task.SetParameter(LEGEND, PACK);
            Assert.Equal(Apis.OK, _client.Connect(task));

            Assert.Equal(50, _client.User.GachaPoints[PACK]);
            Assert.Equal(before + 1, _client.User.Cards[LEGEND]);
            Assert.Equal(before + 1, _client.DataMgr.GetPossessionCardNum(LEGEND));

            // the card is exchanged once; the points left are kept
            GachaPointExchangeTask again = new GachaPointExchangeTask();
            again.SetParameter(LEGEND, PACK);
            Assert.NotEqual(Apis.OK, _client.Connect(again));
            Assert.Equal(50, _client.User.GachaPoints[PACK]);
        }
    }
}
