using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// Turns each card into one number (cost, life, a stored value...), in the order of the cards.
/// </summary>
public interface ISkillParameterSelectFilter
{
	IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption);
}
