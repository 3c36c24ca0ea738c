/// <summary>
/// The skill stops when a turn ends: its side's ("me", the default) or the other side's ("op").
/// </summary>
public class SkillPreprocessTurnEndStop : SkillPreprocessBase
{
	public string Target { get; private set; }

	public SkillPreprocessTurnEndStop(SkillBase skill, string target) : base(skill)
	{
		Target = target;
		StopTiming = target == "op" ? SkillBase.TIMING_OP_TURN_END : SkillBase.TIMING_SELF_TURN_END;
	}
}
