/// <summary>
/// The skill stops when a turn starts: its side's ("me") or the other side's ("op").
/// </summary>
public class SkillPreprocessTurnStartStop : SkillPreprocessBase
{
	public string Target { get; private set; }

	public SkillPreprocessTurnStartStop(SkillBase skill, string target) : base(skill)
	{
		Target = target;
		StopTiming = target == "op" ? SkillBase.TIMING_OP_TURN_START : SkillBase.TIMING_SELF_TURN_START;
	}
}
