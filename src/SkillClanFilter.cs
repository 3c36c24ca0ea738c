using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Cards of a class ("clan=ROYAL" or its number), or with "!=" the cards of any other.
/// </summary>
public class SkillClanFilter : ISkillCardFilter
{
	public CardBasePrm.ClanType _clan;

	public string OptionText { get; private set; }

	public SkillClanFilter(string value, string optionText)
	{
		_clan = SkillFilterCreator.ParseEnum<CardBasePrm.ClanType>(value, CardBasePrm.ClanType.NONE);
		OptionText = optionText;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		bool isNot = OptionText == SkillFilterCreator.NOTEQUAL;
		return cardInfos.Where(c => (c.BaseParameter.Clan == _clan) != isNot);
	}
}
