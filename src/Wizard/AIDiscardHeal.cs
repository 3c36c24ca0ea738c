/*
 * Heals the cards chosen by the filters and a select type, with the heal amount in the last
 * expression. Healing is applied only for ALL_SELECT.
 */
namespace Wizard
{
	using System.Collections.Generic;

	// [捨札回復]

	public class AIDiscardHeal : AIFiltersAndSelectTypeArgument
	{
		/// <summary>
		/// 回復量。
		/// </summary>
		private AIPolishConvertedExpression _healAmount;

		private const int HEAL_ARG_OFFSET = 1;

		/// <summary>
		/// The base class reads the select type at offset 2, just ahead of the heal amount.
		/// </summary>
		protected override int SELECT_TYPE_OFFSET
		{
			get
			{
				return 2;
			}
		}

		public AIDiscardHeal(string text) : base( text ) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);

			// Reads the last expression directly; HEAL_ARG_OFFSET has the same value of 1.
			_healAmount = _exprList[_exprList.Count - 1];
		}

		public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation = null)
		{
			List<AIVirtualCard> candidates = GetTargetsFromField(tagOwner, field, playPtn, situation);
			// The heal amount is evaluated only when at least one candidate exists.
			if (candidates == null || candidates.Count <= 0) { return; }
			var healValue = (int)_healAmount.EvalArg(tagOwner, playPtn, field, situation);
			switch (SelectType)
			{
			case AIScriptTokenArgType.ALL_SELECT:
				AISkillSimulationUtility.HealAll(candidates, field, healValue, playPtn, situation);
				break;
			// Any select type other than ALL_SELECT leaves the field unchanged.
			default:
				break;
			}
		}

		public override List<AIVirtualCard> GetFilteredTargets(
			List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation,
			bool isBlockDead = true)
		{
			return AIFilteringUtility.FilteringForStatusEffectiveAbility( candidates, tagOwner, Filters, playPtn, situation,
				false, isBlockDead);
		}
	}
}
