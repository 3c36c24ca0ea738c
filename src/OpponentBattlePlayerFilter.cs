using System.Collections.Generic;
using Wizard;
using Wizard.Battle;

/// <summary>
/// The opponent of the skill's owner.
/// </summary>
public class OpponentBattlePlayerFilter : ISkillBattlePlayerFilter
{
	public IEnumerable<IBattlePlayerReadOnlyInfo> Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair)
	{
		return new[] { playerInfoPair.ReadOnlyOpponent };
	}
}
