/*
 * Sums a priority bonus for a card under a play pattern from the tags whose condition holds on the
 * owner's own field. Clone keeps the copy as this subclass.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class PriorityTagCollection : TagCollection
	{
		/******************************
		 * 明示的にコンストラクタを定義
		 ******************************/
		//基本コンストラクタ 
		public PriorityTagCollection ()
		{
		}

		//クローン用コンストラクタ 
		private PriorityTagCollection (PriorityTagCollection tagCollection)
			: base (tagCollection)
		{
		}

		/******************************
		 * Overrides
		 ******************************/
		public override TagCollection Clone ()
		{
			return new PriorityTagCollection(this);
		}

        /******************************
		 * Behavior
		 ******************************/
        public float GetPriorityBonus (AIVirtualCard tagOwner, List<int> playPtn)
        {
            // A null owner or an empty collection gives 0. A dead owner is not excluded here.
            if (null == tagOwner || !this.HasTag) {
                return 0f;
            }

            float bonus = 0f;

            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < this.TagList.Count; ++i) {
                AIPlayTag tag = this.TagList [i];
                if (tag.CheckCondition (tagOwner, playPtn, field, null)) {
                    // The float sum has no cap or rounding: passing tags worth 1.5 and -0.5 give
                    // 1.0, and a negative total is returned as it is.
                    bonus += tag.EvalArg (tagOwner, playPtn, field);
                }
            }

            return bonus;
        }
    }
}
