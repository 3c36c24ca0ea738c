using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Which of the cards a played card may target the AI should target.
	/// </summary>
	public class PlayoutTargetTagCollection : TagCollection
	{
		public PlayoutTargetTagCollection() { }

		private PlayoutTargetTagCollection(PlayoutTargetTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new PlayoutTargetTagCollection(this);
		}

		/// <summary>
		/// The selectable cards that pass the filters of a tag that holds; all of them when no tag
		/// narrows them down.
		/// </summary>
		public List<AIVirtualCard> GetPlayoutTargets(AIVirtualCard tagOwner, AIVirtualField field, List<AIVirtualCard> selectableCards)
		{
			List<int> playPtn = field.BestPlayPtn;
			List<AIVirtualCard> result = null;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				var filters = tag.ArgumentExpressions as AIFiltersArgument;
				if (filters == null || !tag.CheckCondition(tagOwner, playPtn, field, null))
				{
					continue;
				}
				result = AIParamQuery.AddRangeToList(filters.GetFilteredTargets(selectableCards, tagOwner, playPtn, null, true), result, true);
			}
			return result.IsNotNullOrEmpty() ? result : selectableCards;
		}
	}
}
