/*
 * Keeps the cards that are spells or fields, in input order, and is evaluated lazily when the
 * result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Spells and fields.
/// </summary>
public class SkillSpellAndFieldFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return cardInfos.Where(c => c.IsSpell || c.IsField);
	}
}
