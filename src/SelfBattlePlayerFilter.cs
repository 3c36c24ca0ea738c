using System.Collections.Generic;
using Wizard;
using Wizard.Battle;

/// <summary>
/// The side of the skill's owner.
/// </summary>
public class SelfBattlePlayerFilter : ISkillBattlePlayerFilter
{
	public IEnumerable<IBattlePlayerReadOnlyInfo> Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair)
	{
		return new[] { playerInfoPair.ReadOnlySelf };
	}
}
