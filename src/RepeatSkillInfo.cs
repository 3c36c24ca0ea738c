/// <summary>
/// A skill a card repeats at a timing, for the cards of a target; IsRemoveReservation marks one
/// that goes away once it has run.
/// </summary>
public class RepeatSkillInfo
{
	public string Timing { get; private set; }
	public string Target { get; private set; }
	public SkillBase Skill { get; private set; }
	public bool IsRemoveReservation { get; set; }

	public RepeatSkillInfo(string timing, string target, SkillBase skill)
	{
		Timing = timing;
		Target = target;
		Skill = skill;
	}
}
