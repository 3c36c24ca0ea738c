/*
 * Totals the PP that a card's recover-PP tags would give back when a card is played. A tag adds
 * its recover amount only when two checks pass: its condition must hold for the given situation,
 * and its AIPlayRecoverPP argument must accept the played card, with the ally hand cards passed as
 * candidates.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class PlayRecoverPpTagCollection : TagCollection
    {
        /******************************
         * 明示的にコンストラクタを定義
         ******************************/
        //基本コンストラクタ
        public PlayRecoverPpTagCollection ()
        {
        }

        //クローン用コンストラクタ
        private PlayRecoverPpTagCollection (PlayRecoverPpTagCollection param)
            : base (param)
        {
        }

        /******************************
         * Overrides
         ******************************/
        public override TagCollection Clone ()
        {
            return new PlayRecoverPpTagCollection (this);
        }

        /******************************
         * Behavior
         ******************************/
        public int GetPlayRecoverPp (AIVirtualCard tagOwner, AIVirtualCard playCard, List<int> playPtn, AISituationInfo situation)
        {
            int recoverPp = 0;
            // A null or dead owner, or an empty collection, gives 0.
            if (null == tagOwner || tagOwner.IsDead || !this.HasTag) {
                return recoverPp;
            }

            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < this.TagList.Count; ++i) {
                AIPlayTag tag = this.TagList [i];
                if (tag.CheckCondition (tagOwner, playPtn, field, situation)) {
                    AIPlayRecoverPP playRecoverArg = tag.ArgumentExpressions as AIPlayRecoverPP;
                    // Tags whose argument is not an AIPlayRecoverPP fail the null check, and the
                    // && stops before the filter runs. The condition and the filter see the same
                    // field and situation.
                    if (playRecoverArg != null && playRecoverArg.GetFilteredCards (tagOwner, playCard, field, playPtn, field.AllyHandCards, situation)) {
                        recoverPp += playRecoverArg.GetPlayRecoverPp (tagOwner, playPtn, field, situation);
                    }
                }
            }

            return recoverPp;
        }
    }
}
