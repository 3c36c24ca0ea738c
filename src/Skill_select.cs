using Wizard.Battle.View.Vfx;

/// <summary>
/// Picks cards for the skills after it: with the save_target option the owner keeps them, for
/// the targets "load_target" reads.
/// </summary>
public class Skill_select : SkillBase
{
	public Skill_select(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		if (OptionValue.HasInfoByName(SkillFilterCreator.ContentKeyword.save_target))
		{
			SkillPrm.ownerCard.SkillApplyInformation.SaveTargetList(parameter.targetCards);
		}
		return NullVfxWithLoading.GetInstance();
	}
}
