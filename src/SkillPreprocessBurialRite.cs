using System.Collections.Generic;
using System.Linq;
using Wizard;

/// <summary>
/// The skill runs only when a unit of the hand can be put away for it.
/// </summary>
public class SkillPreprocessBurialRite : SkillPreprocessBase
{
	public SkillPreprocessBurialRite(SkillBase skill) : base(skill)
	{
	}

	/// <summary>
	/// The cards that can be put away for a card's burial rite: the units of the hand but the card.
	/// </summary>
	public static IEnumerable<BattleCardBase> GetBurialRiteTarget(BattlePlayerBase player, BattleCardBase card)
	{
		return player.HandCardList.Where(c => c.IsUnit && c != card).ToList();
	}

	public override bool CanExecute(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option)
	{
		if (option.BurialRiteCards != null && option.BurialRiteCards.Count > 0)
		{
			return true;
		}
		return GetBurialRiteTarget(_skill.SkillPrm.selfBattlePlayer, _skill.SkillPrm.ownerCard).Any();
	}
}
