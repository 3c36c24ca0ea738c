/*
 * Yields the option's necromance card on its own, with no side check against the given players, or
 * nothing when none is set.
 */
using System.Collections.Generic;
using Wizard.Battle;

// 召命カードの対象指定に用いるカードのフィルター
public class SkillTargetNecromanceFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// まだ召命カードが存在しない
		if (option.NecromanceCard == null)
		{
			yield break;
		}
		
		yield return option.NecromanceCard;
	}
}
