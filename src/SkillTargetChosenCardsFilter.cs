using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards picked in the present selection that are on the given sides.
/// </summary>
public class SkillTargetChosenCardsFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return option.SelectedCards.Select(s => s.Card).Where(c => battlePlayerInfos.Any(p => p.IsPlayer == c.IsPlayer)).ToList();
	}
}
