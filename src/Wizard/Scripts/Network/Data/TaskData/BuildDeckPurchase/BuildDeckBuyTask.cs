using System.Collections.Generic;
using LitJson;
using Wizard.Lottery;

namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
	/// <summary>
	/// Buys a build deck product the way chosen. On success the goods owned are updated from
	/// data.reward_list (the new totals); the goods given (data.rewards), the series' completion
	/// rewards and a lottery entry the purchase earned are kept for the dialogs that follow.
	/// </summary>
	public class BuildDeckBuyTask : BaseTask
	{
		public class BuildDeckBuyTaskParam : BaseParam
		{
			public int product_id;
			public int sales_type;
		}

		public List<ReceivedReward> RewardList { get; private set; }
		public List<ReceivedReward> _seriesRewardList { get; private set; }
		public LotteryApplyData LotteryData { get; private set; }

		public BuildDeckBuyTask()
		{
			type = ApiType.Type.BuildDeckBuy;
			RewardList = new List<ReceivedReward>();
			_seriesRewardList = new List<ReceivedReward>();
			LotteryData = LotteryApplyData.EmptyData();
		}

		public void SetParameter(int productId, ShopCommonUtility.SalesType salesType)
		{
			BuildDeckBuyTaskParam param = new BuildDeckBuyTaskParam();
			param.product_id = productId;
			param.sales_type = (int)salesType;
			Params = param;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != (int)NetworkDefine.ResultCode.SUCCESS)
			{
				return result;
			}
			JsonData data = ResponseData["data"];
			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(data["reward_list"]);
			RewardList = ReadRewards(data, "rewards");
			_seriesRewardList = ReadRewards(data, "series_reward_list");
			JsonData lottery;
			LotteryData = data.TryGetValue("lottery_data", out lottery) ? new LotteryApplyData(lottery) : LotteryApplyData.EmptyData();
			return result;
		}

		private static List<ReceivedReward> ReadRewards(JsonData data, string key)
		{
			List<ReceivedReward> list = new List<ReceivedReward>();
			JsonData rewards;
			if (data.TryGetValue(key, out rewards) && rewards != null && rewards.IsArray)
			{
				for (int i = 0; i < rewards.Count; i++)
				{
					list.Add(new ReceivedReward(rewards[i]));
				}
			}
			return list;
		}
	}
}
