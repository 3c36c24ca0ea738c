/*
 * Simulates a metamorphose effect on cards chosen through the evolve-tag machinery. The base class
 * reads the select type from the second-to-last argument, and this class takes the last argument
 * as the ID to transform into. RunTagMethod then hands the resolved targets to
 * AIMetamorphoseSimulationUtility according to that select type. Candidates come from every
 * referable card on the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;

namespace Wizard
{
	/// <summary>
	/// 指定カードをメタモルフォーゼする
	/// </summary>
	public class AIEvoMetamorphose : AIEvoTagArgument
	{
		#region フィールド
		/// <summary>
		/// Counted from the end of the argument list, so 1 means the last expression; with four
		/// expressions the ID is read from index 3.
		/// </summary>
		private readonly Int32 METAMORPHOSE_ID_ARG_OFFSET = 1; // 変身先ID指定位置オフセット
		#endregion

		#region プロパティ
		/// <summary>
		/// Moved from the base default of 1 because the ID occupies the last slot, so the select
		/// type is read from index Count - 2.
		/// </summary>
		protected override Int32 SELECT_TYPE_ARG_OFFSET => 2; // 対象選択引数位置オフセット
		public AIPolishConvertedExpression MetamorphoseId { get; private set; }
		#endregion

		#region 公開メソッド
		public AIEvoMetamorphose(String text) : base(text)
		{
		}

		protected override void InitExpressions(String text)
		{
			base.InitExpressions(text);

			// 特別な処理に使用する引数
			this.MetamorphoseId = this._exprList[this._exprList.Count - this.METAMORPHOSE_ID_ARG_OFFSET];
		}

		protected override void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner, List<Int32> playPtn, AISituationInfo situation)
		{
			base.RunTagMethod(targets, field, tagOwner, playPtn, situation);

			// The base step always runs first; with no resolved targets there is nothing to
			// transform, and the ID is not even evaluated.
			if (targets == null || targets.Count <= 0)
			{
				return;
			}

			var metamorphoseID = this.MetamorphoseId.EvalID();
			switch (this.SelectType)
			{
				case AIScriptTokenArgType.ALL_SELECT:
					AIMetamorphoseSimulationUtility.MetamorphoseAll(field, targets, metamorphoseID, tagOwner, situation);
					break;
				case AIScriptTokenArgType.RANDOM_SELECT:
					AIMetamorphoseSimulationUtility.MetamorphoseRandom(field, targets, metamorphoseID, tagOwner, playPtn, situation);
					break;
				case AIScriptTokenArgType.TARGET_SELECT:
				case AIScriptTokenArgType.SECOND_TARGET_SELECT:
					AIMetamorphoseSimulationUtility.MetamorphoseTarget(field, targets, metamorphoseID, situation, this.SelectType);
					break;
			}
		}

		/// <summary>
		/// Transforming a card does not count as killing it, so a candidate is never reported as
		/// going to die through this tag.
		/// </summary>
		public override Boolean IsTargetGoingToDie(AIVirtualCard owner, AIVirtualCard candidate, AISituationInfo situation)
		{
			// メタモルフォーゼは死亡（別の存在）させることができないので原則false
			return false;
		}
		#endregion

		#region 継承メソッド
		/// <summary>
		/// 対象としてしうるカードの列挙を返す
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		protected override List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
		{
			return field.CardListSet.AllReferableCards;
		}
		#endregion
	}
}
