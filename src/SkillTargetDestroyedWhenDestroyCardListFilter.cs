/*
 * Lazily concatenates each given player's SkillInfoDestroyedWhenDestroyCards in player order and
 * ignores the option, so the lists are read when the result is enumerated.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 破壊時に破壊されたカードフィルター
public class SkillTargetDestroyedWhenDestroyCardListFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// 戦闘プレイヤーのスキルが破壊時に破壊されたカードリストを返す
		return battlePlayerInfos.SelectMany(p => p.SkillInfoDestroyedWhenDestroyCards);
	}
}
