/*
 * Fetches the share event info and rebuilds Data.NtShareEventInfo from it. After a successful base
 * parse, the shared info is reset. If the reply's data has entries, a NtShareEventInfoDetail is
 * filled with the event times, minimum rank, share counts and a reward list sorted by progress,
 * highest first. SetParameter sends a param with no fields.
 */
using UnityEngine;
using LitJson;
using Cute;
using System.Collections.Generic;
using System;

namespace Wizard
{
    public class NtShareEventInfoTask : BaseTask
    {
        public NtShareEventInfoTask()
        {
            type = ApiType.Type.NtShareEventInfo;
        }

        public void SetParameter()
        {
            NtShareEventInfoTaskParam param = new NtShareEventInfoTaskParam();

            Params = param;
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
                return result_code;

            // The reset runs before the data check. An empty data object therefore leaves the
            // shared info in its reset state instead of still holding the previous event.
            Data.NtShareEventInfo.Initialize();
            var data = ResponseData["data"];
            if(data != null && data.Count > 0)
            {
                NtShareEventInfoDetail detail = new NtShareEventInfoDetail();
                detail.activity_id = data["activity_id"].ToInt();
                detail.begin_time = data["begin_time"].ToString();
                detail.end_time = data["end_time"].ToString();
                detail.min_rank = data["min_rank"].ToInt();
                detail.min_share_time = data["min_share_time"].ToInt();
                detail.my_share_time = data["my_share_time"].ToInt();
                detail.share_time = data["share_time"].ToLong();
                detail.rewardList = new List<NtShareEventReward>();
                var reward_length = data["rewards"].Count;
                for (int i = 0; i < reward_length; i++)
                {
                    var reward_data = data["rewards"][i];

                    NtShareEventReward reward = new NtShareEventReward();
                    reward.level_id = reward_data["level"].ToInt();
                    reward.progress = reward_data["progress"].ToInt();
                    reward.reward_type = reward_data["reward_type"].ToInt();
                    reward.RewardUserGoodsId = reward_data["reward_detail_id"].ToLong();
                    reward.reward_number = reward_data["reward_number"].ToInt();
                    reward.has_got = reward_data["has_got"].ToBoolean();
                    reward.setDisplayReward(reward);
                    detail.rewardList.Add(reward);
                }
                // Sorts in descending order of progress, so rewards at 300, 100 and 200 end up as
                // 300, 200, 100. List.Sort is not stable, so rewards with equal progress may come
                // out in any order.
                detail.rewardList.Sort(delegate (NtShareEventReward x, NtShareEventReward y)
                {
                    if (x.progress > y.progress)
                        return -1;
                    else if (x.progress < y.progress)
                        return 1;
                    else
                        return 0;
                });
                // The detail is assigned only after the list is sorted, so readers of the shared
                // info never see the rewards unsorted.
                Data.NtShareEventInfo.data = detail;
			}
			return result_code;
        }

        public class NtShareEventInfoTaskParam : BaseParam
        {
            public NtShareEventInfoTaskParam()
            {

			}       
        }
    }
}
