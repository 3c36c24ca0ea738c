/*
 * Gathers every given player's deck cards into one list, player by player; the list is built at
 * once, not lazily.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards in the deck.
/// </summary>
public class SkillTargetDeckFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoDeckCards).ToList();
	}
}
