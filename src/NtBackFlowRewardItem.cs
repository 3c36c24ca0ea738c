using UnityEngine;
using Wizard;

/// <summary>
/// One reward of a day of the returning player's page: its image, and its name and count.
/// </summary>
public class NtBackFlowRewardItem : MonoBehaviour
{
	[SerializeField]
	private UITexture _iconTexture;

	[SerializeField]
	private UILabel _nameLabel;

	public void SetData(BackFlowActivityInfo.BFRewardInfo reward, ResourceHandler resourceHandler)
	{
		ReceiveReward.SetReward(reward.rewardType, reward.RewardUserGoodsId, reward.rewardNumber, _iconTexture, _nameLabel, resourceHandler);
	}
}
