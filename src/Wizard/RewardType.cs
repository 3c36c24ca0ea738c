namespace Wizard
{
	/// <summary>
	/// The kind of a reward, by the numbers of the goods types.
	/// </summary>
	public enum RewardType
	{
		NONE = 0,
		CRYSTAL = 1,
		CRYSTAL_FREE = 2,
		RUPY = 3,
		RED_ETHER = 4,
		USER_ITEM = 5,
		CARD = 6,
		SLEEVE = 7,
		EMBLEM = 8,
		DEGREE = 9,
		SKIN = 10,
	}
}
