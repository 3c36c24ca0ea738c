/*
 * Counts a card's fusion ingredients after filtering. GetFusionCount takes ingredients from the
 * card itself, or else from its pre-transform card. When the situation's actor is this same card
 * and the situation has targets, it adds those targets too, then filters the whole list.
 * GetNowFusionCount filters only the card's current ingredients and passes no situation.
 */
using System.Collections.Generic;

/// <summary>
/// 融合カウント計算クラス
/// </summary>
namespace Wizard
{
	/// <summary>
	/// 融合カウントを操る便利クラス
	/// </summary>
	public static class AIFusionCountUtility
	{
		/// <summary>
		/// 融合数取得
		/// </summary>
		/// <param name="tagOwner">融合カウントの持ち主</param>
		/// <param name="argList">引数</param>
		/// <param name="playPtn">プレイの流れ</param>
		/// <param name="situation">状況情報</param>
		/// <returns>（フィルタリングした）融合カウント</returns>
		public static int GetFusionCount(AIVirtualCard tagOwner, List<AIScriptTokenBase> argList, List<int> playPtn, AIFusionSituationInfo situation)
		{
			List<AIVirtualCard> ingredientCards = null;

			// 融合素材を取得
			// 融合カードを持っている
			if (tagOwner.FusionIngredients != null)
			{
				// A new list is built from CardList, so adding situation targets below doesn't
				// touch the ingredient collection's own list.
				ingredientCards = new List<AIVirtualCard>(tagOwner.FusionIngredients.CardList);
			}
			// 進化前カードを持っていて、その進化前カードが融合素材を持っている
			else if (tagOwner.BeforeTransformCard != null && tagOwner.BeforeTransformCard.FusionIngredients != null)
			{
				ingredientCards = new List<AIVirtualCard>(tagOwner.BeforeTransformCard.FusionIngredients.CardList);
			}

			// 融合状況情報の対象をこのカードが使用している時は、融合カウント数に対象のカードを混ぜる
			if (situation != null && situation.Actor.IsSameCard(tagOwner) && situation.HasTargets)
			{
				// A card with no stored ingredients can still count targets. For example, 0 stored
				// ingredients plus 3 targets gives 3 cards before filtering.
				if (ingredientCards == null) ingredientCards = new List<AIVirtualCard>();
				ingredientCards.AddRange(situation.Targets);
			}

			// ここまででnullならこのカードそもそも配合してないしできない、使われていないしカウントの対象もない
			if (ingredientCards == null) return 0;
			// An empty list returns 0 without calling the filter.
			if (ingredientCards.Count <= 0) return 0;

			// 逆順にする
			argList.Reverse();

			// フィルタリング
			List<AIVirtualCard> filteringResult = AIFilteringUtility.MultipleFiltering(ingredientCards, argList, tagOwner, playPtn, situation, true);

			return filteringResult != null ? filteringResult.Count : 0;
		}

		/// <summary>
		/// 今の素材にできてる配合の数を取得する
		/// </summary>
		/// <param name="tagOwner">配合を持っているカード</param>
		/// <param name="filters">フィルタリング</param>
		/// <param name="playPtn">プレイの流れ</param>
		/// <returns>カウント数</returns>
		public static int GetNowFusionCount(AIVirtualCard tagOwner, List<AIScriptTokenBase> filters, List<int> playPtn)
		{
			// Only the card's own ingredients are used here; unlike GetFusionCount, the
			// pre-transform card and the situation targets are ignored.
			if (tagOwner.FusionIngredients == null) return 0;

			List<AIVirtualCard> finalList = AIFilteringUtility.MultipleFiltering(tagOwner.FusionIngredients.CardList, filters, tagOwner, playPtn, null, true);
			// A null filter result counts as 0.
			return finalList != null ? finalList.Count : 0;
		}
	}
}
