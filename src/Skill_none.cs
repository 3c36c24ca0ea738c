using Wizard.Battle.View.Vfx;

/// <summary>
/// A skill that does nothing itself, for the timings and conditions other things look for.
/// </summary>
public class Skill_none : SkillBase
{
	public Skill_none(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		return NullVfxWithLoading.GetInstance();
	}
}
