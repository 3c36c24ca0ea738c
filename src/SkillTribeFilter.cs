using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Cards of a tribe ("tribe=LORD" or its number), or with "!=" the cards not of it.
/// </summary>
public class SkillTribeFilter : ISkillCardFilter
{
	public CardBasePrm.TribeType _type;

	public string OptionText { get; private set; }

	public SkillTribeFilter(string value, string optionText)
	{
		_type = SkillFilterCreator.ParseEnum<CardBasePrm.TribeType>(value, CardBasePrm.TribeType.NONE);
		OptionText = optionText;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		bool isNot = OptionText == SkillFilterCreator.NOTEQUAL;
		return cardInfos.Where(c => HasTribe(c) != isNot);
	}

	private bool HasTribe(IReadOnlyBattleCardInfo card)
	{
		// a card of every tribe counts as any tribe
		return card.Tribe != null && (card.Tribe.Contains(_type) || card.Tribe.Contains(CardBasePrm.TribeType.ALL));
	}
}
