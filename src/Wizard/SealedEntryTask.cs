/*
 * Starts a sealed entry paid with the chosen pay type. Each reward_list entry in the response
 * adjusts one goods count, then SealedData refreshes goods, entry and class info in that order.
 */
using LitJson;

namespace Wizard
{
	/// <summary>
	/// シールドバトル 即出撃タスク
	/// </summary>
	public class SealedEntryTask : BaseTask
	{
		public class Param : BaseParam
		{
			public int consume_item_type;

			public Param(int consumeItemType)
			{
				consume_item_type = consumeItemType;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="payType"></param>
		public SealedEntryTask(ArenaData.eARENA_PAY payType)
		{
			type = ApiType.Type.ArenaSealedEntry;
			// The pay enum is sent as its integer value in consume_item_type.
			Params = new Param((int)payType);
		}

		/// <summary>
		/// レスポンスデータのパース
		/// </summary>
		/// <returns>結果コード</returns>
		protected override int Parse()
		{
			var ret = base.Parse();
			if (ret != 1)
			{//异常数据直接返回
				return ret;
			}

			JsonData data = ResponseData["data"];

			//報酬取得(入場料)
			{
				if (data["reward_list"] != null)
				{
					JsonData reward = data["reward_list"];

					// Each entry's reward_type, reward_id and reward_num go straight to
					// UpdateHaveUserGoodsNum; an empty list changes nothing.
					for (int i = 0; i < reward.Count; i++)
					{
						JsonData getData = reward[i];

						var type = (UserGoods.Type)getData["reward_type"].ToInt();
						long id = getData["reward_id"].ToLong();
						int rewardNum = getData["reward_num"].ToInt();

						PlayerStaticData.UpdateHaveUserGoodsNum(type, id, rewardNum);
					}
				}
			}

			var sealedData = Data.ArenaData.SealedData;
			sealedData.UpdateHaveUserGoodsNum(data);
			sealedData.SetEntryInfo(data);
			sealedData.SetClassInfo(data);

			return ret;
		}
	}
}
