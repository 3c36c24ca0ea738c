/*
 * Answers whether any of a card's reanimate-evo tags has its condition met for a play pattern on
 * the owner's field.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class ReanimateEvoTagCollection : TagCollection
	{
		/******************************
		 * 明示的にコンストラクタを定義
		 ******************************/
		//基本コンストラクタ 
		public ReanimateEvoTagCollection()
		{
		}

		//クローン用コンストラクタ 
		private ReanimateEvoTagCollection(ReanimateEvoTagCollection tagCollection)
			: base(tagCollection)
		{
		}

		/******************************
         * Overrides
         ******************************/
		public override TagCollection Clone()
		{
			return new ReanimateEvoTagCollection(this);
		}

		/******************************
		 * Behavior
		 ******************************/
		public bool IsReanimateEvo(AIVirtualCard tagOwner, List<int> playPtn)
		{
			// A null owner or an empty collection means false.
			if (null == tagOwner || !this.HasTag)
			{
				return false;
			}

			var field = tagOwner.SelfField;

			for (int i = 0; i < this.TagList.Count; ++i)
			{
				// The loop stops at the first passing tag, so the conditions of later tags are not
				// evaluated. If no tag passes, the result is false.
				if (this.TagList[i].CheckCondition(tagOwner, playPtn, field))
				{
					return true;
				}
			}

			return false;
		}
	}
}
