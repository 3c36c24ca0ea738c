/*
 * Sends approval of one friend application by apply_id and reads any rewards granted. Parse
 * returns early on a code other than Success. Otherwise, when data is not empty, it builds
 * RewardList from the rewards entries and passes reward_list to PlayerStaticData to update held
 * goods counts.
 */
using LitJson;
using NetworkTask = Cute.NetworkTask;
using System.Collections.Generic;

namespace Wizard
{
	public class FriendApplyApproveTask : BaseTask {
		public class FriendApplyApproveTaskParam : BaseParam
		{
			public int apply_id;
		}

		/// <summary>
		/// Stays null unless the reply has a rewards key; an empty rewards array gives an empty
		/// list.
		/// </summary>
		public List<ReceivedReward> RewardList { get; private set; }

		public FriendApplyApproveTask () {
			type = ApiType.Type.FriendApplyApprove;
		}

		public void SetParameter(int apply_id) {
			var p = new FriendApplyApproveTaskParam ();
			p.apply_id = apply_id;
			this.Params = p;
		}

		protected override int Parse () {
			int result = base.Parse ();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}
			
			JsonData responseData = ResponseData["data"];
			if (responseData.Count > 0 ) {
				if(responseData.Keys.Contains("rewards") ) {
					RewardList = new List<ReceivedReward>();
					foreach (JsonData reward in responseData["rewards"]) {
						int category = (int)reward ["reward_type"].ToInt();
						long rewardType = (long)reward ["reward_detail_id"].ToLong();
						int rewardNum = (int)reward ["reward_number"].ToInt();
						RewardList.Add(new ReceivedReward(category, rewardType ,rewardNum));
					}
				}
				
				if(responseData.Keys.Contains("reward_list") ) {
					PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData ["data"]["reward_list"]);
				}
			}
			
			return result;
		}
	}
}
