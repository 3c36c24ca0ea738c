using Wizard.Battle.View.Vfx;

/// <summary>
/// The card may also be played for a fixed number of play points (the pp option), which its
/// "when_accelerate" skills then follow.
/// </summary>
public class Skill_pp_fixeduse : SkillBase
{
	public int _fixedUsePP;

	public Skill_pp_fixeduse(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
		_fixedUsePP = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.pp, 0);
		var buildInfo = skillPrm.buildInfo;
		if (skillPrm.ownerCard != null && (buildInfo == null || !buildInfo._isEvolutionSkill) && !skillPrm.ownerCard.UseCostList.Contains(_fixedUsePP))
		{
			skillPrm.ownerCard.UseCostList.Add(_fixedUsePP);
		}
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		return NullVfxWithLoading.GetInstance();
	}
}
