/*
 * Returns the enhance card recorded in the option once for each given player on its side, or an
 * empty list while no card is recorded.
 */
using System.Collections.Generic;
using Wizard.Battle;

public class SkillTargetEnhanceCardfilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var res = new List<IReadOnlyBattleCardInfo>();

		if (option.EnhanceCard == null)
		{
			return res; // まだ選択していない
		}

		foreach(var info in battlePlayerInfos)
        {
			if (option.EnhanceCard.IsPlayer == info.IsPlayer)
            {
				res.Add(option.EnhanceCard);
			}
		}

		return res;
	}
}
