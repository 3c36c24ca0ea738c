/*
 * Copies every given player's SkillInfoDiscards into one new list, in player order, with no
 * filtering and no use of the option.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる手札から墓地に送られたカードフィルター
public class SkillTargetDiscardedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var list = new List<IReadOnlyBattleCardInfo>();
		
		// 戦闘プレイヤーの手札から墓地に送られたカードリストを返す
		list.AddRange(battlePlayerInfos.SelectMany(p => p.SkillInfoDiscards));

		return list;
	}
}
