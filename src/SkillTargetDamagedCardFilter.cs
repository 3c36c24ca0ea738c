/*
 * Lists the given players' SkillInfoClassAndInPlayCards with Life below MaxLife; for example, 2 of
 * 3 passes and 3 of 3 is dropped.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる傷を負ったカードフィルター
public class SkillTargetDamagedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// インプレイからライフ満タンのカードだけを削除
		return battlePlayerInfos.SelectMany(p => p.SkillInfoClassAndInPlayCards).Where(p => p.MaxLife > p.Life);
	}
}
