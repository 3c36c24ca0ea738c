/*
 * Serves as the abstract base for evolve-time tag effects that act on chosen cards.
 * InitExpressions reads the select type from a position counted from the end of the argument list,
 * and subclasses move that position by overriding SELECT_TYPE_ARG_OFFSET. GetTargets narrows the
 * inherited candidates to legally selectable cards for the two target-select types.
 * IsCertainlyIncludeTarget combines the trigger check, the target list under the field's best play
 * pattern and CheckIsCandidateSelectedBySelectType to decide whether a given card is sure to be
 * affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;

namespace Wizard
{
	/// <summary>
	/// カードに対して呼ばれるメソッドを持つクラスのひな形
	/// </summary>
	public abstract class AIEvoTagArgument : AITriggerAndTargetFiltersTagBase
	{
		abstract public Boolean IsTargetGoingToDie(AIVirtualCard owner, AIVirtualCard candidate, AISituationInfo situation);

		#region プロパティ
		public AIScriptTokenArgType SelectType { get; protected set; }
		protected virtual Int32 SELECT_TYPE_ARG_OFFSET => 1;      // 対象選択引数位置オフセット
		/// <summary>
		/// Ties the first non-filter argument to the select type position, so a subclass that moves
		/// the select type moves this boundary too unless it overrides both.
		/// </summary>
		protected override Int32 NON_FILTER_FIRST_OFFSET => this.SELECT_TYPE_ARG_OFFSET;
		#endregion

		#region 公開メソッド
		public AIEvoTagArgument(String text) : base(text) { }

		protected override void InitExpressions(String text)
		{
			base.InitExpressions(text);

			// Depends on the subclass's SELECT_TYPE_ARG_OFFSET and LegalSelecyTypes; for example,
			// with five expressions and an offset of 2, the select type is read from index 3.
			this.SelectType = AIPlayTagInitializingUtility.CreateSingleArgType(this._exprList[this._exprList.Count - this.SELECT_TYPE_ARG_OFFSET],
																				this.LegalSelecyTypes);
		}

		protected Boolean IsCertainlyIncludeTarget(AIVirtualCard owner, AIVirtualCard candidate, AISituationInfo situation)
		{
			var field = owner.SelfField;

			// 発動条件に合致しない場合は対象外
			if (!CheckTriggerLegal(situation.Actor, owner, field.BestPlayPtn, situation))
			{
				return false;
			}

			// Uses the same BestPlayPtn as the trigger check, so both steps judge one and the same
			// play pattern.
			var playPtn = field.BestPlayPtn;
			var targets = this.GetTargets(owner, field, playPtn, situation);

			// 対象外
			if (!targets.Contains(candidate))
			{
				return false;
			}

			// targetsがcandidateを含むので、少なくとも1体以上はいるはず
			return this.CheckIsCandidateSelectedBySelectType(targets, situation, candidate);
		}

		protected virtual Boolean CheckIsCandidateSelectedBySelectType(List<AIVirtualCard> targets, AISituationInfo situation, AIVirtualCard candidate)
		{
			switch (this.SelectType)
			{
				// ALLなら全員強化されてるので当然
				case AIScriptTokenArgType.ALL_SELECT:
					return true;

				// RANDOMは候補が1体以下なら確実に選ばれる
				case AIScriptTokenArgType.RANDOM_SELECT:
					// When called from IsCertainlyIncludeTarget, the list already contains the
					// candidate, so a count of 1 means it is the only possible pick; two or more
					// make the random choice uncertain.
					return targets.Count <= 1;

				// TARGETは対象選択そのもの
				case AIScriptTokenArgType.TARGET_SELECT:
					return situation.IsFirstTarget(candidate);

				// SECOND_TARGETは2体目の対象選択
				case AIScriptTokenArgType.SECOND_TARGET_SELECT:
					return situation.IsSecondTarget(candidate);

				default:
					// Any other select type is never counted as a certain hit.
					return false;
			}
		}

		public List<AIVirtualCard> GetTargetSelectCandidates(AIVirtualCard owner, AIVirtualField field)
		{
			if (this.SelectType != AIScriptTokenArgType.TARGET_SELECT && this.SelectType != AIScriptTokenArgType.SECOND_TARGET_SELECT)
			{
				// Callers get null rather than an empty list for ALL, RANDOM and any other
				// non-target select type.
				return null;
			}

			// Passes a null situation, so the legality narrowing in GetTargets runs without
			// situation data.
			return this.GetTargets(owner, field, field.BestPlayPtn, null);
		}
		#endregion

		#region 継承メソッド
		protected override List<AIVirtualCard> GetTargets(AIVirtualCard tagOwner, AIVirtualField field, List<Int32> playPtn, AISituationInfo situation)
		{
			var candidates = base.GetTargets(tagOwner, field, playPtn, situation);

			// 対象選択の場合は選択可能な候補に絞る
			if (this.SelectType == AIScriptTokenArgType.TARGET_SELECT || this.SelectType == AIScriptTokenArgType.SECOND_TARGET_SELECT)
			{
				// Null or empty lists skip the narrowing and are returned unchanged.
				if (candidates != null && candidates.Count > 0)
				{
					candidates = AITargetSelectFilteringUtility.GetLegalCandidates(candidates, playPtn, situation);
				}
			}
			return candidates;
		}

		protected override void CreateLegalSelectTypes()
		{
			this.LegalSelecyTypes = new[]
				{
					AIScriptTokenArgType.ALL_SELECT,
					AIScriptTokenArgType.RANDOM_SELECT,
					AIScriptTokenArgType.TARGET_SELECT,
					AIScriptTokenArgType.SECOND_TARGET_SELECT,
				};
		}
		#endregion
	}
}
