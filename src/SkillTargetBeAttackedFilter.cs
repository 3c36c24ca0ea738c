using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The attacked card, when it is on one of the given sides.
/// </summary>
public class SkillTargetBeAttackedFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		if (option.AttackTargetCard == null || !battlePlayerInfos.Any(p => p.IsPlayer == option.AttackTargetCard.IsPlayer))
		{
			return new IReadOnlyBattleCardInfo[0];
		}
		return new[] { option.AttackTargetCard };
	}
}
