using System;
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// バリア効果のSimulation用クラス
	/// </summary>
	public class AIBarrierSimulator
	{
		/// <summary>
		/// 消費する結界のタイプ
		/// </summary>
		public AIScriptTokenArgType CutOrClipType { get; private set; }
		/// <summary>
		/// 消費する結界の計算値
		/// </summary>
		public AIPolishConvertedExpression CutOrClipValue { get; private set; }

		/// <summary>
		/// Barrier Simulatorコンストラクター
		/// </summary>
		/// <param name="value"></param>
		/// <param name="type"></param>
		public AIBarrierSimulator(AIPolishConvertedExpression value, AIScriptTokenArgType type)
		{
			CutOrClipValue = value;
			CutOrClipType = type;
		}

		/// <summary>
		/// 設定されているCutOrClipValueから、evaulateを通した値を取得
		/// </summary>
		/// <param name="tagOwner"></param>
		/// <param name="playPtn"></param>
		/// <param name="field"></param>
		/// <param name="situation"></param>
		/// <returns></returns>
		private int GetCutOrClipValue(AIVirtualCard tagOwner, List<int> playPtn, AIVirtualField field, AISituationInfo situation)
		{
			// With no expression the amount is 0.
			if (CutOrClipValue == null)
			{
				return 0;
			}
			// The cast truncates toward zero, so 2.7 becomes 2.
			return (int)CutOrClipValue.EvalArg(tagOwner, playPtn, field, situation);
		}

		/// <summary>
		/// 指定のターゲットに結界を付与する
		/// </summary>
		/// <param name="targets"></param>
		/// <param name="field"></param>
		/// <param name="tagOwner"></param>
		/// <param name="playPtn"></param>
		/// <param name="situation"></param>
		public void GiveBarrier(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
		{
			// Null or empty targets return before the expression is evaluated.
			if (targets == null || targets.Count <= 0)
			{
				return;
			}
			// Evaluated once and shared by every target, so all targets get the same amount even
			// if the field would evaluate differently per target.
			int cutClipValue = GetCutOrClipValue(tagOwner, playPtn, field, situation);
			for (int i = 0; i < targets.Count; i++)
			{
				AIBarrierSimulationUtility.AddBarrier(targets[i], CutOrClipType, cutClipValue, AIDamageType.All);
			}
		}

		/// <summary>
		/// 結界を1つ削る効果スキルを適用
		/// </summary>
		/// <param name="tagOwner"></param>
		/// <param name="playPtn"></param>
		/// <param name="situation"></param>
		/// <param name="simBarrier"></param>
		public void ApplyToCertainTarget(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, ref AIRemoveBarrierSimulationInfo simBarrier)
		{
			// The amount is evaluated against the owner's own field, not a caller-supplied one.
			AIVirtualField tagOwnerField = tagOwner.SelfField;
			int cutClipValue = GetCutOrClipValue(tagOwner, playPtn, tagOwnerField, situation);
			AIBarrierSimulationUtility.AddRemoveBarrierInfo(ref simBarrier, tagOwner, playPtn, tagOwnerField, situation, CutOrClipType, cutClipValue);
		}

		/// <summary>
		/// 結界を1つ削る効果スキルを指定のターゲットへ適用
		/// </summary>
		/// <param name="targets"></param>
		/// <param name="owner"></param>
		/// <param name="field"></param>
		/// <param name="playPtn"></param>
		/// <param name="situation"></param>
		/// <param name="simBarrierList"></param>
		public void ApplyToTargets(List<AIVirtualCard> targets, AIVirtualCard owner, AIVirtualField field, List<int> playPtn, AISituationInfo situation, ref List<AIRemoveBarrierSimulationInfo> simBarrierList)
		{
			if (targets == null || targets.Count <= 0)
			{
				return;
			}
			AIParamQuery aiParamQuery = field.ParamQuery;
			// Evaluated once for the whole target list.
			int cutClipValue = GetCutOrClipValue(owner, playPtn, field, situation);
			AIBarrierSimulationUtility.AddRemoveBarrierInfoToTargets(ref simBarrierList, targets, owner, playPtn, field, situation, CutOrClipType, cutClipValue);
		}
	}
}
