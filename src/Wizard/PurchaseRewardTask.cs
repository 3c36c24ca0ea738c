/*
 * Fetches purchase bonus information and, on success, rebuilds the static
 * `PurchaseRewardTask.DetailData` from it. `DetailData` holds the first-purchase flag and rewards,
 * a per-product entry with optional activity limits and extra rewards, the special products, and
 * an optional accumulated-purchase activity with reward tiers. Two further tasks fetch
 * configuration JSON through the raw web-request callback into static `info` fields. They swallow
 * parse errors without calling any callback.
 */
using System;
using System.Collections.Generic;
using BrivoRix.Unity3d;
using LitJson;
using Cute;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using Wizard.Scripts.CuteExtra;

namespace Wizard
{
    public class PurchaseRewardTask : NetworkTask
    {
        const CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PurchaseReward;

        public PurchaseRewardTask()
        {
        }
        
        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// 解析结果
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != NetworkTask.RESULT_CODE_SUCCESS)
            {
                return result_code;
            }

            //数据
            JsonData data = ResponseData["data"];

            // A new object is built on every successful parse, so the dictionaries start empty. A
            // failed result keeps the previous `DetailData`.
            DetailData = new PurchaseDetail();

            // `is_first_purchase` is cast straight from JSON, so it must be an integer. The goods
            // fields below go through `int.Parse` on `ToString`, so numeric strings also work
            // there.
            DetailData.is_first_purchase = (int)data["is_first_purchase"] == 1 ? true : false;

            if(data.Keys.Contains("first_purchase_reward"))
            {
                JsonData jd = data["first_purchase_reward"];
                for (int i = 0; i < jd.Count; i++)
                {
                    Scripts.Network.Data.TaskData.Arena.Reward reward = new Scripts.Network.Data.TaskData.Arena.Reward(jd[i]);
                    DetailData.firstRewardGiftList.Add(reward);
                }
            }

            JsonData goods_info = data["goods_info"];
            // Each key of `goods_info` is a product id, and it keys both dictionaries below.
            foreach(string product in goods_info.Keys)
            {
                JsonData good = goods_info[product];
                PurchaseDetail.goods_info info = new PurchaseDetail.goods_info();
                info.crystal_num = int.Parse(good["crystal_num"].ToString());
                info.purchase_reward = int.Parse(good["purchase_reward"].ToString());
                info.purchase_reward_repeat = int.Parse(good["purchase_reward_repeat"].ToString());
                info.is_special = int.Parse(good["is_special"].ToString()) == 1 ? true : false;
                info.is_ns = int.Parse(good["is_ns"].ToString()) == 1 ? true : false;
                // `ever_bought` is optional and stays false when absent.
                if(good.Keys.Contains("ever_bought"))
                {
                    info.ever_bought = int.Parse(good["ever_bought"].ToString()) == 1 ? true : false;
                }
                // Always created, so products without any reward data get an empty list rather
                // than null.
                info.reward = new List<Scripts.Network.Data.TaskData.Arena.Reward>();
                if(good.Keys.Contains("purchase_activity"))
                {
                    JsonData acitvie = good["purchase_activity"];
                    info.times_limit = acitvie["times_limit"].ToInt();
                    info.current_times = acitvie["current_times"].ToInt();
                    if (acitvie.Keys.Contains("end_timestamp"))
                    {
                        // The server time is copied only when an end timestamp exists; otherwise
                        // both stay 0.
                        long serverTime = ResponseData["data_headers"]["servertime"].ToLong();
                        info.serverTime = serverTime;
                        info.end_timestamp = acitvie["end_timestamp"].ToLong();
                    }
                    JsonData reward = acitvie["reward"];
                    for (int i = 0; i < reward.Count; i++)
                    {
                        Scripts.Network.Data.TaskData.Arena.Reward re = new Scripts.Network.Data.TaskData.Arena.Reward(reward[i]);
                        info.reward.Add(re);
                    }
                }
                else
                {
                    // Products without an activity get zero limits and times, so the
                    // special-product test below never selects them.
                    info.times_limit = 0;
                    info.current_times = 0;
                    info.serverTime = 0;
                    info.end_timestamp = 0;
                }
                if (good.Keys.Contains("ns_purchase_rewards"))
                {
                    // These rewards are appended to the same list after any activity rewards.
                    JsonData nsReward = good["ns_purchase_rewards"];
                    for (int i = 0; i < nsReward.Count; i++)
                    {
                        Scripts.Network.Data.TaskData.Arena.Reward re = new Scripts.Network.Data.TaskData.Arena.Reward(nsReward[i]);
                        info.reward.Add(re);
                    }
                }
                if (DetailData.goodsInfoDic.ContainsKey(product))
                {
                    DetailData.goodsInfoDic[product] = info;
                }
                else
                {
                    DetailData.goodsInfoDic.Add(product, info);
                }

                if (DetailData.specialGoodsInfoDic.ContainsKey(product))
                {
                    DetailData.specialGoodsInfoDic[product] = info;
                }
                else if(info.is_special)
                {
                    DetailData.specialGoodsInfoDic.Add(product, info);
                    // A special product is picked only while time remains and uses remain. For
                    // example, end 2000 against server time 1500 with limit 3 and current 1 gives
                    // 500 and 2, both positive, so it is picked. Each qualifying product
                    // overwrites the id, so the last one wins.
                    if (info.end_timestamp - info.serverTime > 0 &&
                        info.times_limit - info.current_times > 0)
                    {
                        DetailData.SpecialProductId = product;
                    }
                }
            }

