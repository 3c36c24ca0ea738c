/*
 * Adds tokens on evolution. Execute does nothing unless it is given a situation whose action is
 * EVOLVE and whose actor passes the filters; otherwise it defers to the inherited token logic.
 */
using System;
using System.Collections.Generic;
using Cute;

namespace Wizard
{
	public class AIEvoToken : AICommonTokenArgument
	{
		#region プロパティ
		public List<AIScriptTokenBase> Filters { get; private set; }
		#endregion

		#region 公開メソッド
		public AIEvoToken(String text) : base(text)
		{
		}

		protected override void InitExpressions(String text)
		{
			base.InitExpressions(text);

			// 特別な処理に使用する引数
			this.Filters = GetFilters(this._exprList.GetRange(0, this._exprList.Count - 2));
		}

		public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<Int32> playPtn, AISituationInfo situation = null)
		{
			if (situation == null || situation.ActionType != AIOperationType.EVOLVE)
			{
				return;
			}

			// 単なるフィルタ
			if (!AIFilteringUtility.CheckMatchTargetFiltering(situation.Actor, null, Filters, playPtn, tagOwner, situation))
			{
				return;
			}

			base.Execute(tagOwner, field, playPtn, situation);
		}

		/// <summary>
		///	評価を確定させるため、効果に応じてどれだけの数トークンを追加するかを返す
		/// </summary>
		/// <param name="tagOwner"></param>
		/// <param name="playPtn"></param>
		/// <param name="situation"></param>
		/// <returns></returns>
		public Int32 GetTokenCount(AIVirtualCard tagOwner, List<Int32> playPtn, AISituationInfo situation)
		{
			// Evaluates the inherited token count expression on the owner's own field and
			// truncates it to Int32.
			return (Int32)this.tokenCount.EvalArg(tagOwner, playPtn, tagOwner.SelfField, situation);
		}
		#endregion
	}
}
