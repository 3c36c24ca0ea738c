using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards the last skill of the side applied to.
/// </summary>
public class SkillTargetLastTargetFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetLastTargetFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoLastTargets.LastOrDefault() ?? Enumerable.Empty<IReadOnlyBattleCardInfo>()).ToList();
	}
}
