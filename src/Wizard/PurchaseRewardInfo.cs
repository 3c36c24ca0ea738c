using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Rewards given for a purchase (for example the n-th purchase of a series), and whether the
	/// player has received them.
	/// </summary>
	public class PurchaseRewardInfo
	{
		public string PurchaseNthText;
		public bool IsGet;
		public List<ShopCommonRewardInfo> RewardInfoList = new List<ShopCommonRewardInfo>();
	}
}
