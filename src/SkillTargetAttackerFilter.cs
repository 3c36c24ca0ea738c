using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The attacking card, when it is on one of the given sides.
/// </summary>
public class SkillTargetAttackerFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		if (option.AttackerCard == null || !battlePlayerInfos.Any(p => p.IsPlayer == option.AttackerCard.IsPlayer))
		{
			return new IReadOnlyBattleCardInfo[0];
		}
		return new[] { option.AttackerCard };
	}
}
