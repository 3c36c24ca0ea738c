using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The card that owns the skill, while in play, and the classes of the given sides.
/// </summary>
public class SkillTargetInplaySelfAndClassFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetInplaySelfAndClassFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var cards = battlePlayerInfos.SelectMany(p => p.SkillInfoInPlayCards).Where(c => c == _ownerCard).ToList();
		cards.AddRange(battlePlayerInfos.Select(p => p.SkillInfoClass));
		return cards;
	}
}
