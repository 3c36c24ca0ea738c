/*
 * Collects the fusion ingredient cards recorded in the option whose IsPlayer side matches a given
 * player, in player order, and returns an empty list when none are recorded.
 */
using System.Collections.Generic;
using Wizard.Battle;
using System.Linq;

// 発動条件に用いる融合素材に使われたカードフィルター
public class SkillTargetFusionIngredientCardsFilter : ISkillTargetFilter
{
	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption option)
	{
		var fusionIngredientCards = new List<IReadOnlyBattleCardInfo>();

		// まだ融合素材カードが記録されていない
		if(option.FusionIngredientCards == null)
        {
			return fusionIngredientCards;
		}
		
		foreach (var info in battlePlayerInfos)
		{
			fusionIngredientCards.AddRange(option.FusionIngredientCards.Where(c => c.IsPlayer == info.IsPlayer));

		}

		return fusionIngredientCards;
	}
}
