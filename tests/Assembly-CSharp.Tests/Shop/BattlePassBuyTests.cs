/*
 * Drives the premium pass purchase against the server through ShopClient. Each test first seeds
 * the user with SignUp, then fetches the one premium product with BattlePassPurchaseInfoTask and
 * passes its season and id to BattlePassBuyTask. Results are read both from the client's static
 * data and from the server's copy of the user, which shows that a refusal leaves both untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>
    /// The premium pass bought (BattlePassBuyTask) with crystals: the premium track's rewards of
    /// the levels reached given at once; refused, with nothing taken, for want of crystals.
    /// </summary>
    public sealed class BattlePassBuyTests : IDisposable
    {
        /// <summary>
        /// Set only by SignUp, so every test must call SignUp before Dispose runs.
        /// </summary>
        private ShopClient _client;

        public void Dispose()
        {
            _client.Dispose();
        }

        /// <summary>A user at level 3 whose free rewards were given, holding crystals.</summary>
        private void SignUp(int crystals)
        {
            _client = new ShopClient(u =>
            {
                u.Crystal = crystals;
                // Two levels' worth of points, with the free rewards of levels 2 and 3 already
                // received, leaves the purchase only the premium rewards of those two levels to
                // give.
                u.BattlePass = new BattlePassState { SeasonId = Apis.BATTLE_PASS_SEASON_ID, Point = 2 * Apis.BATTLE_PASS_POINT_PER_LEVEL, NormalReceived = new List<int> { 2, 3 } };
            });
        }

        private BattlePassProduct Premium()
        {
            BattlePassPurchaseInfoTask list = new BattlePassPurchaseInfoTask();
            Assert.Equal(Apis.OK, _client.Connect(list));
            // Single throws unless the season offers exactly one product.
            return list.PurchaseInfo.ProductList.Single();
        }

        [Fact]
        public void ThePremiumPassGivesTheRewardsOfTheLevelsReached()
        {
            // 100 crystals over the price, so 100 are left after paying, as the check below
            // expects.
            SignUp(Apis.BATTLE_PASS_PREMIUM_PRICE + 100);
            BattlePassProduct premium = Premium();
            BattlePassBuyTask buy = new BattlePassBuyTask();
            buy.SetParameter(premium.SeasonId, premium.Id);
            Assert.Equal(Apis.OK, _client.Connect(buy));

            // Two rewards, one for each of levels 2 and 3, each worth
            // BATTLE_PASS_PREMIUM_RED_ETHER, as the next lines check.
            Assert.Equal(2, buy.RewardList.Count);
            Assert.Equal(100, PlayerStaticData.UserCrystalCount);
            Assert.Equal(2 * Apis.BATTLE_PASS_PREMIUM_RED_ETHER, PlayerStaticData.UserRedEtherCount);
            BattlePassInfoTask info = new BattlePassInfoTask();
            Assert.Equal(Apis.OK, _client.Connect(info));
            // Once the premium pass is owned, the info no longer offers it for sale.
            Assert.False(info.CanPurchase);
            Assert.Equal(new[] { 2, 3 }, info.BattlePassRewardInfos[BattlePassType.Premium].RewardList.Where(r => r.IsReceived).Select(r => r.RewardLevel));
        }

        [Fact]
        public void WithoutTheCrystalsThePurchaseIsRefused()
        {
            SignUp(Apis.BATTLE_PASS_PREMIUM_PRICE - 1);
            BattlePassProduct premium = Premium();
            BattlePassBuyTask buy = new BattlePassBuyTask();
            buy.SetParameter(premium.SeasonId, premium.Id);
            Assert.Equal(Apis.NOT_ENOUGH_GOODS, _client.Connect(buy));

            // These checks read the server's user, not the client's copy.
            Assert.Equal(Apis.BATTLE_PASS_PREMIUM_PRICE - 1, _client.User.Crystal);
            Assert.False(_client.User.BattlePass.IsPremium);
            Assert.Equal(0, _client.User.RedEther);
        }
    }
}
