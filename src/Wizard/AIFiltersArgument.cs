using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Arguments that are all filters: the cards they pick are the cards of the candidate range
	/// that pass every filter.
	/// </summary>
	public class AIFiltersArgument : AIScriptArgumentExpressions
	{
		public List<AIScriptTokenBase> Filters { get; protected set; }

		public AIFiltersArgument(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			Filters = GetFilters(_exprList);
		}

		public virtual List<AIVirtualCard> GetFilteredTargets(List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool isBlockDead = true)
		{
			return AIFilteringUtility.MultipleFiltering(candidates, Filters, tagOwner, playPtn, situation, isBlockDead);
		}

		/// <summary>
		/// The cards the filters choose from: both leaders and every card in play.
		/// </summary>
		protected virtual List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
		{
			return field.CardListSet.BothClassAndInplayCards;
		}

		protected List<AIVirtualCard> GetTargetsFromField(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation = null, bool isBlockDead = true)
		{
			return GetFilteredTargets(GetCandidateRange(field), tagOwner, playPtn, situation, isBlockDead);
		}
	}
}
