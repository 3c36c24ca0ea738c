/*
 * Builds barrier data from three positional arguments: damage type, barrier kind and barrier
 * value. InitExpressions checks the two type arguments against fixed legal lists.
 * CreateBarrierInfo converts them to the utility's enums, evaluates the value and returns a
 * damage-cut or damage-clipping info object.
 */
using System;
using Cute;

namespace Wizard
{
	/// <summary>
	/// 障壁を付与する
	/// </summary>
	public class AIGiveBarrier : AIScriptArgumentExpressions
	{
		private AIPolishConvertedExpression _barrierValue;

		/// <summary>
		/// Unlike the evolve tags, these indexes count from the front of the argument list, so the
		/// first three expressions must come in this order.
		/// </summary>
		private const Int32 DAMAGE_TYPE_ARG_INDEX = 0;                  // ダメージ種別引数位置
		private const Int32 BARRIER_TYPE_ARG_INDEX = 1;                 // 障壁の効果種別引数位置
		private const Int32 BARRIER_VALUE_ARG_INDEX = 2;                // 障壁の値引数位置
		private static readonly AIScriptTokenArgType[] LegalDamageTypes = new[]		// この効果が指定できるダメージ種別の配列
		{
			AIScriptTokenArgType.ALL,                                   // あらゆるダメージ
			AIScriptTokenArgType.SKILL_DAMAGE,                          // 技ダメージ
		};
		private static readonly AIScriptTokenArgType[] LegalBarrierTypes = new[]		// この効果が指定できる障壁種別の配列
		{
			AIScriptTokenArgType.DAMAGE_CUT,                            // ダメージ減少
			AIScriptTokenArgType.DAMAGE_CLIP,                           // ダメージ無効化
		};
		#region プロパティ
		public AIScriptTokenArgType DamageType { get; private set; }
		public AIScriptTokenArgType BarrierType { get; private set; }
		#endregion

		#region 公開メソッド
		public AIGiveBarrier(String text) : base(text)
		{
		}

		protected override void InitExpressions(String text)
		{
			base.InitExpressions(text);
			
			// 第1引数にはダメージ種別が来る
			this.DamageType = AIPlayTagInitializingUtility.CreateSingleArgType(this._exprList[DAMAGE_TYPE_ARG_INDEX], LegalDamageTypes);
			// 第2引数には障壁の効果種別が来る
			this.BarrierType = AIPlayTagInitializingUtility.CreateSingleArgType(this._exprList[BARRIER_TYPE_ARG_INDEX], LegalBarrierTypes);
			// 第3引数には障壁の値が来る
			this._barrierValue = this._exprList[BARRIER_VALUE_ARG_INDEX];
		}

		/// <summary>
		///	障壁情報クラスを生成する
		/// </summary>
		/// <param name="tagOwner">評価中のカード</param>
		/// <param name="situation">シチュエーション</param>
		/// <returns></returns>
		public AIBarrierInfoBase CreateBarrierInfo(AIVirtualCard tagOwner, AISituationInfo situation)
		{
			var damageType = AIDamageCutAndClippingUtility.ConvertDamageTypeArgument(this.DamageType);
			var barrierType = AIDamageCutAndClippingUtility.ConvertBarrierTypeArgument(this.BarrierType);

			// Evaluated with the empty play pattern on the owner's own field, so no specific play
			// pattern affects the value; the cast truncates it to Int32.
			var barrierValue = (Int32)this._barrierValue.EvalArg(tagOwner, EnemyAI.EmptyPlayPtn, tagOwner.SelfField, situation);
			switch (barrierType)
			{
				case AIBarrierType.DamageCut:
					return new AIDamageCutInfo(barrierValue, damageType);

				case AIBarrierType.DamageClipping:
					return new AIDamageClippingInfo(barrierValue, 9999, damageType);
				default:
					// Any barrier type that the converter maps to something else yields null, so
					// callers must handle a null result.
					return null;
			}
		}
		#endregion
	}
}
