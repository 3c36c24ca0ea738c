/*
 * Answers whether the owner's tags force an attacker to go for followers. It walks the tags, skips
 * any whose condition fails on the owner's field, and returns true at the first tag that applies.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// While a tag holds, attackers passing its filters must attack followers rather than the
	/// leader.
	/// </summary>
	public class ForceAttackUnitTagCollection : TagCollection
	{
		public ForceAttackUnitTagCollection() { }

		private ForceAttackUnitTagCollection(ForceAttackUnitTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new ForceAttackUnitTagCollection(this);
		}

		public bool IsForceAttackUnit(AIVirtualCard tagOwner, AIVirtualCard attacker, List<int> playPtn, AISituationInfo situation)
		{
			AIVirtualField field = tagOwner.SelfField;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				if (!tag.CheckCondition(tagOwner, playPtn, field, situation))
				{
					continue;
				}
				var filters = tag.ArgumentExpressions as AIFiltersArgument;
				// A tag with no filter argument forces every attacker. A tag with filters forces
				// only attackers that match them.
				if (filters == null || AIFilteringUtility.CheckMatchTargetFiltering(attacker, null, filters.Filters, playPtn, tagOwner, situation))
				{
					return true;
				}
			}
			return false;
		}
	}
}
