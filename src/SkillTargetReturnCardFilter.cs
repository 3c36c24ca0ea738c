using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards skills returned to the hand.
/// </summary>
public class SkillTargetReturnCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoReturnCards).ToList();
	}
}
