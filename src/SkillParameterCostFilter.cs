using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Cards whose present cost compares to a value ("cost&lt;=3", "cost&gt;={me.inplay.unit.count}").
/// A sign with ':' ("&lt;:=") keeps only the cards of the highest cost among those.
/// </summary>
public class SkillParameterCostFilter : ISkillCardFilter
{
	private readonly string _parameterText;
	private readonly string _optionText;
	private readonly Func<int, int, bool> _compareFunc;

	public SkillParameterCostFilter(string parameterText, string optionText)
	{
		_parameterText = parameterText;
		_optionText = optionText;
		_compareFunc = SkillCompareFuncCreator.Create(optionText);
	}

	public string GetParameterText()
	{
		return _parameterText;
	}

	public string GetParameterOptionText()
	{
		return _optionText;
	}

	protected virtual int GetCost(IReadOnlyBattleCardInfo card)
	{
		return card.Cost;
	}

	public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option)
	{
		int value = ParseValue(cardInfos);
		var cards = cardInfos.Where(c => _compareFunc(GetCost(c), value)).ToList();
		if (_optionText.Contains(":") && cards.Count > 0)
		{
			int best = cards.Max(c => GetCost(c));
			return cards.Where(c => GetCost(c) == best).ToList();
		}
		return cards;
	}

	/// <summary>
	/// A number, or a variable read on the side of the first card.
	/// </summary>
	private int ParseValue(IEnumerable<IReadOnlyBattleCardInfo> cardInfos)
	{
		int value;
		if (int.TryParse(_parameterText, out value))
		{
			return value;
		}
		var card = cardInfos.FirstOrDefault() as BattleCardBase;
		var optionValue = new SkillOptionValue(string.Empty);
		if (card != null)
		{
			optionValue.SetupFilterVariable(new Wizard.BattlePlayerReadOnlyInfoPair(card.SelfBattlePlayer, card.OpponentBattlePlayer), null, card, false, null, null);
		}
		return optionValue.ParseInt(_parameterText);
	}
}
