using System.Collections.Generic;
using Wizard.Battle;

/// <summary>
/// Picks the cards a skill looks at (in play, hand, the played card...) from the given players.
/// </summary>
public interface ISkillTargetFilter
{
	IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option);
}
