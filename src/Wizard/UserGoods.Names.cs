namespace Wizard
{
	/// <summary>Names and images of goods.</summary>
	public partial class UserGoods
	{
		/// <summary>The image of these goods as the reward lists show it.</summary>
		public string Thumbnail
		{
			get { return GetUserGoodsImageName(GoodsType, Id, false); }
		}

		public string Name
		{
			get { return getUserGoodsName(GoodsType, Id); }
		}

		/// <summary>The image the reward lists of the Zenvalor screens show (the item master's).</summary>
		public string ThumbnailNt
		{
			get { return GetUserGoodsImageName(GoodsType, Id, false); }
		}

		/// <summary>The image of this one sleeve, emblem or card rather than of its kind.</summary>
		public string GetUserGoodsIndividualImageName()
		{
			return string.Format("{0}_{1}", GoodsType.ToString().ToLowerInvariant(), Id);
		}

		/// <summary>The name of goods: a card's, sleeve's or emblem's own, or the item master's.</summary>
		public static string getUserGoodsName(Type type, long id)
		{
			switch (type)
			{
				case Type.Crystal:
				case Type.CrystalFree:
					return SystemText.Get("Common_0201");
				case Type.Rupy:
					return SystemText.Get("Common_0202");
				case Type.RedEther:
					return SystemText.Get("Common_0205");
				case Type.SpotCardPoint:
					return SystemText.Get("Common_0206");
				case Type.Card:
				case Type.SpotCard:
					CardParameter card = CardMaster.GetInstance().GetCardParameterFromId((int)id);
					return card != null ? card.CardName : string.Empty;
				case Type.Sleeve:
					return Data.Master.SleeveMgr.Get(id).sleeve_name;
				case Type.Emblem:
					return Data.Master.EmblemMgr.Get(id)._name;
			}
			ZenvalorItemData item = ShopCommonUtility.GetItemDataByType((int)type, id);
			return item != null ? SystemText.Get(item.item_name) : string.Empty;
		}

		/// <summary>The image name of goods, from the item master where it has one.</summary>
		public static string GetUserGoodsImageName(Type type, long id, bool withExtention = true)
		{
			ZenvalorItemData item = ShopCommonUtility.GetItemDataByType((int)type, id);
			string name = item != null && !string.IsNullOrEmpty(item.thumbnail_path)
				? item.thumbnail_path
				: string.Format("{0}_{1}", type.ToString().ToLowerInvariant(), id);
			return withExtention ? name + ".png" : name;
		}
	}
}
