using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The card that owns the skill, when it is on one of the given sides.
/// </summary>
public class SkillTargetSelfFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetSelfFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.Any(p => p.IsPlayer == _ownerCard.IsPlayer) ? new[] { _ownerCard } : new IReadOnlyBattleCardInfo[0];
	}
}
