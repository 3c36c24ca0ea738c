/*
 * Removes every skill from the targets chosen by trigger and target filters, but only when the
 * select type in the last expression is ALL_SELECT.
 */
namespace Wizard
{
	using System.Collections.Generic;

	/// <summary>
	/// 効果を無効化します
	/// </summary>
	public class AIClashRemoveSkill : AITriggerAndTargetFiltersTagBase
	{
		/// <summary>
		/// 対象選択方法。
		/// </summary>
		public AIScriptTokenArgType SelectType { get; private set; }

		private const int SELECT_TYPE_ARG_INDEX = 1;

		/// <summary>
		/// An offset of 1 keeps the last expression, which holds the select type, out of the
		/// filters read by the base class.
		/// </summary>
		protected override int NON_FILTER_FIRST_OFFSET
		{
			get
			{
				return 1;
			}
		}

		public AIClashRemoveSkill( string text ) : base( text ) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);

			// 対象選択方式の取得と状態設定
			AIScriptTokenArgType type = AIScriptTokenArgType.NONE;
			// If the last expression is not a legal select type, SelectType keeps its default
			// value.
			if ( IsLegalSelectType( _exprList[_exprList.Count - 1], out type ) )
			{
				SelectType = type;
			}
		}

		protected override void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner,
			List<int> playPtn, AISituationInfo situation)
		{
			base.RunTagMethod(targets, field, tagOwner, playPtn, situation);

			switch ( SelectType )
			{
			// RANDOM_SELECT removes nothing, the same as any type other than ALL_SELECT.
			case AIScriptTokenArgType.RANDOM_SELECT:
				break;
			case AIScriptTokenArgType.ALL_SELECT:
				for( int i = 0; i < targets.Count; i++)
				{
					// Each target loses all of its skills after the base step has run.
					targets[i].RemoveAllSkills();
				}

				break;
			default:
				break;
			}
		}
	}
}
