using UnityEngine;
using Wizard;

/// <summary>
/// One reward of the recruit campaign's preview list: its image, and its name and count.
/// </summary>
public class NtFriendRecruitRewardItem : MonoBehaviour
{
	[SerializeField]
	private UITexture _iconTexture;

	[SerializeField]
	private UILabel _nameLabel;

	public void SetData(NtFriendRecruitActivityInfo.FRRewardInfo reward, ResourceHandler resourceHandler)
	{
		ReceiveReward.SetReward(reward.RewardType, reward.RewardUserGoodsId, reward.RewardNumber, _iconTexture, _nameLabel, resourceHandler);
	}
}
