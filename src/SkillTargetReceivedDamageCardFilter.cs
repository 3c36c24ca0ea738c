/*
 * Chains, without copying, the option's damage cards on each given player's side in player order,
 * and gives an empty sequence when none are recorded.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる受けたダメージのカードフィルター
public class SkillTargetReceivedDamageCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var damagedCards = Enumerable.Empty<IReadOnlyBattleCardInfo>();

		// まだダメージが記録されていない
		if(option.DamageCards == null)
        {
			return damagedCards;
		}
		
		foreach (var info in battlePlayerInfos)
		{
			// Each Concat wraps the previous sequence, so the filtering runs when the result is
			// enumerated.
			damagedCards = damagedCards.Concat(option.DamageCards.Where(c => c.IsPlayer == info.IsPlayer));

		}

		return damagedCards;
	}
}
