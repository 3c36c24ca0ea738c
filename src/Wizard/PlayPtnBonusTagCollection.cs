/*
 * Sums float bonus values from a card's tags for a play pattern. Each tag whose condition holds on
 * the owner's field adds its evaluated argument, and Clone keeps the copy as this subclass.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class PlayPtnBonusTagCollection : TagCollection
	{
		/******************************
		 * 明示的にコンストラクタを定義
		 ******************************/
		//基本コンストラクタ 
		public PlayPtnBonusTagCollection ()
		{
		}

		//クローン用コンストラクタ 
		private PlayPtnBonusTagCollection (PlayPtnBonusTagCollection tagCollection)
			: base (tagCollection)
		{
		}

		/******************************
		 * Overrides
		 ******************************/
		public override TagCollection Clone ()
		{
			return new PlayPtnBonusTagCollection (this);
		}

		/******************************
		 * Behavior
		 ******************************/
        public float GetPlayPtnBonus (AIVirtualCard tagOwner, List<int> playPtn)
		{
			// Unlike the plus-count sum, a dead owner also scores 0 here, as do a null owner and
			// an empty collection.
			if (null == tagOwner || tagOwner.IsDead || !this.HasTag) {
				return 0f;
			}

            float playPtnBonus = 0f;

			AIVirtualField field = tagOwner.SelfField;

			for (int i = 0; i < this.TagList.Count; ++i) {
				AIPlayTag tag = this.TagList [i];
                if (tag.CheckCondition (tagOwner, playPtn, field, null))
                {
                    // Nothing is truncated, so fractions accumulate: passing tags worth 0.5 and
                    // 0.25 give 0.75.
                    playPtnBonus += tag.EvalArg (tagOwner, playPtn, field);
				}
			}

            return playPtnBonus;
		}
    }
}
