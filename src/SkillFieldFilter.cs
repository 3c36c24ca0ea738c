using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Fields, chanting or not.
/// </summary>
public class SkillFieldFilter : ISkillCardFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		return cardInfos.Where(c => c.IsField);
	}
}
