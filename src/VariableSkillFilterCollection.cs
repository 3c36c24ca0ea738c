using System.Collections.Generic;
using System.Linq;
using Wizard;
using Wizard.Battle;

/// <summary>
/// The filters of one variable of a skill text, and how they give its number: the count of the
/// cards found, a value read from them (summed, or their max or min), or a value of the sides.
/// </summary>
public class VariableSkillFilterCollection
{
	public ISkillBattlePlayerFilter BattlePlayerFilter { get; set; }
	public ISkillTargetFilter TargetFilter { get; set; }
	public ISkillTurnTargetFilter TurnTargetFilter { get; set; }
	public ISkillTimeFilter TimeFilter { get; set; }
	public List<ISkillCardFilter> CardFilterList { get; private set; }
	public SkillCardCountFilter CardCountFilter { get; set; }
	public ISkillParameterSelectFilter ParameterSelectFilter { get; set; }

	/// <summary>
	/// max, min or sum (the default) of the values read.
	/// </summary>
	public SkillFilterCreator.ContentKeyword Aggregate { get; set; }

	/// <summary>
	/// A value of the sides themselves (turn, pp, pp_total, ep, turn_play_cards), none otherwise.
	/// </summary>
	public SkillFilterCreator.ContentKeyword PlayerParameter { get; set; }

	public VariableSkillFilterCollection()
	{
		CardFilterList = new List<ISkillCardFilter>();
		Aggregate = SkillFilterCreator.ContentKeyword.sum;
		PlayerParameter = SkillFilterCreator.ContentKeyword.none;
	}

	/// <summary>
	/// The cards the variable looks at.
	/// </summary>
	public IEnumerable<IReadOnlyBattleCardInfo> GetCards(BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair, SkillConditionCheckerOption option, SkillOptionValue optionValue)
	{
		var pair = TimeFilter != null ? TimeFilter.Filtering(playerInfoPair, pastPlayerInfoPair) : playerInfoPair;
		var players = BattlePlayerFilter.Filtering(pair);
		IEnumerable<IReadOnlyBattleCardInfo> cards;
		if (TurnTargetFilter != null)
		{
			cards = TurnTargetFilter.Filtering(players, option, optionValue);
		}
		else if (TargetFilter != null)
		{
			cards = TargetFilter.Filtering(players, option);
		}
		else
		{
			cards = Enumerable.Empty<IReadOnlyBattleCardInfo>();
		}
		foreach (var filter in CardFilterList)
		{
			cards = filter.Filtering(cards, option);
		}
		return cards.ToList();
	}

	public int Evaluate(BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair, SkillConditionCheckerOption option, SkillOptionValue optionValue)
	{
		if (PlayerParameter != SkillFilterCreator.ContentKeyword.none)
		{
			var pair = TimeFilter != null ? TimeFilter.Filtering(playerInfoPair, pastPlayerInfoPair) : playerInfoPair;
			return BattlePlayerFilter.Filtering(pair).Sum(p => ReadPlayerParameter(p, PlayerParameter));
		}
		var cards = GetCards(playerInfoPair, pastPlayerInfoPair, option, optionValue);
		if (CardCountFilter != null || ParameterSelectFilter == null)
		{
			return (CardCountFilter ?? new SkillCardCountFilter(false)).Count(cards);
		}
		var values = ParameterSelectFilter.Filtering(cards, option).ToList();
		if (values.Count == 0)
		{
			return 0;
		}
		switch (Aggregate)
		{
		case SkillFilterCreator.ContentKeyword.max:
			return values.Max();
		case SkillFilterCreator.ContentKeyword.min:
			return values.Min();
		default:
			return values.Sum();
		}
	}

	private static int ReadPlayerParameter(IBattlePlayerReadOnlyInfo player, SkillFilterCreator.ContentKeyword parameter)
	{
		switch (parameter)
		{
		case SkillFilterCreator.ContentKeyword.turn:
			return player.Turn;
		case SkillFilterCreator.ContentKeyword.pp:
			return player.Pp;
		case SkillFilterCreator.ContentKeyword.pp_total:
			return player.PpTotal;
		case SkillFilterCreator.ContentKeyword.ep:
			return player.CurrentEpCount;
		case SkillFilterCreator.ContentKeyword.turn_play_cards:
			return player.TurnPlayCardCount;
		default:
			return 0;
		}
	}
}
