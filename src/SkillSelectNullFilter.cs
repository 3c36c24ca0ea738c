using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// Takes no card: the skill runs without targets.
/// </summary>
public class SkillSelectNullFilter : ISkillSelectFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option, SkillOptionValue optionValue)
	{
		return new IReadOnlyBattleCardInfo[0];
	}

	public int CalcCount(SkillOptionValue optionValue)
	{
		return 0;
	}
}
