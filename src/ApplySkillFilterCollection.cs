using System.Collections.Generic;
using System.Linq;
using Wizard;
using Wizard.Battle;

/// <summary>
/// The targets of a skill: one or more groups (written apart by '|'), each a side, a place and the
/// kinds of card; the skill applies to the cards of every group.
/// </summary>
public class ApplySkillFilterCollection
{
	public class ApplyFilter
	{
		public ISkillBattlePlayerFilter BattlePlayerFilter { get; set; }
		public ISkillTargetFilter TargetFilter { get; set; }
		public ISkillTurnTargetFilter TurnTargetFilter { get; set; }
		public List<ISkillCardFilter> CardFilterList { get; private set; }

		/// <summary>
		/// How the skill picks among the cards ("select=random"); none when the text names no way.
		/// </summary>
		public SkillFilterCreator.ContentKeyword SelectType { get; set; }

		public ApplyFilter()
		{
			CardFilterList = new List<ISkillCardFilter>();
			SelectType = SkillFilterCreator.ContentKeyword.none;
		}

		public IEnumerable<IReadOnlyBattleCardInfo> Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, SkillOptionValue optionValue)
		{
			var players = BattlePlayerFilter.Filtering(playerInfoPair);
			IEnumerable<IReadOnlyBattleCardInfo> cards = TurnTargetFilter != null
				? TurnTargetFilter.Filtering(players, option, optionValue)
				: TargetFilter.Filtering(players, option);
			foreach (var filter in CardFilterList)
			{
				cards = filter.Filtering(cards, option);
			}
			return cards;
		}
	}

	public List<ApplyFilter> ApplyAndFilter { get; private set; }

	public ApplySkillFilterCollection()
	{
		ApplyAndFilter = new List<ApplyFilter>();
	}

	/// <summary>
	/// The cards of all groups, each once, in the order found.
	/// </summary>
	public List<IReadOnlyBattleCardInfo> Filtering(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, SkillOptionValue optionValue)
	{
		var cards = new List<IReadOnlyBattleCardInfo>();
		foreach (var filter in ApplyAndFilter)
		{
			foreach (var card in filter.Filtering(playerInfoPair, option, optionValue))
			{
				if (!cards.Contains(card))
				{
					cards.Add(card);
				}
			}
		}
		return cards;
	}
}
