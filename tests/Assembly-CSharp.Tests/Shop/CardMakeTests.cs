/*
 * Crafts and destructs cards through a CardMake component, which reaches the server by itself.
 * Each test waits with RunUntil for the callback the component raises. The user starts with 1000
 * red ether and 3 GOBLIN, and both the client's counts and the server's user are checked.
 */
using System;
using GameServer;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>Crafting and destructing cards for red ether, through CardMake against the server.</summary>
    public sealed class CardMakeTests : IDisposable
    {
        private const int GOBLIN = 100011010;
        private const int SWORD_SAGE = 100011040;

        private readonly ShopClient _client;
        private readonly CardMake _cardMake;

        public CardMakeTests()
        {
            _client = new ShopClient(u =>
            {
                u.RedEther = 1000;
                u.Cards[GOBLIN] = 3;
            });
            _cardMake = new GameObject("CardMake").AddComponent<CardMake>();
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void ACraftedCardCostsItsEtherAndADestructedOneGivesItsEther()
        {
            bool isBought = false;
            _cardMake.OnCardBuy = () => isBought = true;
            _cardMake.StartCardCraft(SWORD_SAGE);
            // The craft runs asynchronously; this loop runs the client until OnCardBuy fires.
            _client.RunUntil(() => isBought);

            // 1000 before and 200 after, so the craft took 800.
            Assert.Equal(200, PlayerStaticData.UserRedEtherCount);
            Assert.Equal(1, _client.DataMgr.GetPossessionCardNum(SWORD_SAGE));
            Assert.Equal(200, _client.User.RedEther);
            Assert.Equal(1, _client.User.Cards[SWORD_SAGE]);

            int soldId = 0;
            _cardMake.OnCardSellId = id => soldId = id;
            _cardMake.StartCardDestruct(GOBLIN);
            _client.RunUntil(() => soldId != 0);

            Assert.Equal(GOBLIN, soldId);
            // 200 plus 10 for the destructed GOBLIN, whose count falls from 3 to 2.
            Assert.Equal(210, PlayerStaticData.UserRedEtherCount);
            Assert.Equal(2, _client.DataMgr.GetPossessionCardNum(GOBLIN));
            Assert.Equal(2, _client.User.Cards[GOBLIN]);
        }

        [Fact]
        public void ACraftIsRefusedWhenTheEtherIsShortAndTheNextOneGoesThrough()
        {
            const int GRAND_KNIGHT = 100011050;
            bool isBought = false;
            _cardMake.OnCardBuy = () => isBought = true;
            _cardMake.StartCardCraft(GRAND_KNIGHT);
            // The request is under way right after StartCardCraft. The connection closing is the
            // only sign of the refusal, because OnCardBuy never fires.
            Assert.True(_client.Network.isConnect);
            _client.RunUntil(() => !_client.Network.isConnect);

            Assert.False(isBought);
            Assert.Equal(1000, PlayerStaticData.UserRedEtherCount);
            Assert.Equal(0, _client.DataMgr.GetPossessionCardNum(GRAND_KNIGHT));
            Assert.Equal(1000, _client.User.RedEther);
            Assert.False(_client.User.Cards.ContainsKey(GRAND_KNIGHT));

            // A craft started after the refusal still reaches the server and completes, so the
            // refusal leaves nothing stuck.
            _cardMake.StartCardCraft(SWORD_SAGE);
            _client.RunUntil(() => isBought);
            Assert.Equal(1, _client.DataMgr.GetPossessionCardNum(SWORD_SAGE));
        }
    }
}
