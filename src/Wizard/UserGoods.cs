namespace Wizard
{
	/// <summary>
	/// A kind of goods a user can hold or be given, with the id of the one meant.
	/// </summary>
	public partial class UserGoods
	{
		public enum Type
		{
			INVALID_COIN = 0,
			Crystal = 1,
			CrystalFree = 2,
			Rupy = 3,
			RedEther = 4,
			Item = 5,
			ITEM = Item,
			Card = 6,
			Sleeve = 7,
			SLEEVE = Sleeve,
			Emblem = 8,
			Degree = 9,
			Skin = 10,
			NT_CHARA_SKIN = Skin,
			Honour = 11,
			LotteryTicket = 12,
			SpotCard = 13,
			SpotCardPoint = 14,
			BG = 15,
			X_COIN = 16,
			VIGORUS = 17,
			FACILITY = 18,
			CHARA_SOUL = 19,
			CHARA_GENESE = 20,
		}

		public Type GoodsType { get; private set; }
		public long Id { get; private set; }

		public UserGoods(Type type, long id)
		{
			GoodsType = type;
			Id = id;
		}
	}
}
