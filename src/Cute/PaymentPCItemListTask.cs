/*
 * Fetches the PC item list and rebuilds the product tables held by the PaymentPC singleton. Parse
 * returns the header result code on failure without changes. On success it clears its tables and
 * refills them from each entry of data. Unlike the mobile list, purchase_num_current is read from
 * every entry, and no crystal table is filled. The price table filled here is what
 * PaymentPCStartTask later looks up by product id.
 */
using LitJson;

namespace Cute
{
    /// <summary>課金アイテム情報獲得PC用API  </summary>
    public class PaymentPCItemListTask : NetworkTask
    {
		private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PaymentPCItemList;

		public override string Url
		{
			get
			{
				return string.Format ("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList [apiType]);
			}
		}

        protected override int Parse()
        {
			PaymentPC impl = PaymentPC.GetInstance ();
			// Read straight from data_headers instead of through base.Parse.
			resultCode = (int)ResponseData ["data_headers"] ["result_code"];
			if (resultCode != (int)Cute.CuteNetworkDefine.ApiResultCode.OK) {
				return resultCode;
			}

			JsonData list = ResponseData ["data"];
			// Only the tables filled in the loop below are cleared, so an empty data array leaves
			// all of them empty.
			impl.ProductIdList.Clear ();
			impl.IdList.Clear();
			impl.ProductNameList.Clear ();
			impl.ProductPriceList.Clear ();
			impl.ProductTextList.Clear ();
			impl.ProductPurchaseLimitList.Clear ();
			impl.FormatProductPriceList.Clear ();
			impl.ProductCsvIdList.Clear ();
			impl.ProductImageNameList.Clear ();
			impl.ProductIsSpecialShop.Clear ();
			impl.ProductCurrentPurchaseCount.Clear ();
			impl.ProductPurchaseLimitCount.Clear ();
			impl.ProductEndTime.Clear ();

			for (int i = 0; i < list.Count; ++i)
			{
				JsonData data = list [i];
				string store_product_id = data ["store_product_id"].ToString ();
				string name = data ["name"].ToString ();
				string text = data ["text"].ToString ();
				string price = data ["price"].ToString ();
				string purchase_limit = data ["purchase_limit"].ToString ();
				//サーバー上のID→商品登録状況照合に使用、csv_item_id
				string id = data ["id"].ToString ();
				string image_name = data ["image_name"].ToString ();
				string end_time = data ["end_time"].ToString ();
				bool special_shop_flag = (data["special_shop_flag"].ToInt() == 0) ? false : true;
				// Read for every entry, so each product gets a current-purchase count even when
				// the count is zero.
				int purchase_num_current = data ["purchase_num_current"].ToInt ();

				impl.ProductIdList.Add(store_product_id);
				impl.IdList.Add(id);
				impl.ProductNameList.Add(store_product_id, name);
				impl.ProductPriceList.Add(store_product_id, price);
				impl.FormatProductPriceList.Add(store_product_id, price);
				impl.ProductTextList.Add(store_product_id, text);
				impl.ProductPurchaseLimitList.Add(id, purchase_limit);
				impl.ProductCsvIdList.Add(store_product_id, id);
				impl.ProductImageNameList.Add(store_product_id, image_name);
				impl.ProductIsSpecialShop.Add(store_product_id, special_shop_flag);
				impl.ProductCurrentPurchaseCount.Add (store_product_id, purchase_num_current);
				// int.Parse throws a FormatException when purchase_limit is not an integer string.
				impl.ProductPurchaseLimitCount.Add(store_product_id, int.Parse(purchase_limit));
				impl.ProductEndTime.Add (store_product_id, end_time);
			}
            return resultCode;
        }
    }
}
