/*
 * Builds the list of token IDs that a card's reanimate tags would bring back for a play pattern.
 * Only tags with an AIPlayReanimate argument and a passing condition take part. For each one, the
 * argument supplies a cost, AIReanimateSimulationUtility turns that cost into a token ID, and the
 * ID is repeated as many times as the argument's count.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class PlayReanimateTagCollection : TagCollection
	{
		/******************************
		 * 明示的にコンストラクタを定義
		 ******************************/
		//基本コンストラクタ 
		public PlayReanimateTagCollection()
		{
		}

		//クローン用コンストラクタ 
		private PlayReanimateTagCollection(PlayReanimateTagCollection tagCollection)
			: base(tagCollection)
		{
		}

		/******************************
		 * Overrides
		 ******************************/
		public override TagCollection Clone()
		{
			return new PlayReanimateTagCollection(this);
		}

		/******************************
		 * Behavior
		 ******************************/
		public List<int> GetPlayReanimateTokenIds(AIVirtualCard tagOwner, List<int> playPtn)
		{
			List<int> tokenIds = null;
			// An owner already on the field, a null owner or an empty collection returns null, not
			// an empty list, so callers must handle null.
			if (null == tagOwner || tagOwner.IsOnField || !this.HasTag)
			{
				return tokenIds;
			}

			var field = tagOwner.SelfField;

			for (int i = 0; i < this.TagList.Count; ++i)
			{
				var tag = this.TagList[i];
				var arg = tag.ArgumentExpressions as AIPlayReanimate;
				if (null != arg && tag.CheckCondition(tagOwner, playPtn, field))
				{
					int cost = arg.GetReanimateCost(tagOwner, playPtn);
					int playReanimateTokenID = AIReanimateSimulationUtility.EvalReanimateTokenID(tagOwner, cost, playPtn);
					// A result of -1 means no ID was found for that cost, so this tag adds
					// nothing.
					if (playReanimateTokenID != -1)
					{
						int count = arg.GetReanimateCount(tagOwner, playPtn);
						if (count > 0)
						{
							if (null == tokenIds)
							{
								tokenIds = new List<int>();
							}
							// With a count of 3 and ID 42, the list gets 42 three times. IDs from
							// different tags stay in tag order, and a count of 0 or less adds
							// nothing.
							for (int j = 0; j < count; j++)
							{
								tokenIds.Add(playReanimateTokenID);
							}
						}
					}
				}
			}

			return tokenIds;
		}
	}
}
