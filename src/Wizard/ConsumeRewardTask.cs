/*
 * Fetches the current consume-reward activity and turns it into a ConsumeInfo that lists its
 * reward tiers. Parse returns early on any result other than 1. Otherwise a non-empty data object
 * fills consumeInfo, and an empty one sets it to null, so callers check consumeInfo for null to
 * tell whether an activity is running. Tiers are keyed by the consumption count they require,
 * sorted in ascending order, and used to work out the next target count.
 */
using System.Collections.Generic;
using System.Linq;
using Cute;
using static Cute.Toolbox;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using UnityEngine;
using Wizard.NEWSTAGE.UI;
using Wizard.Scripts.NEWSTAGE;

namespace Wizard
{
    public class ConsumeRewardTask : NetworkTask
    {
        public class ConsumeInfo
        {
            public int activity_id;
            public long begin_time;
            public long end_time;
            public string info_url;
            public int current_count;
            public int next_count;
            /// <summary>
            /// Maps each required consumption count to that tier's rewards, image and receive
            /// status.
            /// </summary>
            public Dictionary<int, PurchaseRewardTask.PurchaseDetail.rewardInfo> rewardDic = new Dictionary<int, PurchaseRewardTask.PurchaseDetail.rewardInfo>();
        }

        /// <summary>
        /// Null until a successful Parse finds an activity, and set back to null when the data
        /// object is empty.
        /// </summary>
        public ConsumeInfo consumeInfo;

        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.ConsumeReward;

        public ConsumeRewardTask()
        {
            this.consumeInfo = null;
        }

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[this.apiType]);
            }
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != 1)
            {
                return ret;
            }

            JsonData activity = ResponseData["data"];

            // Count is zero for an empty data object, which takes the else branch and clears
            // consumeInfo.
            if (activity.Count > 0)
            {
                consumeInfo = new ConsumeInfo();
                consumeInfo.activity_id = activity["activity_id"].ToInt();
                consumeInfo.begin_time = activity["begin_time"].ToLong();
                consumeInfo.end_time = activity["end_time"].ToLong();
                consumeInfo.info_url = activity["info_url"].ToString();
                consumeInfo.current_count = activity["current_count"].ToInt();

                JsonData purchase_reward_list = activity["consume_reward_list"];
                // With no tiers, rewardDic stays empty and next_count keeps its default of 0.
                if (purchase_reward_list.Count > 0)
                {
                    foreach (string key in purchase_reward_list.Keys)
                    {
                        // Keys are decimal strings; int.Parse throws FormatException on a
                        // non-numeric key, and keys that parse to the same number keep only the
                        // first tier.
                        int purchase_count = int.Parse(key);
                        if (!consumeInfo.rewardDic.ContainsKey(purchase_count))
                        {
                            List<Reward> rewardInfos = new List<Reward>();
                            JsonData reward = purchase_reward_list[key];

                            JsonData rewards = reward["reward"];
                            for (int i = 0; i < rewards.Count; i++)
                            {
                                Reward rewardInfo = new Reward(rewards[i]);
                                rewardInfos.Add(rewardInfo);
                            }

                            PurchaseRewardTask.PurchaseDetail.rewardInfo info = new PurchaseRewardTask.PurchaseDetail.rewardInfo();
                            info.receive_status = reward["receive_status"].ToInt();
                            info.rewardList = rewardInfos;
                            info.reward_img = reward["reward_img"].ToString();

                            consumeInfo.rewardDic.Add(purchase_count, info);
                        }
                    }

                    // The dictionary is rebuilt from an ascending OrderBy so that the loop below
                    // visits the thresholds from smallest to largest.
                    consumeInfo.rewardDic = consumeInfo.rewardDic.OrderBy(pair => pair.Key)
                                                                .ToDictionary(pair => pair.Key, pair => pair.Value);

                    // next_count becomes the first threshold above current_count, or the largest
                    // threshold once all are reached. With tiers 10, 30, 50 and current 30 it ends
                    // at 50; with current 60 it ends at 50 as the last assigned key.
                    foreach (int curReceiveCount in consumeInfo.rewardDic.Keys)
                    {
                        if (consumeInfo.current_count < curReceiveCount)
                        {
                            consumeInfo.next_count = curReceiveCount;
                            break;
                        }
                        consumeInfo.next_count = curReceiveCount;
                    }
                }
            }
            else
            {
                this.consumeInfo = null;
            }
            return ret;
        }
    }
}
