/// <summary>
/// The card is shown to the other side when the skill runs.
/// </summary>
public class SkillPreprocessOpenCard : SkillPreprocessBase
{
	public SkillPreprocessOpenCard(SkillBase skill) : base(skill)
	{
	}
}
