/*
 * Survived tag that first lets its trigger and target filters pick targets among both sides'
 * in-play cards, then buffs all of them by an attack value and a life value. Both values are
 * evaluated for the tag owner from the tag's last two expressions.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A buff for the targets when the owner survives damage: trigger filter, target filters, then
	/// the attack and the life given.
	/// </summary>
	public class AISurvivedBuff : AITriggerAndTargetFiltersTagBase
	{
		private AIPolishConvertedExpression _attackBuff;
		private AIPolishConvertedExpression _lifeBuff;

		protected override int NON_FILTER_FIRST_OFFSET
		{
			// 2 matches the two trailing expressions, attack and life, that InitExpressions reads
			// after the filters.
			get { return 2; }
		}

		public AISurvivedBuff(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			// Both are read from the end of the list, so the number of filter expressions before
			// them does not matter. With only one expression, that expression is the life buff and
			// attack stays null, giving 0.
			_attackBuff = _exprList.Count >= 2 ? _exprList[_exprList.Count - 2] : null;
			_lifeBuff = _exprList.Count >= 1 ? _exprList[_exprList.Count - 1] : null;
		}

		public int GetAttackBuff(AIVirtualCard owner, List<int> playPtn)
		{
			// Evaluated against the owner's own field, not the field passed to RunTagMethod, and
			// truncated to int.
			return _attackBuff == null ? 0 : (int)_attackBuff.EvalArg(owner, playPtn, owner.SelfField);
		}

		public int GetLifeBuff(AIVirtualCard owner, List<int> playPtn)
		{
			return _lifeBuff == null ? 0 : (int)_lifeBuff.EvalArg(owner, playPtn, owner.SelfField);
		}

		protected override List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
		{
			return field.CardListSet.BothInplayCards;
		}

		protected override void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
		{
			// The base call runs first, and the buff is then applied only when at least one target
			// remains.
			base.RunTagMethod(targets, field, tagOwner, playPtn, situation);
			if (targets == null || targets.Count == 0)
			{
				return;
			}
			// Both buffs are evaluated now, for the tag owner, so they reflect the owner's state
			// at the moment the tag runs.
			AISkillSimulationUtility.BuffAll(targets, field, GetAttackBuff(tagOwner, playPtn), GetLifeBuff(tagOwner, playPtn), false, playPtn, situation);
		}
	}
}
