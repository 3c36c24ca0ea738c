using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// The card the owner fights: the one it attacks, or the one attacking it.
/// </summary>
public class SkillTargetFightTargetFilter : ISkillTargetFilter
{
	private readonly IReadOnlyBattleCardInfo _ownerCard;

	public SkillTargetFightTargetFilter(IReadOnlyBattleCardInfo ownerCard)
	{
		_ownerCard = ownerCard;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		IReadOnlyBattleCardInfo target = option.AttackerCard == _ownerCard ? option.AttackTargetCard : option.AttackTargetCard == _ownerCard ? option.AttackerCard : null;
		if (target == null || !battlePlayerInfos.Any(p => p.IsPlayer == target.IsPlayer))
		{
			return new IReadOnlyBattleCardInfo[0];
		}
		return new[] { target };
	}
}
