using System.Linq;
using Wizard;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The skill runs only when its side has a card of a tribe in play, and destroys one of them
/// ("destroy_tribe=LORD"; "$white_ritual" marks the ritual kind).
/// </summary>
public class SkillPreprocessDestroyTribe : SkillPreprocessBase
{
	public CardBasePrm.TribeType Tribe { get; private set; }

	public bool IsWhiteRitual { get; private set; }

	public SkillPreprocessDestroyTribe(SkillBase skill, string value) : base(skill)
	{
		var parts = value.Split('$');
		Tribe = SkillFilterCreator.ParseEnum<CardBasePrm.TribeType>(parts[0], CardBasePrm.TribeType.NONE);
		IsWhiteRitual = parts.Skip(1).Any(p => p.Trim() == "white_ritual");
	}

	private BattleCardBase FindCard()
	{
		return _skill.SkillPrm.selfBattlePlayer.InPlayCards.FirstOrDefault(c => c != _skill.SkillPrm.ownerCard && c.Tribe != null && c.Tribe.Contains(Tribe));
	}

	public override bool CanExecute(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option)
	{
		return FindCard() != null;
	}

	public override VfxBase Execute(SkillProcessor skillProcessor, SkillConditionCheckerOption option)
	{
		var card = FindCard();
		if (card != null)
		{
			_skill.SkillPrm.selfBattlePlayer.DestroyInPlay(card);
		}
		return NullVfx.GetInstance();
	}
}
