/*
 * Starts a PC purchase through a pluggable platform object, which builds the request and reads the
 * platform part of the reply. The constructor always installs PCPlatformDMM. SetParameter hands
 * the request build to the platform. On a successful result with non-empty data, Parse lets the
 * platform read its fields and then sets the refund warning type.
 */
using LitJson;

namespace Cute
{
	/// <summary>PC支払い開始 </summary>
	public class PaymentPCStartTask : NetworkTask
	{
		protected CuteNetworkDefine.ApiType _apiType = CuteNetworkDefine.ApiType.PaymentPCStart;

        /// <summary><c>true</c> 警告文を表示する必要がある場合 </summary>
        public PaymentBase.RefundWarningType NeedRefundWarningType { get; private set; }

        protected PCPlatform _platform;

        /// <summary>PC支払い開始</summary>
        public PaymentPCStartTask()
        {
            // Fixed here, so getPCPlatform always returns the DMM implementation.
            _platform = new PCPlatformDMM();
        }

		public override string Url
		{
			get
			{
				return string.Format ("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList [_apiType]);
			}
		}

        public void SetParameter(string ProductId, bool isAlertAgree, bool isAlertActive)
        {
            // The returned object becomes Params, which is the body that gets sent.
            Params = _platform.SetParameter(ProductId, isAlertAgree, isAlertActive);
        }

        protected override int Parse()
        {
            int resultCode = base.Parse ();
            if(resultCode != (int)Cute.CuteNetworkDefine.ApiResultCode.OK  )
            {
                return resultCode;
            }

            if(ResponseData["data"].Count > 0 )
            {
                _platform.Parse(ResponseData["data"]);
                // Left at its default value when data is empty, because this line runs only inside
                // the Count check.
                NeedRefundWarningType = (PaymentBase.RefundWarningType)ResponseData["data"]["refund_penalty_type"].ToInt();
            }

            return resultCode;
        }

        public PCPlatform getPCPlatform()
        {
            return _platform;
        }
    }

    /// <summary>
    /// Each platform builds the start-request body and reads the platform-specific fields of the
    /// reply.
    /// </summary>
    public abstract class PCPlatform
    {
        public abstract void Parse(JsonData response);
        public abstract PaymentPCStartParams SetParameter(string productId, bool isAlertAgree, bool isAlertActive);
    }

    /// <summary>請求情報 </summary>
    public class PaymentPCStartParams : PostParams
    {
        /// <summary>
        /// Sent as 1 or 0 rather than as a bool.
        /// </summary>
        public int isalertagree; //返金ペナルティ同意フラグ
        public int isalertactive; //課金保留アラート表示状況ＦＲＥＥ
        public string product_id = ""; //商品ＩＤ
        public string price = ""; //商品価格
    }

    public class PCPlatformDMM : PCPlatform
    {
        public int CanUseDMMPoint { get; private set; }

        /// <summary>請求情報 </summary>
        protected PaymentPCStartParams _postParams = new PaymentPCStartParams();

        public override PaymentPCStartParams SetParameter(string productId, bool isAlertAgree, bool isAlertActive)
        {
            _postParams.product_id = productId;
            // The price is looked up by product id, so the PC item list must already be loaded
            // with that id.
            _postParams.price = PaymentPC.GetInstance().ProductPriceList[productId];
            _postParams.dmm_viewer_id = Certification.dmmViewerId;
            _postParams.dmm_onetime_token = Certification.dmmOnetimeToken;
            // Converts the flags to 1 or 0 to match the integer fields.
            _postParams.isalertagree = (isAlertAgree) ? 1 : 0;
            _postParams.isalertactive = (isAlertActive) ? 1 : 0;

            // One instance is reused, so each call overwrites the previous call's values.
            return _postParams;
        }

        public override void Parse(JsonData response)
        {
            // Read only through Parse, which PaymentPCStartTask calls after a successful non-empty
            // reply.
            CanUseDMMPoint = response["can_use_point"].ToInt();
        }
    }
}
