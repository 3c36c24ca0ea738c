using System.Collections.Generic;
using Wizard;
using Wizard.Battle;

/// <summary>
/// Both sides, the owner's first.
/// </summary>
public class BothBattlePlayerFilter : ISkillBattlePlayerFilter
{
	public IEnumerable<IBattlePlayerReadOnlyInfo> Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair)
	{
		return new[] { playerInfoPair.ReadOnlySelf, playerInfoPair.ReadOnlyOpponent };
	}
}
