namespace Wizard
{
	/// <summary>One reward of a shop product: a kind of goods (UserGoods.Type), its id and number.</summary>
	public class ShopCommonRewardInfo
	{
		public int Type;
		public long UserGoodsId;
		public int Num;
	}
}
