using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards in play with the classes.
/// </summary>
public class SkillTargetInPlayFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoClassAndInPlayCards).ToList();
	}
}
