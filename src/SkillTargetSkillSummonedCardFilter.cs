/*
 * Lazily concatenates each given player's SkillInfoSkillSummonedCards in player order; the option
 * is unused, and the lists are read when the result is enumerated.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// スキルによって召喚されたカードフィルター
public class SkillTargetSkillSummonedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// 戦闘プレイヤーのスキルが発動条件に用いた召喚カードを返す
		return battlePlayerInfos.SelectMany(p => p.SkillInfoSkillSummonedCards);
	}
}
