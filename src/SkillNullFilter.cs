/*
 * Returns an empty sequence whatever cards or option it is given, so a skill that uses it selects
 * no card.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// No card.
/// </summary>
public class SkillNullFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return Enumerable.Empty<IReadOnlyBattleCardInfo>();
	}
}
