/*
 * Holds tags whose arguments are AIGiveQuick objects and answers three questions about them for a
 * card being played: how much board-evaluation bonus the quick effects add, whether one of them
 * succeeds in granting quick to a receiver, and whether a candidate matches any tag's target
 * filters. The first two methods check each tag with CheckCondition against the tag owner, its
 * play-position candidates and the field before calling into the AIGiveQuick argument. The third
 * reads only the filters. Beyond the inherited tag list no state is kept, and Clone goes through
 * the copy constructor.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// クイック付与タグ集合.
    /// </summary>
    public class GiveQuickTagCollection : TagCollection
    {
        // コンストラクタ.
        public GiveQuickTagCollection(){}
        
        // コピーコンストラクタ.
        GiveQuickTagCollection(GiveQuickTagCollection param) : base(param){}

        // クローン生成.
        public override TagCollection Clone()
        {
            return new GiveQuickTagCollection(this);
        }

 
        /// <summary>
        /// クイック召喚時の、場の盤面評価値ボーナスを取得.
        /// </summary>
        /// <returns>場の盤面評価値ボーナス</returns>
        /// <param name="playCard">操作対象のカード.</param>
        /// <param name="tagOwner">タグを持っているカード.</param>
        /// <param name="field">フィールドクラス</param>
        /// <param name="playPtn">タグを持っているカードの召喚位置候補.</param>
        public float GetPlayBonus(AIVirtualCard playCard, AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn)
        {
            float bonus = 0.0f;

            if (HasTag)
            {
                // Every tag whose condition passes contributes, so bonuses add up: passing tags
                // returning 2.0 and 0.5 give 2.5, and no passing tag leaves 0.
                for(int i=0; i < TagList.Count; i++)
                {
                    if (TagList[i].CheckCondition(tagOwner, playPtn, field, null))
                    {
                        // The cast result is used without a null check, so each tag held here must
                        // carry an AIGiveQuick argument.
                        AIGiveQuick giveQuick = TagList[i].ArgumentExpressions as AIGiveQuick;
                        bonus += giveQuick.GetQuickPlayBonus(playCard, field, playPtn, tagOwner);
                    }
               }
            }

            return bonus;
        }

        /// <summary>
        /// クイック実行.
        /// </summary>
        /// <returns>召喚に成功した時に真</returns>
        /// <param name="receiver">Receiver.</param>
        /// <param name="tagOwner">Tag owner.</param>
        /// <param name="field">Field.</param>
        /// <param name="playPtn">Play ptn.</param>
        public bool ExecuteGiveQuick(AIVirtualCard receiver, AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn)
        {
            if (HasTag)
            {
                for(int i=0; i < TagList.Count; i++)
                {
                    if (TagList[i].CheckCondition(tagOwner, playPtn, field, null))
                    {
                        AIGiveQuick giveQuick = TagList[i].ArgumentExpressions as AIGiveQuick;
                        // Passing tags are tried in list order, and the first one whose GiveQuick
                        // succeeds ends the loop; a failed attempt moves on to the next tag.
                        if (giveQuick.GiveQuick(receiver, field, playPtn, tagOwner))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// クイック付与対象に該当するか否かを判定する.
        /// </summary>
        /// <returns>クイック付与対象に該当する場合に真</returns>
        /// <param name="candidate">付与候補カード</param>
        /// <param name="tagOwner">タグ保持者＝対象スキルの持ち主"</param>
        /// <param name="playPtn">fieldにおけるtagOwnerの位置候補."</param> 
        public bool IsGiveQuickTarget(AIVirtualCard candidate, AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn)
        {
            if (HasTag)
            {
                for (int i = 0; i < TagList.Count; i++)
                {
                    // Tag conditions are not evaluated here; a candidate qualifies as soon as one
                    // tag's filters match it against the ally in-play cards.
                    AIGiveQuick giveQuick = TagList[i].ArgumentExpressions as AIGiveQuick;
                    if (AIFilteringUtility.CheckMatchTargetFiltering(
                        candidate, field.AllyInplayCards, giveQuick.Filters, playPtn, tagOwner, null))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
