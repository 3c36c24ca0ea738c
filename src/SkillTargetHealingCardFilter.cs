/*
 * Chains the option's healing cards on each given player's side in player order, or returns an
 * empty sequence when none are recorded.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる回復したカードフィルター
public class SkillTargetHealingCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var healingCards = Enumerable.Empty<IReadOnlyBattleCardInfo>();

		// まだ回復が記録されていない
		if(option.HealingCards == null)
        {
			return healingCards;
		}
		
		foreach (var info in battlePlayerInfos)
		{
			// Nothing is copied here, so the cards are filtered only when the result is
			// enumerated.
			healingCards = healingCards.Concat(option.HealingCards.Where(c => c.IsPlayer == info.IsPlayer));

		}

		return healingCards;
	}
}
