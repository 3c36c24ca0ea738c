/*
 * Heals each target by the healing option and records the gain as life after minus life before, so
 * a capped heal counts only what it added.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// Restores the healing option's life to each target, never above its most life.
/// </summary>
public class Skill_heal : SkillBase
{
	public Skill_heal(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		vfx.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		// A missing option heals 0.
		int healing = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.healing, 0);
		foreach (BattleCardBase card in parameter.targetCards)
		{
			int before = card.Life;
			vfx.RegisterToMainVfx(card.Healing(healing));
			// For example, life 3 rising to 5 records 2 even when healing is 4; the flag is true
			// when the healed card is on the same side as the skill's owner.
			card.SkillApplyInformation.AddHealRecord(card.Life - before, card.IsPlayer == SkillPrm.ownerCard.IsPlayer);
			card.SelfBattlePlayer.RecordHealing(card);
			BattleLog?.AddLogHeal(card, card.Life - before, this);
		}
		return vfx;
	}
}
