/*
 * Gathers every given player's hand cards into one list, player by player; the list is built at
 * once, not lazily.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The cards in the hand.
/// </summary>
public class SkillTargetHandFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		return battlePlayerInfos.SelectMany(p => p.SkillInfoHandCards).ToList();
	}
}
