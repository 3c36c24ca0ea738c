/*
 * Collects the option's skill-destroyed cards whose side matches each given player, in player
 * order, into a new list, or returns an empty list when none are recorded.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// スキルによって破壊されたカードフィルター
public class SkillTargetSkillDestroyedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var skillDestroyedCard = new List<IReadOnlyBattleCardInfo>();
		// 破壊されたカードリストが指定されていない
		if (option.SkillDestroyedCards == null)
		{
			return skillDestroyedCard;
		}

		// 破壊されたカードリストが発動者のプレイヤーの場合
		foreach (var info in battlePlayerInfos)
		{
			// With one player info per side, every recorded card is returned once.
			skillDestroyedCard.AddRange(option.SkillDestroyedCards.Where(c => c.IsPlayer == info.IsPlayer));
		}

		return skillDestroyedCard;
	}
}
