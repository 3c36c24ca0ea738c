/*
 * Passes every candidate card through untouched, ignoring the option and the option value.
 */
using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// Takes every candidate.
/// </summary>
public class SkillSelectAllFilter : ISkillSelectFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option, SkillOptionValue optionValue)
	{
		return cardInfos;
	}

	/// <summary>
	/// Always returns -1, whatever option value it is given.
	/// </summary>
	public int CalcCount(SkillOptionValue optionValue)
	{
		return -1;
	}
}
