/*
 * Lazily yields the option's summoned card at most once when any given player is on its side, or
 * nothing when no card is set.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる召喚されたカードフィルター
public class SkillTargetSummonedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// 召喚されたカードが指定されていない
		var summonedCard = option.SummonedCard;
		if (option.SummonedCard == null)
		{
			yield break;
		}

		// 召喚されたカードが発動者の場合
		if(battlePlayerInfos.Any(c=>c.IsPlayer == summonedCard.IsPlayer))
        {
			yield return option.SummonedCard;
        }
	}
}
