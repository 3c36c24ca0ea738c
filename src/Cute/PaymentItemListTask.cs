/*
 * Fetches the purchasable item list from the server and rebuilds the per-product tables held by
 * the PaymentImpl singleton. Parse reads the result code from data_headers itself and returns it
 * on failure without touching the tables. On success it clears every table and then fills them
 * from each entry of the data array. Most tables are keyed by store_product_id, while the
 * purchase-limit and purchase-number tables are keyed by the server id.
 */
using LitJson;

namespace Cute
{
    /// <summary>課金アイテム情報獲得API </summary>
    public class PaymentItemListTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PaymentItemList;

        public override string Url
        {
            get
            {
                // Joins the application server base URL with this API's path from ApiUrlList.
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        protected override int Parse()
        {
            PaymentImpl impl = PaymentImpl.GetInstance();
            // Read straight from the header here instead of through base.Parse.
            resultCode = (int)ResponseData["data_headers"]["result_code"];
            if (resultCode != (int)Cute.CuteNetworkDefine.ApiResultCode.OK)
            {
                return resultCode;
            }

            //課金情報取得
            JsonData list = ResponseData["data"];
            //前の配列を空にする
            impl.ProductIdList.Clear();
            // All tables are cleared first, so a response with an empty data array leaves every
            // table empty.
            impl.IdList.Clear();
            impl.ProductNameList.Clear();
            impl.ProductPriceList.Clear();
            impl.ProductTextList.Clear();
            impl.ProductPurchaseLimitList.Clear();
            impl.ProductPurchaseNumberList.Clear();
            impl.FormatProductPriceList.Clear();
            impl.ProductCsvIdList.Clear();
            impl.ProductImageNameList.Clear();
            impl.ProductIsSpecialShop.Clear();
            impl.ProductCrystalNumberList.Clear();
            impl.ProductCurrentPurchaseCount.Clear();
            impl.ProductPurchaseLimitCount.Clear();
            impl.ProductEndTime.Clear();

            // Entries are added in response order, so ProductIdList and IdList share one index per
            // product.
            for (int i = 0; i < list.Count; ++i)
            {
                JsonData data = list[i];
                string store_product_id = data["store_product_id"].ToString();
                string name = data["name"].ToString();
                string text = data["text"].ToString();
                string price = data["price"].ToString();
                string purchase_limit = data["purchase_limit"].ToString();
                //サーバー上のID→商品登録状況照合に使用、csv_item_id
                string id = data["id"].ToString();
                string image_name = data["image_name"].ToString();
                string end_time = data["end_time"].ToString();
                // Any nonzero value counts as a special-shop product.
                bool special_shop_flag = (data["special_shop_flag"].ToInt() == 0) ? false : true;


                impl.ProductIdList.Add(store_product_id);
                impl.IdList.Add(id);
                impl.ProductNameList.Add(store_product_id, name);
                impl.ProductPriceList.Add(store_product_id, price);
                // Receives the same raw price string as ProductPriceList.
                impl.FormatProductPriceList.Add(store_product_id, price);
                impl.ProductTextList.Add(store_product_id, text);
                impl.ProductPurchaseLimitList.Add(id, purchase_limit);
                // int.Parse throws a FormatException if purchase_limit is not a plain integer
                // string.
                impl.ProductPurchaseLimitCount.Add(store_product_id, int.Parse(purchase_limit));
                impl.ProductImageNameList.Add(store_product_id, image_name);

				// 残りが付与された場合のみ加算
				if (data.Keys.Contains("number_of_product_purchased"))
				{
					// Entries with the key missing or null get no row in either purchase-number
					// table, so these tables can hold fewer entries than ProductIdList.
					if (data["number_of_product_purchased"] != null)
					{
						string purchase_number = data["number_of_product_purchased"].ToString();
						impl.ProductPurchaseNumberList.Add(id, purchase_number);
						impl.ProductCurrentPurchaseCount.Add(store_product_id, int.Parse(purchase_number));
					}
				}

                // Maps each store id back to the server id, which connects the two keying schemes.
                impl.ProductCsvIdList.Add(store_product_id, id);
                impl.ProductIsSpecialShop.Add(store_product_id, special_shop_flag);
                impl.ProductEndTime.Add(store_product_id, end_time);

                //クリスタル情報取得
                if (data.Keys.Contains("charge_crystal_num"))
                {
                    // Only entries that carry charge_crystal_num appear here. With three products
                    // and one lacking the key, this table ends up with two entries.
                    int crystal_num = System.Convert.ToInt32(data["charge_crystal_num"].ToString());
                    impl.ProductCrystalNumberList.Add(store_product_id, crystal_num);
                }

            }
            return resultCode;
        }
    }
}
