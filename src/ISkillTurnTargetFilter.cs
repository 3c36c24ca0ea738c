using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// Picks cards from what happened on a given turn (destroyed cards and the like).
/// </summary>
public interface ISkillTurnTargetFilter
{
	IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption checkerOption, SkillOptionValue optionValue);
}
