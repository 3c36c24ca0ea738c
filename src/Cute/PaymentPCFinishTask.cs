/*
 * Sends the finished PC purchase for one product id and applies the crystal balances the server
 * returns. SetParameter must run before sending so that Params holds the product id. After a
 * successful result with a non-empty data object, Parse records the last purchase count and id,
 * overwrites the user's crystal counts, and refreshes any open screens that show them.
 */
using UnityEngine;
using LitJson;

namespace Cute
{
    /// <summary>購入完了 </summary>
    public class PaymentPCFinishTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PaymentPCFinish;

        public override string Url
        {
            get
            {
                return string.Format ("{0}{1}", CustomPreference.GetApplicationServerURL (), CuteNetworkDefine.ApiUrlList [apiType]);
            }
        }

        /// <summary>商品ID </summary>
        public void SetParameter(string ProductId, string StreamAppID="", string SteamOrderId="")
        {
            PaymentPCFinishParams param = new PaymentPCFinishParams();
            param.product_id = ProductId;

            // Params is what gets posted, so this must be set before the request is sent.
            Params = param;
        }

        protected override int Parse()
        {
            // The base class supplies the result code, so only success needs handling here.
            int resultCode = base.Parse ();
            if(resultCode != (int)Cute.CuteNetworkDefine.ApiResultCode.OK  )
            {
                return resultCode;
            }

            // When data is empty the stored crystal counts keep their old values.
            if(ResponseData["data"].Count > 0 )
            {
                // purchased_times_dataを残しているのは、ポップアップの表示のため。
                if (ResponseData["data"]["purchased_times_data"] != null ) {
                    Wizard.Data.Load.data._userCrystalCount._lastPaymentItemBuyNumber = ResponseData["data"] ["purchased_times_data"] ["number_of_product_purchased"].ToInt();
					// When csv_data_id is absent, _lastPaymentId keeps whatever value it held
					// before.
					if (ResponseData["data"]["purchased_times_data"].Keys.Contains("csv_data_id")) {
						Wizard.Data.Load.data._userCrystalCount._lastPaymentId = ResponseData["data"]["purchased_times_data"]["csv_data_id"].ToString();
					}
                } else {
                    // A missing purchased_times_data resets both fields, so an earlier purchase's
                    // details are not carried over.
                    Wizard.Data.Load.data._userCrystalCount._lastPaymentItemBuyNumber = 0;
                    Wizard.Data.Load.data._userCrystalCount._lastPaymentId = null;
                }



                // The total is the sum of the two balances. For example, 100 free plus 50 charged
                // gives 150.
                Wizard.Data.Load.data._userCrystalCount.total_crystal = ResponseData["data"]["after_free_crystal"].ToInt() + ResponseData["data"]["after_crystal"].ToInt ();
                Wizard.Data.Load.data._userCrystalCount.free_crystal = ResponseData["data"]["after_free_crystal"].ToInt ();
                Wizard.Data.Load.data._userCrystalCount.charge_crystal = ResponseData["data"]["after_crystal"].ToInt ();

                // This call has no null check, unlike the two refreshes below it, which run only
                // when their screens exist.
                MyPageMenu.Instance.UpdateCrystalCount();
                if(Wizard.CreateItemList.GetInstance() != null)
                {
                    Wizard.CreateItemList.GetInstance().UpdateCrystalCount();
                }

                // ガチャ画面のベータカウント更新
                if(GachaUI.GetInstance() != null)
                {
                    GachaUI.GetInstance().UpdateUserItemCount();
                }
            }

            return resultCode;
        }

        /// <summary>課金情報送信 </summary>
        public class PaymentPCFinishParams : PostParams
        {
            /// <summary>商品 </summary>
            public string product_id = "";
        }
    }
}
