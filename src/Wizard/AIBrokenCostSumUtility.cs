/*
 * Sums the base cost of destroyed cards on the tag owner's side that pass the given filters. The
 * owner's IsAlly flag picks the ally or enemy destroyed list, and each card in that list is
 * checked with AIFilteringUtility.CheckMatchTargetFiltering.
 */
namespace Wizard
{
    using System.Collections.Generic;

    /// <summary>
    /// 破壊されたカードのコスト合計を取得
    /// </summary>
    public class AIBrokenCostSumUtility
    {
        /// <summary>
        /// 破壊されたカードのコスト合計
        /// </summary>
        /// <param name="field">場情報</param>
        /// <param name="tagOwner">破壊されたかを見たいカード</param>
        /// <param name="filters">対象への絞り込み</param>
        /// <param name="playPtn">プレイの流れ</param>
        /// <param name="situation">状況情報(将軍の個体値操作後のターゲットが渡される)</param>
        /// <returns>コストの合計(破壊されたカードがいない時は0)</returns>
        public static int GetBrokenCostSum(AIVirtualField field, AIVirtualCard tagOwner, List<AIScriptTokenBase> filters, List<int> playPtn, AISituationInfo situation)
        {
            int costSum = 0;

            List<AIVirtualCard> destroyCards = tagOwner.IsAlly ? field.CardListSet.AllyDestroyedCards : field.CardListSet.EnemyDestroyedCards;

            // With an empty destroyed list, or with no card passing the filters, costSum stays 0.
            for (int i = 0; i < destroyCards.Count; i++)
            {
                AIVirtualCard target = destroyCards[i];

                // フィルタリング
                if (AIFilteringUtility.CheckMatchTargetFiltering(target, destroyCards, filters, playPtn, tagOwner, situation))
                {
                    // The sum uses BaseCost. For example, two passing cards with base costs 2 and
                    // 5 give 7.
                    costSum += target.BaseCost;
                }
            }

            return costSum;
        }
    }
}
