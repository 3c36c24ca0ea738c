/*
 * Holds one group of chosen cards and how they were chosen. The list is never null, since both
 * constructors turn a missing list or card into an empty list.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The cards chosen for one target of an action, and how they were chosen.
	/// </summary>
	public class AISelectedTargetInfo
	{
		public TargetSelectType Type { get; private set; }

		public List<AIVirtualCard> Targets { get; private set; }

		public bool HasTarget
		{
			get { return Targets != null && Targets.Count > 0; }
		}

		public AISelectedTargetInfo(TargetSelectType type, List<AIVirtualCard> targets)
		{
			Type = type;
			Targets = targets ?? new List<AIVirtualCard>();
		}

		public AISelectedTargetInfo(TargetSelectType type, AIVirtualCard target)
			: this(type, target == null ? null : new List<AIVirtualCard> { target })
		{
		}

		/// <summary>
		/// A card matches by reference or by IsSameCard, so a copy of a chosen card still counts.
		/// </summary>
		public bool Contains(AIVirtualCard card)
		{
			for (int i = 0; i < Targets.Count; i++)
			{
				if (Targets[i] == card || Targets[i].IsSameCard(card))
				{
					return true;
				}
			}
			return false;
		}
	}
}
