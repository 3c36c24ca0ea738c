namespace Wizard
{
	/// <summary>
	/// How many cards each side's cemetery holds in a simulation.
	/// </summary>
	public class AIVirtualCemetery
	{
		public int AllyCount { get; private set; }
		public int EnemyCount { get; private set; }

		public AIVirtualCemetery(int allyCount, int enemyCount)
		{
			AllyCount = allyCount;
			EnemyCount = enemyCount;
		}

		public AIVirtualCemetery Clone()
		{
			return new AIVirtualCemetery(AllyCount, EnemyCount);
		}

		public int GetCount(bool isAlly)
		{
			return isAlly ? AllyCount : EnemyCount;
		}

		public void AddCard(bool isAlly)
		{
			if (isAlly)
			{
				AllyCount++;
			}
			else
			{
				EnemyCount++;
			}
		}

		/// <summary>
		/// Spends cards of the side's cemetery; false (nothing spent) when there are too few.
		/// </summary>
		public bool ExecuteNecromance(int count, bool isAlly)
		{
			if (count < 0 || GetCount(isAlly) < count)
			{
				return false;
			}
			if (isAlly)
			{
				AllyCount -= count;
			}
			else
			{
				EnemyCount -= count;
			}
			return true;
		}
	}
}
