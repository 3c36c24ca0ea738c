/*
 * Lazily concatenates each given player's SkillInfoInplayMetamorphosedCards in player order and
 * ignores the option, so the lists are read when the result is enumerated.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// プレイヤーの場に合体・融合のいずれかの状態で存在するカードフィルター
public class SkillTargetInplayMetamorphosedCardsFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// 戦闘プレイヤーのスキルが発動条件に用いた場に合体・融合のいずれかの状態で存在するカードリストを返す
		return battlePlayerInfos.SelectMany(p => p.SkillInfoInplayMetamorphosedCards);
	}
}
