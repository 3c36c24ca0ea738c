/*
 * Maps each card lazily to SkillApplyInformation.GetChangeMaxLifeCount(), one value per card in
 * input order; the checker option is unused.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterSelectChangeMaxLifeCountFilter : ISkillParameterSelectFilter
{
	#region ISkillParameterSelectFilter 実装

	public IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		return cardInfos.Select(c => c.SkillApplyInformation.GetChangeMaxLifeCount());
	}

	#endregion
}
