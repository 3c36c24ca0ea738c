using LitJson;

namespace Wizard.Scripts.Network.Data.TableData
{
	/// <summary>
	/// 獲得アイテム履歴: one goods the player received, how many, why, and when.
	/// </summary>
	public class ItemAcquireHistory
	{
		public UserGoods.Type RewardType { get; private set; }
		public long RewardUserGoodsId { get; private set; }
		public int RewardNumber { get; private set; }
		public string Message { get; private set; }
		public string CreateTime { get; private set; }

		/// <summary>
		/// From reward_type, reward_detail_id, reward_number, message and create_time.
		/// </summary>
		public ItemAcquireHistory(JsonData data)
		{
			RewardType = (UserGoods.Type)data.GetValueOrDefault("reward_type", 0);
			RewardUserGoodsId = data.GetValueOrDefault("reward_detail_id", 0L);
			RewardNumber = data.GetValueOrDefault("reward_number", 0);
			Message = data.GetValueOrDefault("message", "");
			CreateTime = data.GetValueOrDefault("create_time", "");
		}
	}
}
