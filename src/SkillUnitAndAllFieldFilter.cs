/*
 * Keeps the cards that are units or fields, in input order, and is evaluated lazily when the
 * result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Units and fields.
/// </summary>
public class SkillUnitAndAllFieldFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return cardInfos.Where(c => c.IsUnit || c.IsField);
	}
}
