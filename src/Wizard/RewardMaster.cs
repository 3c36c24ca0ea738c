namespace Wizard
{
	/// <summary>
	/// The kinds of reward of the master tables, numbered as UserGoods.Type numbers the goods;
	/// SPOT_CARD is the spot card points that spot cards are exchanged for.
	/// </summary>
	public static class RewardMaster
	{
		public enum RewardType
		{
			CRYSTAL = UserGoods.Type.Crystal,
			RUPY = UserGoods.Type.Rupy,
			RED_ETHER = UserGoods.Type.RedEther,
			ITEM = UserGoods.Type.Item,
			CARD = UserGoods.Type.Card,
			SLEEVE = UserGoods.Type.Sleeve,
			EMBLEM = UserGoods.Type.Emblem,
			DEGREE = UserGoods.Type.Degree,
			SKIN = UserGoods.Type.Skin,
			SPOT_CARD = UserGoods.Type.SpotCardPoint,
		}
	}
}
