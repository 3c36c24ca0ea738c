/*
 * Returns each target that is in play and not a class to its owner's hand and logs it. Only the
 * skill effect is queued, with none per card, and other targets are skipped.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// Returns the targets in play to their owners' hands.
/// </summary>
public class Skill_return_card : SkillBase
{
	public Skill_return_card(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		vfx.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (card.IsInplay && !card.IsClass)
			{
				card.SelfBattlePlayer.ReturnToHand(card);
				BattleLog?.AddLogReturnCard(card, this);
			}
		}
		return vfx;
	}
}
