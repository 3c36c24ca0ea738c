using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// Keeps the cards of a kind (unit, spell, tribe, cost...) out of the given cards.
/// </summary>
public interface ISkillCardFilter
{
	IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option);
}
