/*
 * Evolves allied in-play followers that pass the trigger and target filters. The select type comes
 * from the last expression, and the other expressions supply the filters.
 */
namespace Wizard
{
	using System.Collections.Generic;

	/// <summary>
	/// 召喚時にダメージ進化するタグ。
	/// </summary>
	public class AIDamageEvo : AITriggerAndTargetFiltersTagBase
	{
		/// <summary>
		/// 対象選択方式。
		/// </summary>
		private AIScriptTokenArgType _selectType;
		/// <summary>
		/// 対象選択方式が最後から数えて何番目か。
		/// </summary>
		private const int SELECT_TYPE_ARG_OFFSET = 1;

		/// <summary>
		/// An offset of 1 keeps the last expression, which holds the select type, out of the
		/// filters.
		/// </summary>
		protected override int NON_FILTER_FIRST_OFFSET
		{
			get
			{
				return 1;
			}
		}

		public AIDamageEvo(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			_selectType = AIScriptTokenArgType.NONE;

			// If the last expression has no tokens, or its first token is not an argument token,
			// the select type stays NONE.
			var selectTypeArg = _exprList[_exprList.Count - 1];
			if (selectTypeArg.TokenList.Count > 0 && selectTypeArg.TokenList[0] is AIScriptArgumentToken)
			{
				_selectType = ((AIScriptArgumentToken)selectTypeArg.TokenList[0]).ArgumentType;
			}
		}

		protected override void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner,
			List<int> playPtn, AISituationInfo situation)
		{
			base.RunTagMethod(targets, field, tagOwner, playPtn, situation);
			// The select type is passed on to AutoEvolution along with the filtered targets.
			AISkillSimulationUtility.AutoEvolution( field, targets, playPtn, situation, _selectType );
		}

		protected override List<AIVirtualCard> GetFilteredTargets(
			List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation,
			bool isBlockDead = true)
		{
			// Only followers pass this filter.
			return AIFilteringUtility.FilteringForFollowerOnly( candidates, tagOwner, TargetFilters, playPtn, situation,
				isBlockDead );
		}

		protected override List<AIVirtualCard> GetCandidateRange( AIVirtualField field )
		{
			// Candidates come only from the allied in-play cards.
			return field.AllyInplayCards;
		}
	}
}
