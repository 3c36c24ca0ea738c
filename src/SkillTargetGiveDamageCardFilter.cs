/*
 * Returns the owner card of the option's FixedDamage skill when a given player shares its side,
 * and an empty sequence otherwise.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる与えたダメージのカードのフィルター
public class SkillTargetGiveDamageCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		if(option.FixedDamage.Skill == null)
        {
			return Enumerable.Empty<BattleCardBase>();
		}
		var card = option.FixedDamage.Skill.SkillPrm.ownerCard;

		foreach(var info in battlePlayerInfos)
        {
			// Returning at the first match keeps the card to a single entry.
			if(card.IsPlayer == info.IsPlayer)
            {
				return new[] { card };
            }
        }

		return Enumerable.Empty<BattleCardBase>();
	}
}
