using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards in the hand other than the card that owns the skill.
/// </summary>
public class SkillTargetHandOtherSelfFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetHandOtherSelfFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoHandCards).Where(c => c != _ownerCard).ToList();
	}
}
