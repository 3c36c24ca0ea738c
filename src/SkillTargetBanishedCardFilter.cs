/*
 * Lazily yields the banished card from the option, once for each given player whose IsPlayer side
 * matches the card's.
 */
using System.Collections.Generic;
using Wizard.Battle;

// 発動条件に用いる除外されたカードフィルター
public class SkillTargetBanishedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// 除外されたカードが指定されていない
		if (option.BanishedCard == null)
		{
			// No card is recorded, so the sequence is empty.
			yield break;
		}

		// 除外されたカードが発動者の場合
		foreach(var info in battlePlayerInfos)
        {
			if (info.IsPlayer == option.BanishedCard.IsPlayer)
			{
				yield return option.BanishedCard;
			}
		}
	}
}
