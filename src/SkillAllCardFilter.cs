/*
 * Passes on the very sequence it is given, without reading the option, so every card stays; the
 * creator returns it for the word "all".
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Every card.
/// </summary>
public class SkillAllCardFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return cardInfos;
	}
}
