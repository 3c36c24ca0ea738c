/*
 * Survived tag that deals damage to the targets its filters picked. The damage is evaluated for
 * the tag owner. The select type, read from the second-to-last expression, decides whether one
 * random target or all targets are hit.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Damage dealt when the owner survives damage: trigger filter, target filters, the select type
	/// (ALL_SELECT or RANDOM_SELECT), then the damage.
	/// </summary>
	public class AISurvivedDamage : AITriggerAndTargetFiltersTagBase
	{
		private AIPolishConvertedExpression _damage;

		public AIScriptTokenArgType SelectType { get; private set; }

		protected override int NON_FILTER_FIRST_OFFSET
		{
			get { return 2; }
		}

		public AISurvivedDamage(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			AIScriptTokenArgType selectType;
			// Falls back to ALL_SELECT when the list is too short or the second-to-last expression
			// is not a legal select type. Example: with a single expression, that expression is
			// the damage and every target is hit.
			SelectType = _exprList.Count >= 2 && IsLegalSelectType(_exprList[_exprList.Count - 2], out selectType) ? selectType : AIScriptTokenArgType.ALL_SELECT;
			_damage = _exprList.Count >= 1 ? _exprList[_exprList.Count - 1] : null;
		}

		protected override void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
		{
			base.RunTagMethod(targets, field, tagOwner, playPtn, situation);
			// Nothing happens without targets or without a damage expression.
			if (targets == null || targets.Count == 0 || _damage == null)
			{
				return;
			}
			// Unlike the buff tag, this is evaluated against the field passed in and with the
			// situation, then truncated to int.
			int damage = (int)_damage.EvalArg(tagOwner, playPtn, field, situation);
			if (SelectType == AIScriptTokenArgType.RANDOM_SELECT)
			{
				AISkillSimulationUtility.DamageRandom(targets, tagOwner, field, damage, situation);
			}
			else
			{
				AISkillSimulationUtility.DamageAll(targets, tagOwner, field, damage, situation);
			}
		}
	}
}
