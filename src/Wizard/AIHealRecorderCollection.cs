using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Which cards were healed in which turn, on each side.
	/// </summary>
	public class AIHealRecorderCollection
	{
		private class HealRecord
		{
			public int Turn;
			public bool IsAlly;
			public AIVirtualCard Card;
		}

		private readonly List<HealRecord> _records = new List<HealRecord>();

		public AIHealRecorderCollection Clone()
		{
			var clone = new AIHealRecorderCollection();
			clone._records.AddRange(_records);
			return clone;
		}

		public void AppendHealCount(int turn, AIVirtualCard card, bool isAlly)
		{
			_records.Add(new HealRecord { Turn = turn, IsAlly = isAlly, Card = card });
		}

		/// <summary>
		/// How many heals the side had in the turn (in every turn when turn is below 0).
		/// </summary>
		public int GetHealCount(bool isAlly, int turn)
		{
			int count = 0;
			for (int i = 0; i < _records.Count; i++)
			{
				if (_records[i].IsAlly == isAlly && (turn < 0 || _records[i].Turn == turn))
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// The cards the side healed in the turn (in every turn when turn is below 0).
		/// </summary>
		public List<AIVirtualCard> GetHealedCards(bool isAlly, int turn)
		{
			var cards = new List<AIVirtualCard>();
			for (int i = 0; i < _records.Count; i++)
			{
				if (_records[i].IsAlly == isAlly && (turn < 0 || _records[i].Turn == turn))
				{
					cards.Add(_records[i].Card);
				}
			}
			return cards;
		}
	}
}
