/*
 * Keeps only the cards that are fields but not chant fields, keeping their order, and is evaluated
 * lazily when the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Fields that do not chant.
/// </summary>
public class SkillNotChantFieldFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return cardInfos.Where(c => c.IsField && !c.IsChantField);
	}
}
