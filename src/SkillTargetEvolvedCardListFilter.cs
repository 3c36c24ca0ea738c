/*
 * Lazily concatenates each given player's SkillInfoEvolvedCards in player order; the option is not
 * used.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// プレイヤーで進化されたカードフィルター
public class SkillTargetEvolvedCardListFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// 戦闘プレイヤーのスキルが進化したカードリストを返す
		return battlePlayerInfos.SelectMany(p => p.SkillInfoEvolvedCards);
	}
}
