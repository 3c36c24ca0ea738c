/*
 * Trades exchange points for a card with ExchangeBuyTask. The test checks the server's user, the
 * client's possession count, and the amount and rewards the client keeps from the response.
 */
using System;
using GameServer;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>An exchange's product traded (ExchangeBuyTask) for the exchange's points.</summary>
    public sealed class ExchangeBuyTests : IDisposable
    {
        private const int POINTS = 10000;
        private const int CARD_PRODUCT = 102;
        private const int GOBLIN = 100011010;

        private readonly ShopClient _client;

        public ExchangeBuyTests()
        {
            // The exchange's points are held as item POINTS, 40 to start.
            _client = new ShopClient(u => u.Items[POINTS] = 40);
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void AnExchangeTradesPointsForItsCard()
        {
            int before = _client.DataMgr.GetPossessionCardNum(GOBLIN);
            ExchangeBuyTask task = new ExchangeBuyTask();
            task.SetParameter(CARD_PRODUCT, 1);
            Assert.Equal(Apis.OK, _client.Connect(task));

            // 40 before and 10 after, so the card product cost 30, and the amount the client
            // stores after the buy agrees.
            Assert.Equal(10, _client.User.Items[POINTS]);
            Assert.Equal(10, Wizard.Data.Load.data._exchangeCurrencyAmountAfterBuy);
            Assert.Equal(before + 1, _client.User.Cards[GOBLIN]);
            Assert.Equal(before + 1, _client.DataMgr.GetPossessionCardNum(GOBLIN));
            Assert.Equal(GOBLIN, Wizard.Data.Load.data._exchangeRewards[0].reward_detail_id);

            // its limit is one: a second trade is refused and takes no points
            ExchangeBuyTask again = new ExchangeBuyTask();
            again.SetParameter(CARD_PRODUCT, 1);
            // Any result other than OK passes here, but the points must stay at 10.
            Assert.NotEqual(Apis.OK, _client.Connect(again));
            Assert.Equal(10, _client.User.Items[POINTS]);
        }
    }
}
