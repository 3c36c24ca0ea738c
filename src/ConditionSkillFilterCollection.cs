using System.Collections.Generic;
using System.Linq;
using Wizard;
using Wizard.Battle;

/// <summary>
/// The conditions of a skill. All must hold: each comparing condition, each comparison of
/// variables, and, when the conditions name a place or a card the timing gave, at least one card
/// there of the kinds named.
/// </summary>
public class ConditionSkillFilterCollection
{
	public ISkillBattlePlayerFilter BattlePlayerFilter { get; set; }
	public ISkillTargetFilter TargetFilter { get; set; }
	public ISkillTimeFilter TimeFilter { get; set; }
	public List<ISkillCardFilter> CardFilterList { get; private set; }
	public List<ISkillConditionChecker> ConditionCheckerList { get; private set; }
	public List<SkillVariableComareFilter> VariableCompareFilter { get; private set; }

	public ConditionSkillFilterCollection()
	{
		CardFilterList = new List<ISkillCardFilter>();
		ConditionCheckerList = new List<ISkillConditionChecker>();
		VariableCompareFilter = new List<SkillVariableComareFilter>();
	}

	/// <summary>
	/// The option value must have its variables set up (SkillOptionValue.SetupFilterVariable) on the
	/// same battle.
	/// </summary>
	public bool Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair, BattleCardBase ownerCard, SkillConditionCheckerOption option, SkillOptionValue optionValue, bool isPrePlay, SkillBase skill)
	{
		option = option ?? new SkillConditionCheckerOption();
		var pair = TimeFilter != null ? TimeFilter.Filtering(playerInfoPair, pastPlayerInfoPair ?? playerInfoPair) : playerInfoPair;
		foreach (var checker in ConditionCheckerList)
		{
			bool isRight = isPrePlay ? checker.IsRightPrePlay(pair, option) : checker.IsRight(pair, option);
			if (!isRight)
			{
				return false;
			}
		}
		foreach (var compare in VariableCompareFilter)
		{
			if (!compare.Filtering(optionValue))
			{
				return false;
			}
		}
		if (TargetFilter != null)
		{
			var players = (BattlePlayerFilter ?? new BothBattlePlayerFilter()).Filtering(pair);
			IEnumerable<IReadOnlyBattleCardInfo> cards = TargetFilter.Filtering(players, option);
			foreach (var filter in CardFilterList)
			{
				cards = filter.Filtering(cards, option);
			}
			if (!cards.Any())
			{
				return false;
			}
		}
		return true;
	}
}
