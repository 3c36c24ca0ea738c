/*
 * Yields the option's destroyed card once for each given player on its side, and nothing if it is
 * unset.
 */
using System.Collections.Generic;
using Wizard.Battle;

// 発動条件に用いる破壊されたカードフィルター
public class SkillTargetDestroyedCardFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		// 破壊されたカードが指定されていない
		if(option.DestroyedCard == null)
        {
			// As an iterator, this check runs at the first enumeration, so it sees the option's
			// state at that moment.
			yield break;
		}

		// 破壊されたカードが発動者の場合
		foreach(var info in battlePlayerInfos)
        {
			if(info.IsPlayer == option.DestroyedCard.IsPlayer)
            {
				yield return option.DestroyedCard;
            }
        }
	}
}
