/*
 * Returns the option's SkillDrewCards collection itself, with no side filtering by the given
 * players, or an empty sequence when it is unset.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いるカードドローしたカードフィルター
public class SkillTargetSkillDrewCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// カードドローしたカードリストを返す
		if (option.SkillDrewCards == null)
		{
			return Enumerable.Empty<IReadOnlyBattleCardInfo>();
		}
		return option.SkillDrewCards;
	}
}
