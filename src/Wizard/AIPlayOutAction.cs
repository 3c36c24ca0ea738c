using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// One action of a line of play the AI worked out: what kind, by which card, on which targets.
	/// </summary>
	public class AIPlayOutAction
	{
		public AIOperationType OperationType { get; private set; }

		public BattleCardBase Card { get; private set; }

		public List<BattleCardBase> Targets { get; private set; }

		public AIPlayOutAction(AIOperationType operationType, BattleCardBase card, List<BattleCardBase> targets)
		{
			OperationType = operationType;
			Card = card;
			Targets = targets ?? new List<BattleCardBase>();
		}
	}
}
