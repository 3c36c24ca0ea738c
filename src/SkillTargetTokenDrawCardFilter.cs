/*
 * Collects the option's drawn token cards whose side matches each given player, in player order,
 * into a new list, or returns an empty list when none are recorded.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いるドローしたトークンカードフィルター
public class SkillTargetTokenDrawCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// ドローしたトークンカードリストを返す
		var list = new List<IReadOnlyBattleCardInfo>();
		if (option.TokenDrewCards == null)
		{
			return list;
		}

		foreach (var info in battlePlayerInfos)
		{
			list.AddRange(option.TokenDrewCards.Where(c => c.IsPlayer == info.IsPlayer));
		}

		return list;
	}
}
