using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Filters followed by a select type (and whatever values a subclass reads after it): the
	/// effect reaches the cards of the candidate range that pass the filters, chosen as the select
	/// type says.
	/// </summary>
	public class AIFiltersAndSelectTypeArgument : AIScriptArgumentExpressions
	{
		public List<AIScriptTokenBase> Filters { get; protected set; }

		public AIScriptTokenArgType SelectType { get; protected set; }

		/// <summary>
		/// Where the select type sits, counted from the end of the list.
		/// </summary>
		protected virtual int SELECT_TYPE_OFFSET
		{
			get { return 1; }
		}

		/// <summary>
		/// How many expressions at the end of the list are not filters.
		/// </summary>
		protected virtual int NON_FILTER_FIRST_OFFSET
		{
			get { return SELECT_TYPE_OFFSET; }
		}

		public AIFiltersAndSelectTypeArgument(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			InitExprList(text);
			if (_exprList.Count >= SELECT_TYPE_OFFSET && SELECT_TYPE_OFFSET > 0)
			{
				SelectType = AIPlayTagInitializingUtility.CreateSingleArgType(_exprList[_exprList.Count - SELECT_TYPE_OFFSET], LegalSelecyTypes);
			}
			InitializeFilter();
		}

		protected void InitializeFilter()
		{
			int filterCount = System.Math.Max(0, _exprList.Count - NON_FILTER_FIRST_OFFSET);
			Filters = GetFilters(_exprList.GetRange(0, filterCount));
		}

		public virtual List<AIVirtualCard> GetFilteredTargets(List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool isBlockDead = true)
		{
			return AIFilteringUtility.MultipleFiltering(candidates, Filters, tagOwner, playPtn, situation, isBlockDead);
		}

		protected virtual List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
		{
			return field.CardListSet.BothClassAndInplayCards;
		}

		protected List<AIVirtualCard> GetTargetsFromField(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation = null, bool isBlockDead = true)
		{
			return GetFilteredTargets(GetCandidateRange(field), tagOwner, playPtn, situation, isBlockDead);
		}

		/// <summary>
		/// Lowers the recorded life of the target by what this effect is sure to do to it. Effects
		/// that are not sure to reach it leave the record alone.
		/// </summary>
		public virtual void TargetLifePrediction(AIVirtualCard target, AIVirtualCard owner, AIVirtualField field, List<int> playPtn, AISituationInfo situation, LifeRecord targetLifeRecord)
		{
		}

		/// <summary>
		/// The same as TargetLifePrediction for a list of cards and their records, index by index.
		/// </summary>
		public virtual void MultipleTargetLifePrediction(List<AIVirtualCard> targetList, AIVirtualCard owner, AIVirtualField field, List<int> playPtn, AISituationInfo situation, List<LifeRecord> lifeList)
		{
			for (int i = 0; i < targetList.Count && i < lifeList.Count; i++)
			{
				TargetLifePrediction(targetList[i], owner, field, playPtn, situation, lifeList[i]);
			}
		}
	}
}
