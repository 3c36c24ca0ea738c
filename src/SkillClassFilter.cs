/*
 * Keeps only the cards whose IsClass is true, lazily through Where; the creator builds it for the
 * bare word class.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Classes.
/// </summary>
public class SkillClassFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return cardInfos.Where(c => c.IsClass);
	}
}
