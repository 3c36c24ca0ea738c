/*
 * Sets each target's tribe list to the one tribe named by the tribe option. It keeps the card's
 * earlier list per card so that Deprive can restore it, and both steps return an effect that shows
 * the clan and the new tribe.
 */
using System.Collections.Generic;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The targets count as of the tribe of the tribe option while the skill lasts.
/// </summary>
public class Skill_change_affiliation : SkillAbilityBase
{
	private readonly Dictionary<BattleCardBase, List<CardBasePrm.TribeType>> _formerTribes = new Dictionary<BattleCardBase, List<CardBasePrm.TribeType>>();

	public Skill_change_affiliation(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	protected override VfxBase Give(BattleCardBase card)
	{
		// Only the first list is kept, so a repeated Give does not overwrite it with an already
		// changed list.
		if (!_formerTribes.ContainsKey(card))
		{
			_formerTribes.Add(card, card.Tribe);
		}
		// A missing or unparsable tribe option gives TribeType.NONE.
		var tribe = SkillFilterCreator.ParseEnum<CardBasePrm.TribeType>(OptionValue.GetString(SkillFilterCreator.ContentKeyword.tribe, string.Empty), CardBasePrm.TribeType.NONE);
		card.Tribe = new List<CardBasePrm.TribeType> { tribe };
		return card.VfxCreator.CreateChangeAffiliation(card, card.BaseParameter.Clan, card.Tribe);
	}

	protected override VfxBase Deprive(BattleCardBase card)
	{
		List<CardBasePrm.TribeType> former;
		// A card that this skill never changed is left alone and gets no effect.
		if (!_formerTribes.TryGetValue(card, out former))
		{
			return NullVfx.GetInstance();
		}
		_formerTribes.Remove(card);
		card.Tribe = former;
		return card.VfxCreator.CreateChangeAffiliation(card, card.BaseParameter.Clan, card.Tribe);
	}
}
