using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The card that owns the skill, while it is in the hand.
/// </summary>
public class SkillTargetHandSelfFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetHandSelfFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoHandCards).Where(c => c == _ownerCard).ToList();
	}
}
