/*
 * Builds the payment-cancel request. Url joins the application server address with the path listed
 * for the PaymentCancel API type. SetParameter copies the product id, currency and price from the
 * SKU, plus an error message, into Params. Parse defers entirely to the base.
 */
namespace Cute
{
    /// <summary>
    /// 購入状態障害時、購入状態キャンセル通知を行うタスク
    /// </summary>
    public class PaymentCancelTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PaymentCancel;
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
        /// <param name="skuInfo">商品情報</param>
        /// <param name="errorMessage">エラーメッセージ</param>
        public void SetParameter(PaymentSkuInfo skuInfo, string errorMessage)
        {
            // The error message travels in its own error object beside the payment fields. The two
            // alert flags of Payment are not set here.
            PaymentStartCancelParams postParams = new PaymentStartCancelParams();
            postParams.payment.product_id = skuInfo.productId;
            postParams.payment.currency_code = skuInfo.currencyCode;
            postParams.payment.price = skuInfo.price;
            postParams.error.message = errorMessage;
            Params = postParams;
        }

        protected override int Parse()
        {
            return base.Parse();
        }
    }
}
