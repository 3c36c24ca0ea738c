/// <summary>
/// 詠唱を変化させるスキル
/// </summary>
public class NetworkSkill_chant_count_change : Skill_chant_count_change
{
    /// <summary>
    /// The network variant adds no behaviour; it passes the parameter and option straight to the
    /// base skill.
    /// </summary>
    public NetworkSkill_chant_count_change(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
