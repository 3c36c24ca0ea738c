using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The card that owns the skill, while it is in play.
/// </summary>
public class SkillTargetInPlaySelfFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetInPlaySelfFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoInPlayCards).Where(c => c == _ownerCard).ToList();
	}
}
