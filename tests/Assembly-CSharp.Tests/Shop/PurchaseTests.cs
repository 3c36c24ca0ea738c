using System;
using BrivoRix.Unity3d;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>
    /// A crystal purchase as the shop starts it (UnisdkMgr.Pay): the payment channel lists the
    /// products, the order goes to the payment SDK, and the billing stand-in answers it unpaid.
    /// </summary>
    public sealed class PurchaseTests : IDisposable
    {
        private const string PRODUCT_ID = "crystal_60";

        private readonly ShopClient _client;

        public PurchaseTests()
        {
            _client = new ShopClient(u => { });
            // The payment channel's address, as the sign-up answer gives it.
            ConstProp.UNISDK_QUERY_PRODUCT_URL = "http://" + _client.Server.HostAndPort + GameServer.Server.AppPath + GameServer.Billing.CHARGE_PATH + "query_product";
        }

        public void Dispose()
        {
            SdkU3d.isImportDll = false;
            ConstProp.UNISDK_QUERY_PRODUCT_URL = "";
            _client.Dispose();
        }

        [Fact]
        public void AnUnpaidOrderFailsAndGrantsNothing()
        {
            UnisdkMgr sdk = UnisdkMgr.GetInstance();
            SdkU3d.init();
            bool isListed = false;
            sdk.QueryProduct(() => isListed = true);
            _client.RunUntil(() => isListed);
            Assert.Equal(60, NtOrderInfo.getProduct(PRODUCT_ID).gold);

            bool isFailed = false;
            sdk.payFailListener.Add(new EventDelegate(() => isFailed = true));
            sdk.paySuccessListener.Add(new EventDelegate(() => Assert.Fail("paid")));
            Assert.False(UIManager.GetInstance().isOpenDialog());
            sdk.Pay(PRODUCT_ID);
            _client.RunUntil(() => isFailed);

            // the failure is told; no order is left waiting
            Assert.True(UIManager.GetInstance().isOpenDialog());
            Assert.Equal(UnisdkMgr.GameStatus.LOGIN, sdk.gameStatus);
            Assert.Equal(0, PlayerStaticData.UserCrystalCount);
            Assert.Equal(0, _client.User.Crystal);
        }
    }
}
