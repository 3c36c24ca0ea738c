using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// AIのシミュレーションを行うクラスが持つであろうそれぞれのComponentがバトルシミュレーションに参加するために必要なKeyWord。
	/// フォロワーの行動を評価するものを配置する。攻撃や効果を解決した状態を生成し、そのフィールドに点数を入れる。
	/// </summary>
	public interface IBattleSimulationAI
	{
		/// <summary>
		/// 今回のシミュレーションで一番はじめに行ったアクションの情報
		/// </summary>
		AIVirtualActionInfo Cr_FirstActionInfo { get;}
		/// <summary>
		/// シミュレーションで一番点数が高かったフィールド
		/// </summary>
		AIVirtualField Cr_MaxField { get;}
		/// <summary>
		/// 一番大きかったフィールドの点数
		/// </summary>
		float Cr_MaxFieldValue { get; }
		// 自分が最後に何らかのアクションを行ったあと、相手のターンの開始時に最高点が出たフィールドの点数
		float Cr_MaxFieldValueAtSelfTurnEnd { get; }
		/// <summary>
		/// 最もフィールドの点数が高かった際の、アクションの情報一覧
		/// </summary>
		List<AIVirtualActionInfo> Cr_MaxActionInfoSequence { get; }
		/// <summary>
		/// シミュレーターが行ってきたアクション
		/// 常にリストが生成されるため、使用の際はシミュレーション完了後に使用する
		/// </summary>
		/// <param name="originalField"></param>
		/// <param name="doesUseEvo"></param>
		/// <param name="checkTimeOverLogic"></param>
		/// <param name="bestPlayPtnsWithToken"></param>
		/// <param name="forceEvoSituation"></param>
		/// <returns></returns>
		IEnumerator _CrSimulate(AIVirtualField originalField,
								bool doesUseEvo,
								bool checkTimeOverLogic,
								PlayPtnWithToken[] bestPlayPtnsWithToken = null,
								AISituationInfo forceEvoSituation = null);
	}

	/// <summary>
	/// シミュレーションに計算結果を加えるインタフェース
	/// </summary>
	public interface IAITurnEndArgument
	{
		/// <summary>
		/// 行動計画の評価値に付け加える演算をして返す
		/// </summary>
		/// <param name="tagOwner"></param>
		/// <returns></returns>
		float CalculateThreaten(AIVirtualCard tagOwner, ref Tuple<int, int>[] allInplayStatusList);
		/// <summary>
		/// 実際に呼ばれた人か
		/// </summary>
		bool IsAllyTurn { get; }
	}

	/// <summary>
	/// 選択ターゲット式
	/// </summary>
	public interface IAITargetSelectTagCollection
	{
		/// <summary>
		/// 選択画面へ飛ばす情報を追加する
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="field"></param>
		/// <param name="selectInfoList"></param>
		void AddSelectInfoToSelectInfoList(AIVirtualCard owner, AIVirtualField field, ref List<AIVirtualTargetSelectInfo> selectInfoList);
		/// <summary>
		/// 流し込むリストの種類を返す
		/// </summary>
		AIVirtualTargetSelectInfo GetSelectInfo(AIVirtualCard owner, AIVirtualField field, AIScriptTokenArgType selectGroup= AIScriptTokenArgType.TARGET_SELECT);
	}
}
