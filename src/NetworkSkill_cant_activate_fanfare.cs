/// <summary>
/// ファンファーレを発動させない
/// </summary>
public class NetworkSkill_cant_activate_fanfare : Skill_cant_activate_fanfare
{
    /// <summary>
    /// The network variant adds no behaviour; it passes the parameter and option straight to the
    /// base skill.
    /// </summary>
    public NetworkSkill_cant_activate_fanfare(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
