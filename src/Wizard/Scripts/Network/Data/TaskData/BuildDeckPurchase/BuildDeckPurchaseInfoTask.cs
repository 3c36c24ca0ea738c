/*
 * Fetches all prebuilt deck series from the server and rebuilds the shared
 * Wizard.Data.BuildDeckPurchaseInfo from the response. SetParameter sets the add_series_id sent
 * with the request. Parse first lets the base class check the result, and only when it is 1 does
 * it clear the shared series list and refill it. Each response entry is combined with other data:
 * series introductions and card lists come from Wizard.Data.Master, prices and counts come from
 * the response, and owned ticket counts come from PlayerStaticData. Series or products that have
 * no master data are left out.
 */
using System;
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
    public class BuildDeckPurchaseInfoTask : BaseTask
    {
        #region Constructor
        
        public BuildDeckPurchaseInfoTask()
        {
            base.type = ApiType.Type.BuildDeckInfo;
        }

        #endregion
        //--------------------------------------------------------

        #region Public Methods

        public void SetParameter(int add_series_id)
        {
            BuildDeckPurchaseInfoTaskParam param = new BuildDeckPurchaseInfoTaskParam();
            param.add_series_id = add_series_id;
            
            base.Params = param;
        }

        #endregion
        //--------------------------------------------------------

        #region Private Methods

        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            // Any result other than 1 is returned untouched, and the shared list keeps its
            // previous contents.
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            // The list is cleared in place rather than replaced, so anything holding the
            // seriesList reference sees the new data.
            Wizard.Data.BuildDeckPurchaseInfo.seriesList.Clear();

            // シリーズデータを解析
            JsonData seriesDataList = base.ResponseData["data"];
            for (int i = 0; i < seriesDataList.Count; i++)
            {
                int seriesID = seriesDataList[i]["series_id"].ToInt();

                // A series with no master entry is skipped entirely, including its products and
                // its series rewards.
                if (!Wizard.Data.Master.BuildDeckSeriesIdDic.ContainsKey(seriesID))
                {
                    continue;
                }

                // シリーズ情報の作成
                BuildDeckSeriesPurchaseInfo series = new BuildDeckSeriesPurchaseInfo();
                series._seriesId                   = seriesID;
                series._introduction               = Wizard.Data.Master.BuildDeckSeriesIdDic[series._seriesId].Introduction;
                series._isNew                      = seriesDataList[i]["is_new"].ToBoolean();

                // シリーズに含まれるビルド済みデッキ情報を取得
                JsonData productList               = seriesDataList[i]["products"];
                for (int j = 0; j < productList.Count; j++)
                {
                    BuildDeckProductInfo product = new BuildDeckProductInfo();

                    // --------------------------------------------------------
                    // ビルド済みデッキ基本情報
                    // --------------------------------------------------------
                    {
                        // These values are copied from the response as they are. purchase_num_max
                        // and purchase_num_current later feed the product's is_purchased.
                        product.product_id         = productList[j]["product_id"].ToInt();
                        product.leader_id          = productList[j]["leader_id"].ToInt();
                        product.deck_code          = productList[j]["deck_code"].ToString();
                        product.featured_card_id   = productList[j]["featured_card_id"].ToInt();
                        product.purchase_num_max   = productList[j]["purchase_num_max"].ToInt();
                        product.purchase_num_current = productList[j]["purchase_num_current"].ToInt();
                        product.is_first_price     = productList[j]["is_first_price"].ToBoolean();
                    }
                    // --------------------------------------------------------
                    //  販売情報
                    // --------------------------------------------------------
                    {
                        ShopCommonSaleInfo saleInfo = new ShopCommonSaleInfo();
                        {
                            // 名前
                            string productName = productList[j]["product_name"].ToString();
                            saleInfo.name = Wizard.Data.Master.GetBuildDeckProductText(productName);
                            saleInfo.path = productList[j]["product_id"].ToString();

                            // クリスタル
                            if (productList[j].Keys.Contains("price_crystal"))
                            {
                                saleInfo.costCrystal = productList[j]["price_crystal"].ToInt();
                            }

                            // ルピー
                            if (productList[j].Keys.Contains("price_rupy"))
                            {
                                saleInfo.costRupy = productList[j]["price_rupy"].ToInt();
                            }

                            // 交換券
                            if (productList[j].Keys.Contains("price_ticket"))
                            {
                                saleInfo.costTicket = productList[j]["price_ticket"].ToInt();
                            }

                            // 交換券 ID
                            if (productList[j].Keys.Contains("ticket_id"))
                            {
                                saleInfo.costTicketItemId = productList[j]["ticket_id"].ToInt();
                                // The owned ticket count is read once here, at parse time.
                                saleInfo.haveTicketNum    = PlayerStaticData.GetHaveUserGoods(UserGoods.Type.ITEM, saleInfo.costTicketItemId.Value);
                            }

                            // 無料
                            saleInfo.isFree = false;
                            // The product is free only when both the crystal and rupy costs are
                            // set and both are zero or below. For example, crystal 0 and rupy 0
                            // gives free, while a product priced only in tickets stays not free.
                            if (saleInfo.costCrystal != null && saleInfo.costRupy != null)
                            {
                                if (saleInfo.costCrystal <= 0 && saleInfo.costRupy <= 0)
                                {
                                    saleInfo.isFree = true;
                                }
                            }
                        }
                        product.saleInfo = saleInfo;
                    }
                    // --------------------------------------------------------
                    //  含まれる報酬のリスト
                    // --------------------------------------------------------
                    {
                        // Every reward entry is added here, even if the product is dropped below
                        // for lacking a card list.
                        JsonData rewardList = productList[j]["rewards"];
                        for (int k = 0; k < rewardList.Count; k++)
                        {
                            ShopCommonRewardInfo rewardInfo = new ShopCommonRewardInfo();
                            rewardInfo.Type                 = rewardList[k]["reward_type"].ToInt();
                            rewardInfo.UserGoodsId          = rewardList[k]["reward_detail_id"].ToLong();
                            rewardInfo.Num                  = rewardList[k]["reward_number"].ToInt();

                            product.rewardInfoList.Add(rewardInfo);
                        }
                    }
                    // --------------------------------------------------------
                    //  中身のカード
                    // --------------------------------------------------------
                    {
                        // The product is kept only if the master has a card list for its ID.
                        // Otherwise it is built and then discarded, so it never appears in the
                        // series.
                        if (Wizard.Data.Master.BuildDeckCardListDic.ContainsKey(product.product_id))
                        {
                            // The master's card entries are appended one by one to this product's
                            // own card list.
                            for (int k = 0; k < Wizard.Data.Master.BuildDeckCardListDic[product.product_id].Count; k++)
                            {
                                product.cardList.Add(Wizard.Data.Master.BuildDeckCardListDic[product.product_id][k]);
                            }
                            
                            series.productList.Add(product);
                        }
                    }
                    // --------------------------------------------------------
                }
                // --------------------------------------------------------
                //  シリーズの追加報酬
                // --------------------------------------------------------
                {
                    // Series rewards are ordered by purchase: the entry at index j belongs to
                    // purchase j + 1.
                    JsonData seriesRewardList = seriesDataList[i]["series_rewards"];
                    for (int j = 0; j < seriesRewardList.Count; j++)
                    {
                        PurchaseRewardInfo purchaseReward = new PurchaseRewardInfo();
                        JsonData rewards = seriesRewardList[j];
                        // 数回目の購入時
                        string englishText = "Shop_BuildDeckRewardNum_{0}";

                        // For example, index 0 gives the key Shop_BuildDeckRewardNum_1 and index 2
                        // gives Shop_BuildDeckRewardNum_3, and the localized text for that key is
                        // looked up in SystemText.
                        string key = string.Format(englishText, (j + 1).ToString());
                        purchaseReward.PurchaseNthText = Wizard.Data.SystemText.Get(key);

                        for (int k = 0; k < rewards["reward_list"].Count; k++)
                        {
                            ShopCommonRewardInfo rewardInfo = new ShopCommonRewardInfo();
                            rewardInfo.Type = rewards["reward_list"][k]["reward_type"].ToInt();
                            rewardInfo.UserGoodsId = rewards["reward_list"][k]["reward_detail_id"].ToLong();
                            rewardInfo.Num = rewards["reward_list"][k]["reward_number"].ToInt();

                            purchaseReward.RewardInfoList.Add(rewardInfo);
                        }
                        // 受け取り済み
                        purchaseReward.IsGet = seriesRewardList[j]["is_get"].ToBoolean();

                        series.SeriesRewardList.Add(purchaseReward);
                    }
                }

                // シリーズにビルド済みデッキ情報をセットしてグローバルデータに格納
                Wizard.Data.BuildDeckPurchaseInfo.seriesList.Add(series);
            }

            return baseParseResult;
        }

        #endregion
        //--------------------------------------------------------

        #region Public Sub Classes

        public class BuildDeckPurchaseInfoTaskParam : BaseParam
        {
            public int add_series_id;
        }

        #endregion
        //--------------------------------------------------------
    }
}
