using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Cards of the given card ids ("card_id=100011010:100011020"), or with "!=" cards of none of them.
/// The base form compares base card ids, so every print of a card matches.
/// </summary>
public class SkillParameterIdFilter : ISkillCardFilter
{
	private readonly List<string> _ids;
	private readonly string _optionText;
	private readonly bool _isBaseCardId;

	public SkillParameterIdFilter(string idText, string optionText, bool isBaseCardId)
	{
		_ids = idText.Split(':').Select(s => s.Trim()).Where(s => s != string.Empty).ToList();
		_optionText = optionText;
		_isBaseCardId = isBaseCardId;
	}

	public IEnumerable<string> GetFilterId()
	{
		return _ids;
	}

	public string GetOptionText()
	{
		return _optionText;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		bool isNot = _optionText == SkillFilterCreator.NOTEQUAL;
		return cardInfos.Where(c => _ids.Contains((_isBaseCardId ? c.BaseParameter.BaseCardId : c.CardId).ToString()) != isNot);
	}
}
