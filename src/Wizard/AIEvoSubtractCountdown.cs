/*
 * Lowers the countdown of amulets on the owner's side of the field. The last argument is the
 * amount and the second-to-last is the select type. Candidates are the ally in-play cards,
 * narrowed by a filter that keeps only countdown amulets. RunTagMethod passes the result to
 * AISkillSimulationUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;

namespace Wizard
{
	/// <summary>
	/// 指定カードの進化までのカウントを減少させる
	/// </summary>
	public class AIEvoSubtractCountdown : AIEvoTagArgument
	{
		#region フィールド
		private const Int32 COUNTDOWN_ARG_OFFSET = 1;   // 進化カウント引数位置オフセット
		/// <summary>
		/// Expression for the amount to subtract; it is taken from the last argument in
		/// InitExpressions and evaluated again on each run.
		/// </summary>
		private AIPolishConvertedExpression _countDownArg;
		#endregion

		#region プロパティ
		protected override Int32 NON_FILTER_FIRST_OFFSET => 2;      // フィルタ非依存の最初の引数位置オフセット（引数リストの後ろから数えて何番目が最初か）
		protected override Int32 SELECT_TYPE_ARG_OFFSET => 2;      // 対象選択引数位置オフセット
		#endregion
		#region 公開メソッド
		public AIEvoSubtractCountdown(String text) : base(text) { }

		/// <summary>
		/// RANDOM_SELECT is left out of the legal list, and RunTagMethod's switch likewise handles
		/// only ALL, TARGET and SECOND_TARGET.
		/// </summary>
		protected override void CreateLegalSelectTypes()
		{
			// アミュレットにしか対応していないため、ALLとTARGET、SECOND_TARGETのみ
			this.LegalSelecyTypes = new[]
			{
				AIScriptTokenArgType.ALL_SELECT,
				AIScriptTokenArgType.TARGET_SELECT,
				AIScriptTokenArgType.SECOND_TARGET_SELECT,
			};
		}

		protected override void InitExpressions(String text)
		{
			base.InitExpressions(text);

			this._countDownArg = this._exprList[this._exprList.Count - COUNTDOWN_ARG_OFFSET];
		}

		protected override void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner, List<Int32> playPtn, AISituationInfo situation)
		{
			base.RunTagMethod(targets, field, tagOwner, playPtn, situation);

			if (targets == null || targets.Count <= 0)
			{
				return;
			}

			// Evaluated on the owner's own field with a null situation instead of the situation
			// passed to this method; the result is truncated to Int32.
			var countDown = (Int32)this._countDownArg.EvalArg(tagOwner, playPtn, tagOwner.SelfField, null);
			switch (this.SelectType)
			{

				case AIScriptTokenArgType.ALL_SELECT:
					AISkillSimulationUtility.SubtractCountdownAll(targets, countDown, situation);
					break;
				case AIScriptTokenArgType.TARGET_SELECT:
				case AIScriptTokenArgType.SECOND_TARGET_SELECT:
					AISkillSimulationUtility.SubtractCountdownTarget(situation, targets, this.SelectType, countDown);
					break;
			}
		}

		public override Boolean IsTargetGoingToDie(AIVirtualCard owner, AIVirtualCard candidate, AISituationInfo situation)
		{
			// この処理で死ぬことはない
			return false;
		}
		#endregion
		#region 継承メソッド
		protected override List<AIVirtualCard> GetFilteredTargets(List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<Int32> playPtn,
																	AISituationInfo situation, Boolean isBlockDead = true)
		{
			// Replaces the inherited filtering so that only countdown amulets among the candidates
			// can pass, using the same filters, play pattern and dead-card flag.
			return AIFilteringUtility.FilteringForCountdownAmuletOnly(candidates, tagOwner, this.TargetFilters, playPtn, situation, isBlockDead);
		}

		/// <summary>
		/// 対象としてしうるカードの列挙を返す
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		protected override List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
		{
			return field.AllyInplayCards;
		}
		#endregion
	}
}
