/*
 * Lists the given players' SkillInfoClassAndInPlayCards whose Life is at least MaxLife, the
 * complement of SkillTargetDamagedCardFilter; for example, 3 of 3 passes.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる傷を負っていないカードフィルター
public class SkillTargetNotDamagedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// インプレイからライフ満タンのカードだけを返す
		return battlePlayerInfos.SelectMany(p => p.SkillInfoClassAndInPlayCards).Where(p=> p.MaxLife <= p.Life);
	}
}
