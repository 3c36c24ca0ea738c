namespace Wizard
{
	/// <summary>
	/// Numbers the shop screens share: the sleeve list's premium group, the goods kind of a
	/// product's bonus items, and the jump tips' destinations and cache flags.
	/// </summary>
	public static class Define
	{
		/// <summary>Sleeve groups beyond the master's categories (which run below 10000).</summary>
		public enum SLEEVE_GROUP_EX
		{
			PREMIUM_SLEEVES = 10000,
		}

		/// <summary>The goods kind of a bonus item, as UserGoods.Type numbers it.</summary>
		public enum BonusItemType
		{
			TYPE_ITEM = UserGoods.Type.Item,
			TYPE_SLEEVE = UserGoods.Type.Sleeve,
			TYPE_EMBLEM = UserGoods.Type.Emblem,
		}

		/// <summary>Where a jump tip leads, as the jump tips master's detail types number it.</summary>
		public enum JumpType
		{
			crystal = 1,
			coin = 2,
			ether = 3,
			exchange = 4,
		}

		/// <summary>Whether a jump tip's destination may be shown from the cache.</summary>
		public enum JumpCashFlag
		{
			INVALID = 0,
			VALID = 1,
		}
	}
}
