/*
 * Describes one action for tag evaluation and simulation. Targets live in an
 * AISelectedTargetInfoSet keyed by target group, and every target query here reads TARGET_SELECT
 * or SECOND_TARGET_SELECT from it. The set is never null after construction. Summoned cards and
 * discard information are filled in afterwards, by AddSummonCard and by subclasses.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// An action the AI simulates or weighs: who acts, what kind of action, on which targets, and
	/// what the action summoned or discarded.
	/// </summary>
	public class AISituationInfo
	{
		public AIVirtualCard Actor { get; protected set; }

		public AIOperationType ActionType { get; protected set; }

		public AISelectedTargetInfoSet SelectedTargets { get; private set; }

		/// <summary>The cards the action put into play.</summary>
		public List<AIVirtualCard> SummonCardList { get; protected set; }

		public AIDiscardInfo DiscardInfo { get; private set; }

		/// <summary>
		/// The first target, if there is one.
		/// </summary>
		public AIVirtualCard ActionTarget
		{
			get
			{
				// Only the first card of the first target group; an empty or missing group gives
				// null.
				AISelectedTargetInfo info = SelectedTargets.Get(AIScriptTokenArgType.TARGET_SELECT);
				return info != null && info.HasTarget ? info.Targets[0] : null;
			}
		}

		public AISituationInfo(AIVirtualCard actor, AIOperationType type, AISelectedTargetInfoSet targets)
		{
			Actor = actor;
			ActionType = type;
			SelectedTargets = targets ?? new AISelectedTargetInfoSet();
		}

		/// <summary>
		/// Each non-null target becomes a single-card group with the Default selection type: the
		/// first under TARGET_SELECT and the second under SECOND_TARGET_SELECT.
		/// </summary>
		public AISituationInfo(AIVirtualCard actor, AIVirtualCard firstTarget, AIVirtualCard secondTarget, AIOperationType type)
			: this(actor, type, null)
		{
			if (firstTarget != null)
			{
				SetSingleTargetInInfo(firstTarget, TargetSelectType.Default, AIScriptTokenArgType.TARGET_SELECT);
			}
			if (secondTarget != null)
			{
				SetSingleTargetInInfo(secondTarget, TargetSelectType.Default, AIScriptTokenArgType.SECOND_TARGET_SELECT);
			}
		}

		public AISelectedTargetInfo GetSituationTarget(AIScriptTokenArgType whichTarget)
		{
			return SelectedTargets.Get(whichTarget);
		}

		public bool IsTargetExists(AIScriptTokenArgType whichTarget)
		{
			AISelectedTargetInfo info = SelectedTargets.Get(whichTarget);
			return info != null && info.HasTarget;
		}

		/// <summary>
		/// Matching goes through AISelectedTargetInfo.Contains, so a card equal by IsSameCard also
		/// counts as the first target.
		/// </summary>
		public bool IsFirstTarget(AIVirtualCard card)
		{
			AISelectedTargetInfo info = SelectedTargets.Get(AIScriptTokenArgType.TARGET_SELECT);
			return info != null && info.Contains(card);
		}

		public bool IsSecondTarget(AIVirtualCard card)
		{
			AISelectedTargetInfo info = SelectedTargets.Get(AIScriptTokenArgType.SECOND_TARGET_SELECT);
			return info != null && info.Contains(card);
		}

		public void SetSingleTargetInInfo(AIVirtualCard target, TargetSelectType type, AIScriptTokenArgType selectGroup)
		{
			SelectedTargets.Set(selectGroup, new AISelectedTargetInfo(type, target));
		}

		public void SetTargetsInInfo(List<AIVirtualCard> targets, TargetSelectType type, AIScriptTokenArgType selectGroup)
		{
			SelectedTargets.Set(selectGroup, new AISelectedTargetInfo(type, targets));
		}

		public void AddSummonCard(AIVirtualCard card)
		{
			// No constructor sets this list, so it stays null until the first card is added here
			// or a subclass assigns it. The result of AddElementToList is stored back each time.
			SummonCardList = AIParamQuery.AddElementToList(card, SummonCardList, false);
		}

		protected void SetDiscardInfo(AIDiscardInfo discard)
		{
			DiscardInfo = discard;
		}
	}
}
