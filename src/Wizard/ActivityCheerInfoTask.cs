/*
 * Parses the cheer activity response into plain data objects. ActivityCheerInfoTask calls the
 * endpoint registered for its ApiType under the application server URL. On a successful base parse
 * it builds a fresh ActivityCheerInfo from the response's data node and stores it in the static
 * ActivityInfo, replacing any earlier result. ActivityCheerInfo reads the activity header fields
 * and hands each camp's subtree to its own CampInfo. CampInfo turns that camp's product list into
 * ExchangeInfoTask.ExchangeProduct entries.
 */
using System.Collections.Generic;
using Cute;
using LitJson;
using UnityEngine;
using Wizard.Arena;
using Wizard.Scripts.Network.Task;
using cn = ConvertNumber;
using me = MasterExtensions;

namespace Wizard
{
    public class CampInfo
    {
        public string camp_name;
        public int currency_type;
        public int currency_id;
        public string img_name;
        public string img_name_2;
        /// <summary>
        /// ParseData appends to this list, so parsing the same instance twice would hold both sets.
        /// ActivityCheerInfo avoids that by creating a new CampInfo on every parse.
        /// </summary>
        public List<ExchangeInfoTask.ExchangeProduct> product_list = new List<ExchangeInfoTask.ExchangeProduct>();

        public void ParseData(JsonData data)
        {
            camp_name = data["camp_name"].ToString();
            // Currency type and id sit in a nested currency_info object rather than on the camp
            // itself.
            currency_type = data["currency_info"]["currency_type"].ToInt();
            currency_id = data["currency_info"]["currency_id"].ToInt();
            img_name = data["img_name"].ToString();
            img_name_2 = data["img_name_2"].ToString();

            var list = data["product_list"];

            // A missing product_list leaves product_list empty instead of failing.
            if(list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    var d = list[i];

                    ExchangeInfoTask.ExchangeProduct p = new ExchangeInfoTask.ExchangeProduct();

                    p.product_id = d["product_id"].ToInt();
                    p.exchange_id = d["exchange_id"].ToInt();
                    p.product_name = d["product_name"].ToString();
                    p.product_count = d["product_count"].ToInt();
                    p.item_image = d["item_image"].ToString();
                    p.item_icon = d["item_icon"].ToString();
                    p.product_classifier = d["product_classifier"].ToString();
                    p.price = d["price"].ToInt();
                    p.purchase_limit = d["purchase_limit"].ToInt();
                    // discount_price is read only when its text is non-empty; otherwise the
                    // product keeps the ExchangeProduct default for that field.
                    if(!string.IsNullOrEmpty(d["discount_price"].ToString()))
                    {
                        p.discount_price = d["discount_price"].ToInt();
                    }
                    p.discount_start_time = d["discount_start_time"].ToString();
                    p.discount_end_time = d["discount_end_time"].ToString();
                    p.stamp_job_id = d["stamp_job_id"].ToInt();
                    p.user_product_count = d["user_product_count"].ToInt();

                    ExchangeInfoTask.ExchangeProductReward reward = new ExchangeInfoTask.ExchangeProductReward();
                    var rewards = d["rewards"];
                    // Each product gets its own rewards list. After the loop p.rewardType holds
                    // the type of the last reward read, and it keeps its default when rewards is
                    // empty.
                    p.rewards = new List<ExchangeInfoTask.ExchangeProductReward>();
                    for (int j = 0; j < rewards.Count; ++j)
                    {
                        var r = rewards[j];

                        reward.reward_detail_id = r["reward_detail_id"].ToLong();
                        reward.reward_number = r["reward_number"].ToInt();
                        reward.reward_type = r["reward_type"].ToInt();

                        p.rewards.Add(reward);
                        p.rewardType = (UserGoods.Type)reward.reward_type;
                    }
                    product_list.Add(p);
                }
            }
        }
    }

    public class ActivityCheerInfo
    {
        public int activity_id;
        public int activity_type;
        public string info_url; // 	詳細URL
        public string img_name; // 	画像名
        public string img_name_2; // 	画像名
        public string title_1; // 	開催名
        public string title_2; // 	開催名
        public long begin_time; // 	開催開始日時
        public long end_time; // 	開催終了日時
        public CampInfo camp_1_info;
        public CampInfo camp_2_info;

        public long camp_1_all_currency;
        public long camp_2_all_currency;

        public int my_camp; // 自分の陣営ID
        public long my_currency_count; // 	自分の獲得通貨数

        /// <summary>
        /// Reads the header fields straight from the data node, then gives each camp subtree to a
        /// newly created CampInfo, so both camps are rebuilt on every call.
        /// </summary>
        public void ParseData(JsonData data)
        {
            activity_id = data["activity_id"].ToInt();
            activity_type = data["activity_type"].ToInt();
            info_url = data["info_url"].ToString();
            img_name = data["img_name"].ToString();
            img_name_2 = data["img_name_2"].ToString();
            title_1 = data["title_1"].ToString();
            title_2 = data["title_2"].ToString();

            begin_time = data["begin_time"].ToLong();
            end_time = data["end_time"].ToLong();

            camp_1_info = new CampInfo();
            camp_1_info.ParseData(data["camp_1_info"]);

            camp_2_info = new CampInfo();
            camp_2_info.ParseData(data["camp_2_info"]);

            // The per-camp currency totals, the player's own camp and the player's currency count
            // are read from the top level, not from inside the camp objects.
            camp_1_all_currency = data["camp_1_all_currency"].ToLong();
            camp_2_all_currency = data["camp_2_all_currency"].ToLong();

            my_camp = data["my_camp"].ToInt();
            my_currency_count = data["my_currency_count"].ToLong();
        }
    }

    public class ActivityCheerInfoTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.ActivityCheerInfo;

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        protected override int Parse()
        {
            // base.Parse returns 1 on success. Any other code is passed back unchanged, and
            // ActivityInfo keeps its previous value.
            int rv = base.Parse();
            if (rv != 1)
            {
                return rv;
            }

            JsonData data = ResponseData["data"];

            ActivityInfo = new ActivityCheerInfo();
            ActivityInfo.ParseData(data);

            return rv;
        }

        /// <summary>
        /// Shared static slot holding the last successfully parsed activity; readers get null until
        /// the first success.
        /// </summary>
        public static ActivityCheerInfo ActivityInfo;
    }
}
