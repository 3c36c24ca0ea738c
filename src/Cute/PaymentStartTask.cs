/*
 * Starts a store purchase by sending the SKU's product id, currency and price together with the
 * two alert flags. On a successful result, Parse reads the refund penalty type into
 * NeedRefundWarningType.
 */
using UnityEngine;
using LitJson;

namespace Cute
{
    /// <summary>支払い開始 </summary>
    public class PaymentStartTask : NetworkTask
    {

        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PaymentStart;

        /// <summary><c>true</c> 警告文を表示する必要がある場合 </summary>
        public PaymentBase.RefundWarningType NeedRefundWarningType { get; private set; }

        public override string Url
        {
            get
            {
                return string.Format ("{0}{1}", CustomPreference.GetApplicationServerURL (), CuteNetworkDefine.ApiUrlList [apiType]);
            }
        }

        /// <summary>GooglePlaySKU情報 </summary>
        public void SetParameter(PaymentSkuInfo skuInfo, bool isAlertAgree, bool isAlertActive)
        {
            // The values are set on the nested payment object, not on the top-level parameters.
            PaymentStartCancelParams param = new PaymentStartCancelParams ();
            param.payment.product_id = skuInfo.productId;
            param.payment.currency_code = skuInfo.currencyCode;
            param.payment.price = skuInfo.price;
            // The bools become 1 or 0 for the server.
            param.payment.isalertagree = (isAlertAgree) ? 1 : 0;
            param.payment.isalertactive = (isAlertActive) ? 1 : 0;
            Params = param;
        }

        protected override int Parse()
        {
            int resultCode = base.Parse ();
            if(resultCode != (int)Cute.CuteNetworkDefine.ApiResultCode.OK  )
            {
                return resultCode;
            }

            // Unlike the PC version, there is no check that data is non-empty before this read.
            NeedRefundWarningType = (PaymentBase.RefundWarningType)ResponseData["data"]["refund_penalty_type"].ToInt();

            return resultCode;
        }
    }
}
