/*
 * Gathers the option's evolution cards that belong to each given player's side, grouped player by
 * player in the order of battlePlayerInfos.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる進化カードフィルター
public class SkillTargetEvolutionCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var evolvedCards = new List<IReadOnlyBattleCardInfo>();

		// まだ進化カードが記録されていない
		if(option.EvolutionCards == null)
        {
			return evolvedCards;
		}
		
		foreach (var info in battlePlayerInfos)
		{
			// A card is added once for each player info on its side.
			evolvedCards.AddRange(option.EvolutionCards.Where(c => c.IsPlayer == info.IsPlayer));

		}

		return evolvedCards;
	}
}
