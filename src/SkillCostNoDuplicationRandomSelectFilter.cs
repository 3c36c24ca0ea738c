/*
 * Picks, at random and never two of the same cost, up to the count from the options, drawing one
 * candidate at a time from a working copy of the input.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Takes candidates at random, no two of the same cost.
/// </summary>
public class SkillCostNoDuplicationRandomSelectFilter : SkillRandomSelectFilter
{
	public SkillCostNoDuplicationRandomSelectFilter(string context, BattleCardBase ownerCard) : base(context, ownerCard)
	{
	}

	public override IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option, SkillOptionValue optionValue)
	{
		int count = CalcCount(optionValue);
		var candidates = cardInfos.ToList();
		var picked = new List<IReadOnlyBattleCardInfo>();
		while (picked.Count < count && candidates.Count > 0)
		{
			var card = PickRandom(candidates, 1)[0];
			picked.Add(card);
			// Every candidate sharing the drawn cost is removed, the drawn card too. Costs 2, 2
			// and 3 with a count of 3 give only two cards, because the loop stops once no
			// candidates remain.
			candidates.RemoveAll(c => c.Cost == card.Cost);
		}
		return picked;
	}
}
