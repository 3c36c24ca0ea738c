/*
 * Lazily yields the option's played card once for each given player on its side, or nothing when
 * no card is set.
 */
using System.Collections.Generic;
using Wizard.Battle;

public class SkillTargetPlayedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		if (option.PlayedCard == null)
		{
			yield break;
		}

		foreach(var info in battlePlayerInfos)
        {
			if (option.PlayedCard.IsPlayer == info.IsPlayer)
            {
				yield return option.PlayedCard;
            }
        }
	}
}
