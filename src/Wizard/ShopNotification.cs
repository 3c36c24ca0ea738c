using LitJson;

namespace Wizard
{
	/// <summary>
	/// What the my page's shop panels show of each shop (sleeves, leader skins, card packs, build
	/// decks): a campaign, the time left of a sale, a new mark, a collaboration panel; and whether
	/// the footer's shop button has a badge.
	/// </summary>
	public class ShopNotification
	{
		/// <summary>One shop's appeal; an empty one shows nothing.</summary>
		public class ShopAppealInfo
		{
			public bool IsNew { get; set; }
			public bool NeedsCampaignDisplay { get; set; }
			public bool IsCollaborationPanel { get; set; }
			/// <summary>The time left of the sale, or null when it has no end.</summary>
			public RemainTime RemainTime { get; set; }
		}

		public ShopAppealInfo AppealSleeve { get; private set; }
		public ShopAppealInfo AppealLeaderSkin { get; private set; }
		public ShopAppealInfo AppealCardPack { get; private set; }
		public ShopAppealInfo AppealBuildDeck { get; private set; }
		public bool IsDisplayBadge { get; private set; }

		public ShopNotification()
		{
			AppealSleeve = new ShopAppealInfo();
			AppealLeaderSkin = new ShopAppealInfo();
			AppealCardPack = new ShopAppealInfo();
			AppealBuildDeck = new ShopAppealInfo();
		}

		/// <summary>
		/// Reads data.shop_notification of the whole response: is_display_badge and the appeal of
		/// each shop (is_new, is_campaign, is_collaboration, end_time). Missing ones show nothing.
		/// </summary>
		public void SetShopNotification(JsonData response)
		{
			JsonData shop;
			if (!response["data"].TryGetValue("shop_notification", out shop) || shop == null)
			{
				IsDisplayBadge = false;
				AppealSleeve = new ShopAppealInfo();
				AppealLeaderSkin = new ShopAppealInfo();
				AppealCardPack = new ShopAppealInfo();
				AppealBuildDeck = new ShopAppealInfo();
				return;
			}
			double serverTime = response["data_headers"].GetValueOrDefault<double>("servertime", 0);
			IsDisplayBadge = shop.GetValueOrDefault<bool>("is_display_badge", false);
			AppealSleeve = ParseAppeal(shop, "sleeve", serverTime);
			AppealLeaderSkin = ParseAppeal(shop, "leader_skin", serverTime);
			AppealCardPack = ParseAppeal(shop, "card_pack", serverTime);
			AppealBuildDeck = ParseAppeal(shop, "build_deck", serverTime);
		}

		private static ShopAppealInfo ParseAppeal(JsonData shop, string key, double serverTime)
		{
			ShopAppealInfo info = new ShopAppealInfo();
			JsonData appeal;
			if (!shop.TryGetValue(key, out appeal) || appeal == null)
			{
				return info;
			}
			info.IsNew = appeal.GetValueOrDefault<bool>("is_new", false);
			info.NeedsCampaignDisplay = appeal.GetValueOrDefault<bool>("is_campaign", false);
			info.IsCollaborationPanel = appeal.GetValueOrDefault<bool>("is_collaboration", false);
			string endTime = appeal.GetValueOrDefault<string>("end_time", null);
			if (!string.IsNullOrEmpty(endTime))
			{
				info.RemainTime = new RemainTime(endTime, serverTime);
			}
			return info;
		}
	}
}
