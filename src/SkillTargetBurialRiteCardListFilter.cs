/*
 * Gathers every given player's SkillInfoGameBurialRiteCards into one new list, in player order,
 * without reading the option.
 */
using System.Collections.Generic;
using Wizard.Battle;

// プレイヤーの墓地神秘ゾーンに置かれているカードフィルター
public class SkillTargetBurialRiteCardListFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var infos = new List<IReadOnlyBattleCardInfo>();
		foreach (var info in battlePlayerInfos)
		{
			infos.AddRange(info.SkillInfoGameBurialRiteCards);
		}
		
		return infos;
	}
}
