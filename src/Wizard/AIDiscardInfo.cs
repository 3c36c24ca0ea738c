/*
 * Records one actor card's discard as groups of target cards, each paired with the select type
 * that chose it. Groups are appended in call order.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class AIDiscardInfo
	{
		public class DiscardTargetAndSelectTypePair
		{
			public AIScriptTokenArgType SelectType { get; private set; }

			public List<AIVirtualCard> DiscardTargets { get; private set; }

			public DiscardTargetAndSelectTypePair(AIScriptTokenArgType selectType, List<AIVirtualCard> targets)
			{
				SelectType = selectType;
				DiscardTargets = targets;
			}
		}

		public AIVirtualCard Actor { get; private set; }

		/// <summary>
		/// Stays null until the first AddDiscardTargetsAndSelectType call, so readers must handle
		/// null when no group was added.
		/// </summary>
		public List<DiscardTargetAndSelectTypePair> TargetsAndSelectTypePairs { get; private set; }

		public AIDiscardInfo(AIVirtualCard actor)
		{
			Actor = actor;
		}

		public void AddDiscardTargetsAndSelectType(AIScriptTokenArgType selectType, List<AIVirtualCard> discardTargets)
		{
			if (TargetsAndSelectTypePairs == null)
			{
				TargetsAndSelectTypePairs = new List<DiscardTargetAndSelectTypePair>();
			}
			// Stores the caller's list object itself, so later changes to that list show up here.
			TargetsAndSelectTypePairs.Add(new DiscardTargetAndSelectTypePair(selectType, discardTargets));
		}
	}
}
