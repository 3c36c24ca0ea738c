/*
 * Yields the accelerated card from the option when a given player is on its side, and an empty
 * list when no card is set.
 */
using System.Collections.Generic;
using Wizard.Battle;

// 成長対象カードの対象指定に用いるカードのフィルター
public class SkillTargetAcceleratedCardfilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var res = new List<IReadOnlyBattleCardInfo>();
		
		// まだ選択していない
		if (option.AcceleratedCard == null)
		{
			return res;
		}
		
		foreach (var info in battlePlayerInfos)
		{
			// The card is added once for each player info on its side.
			if (info.IsPlayer == option.AcceleratedCard.IsPlayer)
			{
				res.Add(option.AcceleratedCard);
			}
		}
		return res;
	}
}
