/*
 * Heals the cards chosen by the filters and a select type. The heal amount comes from the last
 * expression, and healing is applied only for ALL_SELECT.
 */
namespace Wizard
{
	using System.Collections.Generic;

	/// <summary>
	/// HPが回復するタグ。
	/// </summary>
	public class AIClashHeal : AIFiltersAndSelectTypeArgument
	{
		/// <summary>
		/// 回復量。
		/// </summary>
		private AIPolishConvertedExpression _healArg;
		private readonly int HEAL_ARG_OFFSET = 1;

		/// <summary>
		/// The base class reads the select type at offset 2, just ahead of the heal expression at
		/// offset 1.
		/// </summary>
		protected override int SELECT_TYPE_OFFSET
		{
			get
			{
				return 2;
			}
		}

		public AIClashHeal( string text ) : base( text ) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			// Runs after base.InitExpressions so that _exprList is already filled.
			_healArg = _exprList[_exprList.Count - HEAL_ARG_OFFSET];
		}

		/// <summary>
		/// タグの効果を実行する。
		/// </summary>
		/// <param name="tagOwner">タグオーナー。</param>
		/// <param name="field">フィールド。</param>
		/// <param name="playPtn">プレイパターン。</param>
		/// <param name="situation">シチュエーション。</param>
		public override void Execute(
			AIVirtualCard tagOwner,
			AIVirtualField field,
			List<int> playPtn,
			AISituationInfo situation = null
		)
		{
			List<AIVirtualCard> targets = GetTargetsFromField( tagOwner, field, playPtn, situation );

			// Returns before evaluating the heal amount when no target passes.
			if ( targets == null || targets.Count <= 0 ) { return; }

			int healValue = (int)_healArg.EvalArg( tagOwner, playPtn, field, situation );

			// With any select type other than ALL_SELECT, the amount is still evaluated but no
			// healing is applied.
			if ( SelectType != AIScriptTokenArgType.ALL_SELECT ) { return; }
			AISkillSimulationUtility.HealAll( targets, field, healValue, playPtn, situation );
		}

		public override List<AIVirtualCard> GetFilteredTargets(
			List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation,
			bool isBlockDead = true)
		{
			return AIFilteringUtility.FilteringForStatusEffectiveAbility( candidates, tagOwner, Filters, playPtn,
				situation, false, isBlockDead );
		}
	}
}