            // When this block is absent, `purchaseActivityInfo` is set to null rather than kept
            // from an earlier parse.
            if (data.Keys.Contains("purchase_activity_accumulate"))
            {
                JsonData activity_accumulate = data["purchase_activity_accumulate"];
                PurchaseDetail.purchase_activity_accumulate activity = new PurchaseDetail.purchase_activity_accumulate();
                activity.activity_id = activity_accumulate["activity_id"].ToInt();
                activity.begin_time = activity_accumulate["begin_time"].ToLong();
                activity.end_time = activity_accumulate["end_time"].ToLong();
                // The null-conditional call leaves `info_url` null when the field is a JSON null.
                activity.info_url = activity_accumulate["info_url"]?.ToString();
                int current_count = activity_accumulate["current_count"].ToInt();
                activity.current_count = current_count;
                activity.purchase_reward_list = new Dictionary<int, PurchaseDetail.rewardInfo>();
                JsonData purchase_reward_list = activity_accumulate["purchase_reward_list"];
                int maxRec = 0;
                int nextRec = 0;
                // A missing, JSON-null or empty tier list leaves both trackers at 0, so
                // `accumulate_count` ends up 0.
                if (purchase_reward_list != null && purchase_reward_list.ToString() != "null" && purchase_reward_list.Count > 0)
                {
                    foreach(string rec in purchase_reward_list.Keys)
                    {
                        // Tier keys are purchase thresholds written as strings; a non-numeric key
                        // throws.
                        int validRecord = int.Parse(rec);
                        if(validRecord > maxRec)
                        {
                            maxRec = validRecord;
                        }
                        // `nextRec` keeps the first key, in the order `Keys` yields them, that
                        // exceeds `current_count`. With keys 1, 3, 5 and count 3 it becomes 5.
                        // `maxRec` tracks the largest key.
                        if(validRecord > current_count && nextRec == 0)
                        {
                            nextRec = validRecord;
                        }
                        if(!activity.purchase_reward_list.ContainsKey(validRecord))
                        {
                            List<Scripts.Network.Data.TaskData.Arena.Reward> reward = new List<Scripts.Network.Data.TaskData.Arena.Reward>();
                            JsonData jsonData = purchase_reward_list[rec];
                            JsonData reward_jd = jsonData["reward"];
                            for (int i = 0; i < reward_jd.Count; i++)
                            {
                                Scripts.Network.Data.TaskData.Arena.Reward re = new Scripts.Network.Data.TaskData.Arena.Reward(reward_jd[i]);
                                reward.Add(re);
                            }
                            PurchaseDetail.rewardInfo singleReward = new PurchaseDetail.rewardInfo();
                            singleReward.rewardList = reward;
                            singleReward.receive_status = jsonData["receive_status"].ToInt();
                            if (jsonData.Keys.Contains("reward_img"))
                            {
                                singleReward.reward_img = jsonData["reward_img"].ToString();
                                // A literal "null" text becomes an empty string; an absent
                                // `reward_img` key leaves the field null.
                                if(singleReward.reward_img == "null")
                                {
                                    singleReward.reward_img = "";
                                }
                            }
                            activity.purchase_reward_list.Add(validRecord, singleReward);
                        }
                    }
                }
                // Shows the next unreached tier, or the highest tier once all are reached. With
                // keys 1, 3, 5 and count 6, `nextRec` stays 0 and the count becomes 5.
                if (nextRec > 0)
                {
                    activity.accumulate_count = nextRec;
                }
                else
                {
                    activity.accumulate_count = maxRec;
                }
                DetailData.purchaseActivityInfo = activity;
            }
            else
            {
                DetailData.purchaseActivityInfo = null;
            }

