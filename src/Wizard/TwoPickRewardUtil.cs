namespace Wizard
{
	/// <summary>
	/// The grades of the reward boxes a winning streak opens, from the plainest up.
	/// </summary>
	public static class TwoPickRewardUtil
	{
		public enum GradeRarity
		{
			Normal = 1,
			Rare,
			SuperRare,
			Ssr,
			Myth,
			Wish,
		}
	}
}
