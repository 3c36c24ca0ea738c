using LitJson;

/// <summary>
/// One reward the player received: the kind of goods, which goods, how many, and the message
/// shown with it.
/// </summary>
public class ReceivedReward
{
	public int reward_type;
	public long rewardUserGoodsId;
	public int reward_count;
	public int item_type;
	public string reward_message = "";

	public ReceivedReward()
	{
	}

	public ReceivedReward(int rewardType, long userGoodsId, int count)
	{
		reward_type = rewardType;
		rewardUserGoodsId = userGoodsId;
		reward_count = count;
	}

	/// <summary>
	/// From one entry of a reward list of the server (reward_type, reward_detail_id, and the
	/// count as reward_count or reward_number).
	/// </summary>
	public ReceivedReward(JsonData data)
	{
		reward_type = data["reward_type"].ToInt();
		rewardUserGoodsId = data["reward_detail_id"].ToLong();
		if (data.Keys.Contains("reward_count"))
		{
			reward_count = data["reward_count"].ToInt();
		}
		else if (data.Keys.Contains("reward_number"))
		{
			reward_count = data["reward_number"].ToInt();
		}
		if (data.Keys.Contains("item_type"))
		{
			item_type = data["item_type"].ToInt();
		}
		if (data.Keys.Contains("reward_message") && data["reward_message"] != null)
		{
			reward_message = data["reward_message"].ToString();
		}
	}

	public static ReceivedReward CloneReceiveReward(ExchangeInfoTask.ExchangeProductReward reward)
	{
		ReceivedReward received = new ReceivedReward(reward.reward_type, reward.reward_detail_id, reward.reward_number);
		received.item_type = reward.item_type;
		return received;
	}
}
