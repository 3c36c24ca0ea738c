/*
 * Removes from a candidate list every card that a passing tag's filters mark as one to ignore,
 * leaving the cards that may still be targeted. Marks from all tags are gathered first and removed
 * in a single pass at the end.
 */
using System.Collections.Generic;

namespace Wizard
{

    /// <summary>
    /// ターゲット無視タグ.
    /// </summary>
    public class IgnoreTargetTagCollection : TagCollection
    {
        // コンストラクタ.
        public IgnoreTargetTagCollection(){}
        
        // コピーコンストラクタ.
        IgnoreTargetTagCollection(IgnoreTargetTagCollection tagCollection) : base(tagCollection){}

        // クローン生成.
        public override TagCollection Clone()
        {
            return new IgnoreTargetTagCollection(this);
        }



        /// <summary>
        /// 対象無視タグを持つカードを絞り込む.
        /// </summary>
        /// <param name="tagOwner">タグを持っているカード.</param>
        /// <param name="candidates">候補.</param>
        /// <param name="playPtn">tagOwnerの配置位置候補.</param>
        /// <param name="situation">戦況. nullのときがある.</param>
        public List<AIVirtualCard> FilteringIgnoreTargets(AIVirtualCard tagOwner, List<AIVirtualCard> candidates, List<int> playPtn, AISituationInfo situation)
        {
            List<AIVirtualCard> retCards = new List<AIVirtualCard>();

            if (candidates == null || candidates.Count <= 0)
            {
                return retCards;
            }

            // With a null owner or no tags the input list itself is returned, not a copy, so a
            // caller that changes the result changes its own candidates. Null or empty candidates
            // instead give a new empty list.
            if (tagOwner == null || !HasTag)
            {
                return candidates;
            }
            retCards = new List<AIVirtualCard>(candidates);

            //対象除外判定に引っかかった候補を、対象除外判定に引っかかった候補リストに格納.
            List<AIVirtualCard> ignoreTargets = new List<AIVirtualCard>();
            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag.CheckCondition(tagOwner, playPtn, field, situation))
                {
                    AIFiltersArgument filters = tag.ArgumentExpressions as AIFiltersArgument;
                    if (filters != null)
                    {
                        // Each tag filters the full copy, which is not shrunk inside the loop, so
                        // every tag sees all candidates; a card marked by more than one tag is
                        // stored once.
                        List<AIVirtualCard> filteredCards = filters.GetFilteredTargets(retCards, tagOwner, playPtn, situation, true);
                        for (int j = 0; j < filteredCards.Count; j++)
                        {
                            if (!ignoreTargets.Contains(filteredCards[j]))
                            {
                                ignoreTargets.Add(filteredCards[j]);
                            }
                        }
                    }
                }
            }
            //絞り込んだあとの残った候補リストから、対象除外判定に引っかかった候補リストに含まれるものを削除.
            retCards.RemoveAll((AIVirtualCard c) => { return ignoreTargets.Contains(c); });

            // Example: candidates are A, B and C; one tag marks A and another marks A and C, so
            // the ignore list is A, C and the result is B.
            return retCards;
        }
    }
}
