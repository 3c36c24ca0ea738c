using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards in play other than the card that owns the skill (classes not included).
/// </summary>
public class SkillTargetInPlayOtherSelfFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetInPlayOtherSelfFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoInPlayCards).Where(c => c != _ownerCard).ToList();
	}
}
