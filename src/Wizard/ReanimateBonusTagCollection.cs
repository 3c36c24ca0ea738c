/*
 * Sums a reanimate bonus for a card under a play pattern from every tag whose condition holds on
 * the owner's field. Clone keeps the copy as this subclass.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class ReanimateBonusTagCollection : TagCollection
    {
        /******************************
         * 明示的にコンストラクタを定義
         ******************************/
        //基本コンストラクタ 
        public ReanimateBonusTagCollection()
        {
        }

        //クローン用コンストラクタ 
        private ReanimateBonusTagCollection(ReanimateBonusTagCollection tagCollection)
            : base(tagCollection)
        {
        }

        /******************************
         * Overrides
         ******************************/
        public override TagCollection Clone()
        {
            return new ReanimateBonusTagCollection(this);
        }

        /******************************
         * Behavior
         ******************************/
        public float GetReanimateBonus(AIVirtualCard tagOwner, List<int> playPtn)
        {
            float bonus = 0f;
            // A null owner or an empty collection returns 0. Unlike the bonus and recover-PP sums,
            // a dead owner is not excluded.
            if (null == tagOwner || !this.HasTag)
            {
                return bonus;
            }

            var field = tagOwner.SelfField;

            for (int i = 0; i < this.TagList.Count; ++i)
            {
                var tag = this.TagList[i];
                // This uses the three-argument CheckCondition overload, so no situation is passed.
                if (tag.CheckCondition(tagOwner, playPtn, field))
                {
                    // Values add as floats: passing tags worth 2 and 0.5 give 2.5.
                    bonus += tag.EvalArg(tagOwner, playPtn, field);
                }
            }

            return bonus;
        }
    }
}
