/*
 * Reports a completed store purchase to the application server and applies the reply to local
 * state. SetParameter must run first: it checks the SKU and stores the currency, price and order
 * id in Params. Parse then reads the data object and shows a first-purchase popup, a
 * repeat-purchase popup or a Google Play reward message. It records purchase-count details, copies
 * the new crystal totals into Wizard.Data.Load, and refreshes whichever crystal displays exist.
 */
using Wizard;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// 購入商品を完了を通知するタスク.
    /// </summary>
    public partial class PaymentFinishTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PaymentFinish;
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[this.apiType]);
            }
        }

        /// <summary>
        /// パラメータを設定する
        /// </summary>
        /// <param name="purchase">購入情報</param>
        /// <param name="skuInfo">商品情報</param>
        public void SetParameter(PaymentPurchase purchase, PaymentSkuInfo skuInfo)
        {
            // A missing SKU, price or currency code is only logged; the method returns without
            // this call assigning Params.
            if (skuInfo == null || string.IsNullOrEmpty(skuInfo.price) || string.IsNullOrEmpty(skuInfo.currencyCode))
            {
                LocalLog.AccumulateTraceLog("Failed to get skuinfo from StoreAPI(必要なアイテム情報をStoreAPIから取得できていません：skuInfo)");
                return;
            }
            PaymentFinishParams postParams = new PaymentFinishParams();
            postParams.payment.currency_code = skuInfo.currencyCode;
            postParams.payment.price = skuInfo.price;
            // The order id comes from the purchase object, while the price and currency come from
            // the SKU.
            postParams.payment.order_id = purchase.getOrderId();

            Params = postParams;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            // Any base result other than 1 is passed back unchanged, and the reply is left unread.
            if (result != 1)
            {
                return result;
            }

            try
            {
                // An empty data object skips all processing, and the base result is still
                // returned.
                if (ResponseData["data"].Count > 0)
                {
                    PaymentImpl paymentInstance = PaymentImpl.GetInstance();
                    string productName = ResponseData["data"]["product_id"].ToString();
                    // first_time chooses between the first-purchase path (reward message or bonus
                    // popup) and the repeat-purchase popup. Google reward products never get the
                    // repeat-purchase popup.
                    if (ResponseData["data"]["first_time"].ToBoolean())
                    {
                        if (paymentInstance.isGoogleReward(productName))
                        {
                            paymentInstance.StartCoroutine(paymentInstance.paymentUI.GooglePlayPointRewardFinished(ResponseData["data"]["google_reward_get_message"].ToString()));

                            Wizard.Data.MyPage.data.unread_mail_count = ResponseData["data"]["unread_present_count"].ToInt();
                            MyPageMenu.Instance.HomeMenu.SetUnreadGiftCount(Wizard.Data.MyPage.data.unread_mail_count);
                        }
                        else
                        {
                            // The bonus is the total crystal gain across both balances, e.g.
                            // after_free 100 + after 50 - before 40 - before_free 60 = 50.
                            int bonusCount = ResponseData["data"]["after_free_crystal"].ToInt() +
                            ResponseData["data"]["after_crystal"].ToInt() -
                            ResponseData["data"]["before_crystal"].ToInt() -
                            ResponseData["data"]["before_free_crystal"].ToInt();

                            // The popup also receives the new combined balance, which is 150 in
                            // that example.
                            int totalChargeCrystal = ResponseData["data"]["after_free_crystal"].ToInt() + ResponseData["data"]["after_crystal"].ToInt();

                            double price = 0;
                            double.TryParse(paymentInstance.ProductPriceList[productName], out price);
                            paymentInstance.TryToShowBuyResultPopUp(bonusCount, totalChargeCrystal);
                        }
                    }
                    else
                    {
                        if (!paymentInstance.isGoogleReward(productName))
                        {
                            paymentInstance.TryToShowBuyResultPopUpSecond();
                        }
                    }
                    // Without purchased_times_data, both the purchase count and the last payment
                    // id are reset, so values from an earlier purchase are not kept.
                    if (ResponseData["data"].Keys.Contains("purchased_times_data") && ResponseData["data"]["purchased_times_data"] != null)
                    {
                        Wizard.Data.Load.data._userCrystalCount._lastPaymentItemBuyNumber = ResponseData["data"]["purchased_times_data"]["number_of_product_purchased"].ToInt();
                        // csv_data_id is optional; when it is absent, the previous _lastPaymentId
                        // stays.
                        if (ResponseData["data"]["purchased_times_data"].Keys.Contains("csv_data_id"))
                        {
                            Wizard.Data.Load.data._userCrystalCount._lastPaymentId = ResponseData["data"]["purchased_times_data"]["csv_data_id"].ToString();
                        }
                    }
                    else
                    {
                        Wizard.Data.Load.data._userCrystalCount._lastPaymentItemBuyNumber = 0;
                        Wizard.Data.Load.data._userCrystalCount._lastPaymentId = null;
                    }

                    // グーグルポイント付与時は以下処理を通さない
                    if (!paymentInstance.isGoogleReward(productName))
                    {
                        // The totals are taken straight from the server's after values rather than
                        // adjusted locally. Each screen below is refreshed only if its instance
                        // currently exists.
                        Wizard.Data.Load.data._userCrystalCount.total_crystal = ResponseData["data"]["after_free_crystal"].ToInt() + ResponseData["data"]["after_crystal"].ToInt();
                        Wizard.Data.Load.data._userCrystalCount.free_crystal = ResponseData["data"]["after_free_crystal"].ToInt();
                        Wizard.Data.Load.data._userCrystalCount.charge_crystal = ResponseData["data"]["after_crystal"].ToInt();
                        if (MyPageMenu.Instance != null)
                        {
                            MyPageMenu.Instance.UpdateCrystalCount();
                        }
                        if (CreateItemList.GetInstance() != null)
                        {
                            CreateItemList.GetInstance().UpdateCrystalCount();
                        }
                        if (GachaUI.GetInstance() != null)
                        {
                            GachaUI.GetInstance().UpdateUserItemCount();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception while applying the reply is logged here and swallowed, so Parse
                // still returns the base result.
                LocalLog.AccumulateTraceLog("PaymentFinish is called at irregular scene :" + e);
            }

            return result;
        }
    }
}
