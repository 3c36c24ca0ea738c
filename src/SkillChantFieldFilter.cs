/*
 * Keeps only the cards whose IsChantField is true, lazily through Where, and ignores the option;
 * the creator builds it for the bare word chant_field.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Chanting fields.
/// </summary>
public class SkillChantFieldFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return cardInfos.Where(c => c.IsChantField);
	}
}
