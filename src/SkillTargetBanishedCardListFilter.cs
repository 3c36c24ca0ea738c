using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards banished in this battle.
/// </summary>
public class SkillTargetBanishedCardListFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoBanishCards).ToList();
	}
}
