using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Tags that fire for a trigger card and act on target cards: the first expression is the
	/// trigger filter (blank for none), the next ones up to NON_FILTER_FIRST_OFFSET from the end
	/// are the target filters, and subclasses read the rest.
	/// </summary>
	public class AITriggerAndTargetFiltersTagBase : AIScriptArgumentExpressions
	{
		private const int TRIGGER_FILTER_INDEX = 0;

		public List<AIScriptTokenBase> TriggerFilters { get; private set; }

		public List<AIScriptTokenBase> TargetFilters { get; private set; }

		/// <summary>
		/// How many expressions at the end of the list are not filters.
		/// </summary>
		protected virtual int NON_FILTER_FIRST_OFFSET
		{
			get { return 0; }
		}

		public AITriggerAndTargetFiltersTagBase(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			int filterEnd = System.Math.Max(0, _exprList.Count - NON_FILTER_FIRST_OFFSET);
			TriggerFilters = GetFilters(_exprList.GetRange(0, System.Math.Min(1, filterEnd)));
			TargetFilters = filterEnd > TRIGGER_FILTER_INDEX + 1
				? GetFilters(_exprList.GetRange(TRIGGER_FILTER_INDEX + 1, filterEnd - TRIGGER_FILTER_INDEX - 1))
				: new List<AIScriptTokenBase>();
		}

		/// <summary>
		/// Whether the trigger card sets this tag off; with no trigger filter any card does.
		/// </summary>
		protected bool CheckTriggerLegal(AIVirtualCard triggerCard, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
		{
			if (TriggerFilters == null || TriggerFilters.Count == 0)
			{
				return true;
			}
			if (triggerCard == null)
			{
				return false;
			}
			return AIFilteringUtility.CheckMatchTargetFiltering(triggerCard, null, TriggerFilters, playPtn, tagOwner, situation);
		}

		protected virtual List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
		{
			return field.CardListSet.BothClassAndInplayCards;
		}

		protected virtual List<AIVirtualCard> GetFilteredTargets(List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool isBlockDead = true)
		{
			return AIFilteringUtility.MultipleFiltering(candidates, TargetFilters, tagOwner, playPtn, situation, isBlockDead);
		}

		protected virtual List<AIVirtualCard> GetTargets(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			List<AIVirtualCard> targets = GetFilteredTargets(GetCandidateRange(field), tagOwner, playPtn, situation);
			return targets ?? new List<AIVirtualCard>();
		}

		/// <summary>
		/// Runs the effect on the targets it picks.
		/// </summary>
		public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation = null)
		{
			RunTagMethod(GetTargets(tagOwner, field, playPtn, situation), field, tagOwner, playPtn, situation);
		}

		/// <summary>
		/// Runs the effect once if one of the trigger cards sets it off (or always, without the
		/// check).
		/// </summary>
		public void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, List<AIVirtualCard> triggerCards, AISituationInfo situation, bool isCheckTrigger)
		{
			if (isCheckTrigger)
			{
				bool isTriggered = false;
				for (int i = 0; triggerCards != null && i < triggerCards.Count; i++)
				{
					if (CheckTriggerLegal(triggerCards[i], tagOwner, playPtn, situation))
					{
						isTriggered = true;
						break;
					}
				}
				if (!isTriggered)
				{
					return;
				}
			}
			Execute(tagOwner, field, playPtn, situation);
		}

		/// <summary>
		/// The effect itself; the base removes the targets that left the field meanwhile.
		/// </summary>
		protected virtual void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
		{
			if (targets != null)
			{
				targets.RemoveAll(c => c == null || (c.IsDead && !c.IsLeader));
			}
		}
	}
}
