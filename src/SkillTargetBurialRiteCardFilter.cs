/*
 * Yields each recorded burial rite card from the option whose side matches a given player, grouped
 * by player in the order of battlePlayerInfos.
 */
using System.Collections.Generic;
using Wizard.Battle;

// 発動条件に用いる墓地神秘対象カードフィルター
public class SkillTargetBurialRiteCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		if(option.BurialRiteCards == null)
        {
			// No cards are recorded, so nothing is yielded.
			yield break;
		}

		foreach (var info in battlePlayerInfos)
		{
			foreach(var c in option.BurialRiteCards)
            {
				if(info.IsPlayer == c.IsPlayer)
                {
					yield return c;
                }
			}
		}
	}
}
