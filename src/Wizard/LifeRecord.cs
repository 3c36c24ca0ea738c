namespace Wizard
{
	/// <summary>
	/// A card's life and maximum life as a prediction expects them to become.
	/// </summary>
	public class LifeRecord
	{
		public int CurrentLife { get; set; }
		public int MaxLife { get; set; }

		public LifeRecord(int currentLife, int maxLife)
		{
			CurrentLife = currentLife;
			MaxLife = maxLife;
		}

		public LifeRecord(AIVirtualCard card) : this(card.Life, card.MaxLife)
		{
		}
	}
}
