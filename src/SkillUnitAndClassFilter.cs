/*
 * Keeps the cards that are units or class cards, in input order, and is evaluated lazily when
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Units and classes.
/// </summary>
public class SkillUnitAndClassFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return cardInfos.Where(c => c.IsUnit || c.IsClass);
	}
}
