/*
 * Sums an integer point value over the tags whose condition passes for the owner on its own field,
 * with no battle situation.
 */
using System.Collections.Generic;

namespace Wizard
{

    /// <summary>
    /// 雑アドボーナス.
    /// </summary>
    public class HandPlusTagCollection : TagCollection
    {
        // コンストラクタ.
        public HandPlusTagCollection(){}
        
        // コピーコンストラクタ.
        HandPlusTagCollection(HandPlusTagCollection tagCollection) : base(tagCollection){}

        // クローン生成.
        public override TagCollection Clone()
        {
            return new HandPlusTagCollection(this);
        }



        /// <summary>
        /// 雑アドボーナス.
        /// </summary>
        /// <param name="tagOwner">Tag owner.</param>
        /// <param name="playPtn">Play ptn.</param>
        public int GetHandPlus(AIVirtualCard tagOwner, List<int> playPtn)
        {
            // A null owner or an empty collection yields 0, the same as when no tag passes.
            if (tagOwner == null || !HasTag)
            {
                return 0;
            }

            int point = 0;

            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag.CheckCondition(tagOwner, playPtn, field, null))
                {
                    // Each passing tag's evaluated argument is converted to int before being
                    // added, so the conversion happens per tag rather than on the total.
                    point += (int)tag.EvalArg(tagOwner, playPtn, field, null, 0);
                }
            }
            return point;

        }
    }
}
