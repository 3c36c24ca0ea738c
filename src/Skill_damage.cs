using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Deals the damage option to each target, plus what the owner side's class adds to skill damage.
/// A shield against the kind of damage stops it; a damage cut lowers it. Units left without life
/// are destroyed.
/// </summary>
public class Skill_damage : SkillBase
{
	public Skill_damage(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	/// <summary>
	/// The damage a target takes from the skill.
	/// </summary>
	public int CalcDamage(BattleCardBase card)
	{
		var shields = card.SkillApplyInformation.ShieldTypes.ToList();
		if (shields.Contains("all") || shields.Contains("skill") || (SkillPrm.ownerCard.IsSpell && shields.Contains("spell")))
		{
			return 0;
		}
		int damage = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.damage, 0);
		var ownerClass = SkillPrm.selfBattlePlayer.Class;
		if (ownerClass != null && damage > 0)
		{
			damage += ownerClass.SkillApplyInformation.AddDamage;
		}
		return System.Math.Max(0, damage - card.SkillApplyInformation.DamageCut);
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		vfx.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		foreach (BattleCardBase card in parameter.targetCards)
		{
			int damage = CalcDamage(card);
			vfx.RegisterToMainVfx(card.Damage(damage, true));
			card.SkillApplyInformation.AddDamageRecord(damage);
			SkillPrm.ownerCard.SkillApplyInformation.AddCausedDamageRecord(damage);
			BattleLog?.AddLogSkillDamage(card, damage, this);
		}
		vfx.RegisterToMainVfx(DestroyDeadCards());
		return vfx;
	}
}
