/*
 * Requests sleeve purchase information and rebuilds Data.SleevePurchaseInfo.seriesList from it.
 * Each series in the response's sleeve_list becomes a SleeveSeriesPurchaseInfo. Each of its
 * product_info entries becomes a SleeveProductInfo, which holds a ShopCommonSaleInfo for name and
 * prices and a list of ShopCommonRewardInfo. Series whose id is not in the master
 * SleeveSeriesIdDic are dropped.
 */
using System;
using System.Linq;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;

namespace Wizard {
    public class SleevePurchaseInfoTask : BaseTask {
        public SleevePurchaseInfoTask() {
            this.type = ApiType.Type.SleeveInfo;
        }

        public void SetParameter() {
            var param = new SleeveInfoTaskParam();
            this.Params = param;
        }

        protected override int Parse() {
            int result = base.Parse();
            if(result != 1) {
                return result;
            }

            // The list is cleared before parsing, so each successful call replaces the previous
            // series list rather than appending to it; a failed call returns earlier and keeps the
            // old list.
            Data.SleevePurchaseInfo.seriesList.Clear();
            JsonData sleeveList = this.ResponseData["data"]["sleeve_list"];

            for(int j = 0; j < sleeveList.Count; j++) {
                JsonData data = sleeveList[j];
                int seriesId = (int)data["series_id"];
                bool contains = Data.Master.SleeveSeriesIdDic.ContainsKey(seriesId);
                // A series unknown to the master data is skipped entirely, and none of its
                // products are read.
                if(!contains) {
                    continue;
                }

                var info = new SleeveSeriesPurchaseInfo();

                info.series_id = seriesId;
                // is_new is optional and defaults to false.
                info.IsNew = data.Keys.Contains("is_new") ? data["is_new"].ToBoolean() : false;

                JsonData productInfo = data["product_info"];
                for(int p = 0; p < productInfo.Count; p++) {
                    var productData = new SleeveProductInfo();

                    productData.product_id = (int)productInfo[p]["product_id"];

                    ShopCommonSaleInfo sale = new ShopCommonSaleInfo();

                    // The name field is a text id, which the master data turns into display text.
                    string textId = productInfo[p]["name"] != null ? productInfo[p]["name"].ToString() : string.Empty;
                    sale.name = Data.Master.GetSleeveProductText(textId);

                    // Each price is optional; a missing key leaves that cost null.
                    if(productInfo[p].Keys.Contains("price_crystal")) {
                        sale.costCrystal = new int?((int)productInfo[p]["price_crystal"]);
                    }

                    if(productInfo[p].Keys.Contains("price_rupy")) {
                        sale.costRupy = new int?((int)productInfo[p]["price_rupy"]);
                    }

                    productData.is_purchased = (bool)productInfo[p]["is_purchased_product"];

                    sale.isFree = false;
                    // A product counts as free only when both prices are present and both are zero
                    // or less. For example, crystal 0 and rupy 0 gives isFree true, while crystal
                    // 0 with no rupy price stays false.
                    if(sale.costCrystal != null && sale.costRupy != null &&
                       ((sale.costCrystal.GetValueOrDefault() <= 0) && sale.costCrystal != null &&
                        (sale.costRupy.GetValueOrDefault() <= 0) && sale.costRupy != null)) {
                        sale.isFree = true;
                    }

                    productData.saleInfo = sale;

                    // The list is cleared before filling, so the product's reward list holds
                    // exactly the entries of this response.
                    productData.rewardInfoList.Clear();
                    JsonData jsonData = productInfo[p]["rewards"];
                    for(int k = 0; k < jsonData.Count; k++) {
                        ShopCommonRewardInfo reward = new ShopCommonRewardInfo();
                        reward.Type = jsonData[k]["reward_type"].ToInt();
                        reward.UserGoodsId = jsonData[k]["reward_detail_id"].ToLong();
                        reward.Num = jsonData[k]["reward_number"].ToInt();
                        productData.rewardInfoList.Add(reward);
                    }

                    info.productList.Add(productData);
                }

                Data.SleevePurchaseInfo.seriesList.Add(info);
            }

            return result;
        }

        public class SleeveInfoTaskParam : BaseParam {
            #region Constructors

            public SleeveInfoTaskParam() {
            }


            #endregion Constructors
        }
    }
}
