using Wizard.Battle.View.Vfx;

/// <summary>
/// The targets (the card itself, as a rule) become the card of the card_id option, where they
/// are.
/// </summary>
public class Skill_transform : SkillBase
{
	public Skill_transform(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		int cardId = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.card_id, 0);
		foreach (BattleCardBase card in parameter.targetCards)
		{
			var pair = Skill_metamorphose.Metamorphose(card, cardId, this, parameter.skillProcessor, vfx);
			if (pair != null)
			{
				pair.NewCard.TransformBaseCard = card;
			}
		}
		return vfx;
	}
}
