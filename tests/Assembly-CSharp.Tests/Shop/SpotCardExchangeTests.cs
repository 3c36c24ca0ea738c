/*
 * Trades spot card points for a card through SpotCardExchangeTask, with SpotCardExchangeInfoTask
 * read before and after to give each card's price and status. The user starts with 60 points. A
 * repeat of the same card and a card costing more than what is left are both refused, and the
 * points are kept each time.
 */
using System;
using System.Linq;
using GameServer;
using Wizard.Scripts.Network.Data.TaskData.SpotCardExchange;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>A card of the spot card exchange (SpotCardExchangeTask) traded for the spot card points it costs.</summary>
    public sealed class SpotCardExchangeTests : IDisposable
    {
        private const int SWORD_SAGE = 100011040;
        private const int TIDE_DRAGON = 100021030;

        private readonly ShopClient _client;

        public SpotCardExchangeTests()
        {
            _client = new ShopClient(u => u.SpotCardPoints = 60);
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void SpotPointsAreTradedForACardOnceWhileTheyLast()
        {
            SpotCardExchangeInfoTask info = new SpotCardExchangeInfoTask();
            Assert.Equal(Apis.OK, _client.Connect(info));
            Assert.Equal(60, PlayerStaticData.UserSpotCardPointCount);
            // The ELF list holds SWORD_SAGE; Single throws unless it appears exactly once.
            SpotCardExchangeInfo sage = info.ExchangeableSpotCardListInClassDict[CardBasePrm.ClanType.ELF].Single(c => c.CardId == SWORD_SAGE);
            Assert.Equal(SpotCardExchangeInfo.ExchangeStatus.EnableExchange, sage.SpotCardExchangeStatus);

            SpotCardExchangeTask task = new SpotCardExchangeTask();
            // Sends the price that the info reported for the card.
            task.SetParameter(SWORD_SAGE, sage.ExchangePoint);
            Assert.Equal(Apis.OK, _client.Connect(task));
            Assert.Equal(60 - sage.ExchangePoint, PlayerStaticData.UserSpotCardPointCount);
            Assert.Equal(1, _client.DataMgr.GetPossessionCardNum(SWORD_SAGE));

            // exchanged once; a card dearer than the points left is refused, the points kept
            SpotCardExchangeTask again = new SpotCardExchangeTask();
            again.SetParameter(SWORD_SAGE, sage.ExchangePoint);
            // A repeat of an exchanged card gets INVALID_PARAMETER rather than a shortage code.
            Assert.Equal(Apis.INVALID_PARAMETER, _client.Connect(again));
            SpotCardExchangeTask dear = new SpotCardExchangeTask();
            dear.SetParameter(TIDE_DRAGON, 50);
            // 50 is more than the points left after the first trade, so the shortage code comes
            // back.
            Assert.Equal(Apis.NOT_ENOUGH_GOODS, _client.Connect(dear));
            Assert.Equal(60 - sage.ExchangePoint, _client.User.SpotCardPoints);

            SpotCardExchangeInfoTask after = new SpotCardExchangeInfoTask();
            Assert.Equal(Apis.OK, _client.Connect(after));
            Assert.Equal(SpotCardExchangeInfo.ExchangeStatus.AlreadyExchange,
                after.ExchangeableSpotCardListInClassDict[CardBasePrm.ClanType.ALL].Single(c => c.CardId == SWORD_SAGE).SpotCardExchangeStatus);
        }
    }
}
