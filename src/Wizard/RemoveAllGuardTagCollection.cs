/*
 * Picks the guard cards, out of given candidates, that a card's remove-all-guard tags could strip.
 * Each tag whose argument is an AIRemoveAllGuard and whose condition holds filters the candidates
 * and drops the cards without guard. The rest are merged into one result through
 * AIParamQuery.AddRangeToList.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class RemoveAllGuardTagCollection : TagCollection
    {
        /******************************
         * 明示的にコンストラクタを定義
         ******************************/
        //基本コンストラクタ
        public RemoveAllGuardTagCollection()
        {
        }

        //クローン用コンストラクタ
        private RemoveAllGuardTagCollection(RemoveAllGuardTagCollection tagCollection)
            : base(tagCollection)
        {
        }

        /******************************
         * Overrides
         ******************************/
        public override TagCollection Clone()
        {
            return new RemoveAllGuardTagCollection(this);
        }

        /******************************
         * Behavior
         ******************************/
        /// <summary>
        /// 自身が持つ　”ガード能力をガードを持つ対象から除去する”タグから、引数の候補のリストの中で除去対象を取得する
        /// </summary>
        public List<AIVirtualCard> GetRemovableGuardCardList(AIVirtualCard tagOwner, List<AIVirtualCard> candidates, List<int> playPtn)
        {
            // Null or empty candidates return null at once, before any tag condition is evaluated.
            if (null == tagOwner || null == candidates || candidates.Count <= 0)
            {
                return null;
            }

            List<AIVirtualCard> guardCards = null;

            var field = tagOwner.SelfField;

            for (int i = 0; i < this.TagList.Count; i++)
            {
                var tag = this.TagList[i];
                var removeAllGuardArg = tag.ArgumentExpressions as AIRemoveAllGuard;
                // Tags with another argument type fail the null check, and the && skips their
                // condition.
                if (null != removeAllGuardArg && tag.CheckCondition(tagOwner, playPtn, field))
                {
                    var targets = removeAllGuardArg.GetFilteredTargets(candidates, tagOwner, playPtn, null, true);
                    // A null filter result skips the tag. A non-null result is then trimmed in
                    // place by RemoveAll, so the list the filter returned is itself changed.
                    if (null != targets)
                    {
                        //ガードを除去できるか判定
                        targets.RemoveAll(c => c.IsGuard == false);
                        //除去できるならリストに追加
                        guardCards = AIParamQuery.AddRangeToList(targets, guardCards, true);
                    }
                }
            }

            // The result is null if no tag reached the merge. Otherwise it is what AddRangeToList
            // last returned, built in tag order.
            return guardCards;
        }
    }
}
