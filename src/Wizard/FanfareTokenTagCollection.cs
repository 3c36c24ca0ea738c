/*
 * Gathers the token ids named by the owner's fanfare tags, optionally only from tags whose
 * condition holds for the given play pattern.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Tokens the owner's fanfare puts into play.
	/// </summary>
	public class FanfareTokenTagCollection : TagCollection
	{
		public FanfareTokenTagCollection() { }

		private FanfareTokenTagCollection(FanfareTokenTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new FanfareTokenTagCollection(this);
		}

		public List<int> GetFanfareTokenIds(AIVirtualCard tagOwner, List<int> playPtn, bool isCheckCondition)
		{
			// Stays null when no tag passes the checks below. Tags whose argument is not a token
			// argument are always skipped.
			List<int> ids = null;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				var token = tag.ArgumentExpressions as AICommonTokenArgument;
				if (token == null || (isCheckCondition && !tag.CheckCondition(tagOwner, playPtn, tagOwner.SelfField, null)))
				{
					continue;
				}
				ids = AIParamQuery.AddRangeToList(token.GetTokenIds(tagOwner, playPtn, null), ids, false);
			}
			return ids;
		}
	}
}
