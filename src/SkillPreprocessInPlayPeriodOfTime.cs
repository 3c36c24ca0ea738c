/// <summary>
/// The skill lasts while its card is in play.
/// </summary>
public class SkillPreprocessInPlayPeriodOfTime : SkillPreprocessBase
{
	public SkillPreprocessInPlayPeriodOfTime(SkillBase skill) : base(skill)
	{
	}
}
