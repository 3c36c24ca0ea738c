/*
 * Claims one level of a share-event reward and rebuilds the cached share-event info from the
 * response. SetParameter both sends the activity id and level and keeps copies of them in the get_
 * fields. Parse uses those copies to pick which returned rewards were just granted. Parse resets
 * NtShareEventInfo, fills a new detail with the rewards sorted by progress in descending order,
 * and then hands the granted rewards to PlayerStaticData.
 */
using System.Collections.Generic;
using Cute;
using LitJson;

namespace Wizard
{
	public class NtShareEventReceiveRewardTask : BaseTask
	{
		public class NtShareEventReceiveRewardTaskParam : BaseParam
		{
			public int activity_id;

			public int level;
		}

		/// <summary>
		/// Copies of the requested activity and level, used in Parse to match the reward entry that
		/// this claim granted.
		/// </summary>
		public int get_activity_id;

		public int get_level;

		public NtShareEventReceiveRewardTask()
		{
			base.type = ApiType.Type.NtShareEventReceiveReward;
		}

		public void SetParameter(int t_activity_id, int t_level)
		{
			NtShareEventReceiveRewardTaskParam base_prm = new NtShareEventReceiveRewardTaskParam();
			base_prm.activity_id = t_activity_id;
            base_prm.level = t_level;
			Params = base_prm;
			get_activity_id = t_activity_id;
			get_level = t_level;
		}

		protected override int Parse()
		{
			var ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}
			// Initialize runs before the data check, so it is called even when the response
			// carries no activity.
			Wizard.Data.NtShareEventInfo.Initialize();
			JsonData result_data = ResponseData["data"];
			// This starts empty and is passed on after the loop even when nothing was added to it.
			JsonData addItemData = new JsonData();
			if (result_data != null && result_data.Count > 0)
			{
				NtShareEventInfoDetail data = new NtShareEventInfoDetail();
				data.activity_id = result_data["activity_id"].ToInt();
				data.begin_time = result_data["begin_time"].ToString();
				data.end_time = result_data["end_time"].ToString();
				data.min_rank = result_data["min_rank"].ToInt();
				data.min_share_time = result_data["min_share_time"].ToInt();
				data.my_share_time = result_data["my_share_time"].ToInt();
				data.share_time = result_data["share_time"].ToLong();
				data.rewardList = new List<NtShareEventReward>();
				int rewardCount = result_data["rewards"].Count;
				for (int i = 0; i < rewardCount; i++)
				{
					var rewardData = result_data["rewards"][i];
					NtShareEventReward reward = new NtShareEventReward();
					reward.level_id = rewardData["level"].ToInt();
					reward.progress = rewardData["progress"].ToInt();
					reward.reward_type = rewardData["reward_type"].ToInt();
					reward.RewardUserGoodsId = rewardData["reward_detail_id"].ToLong();
					reward.reward_number = rewardData["reward_number"].ToInt();
					reward.has_got = rewardData["has_got"].ToBoolean();
					reward.setDisplayReward(reward);
					data.rewardList.Add(reward);
					// Only an entry flagged has_got that matches both the requested activity and
					// level is added, so levels already claimed earlier are not counted again.
					if(reward.has_got && data.activity_id == get_activity_id && reward.level_id == get_level)
					{
						addItemData.Add(PlayerStaticData.ConvertToStandardRewardJsonData(reward.reward_type, reward.reward_number, reward.RewardUserGoodsId));
					}
				}
				// Higher progress sorts first and equal progress compares as 0; progress values
				// 10, 30, 20 end up as 30, 20, 10.
				data.rewardList.Sort((NtShareEventReward a, NtShareEventReward b) => (a.progress > b.progress) ? (-1) : ((a.progress >= b.progress) ? 0 : 1));
				Wizard.Data.NtShareEventInfo.data = data;
			}
            // This runs outside the data check, so an empty response still makes the call with an
            // empty list.
            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(addItemData);
			return ret;
		}
	}
}
