using Wizard.Battle.View.Vfx;

/// <summary>
/// The card in the hand takes in the targets (cards of the hand the player picked): they go to the
/// cemetery, and the card keeps them as its ingredients.
/// </summary>
public class Skill_fusion : SkillBase
{
	public Skill_fusion(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		var owner = SkillPrm.ownerCard;
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (card == owner || !card.IsInHand)
			{
				continue;
			}
			card.DeathTypeInfo.UseFusionIngredient = true;
			card.SelfBattlePlayer.Discard(card);
			owner.SkillApplyInformation.FusionIngredients.Add(card);
		}
		return vfx;
	}
}
