namespace Wizard
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// 変身先を増やす効果のコストを表すクラス
	/// </summary>
	public class AIChoiceTransformCostInformation
	{
		/// <summary>
		/// コスト
		/// </summary>
		public AIPolishConvertedExpression Cost;

		/// <summary>
		/// コスト効果適用条件
		/// </summary>
		public AIConditionExpressions Condition { get; private set; }

		/// <summary>
		/// 適用条件をセットします
		/// </summary>
		/// <param name="cond">AI条件式タグ</param>
		public void SetCondition( AIConditionExpressions cond )
		{
			Condition = cond;
		}

		/// <summary>
		/// 条件を満たしているか判定
		/// </summary>
		/// <param name="owner">判定の主体（達成条件の持ち主）</param>
		/// <param name="field">場</param>
		/// <param name="playPtn">判定に使用するプレイパターン</param>
		/// <param name="situation">場面状態（省略可）</param>
		/// <returns>達成条件を満たしているか</returns>
		public bool CheckCondition
		(
			AIVirtualCard owner,
			AIVirtualField field,
			List<int> playPtn,
			AISituationInfo situation
		)
		{
			// A missing or empty condition always counts as met.
			if ( Condition == null || Condition.IsEmpty )
			{ // 条件が設定されていないならtrue
				return true;
			}

			return Condition.CheckCondition( owner, playPtn, field, situation );
		}
    }

	/// <summary>
	/// 登場風変身
	/// 変身Cost
	/// </summary>
	public class AIChoiceTransform : AIScriptArgumentExpressions
	{
		public AIChoiceTransform( string text ) : base( text ) { }

		/// <summary>
		/// 変身コストの情報を持ち主に登録する
		/// </summary>
		/// <param name="owner">変身先の基礎情報、持ち主</param>
		/// <param name="field">場</param>
		/// <param name="cond">コスト適用条件</param>
		public void RegisterSelfToOwner(AIVirtualCard owner, AIVirtualField field, AIConditionExpressions cond)
		{
			for ( int i = 0; i < _exprList.Count; ++i )
			{
				// 設定
				var data = new AIChoiceTransformCostInformation() { Cost = _exprList[i] };
				// cond must be non-null here. An empty condition is not stored, and CheckCondition
				// treats the resulting null as met. All entries from one call share the same
				// condition instance.
				if(!cond.IsEmpty)
				{
					data.SetCondition( cond );
				}
				
				// 登録
				owner.ChoiceTransformCostList = AIParamQuery.AddElementToList( data, owner.ChoiceTransformCostList, false );
			}
		}
	}
}
