/*
 * Decides whether a card ignores a break by checking its tags against the owner's own field; one
 * passing tag is enough.
 */
using System.Collections.Generic;

namespace Wizard
{

    /// <summary>
    /// ブレイク無視判定時に参照するタグ集合.
    /// </summary>
    public class IgnoreBreakTagCollection : TagCollection
    {
        // コンストラクタ.
        public IgnoreBreakTagCollection(){}
        
        // コピーコンストラクタ.
        IgnoreBreakTagCollection(IgnoreBreakTagCollection param) : base(param){}

        // クローン生成.
        public override TagCollection Clone()
        {
            return new IgnoreBreakTagCollection(this);
        }


        /// <summary>
        /// ブレイクを無視するか否か.
        /// </summary>
        /// <returns>ブレイクを無視するなら真.</returns>
        /// <param name="tagOwner">タグを保有しているカード.</param>
        /// <param name="playPtn">配置位置候補.</param>
        public bool IsIgnoreBreak(AIVirtualCard tagOwner, List<int> playPtn)
        {
            // A null owner or no tags means the break is not ignored.
            if (tagOwner == null || !HasTag)
            {
                return false;
            }

            //チェックに引っかかるタグが１つでもあれば、ブレイクを無視するという判定.
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                // Tags for which IsHoldingEVAL is true are skipped and never make the result true,
                // whatever their condition.
                if (tag.IsHoldingEVAL())
                {
                    continue;
                }
                // The situation is null because this check takes no battle state.
                if (tag.CheckCondition(tagOwner, playPtn, tagOwner.SelfField, null))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
