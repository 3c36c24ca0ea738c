/*
 * Pairs a base card ID with a count, both fixed at construction.
 */
namespace Wizard
{
	public class UnlimitedRestrictedCard
	{
		public readonly int BaseCardId;
		public readonly int Count;

		public UnlimitedRestrictedCard ( int baseCardId, int count )
		{
			BaseCardId = baseCardId;
			Count = count;
		}
	}
}
