/*
 * Adds up integer plus-amounts from the tags a card holds for a given play pattern.
 * GetPlayPlusCount checks each tag's condition against the owner's own field and sums the
 * evaluated argument of every tag that passes. Clone goes through the private copy constructor, so
 * the copy keeps this subclass type.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class PlayPlusTagCollection : TagCollection
    {
        /******************************
         * 明示的にコンストラクタを定義
         ******************************/
        //基本コンストラクタ 
        public PlayPlusTagCollection ()
        {
        }

        //クローン用コンストラクタ 
        private PlayPlusTagCollection (PlayPlusTagCollection tagCollection)
			:base (tagCollection)
        {
        }

        /******************************
         * Overrides
         ******************************/
        public override TagCollection Clone ()
        {
            return new PlayPlusTagCollection (this);
        }

        /******************************
         * Behavior
         ******************************/
        public int GetPlayPlusCount (AIVirtualCard tagOwner, List<int> playPtn)
        {
            // A null owner or an empty collection gives 0 instead of a count.
            if ((null == tagOwner) || !this.HasTag) {
                return 0;
            }

            int count = 0;

            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < this.TagList.Count; ++i) {
                AIPlayTag tag = this.TagList [i];
                if (tag.CheckCondition (tagOwner, playPtn, field, null)) {
                    // The cast drops any fraction from each tag before it is added, so two passing
                    // tags worth 1.5 each sum to 2, not 3.
                    count += (int)tag.EvalArg (tagOwner, playPtn, field);
                }
            }

            return count;
        }
    }
}
