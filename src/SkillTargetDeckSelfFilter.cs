using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The card that owns the skill, while it is in the deck.
/// </summary>
public class SkillTargetDeckSelfFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetDeckSelfFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoDeckCards).Where(c => c == _ownerCard).ToList();
	}
}
