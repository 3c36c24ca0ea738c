using System.Collections.Generic;

namespace Wizard.Scripts.Network.Data.TaskData.SkinPurchase
{
	/// <summary>
	/// One series of the leader skin shop: the series sold whole (saleInfo), and its skins sold
	/// one by one. The product list is filled in place.
	/// </summary>
	public class SkinSeriesPurchaseInfo
	{
		public int series_id { get; set; }
		public bool IsNew { get; set; }
		public ShopCommonSaleInfo saleInfo { get; set; }
		/// <summary>True once every skin of the series is owned.</summary>
		public bool is_purchased { get; set; }

		public List<SkinProductInfo> productList { get { return _productList; } }
		private List<SkinProductInfo> _productList = new List<SkinProductInfo>();

		/// <summary>The goods the whole series gives: the rewards of every skin of it.</summary>
		public List<ShopCommonRewardInfo> RewardInfoList
		{
			get
			{
				List<ShopCommonRewardInfo> list = new List<ShopCommonRewardInfo>();
				foreach (SkinProductInfo product in _productList)
				{
					list.AddRange(product.rewardInfoList);
				}
				return list;
			}
		}
	}

	/// <summary>
	/// One leader skin for sale: the skin, its voice actor and description, its prices, the goods
	/// it gives; rewardInfoList is filled in place.
	/// </summary>
	public class SkinProductInfo
	{
		public int product_id { get; set; }
		public int leader_skin_id { get; set; }
		public string description { get; set; }
		public string cv_name { get; set; }
		public ShopCommonSaleInfo saleInfo { get; set; }
		public bool is_purchased { get; set; }

		public List<ShopCommonRewardInfo> rewardInfoList { get { return _rewardInfoList; } }
		private List<ShopCommonRewardInfo> _rewardInfoList = new List<ShopCommonRewardInfo>();

		/// <summary>True when a skin ticket can pay for it.</summary>
		public bool IsEnableBuyTicket
		{
			get { return saleInfo != null && saleInfo.costTicket.HasValue && saleInfo.costTicketItemId.HasValue; }
		}
	}
}
