/*
 * Loads the exchange shop state into the shared LoadDetail cache: exchange series, products
 * grouped by exchange id, the user's per-product counts and currency counts. The Url joins the
 * application server address with the ExchangeInfo path. On success Parse first replaces all four
 * collections with empty ones, then fills each from its JSON object, skipping any that is null or
 * empty. The nested classes define the cached shapes. ExchangeBuyTask reuses ExchangeProductReward
 * and writes into the same _exchangeCurrency dictionary.
 */
using System.Collections.Generic;
using Cute;
using LitJson;
using Wizard;

public class ExchangeInfoTask : NetworkTask {

    public override string Url { get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[this.apiType]); } }

    protected override int Parse()
    {
        int result = base.Parse();

        // On failure the cache keeps the previous response, because the reset below runs only
        // after success.
        if (result != AppDefine.CuteApiResutlCodeSuccess)
		{
            return result;
		}

        LoadDetail loadData = Data.Load.data;

        // Resetting before parsing means a section missing from the response leaves an empty
        // collection, not old data.
        loadData._exchangeProducts = new Dictionary<int, List<ExchangeProduct>>();
        loadData._exchangeSeries = new List<ExchangeSeries>();
        loadData._exchangeCurrency = new Dictionary<long, int>();
        loadData._exchangeOwnReward = new Dictionary<long, int>();

        JsonData data = ResponseData["data"];

        JsonData jsonExchangeList = data["exchange_list"];
        if (jsonExchangeList != null && jsonExchangeList.Count > 0)
        {
            // The object keys are not used here; exchange_id comes from each entry's own field.
            foreach (var key in jsonExchangeList.Keys) // exchange_id
            {
                JsonData jsonExchange = jsonExchangeList[key];

                ExchangeSeries exchange = new ExchangeSeries();
				exchange.exchange_id = jsonExchange["exchange_id"].ToInt();
                exchange.sort_id = jsonExchange["sort_id"].ToInt();
				exchange.currency_type = jsonExchange["currency_type"].ToInt();
				exchange.currency_id = jsonExchange["currency_id"].ToInt();
                exchange.start_time = jsonExchange["start_time"].ToString();
                exchange.end_time = jsonExchange["end_time"].ToString();
                // button_type and target_card_set are optional and stay 0 when absent.
                if (jsonExchange.Keys.Contains("button_type"))
                {
                    exchange.button_type = jsonExchange["button_type"].ToInt();
                }
                if (jsonExchange.Keys.Contains("target_card_set"))
                {
                    exchange.target_card_set = jsonExchange["target_card_set"].ToInt();
                }
                loadData._exchangeSeries.Add(exchange);
            }
        }

        JsonData jsonProducts = data["exchange_product_list"];
        if (jsonProducts != null && jsonProducts.Count > 0)
        {
            foreach (var key in jsonProducts.Keys) // exchange_id
            {
                // Here the key does matter: products are grouped by the object key parsed as an
                // int, so it must be a numeric string, and the product's own exchange_id field
                // does not choose the group.
                int exchangeId = int.Parse(key);

                if (!loadData._exchangeProducts.ContainsKey(exchangeId)) // exchange_id
                {
                    loadData._exchangeProducts.Add(exchangeId, new List<ExchangeProduct>());
                }

                JsonData jsonProduct = jsonProducts[key];

                for (int j = 0; j < jsonProduct.Count; j++)
                {
                    JsonData jsonProductAtIndex = jsonProduct[j];

                    ExchangeProduct product = new ExchangeProduct();
                    product.product_id = jsonProductAtIndex["product_id"].ToInt();
                    product.exchange_id = jsonProductAtIndex["exchange_id"].ToInt();
                    product.product_name = jsonProductAtIndex["product_name"].ToString();
                    product.product_count = jsonProductAtIndex["product_count"].ToInt();
                    product.item_image = jsonProductAtIndex["item_image"].ToString();
                    product.item_icon = jsonProductAtIndex["item_icon"].ToString();
                    product.product_classifier = jsonProductAtIndex["product_classifier"].ToString();
                    product.price = jsonProductAtIndex["price"].ToInt();
                    product.purchase_limit = jsonProductAtIndex["purchase_limit"].ToInt();
                    // dialog_info keeps its empty default unless the key exists with a non-empty
                    // value.
                    if (jsonProductAtIndex.Keys.Contains("dialog_info") &&
                        !string.IsNullOrEmpty(jsonProductAtIndex["dialog_info"].ToString()))
                    {
                        product.dialog_info = jsonProductAtIndex["dialog_info"].ToString();
                    }

                    product.is_month_card = jsonProductAtIndex["is_month_card"].ToInt() == 1;

                    // An empty discount_price string leaves the field at 0; otherwise it is read
                    // as an int.
                    if (!string.IsNullOrEmpty(jsonProductAtIndex["discount_price"].ToString()))
                    {
                        product.discount_price = jsonProductAtIndex["discount_price"].ToInt();
                    }
                    product.discount_start_time = jsonProductAtIndex["discount_start_time"].ToString();
                    product.discount_end_time = jsonProductAtIndex["discount_end_time"].ToString();

                    product.stamp_job_id = jsonProductAtIndex["stamp_job_id"].ToInt();

                    // 交換アイテム上限値
                    product.total_limit = jsonProductAtIndex["total_limit"].ToInt();
                    // サーバ申請数
                    product.product_server_total_count = jsonProductAtIndex["product_server_total_count"].ToInt();
                    // 上限タイプ
                    product.limit_type = jsonProductAtIndex["limit_type"].ToInt();
                    // ユーザー上限値
                    product.user_trigger_limit = jsonProductAtIndex["user_trigger_limit"].ToInt();

                    JsonData jsonRewards = jsonProductAtIndex["rewards"];
                    // rewards is always a list, empty when the product has none; item_type and
                    // is_usable are not read here and keep their defaults.
                    product.rewards = new List<ExchangeProductReward>();
                    for (int rewCnt = 0; rewCnt < jsonRewards.Count; rewCnt++)
                    {
                        ExchangeProductReward reward = new ExchangeProductReward();
                        JsonData jsonReward = jsonRewards[rewCnt];
                        reward.reward_detail_id = jsonReward["reward_detail_id"].ToLong();
                        reward.reward_number = jsonReward["reward_number"].ToInt();
                        reward.reward_type = jsonReward["reward_type"].ToInt();

                        product.rewards.Add(reward);
                    }

                    loadData._exchangeProducts[exchangeId].Add(product);
                }
            }
        }

        JsonData jsonOwnRewards = data["user_product_count"];
        if (jsonOwnRewards != null && jsonOwnRewards.Count > 0)
        {
            foreach (var key in jsonOwnRewards.Keys)
            {
                JsonData jsonOwnReward = jsonOwnRewards[key];

				// Keys of user_product_count are numeric ids parsed as long, and each value is a
				// plain count.
				long rewardId = long.Parse(key);
                int number =  jsonOwnReward.ToInt();
                loadData._exchangeOwnReward.Add(rewardId, number);
            }
        }
        JsonData jsonOwnCurrencies = data["user_currency_count"];
        if (jsonOwnCurrencies != null && jsonOwnCurrencies.Count > 0)
        {
            foreach (var key in jsonOwnCurrencies.Keys)
            {
                JsonData jsonOwnCurrency = jsonOwnCurrencies[key];

                // Currency ids are parsed as int and widened to the long key of _exchangeCurrency,
                // the same dictionary ExchangeBuyTask updates for lottery tickets.
                int currencyId = int.Parse(key);
                int number = jsonOwnCurrency.ToInt();
                loadData._exchangeCurrency.Add(currencyId, number);
            }
        }

        return result;
    }

    #region exchange data

    /// <summary>
    /// start_time and end_time are kept as the raw response strings; no conversion happens here.
    /// </summary>
    public class ExchangeSeries
    {
        public int exchange_id;
        public int sort_id;
        public int currency_type;
        public int currency_id;
        public string start_time;
        public string end_time;

        public int button_type;
		public int target_card_set;
    }

    public class ExchangeProduct
    {
        public int product_id;
        public int exchange_id;
        public string product_name;
        public int product_count;
        public int price;
        public int purchase_limit;
        public int discount_price;
        public string item_image;
        public string item_icon;
        public string product_classifier;
        public string discount_start_time;
        public string discount_end_time;
        public int stamp_job_id;
        // 交換アイテム上限値
        public int total_limit;
        // サーバ申請数
        public int product_server_total_count;

        public List<ExchangeProductReward> rewards;
        public UserGoods.Type rewardType;

        public int user_product_count;

        /// <summary>
        /// 限定上限タイプ
        /// </summary>
        public int limit_type;
        /// <summary>
        /// 限定上限
        /// </summary>
        public int user_trigger_limit;
        /// <summary>月購入の商品か</summary>
        public bool is_month_card;

        /// <summary>
        /// Any stamp_job_id of 0 or above marks an emotion product and -2 marks a currency product,
        /// so -1 is neither.
        /// </summary>
        public bool IsEmotionProduct()
        {
            return this.stamp_job_id >= 0;
        }

        public bool IsCurrencyProduct()
        {
            return this.stamp_job_id == -2;
        }

        /// <summary>
        /// Defaults to an empty string, so readers get an empty string rather than null when the
        /// response has no dialog text.
        /// </summary>
        public string dialog_info = "";
    }

    /// <summary>
    /// Filled from two responses: ExchangeInfoTask sets type, detail id and number, while
    /// ExchangeBuyTask also sets item_type and is_usable.
    /// </summary>
    public class ExchangeProductReward
    {
        public int reward_type;
        public long reward_detail_id;
        public int reward_number;
        public int item_type;
        public bool is_usable;
    }

    #endregion

    private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.ExchangeInfo;
}
