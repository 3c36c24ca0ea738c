using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// Chooses which of the candidate cards a skill applies to: all of them, some at random, or the
/// ones the player picked.
/// </summary>
public interface ISkillSelectFilter
{
	IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option, SkillOptionValue optionValue);

	/// <summary>
	/// How many cards the filter chooses; -1 when it takes every candidate.
	/// </summary>
	int CalcCount(SkillOptionValue optionValue);
}
