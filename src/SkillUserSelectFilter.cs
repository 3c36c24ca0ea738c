using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Takes the candidates the player picked (SkillConditionCheckerOption.SelectedCards), up to the
/// number the skill allows.
/// </summary>
public class SkillUserSelectFilter : ISkillSelectFilter
{
	private readonly string _countText;

	public SkillUserSelectFilter(string countText)
	{
		_countText = countText;
	}

	public int CalcCount(SkillOptionValue optionValue)
	{
		return optionValue.ParseInt(_countText);
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option, SkillOptionValue optionValue)
	{
		var candidates = cardInfos.ToList();
		return option.SelectedCards.Select(s => (IReadOnlyBattleCardInfo)s.Card)
			.Where(c => candidates.Contains(c))
			.Distinct()
			.Take(CalcCount(optionValue))
			.ToList();
	}
}