            return result_code;
        }

        private void Log(string msg)
        {
        }

        /// <summary>
        /// Static, so every reader sees the result of the most recent successful parse by any
        /// instance.
        /// </summary>
        static public PurchaseDetail DetailData;

        public class PurchaseDetail
        {
            public bool is_first_purchase;

            public List<Scripts.Network.Data.TaskData.Arena.Reward> firstRewardGiftList = new List<Scripts.Network.Data.TaskData.Arena.Reward>();

            public Dictionary<string, goods_info> goodsInfoDic = new Dictionary<string, goods_info>();

            public Dictionary<string, goods_info> specialGoodsInfoDic = new Dictionary<string, goods_info>();

            public purchase_activity_accumulate purchaseActivityInfo = null;

            public string SpecialProductId = "";

            public class goods_info
            {
                public int crystal_num;
                public int purchase_reward;
                public int purchase_reward_repeat;
                public bool ever_bought;
                public int times_limit;
                public int current_times;
                public List<Scripts.Network.Data.TaskData.Arena.Reward> reward;
                public long serverTime;
                public long end_timestamp;
                public bool is_special;
                public bool is_ns;
            }

            public class purchase_activity_accumulate
            {
                public int activity_id;
                public long begin_time;
                public long end_time;
                public string info_url;
                public int accumulate_count;
                public int current_count;
                public Dictionary<int, rewardInfo> purchase_reward_list = new Dictionary<int, rewardInfo>();
            }

            public class rewardInfo
            {
                public List<Scripts.Network.Data.TaskData.Arena.Reward> rewardList;
                public int receive_status;
                public string reward_img;
            }
        }
    }
    //cache config list
    public class LocalCacheConfigTask : NetworkTask
    {
        /// <summary>
        /// Static and replaced only when parsing succeeds; a failed fetch keeps the previous value.
        /// </summary>
        public static LocalCacheConfigInfo info;
        public LocalCacheConfigTask() : base()
        {
            CallbackOnUnityWebRequestDone = ParseCacheConfigList;
            // Requested with GET from the version-specific manifest path.
            IsUseGetMethod = true;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                return CustomPreference.GetVersionUrlPath() + "manifest/resourceCacheConfig";
            }
        }

        public void ParseCacheConfigList(UnityEngine.Networking.UnityWebRequest www)
        {
            string jsonstr = www.downloadHandler.text;

            try
            {
                // Any exception while parsing is swallowed, and then neither the success nor the
                // failure callback runs.
                info = LocalCacheConfigInfo.FromJsonData(JsonMapper.ToObject(jsonstr));

                CallbackOnSuccess.Call(ResultCode.Success);
            }
            catch (System.Exception)
            {
                return;
            }
        }
    }
    //login config list
    public class LoginRejectConfigTask : NetworkTask
    {
        public static LoginRejectConfigInfo info;
        public LoginRejectConfigTask() : base()
        {
            // Unlike `LocalCacheConfigTask`, this task does not set `IsUseGetMethod`.
            CallbackOnUnityWebRequestDone = ParseServerList;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                // A fixed URL rather than one built from `CustomPreference`.
                return "https://patch-server.example/patch_list/Chs/cbt/loginRejectConfig";
            }
        }

        public void ParseServerList(UnityEngine.Networking.UnityWebRequest www)
        {
            string jsonstr = www.downloadHandler.text;

            try
            {
                // As with the cache config, a parse error returns silently, leaving `info`
                // unchanged and no callback invoked.
                info = LoginRejectConfigInfo.FromJsonData(JsonMapper.ToObject(jsonstr));

                CallbackOnSuccess.Call(ResultCode.Success);
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
