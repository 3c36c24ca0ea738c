using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// One row of the item master: the goods id, the kind of item, its name, thumbnail and the
	/// format its count is shown in.
	/// </summary>
	public class Item
	{
		public enum Type
		{
			Normal = 0,
			Ticket = 1,
			CardPackTicket = 2,
			LeaderSkinTicket = 3,
			SpotCardBuildDeckTicket = 4
		}

		public int UserGoodsId { get; private set; }
		public Type ItemType { get; private set; }
		public string name { get; private set; }
		public string thumbnail { get; private set; }
		// 個数の表示形式 ({0} 名前, {1} 個数)
		public string unitFormat { get; private set; }

		/// <summary>
		/// Columns: goods id, item type, name text id, thumbnail, count format text id.
		/// </summary>
		public Item(string[] columns)
		{
			int index = 0;
			UserGoodsId = int.Parse(columns[index++]);
			ItemType = (Type)int.Parse(columns[index++]);
			name = Data.Master.GetItemText(columns[index++]);
			thumbnail = columns[index++];
			unitFormat = index < columns.Length ? Data.Master.GetItemText(columns[index++]) : "{0} x{1}";
		}

		private static Item Find(long userGoodsId)
		{
			List<Item> list = Data.Master == null ? null : Data.Master.ItemList;
			return list == null ? null : list.Find(item => item.UserGoodsId == userGoodsId);
		}

		/// <summary>
		/// The kind of the goods; goods that are not items, or not in the master, are Normal.
		/// </summary>
		public static Type GetItemType(UserGoods.Type goodsType, long userGoodsId)
		{
			if (goodsType != UserGoods.Type.Item)
			{
				return Type.Normal;
			}
			Item item = Find(userGoodsId);
			return item == null ? Type.Normal : item.ItemType;
		}

		public static bool IsTicket(UserGoods.Type goodsType, long userGoodsId)
		{
			return GetItemType(goodsType, userGoodsId) != Type.Normal;
		}

		public static bool IsLeaderSkinTicket(long userGoodsId)
		{
			return GetItemType(UserGoods.Type.Item, userGoodsId) == Type.LeaderSkinTicket;
		}

		public static bool IsSpotCardBuildDeckTicket(long userGoodsId)
		{
			return GetItemType(UserGoods.Type.Item, userGoodsId) == Type.SpotCardBuildDeckTicket;
		}
	}
}
