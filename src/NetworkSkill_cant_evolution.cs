/// <summary>
/// 進化ターンを指定する
/// </summary>
public class NetworkSkill_cant_evolution : Skill_cant_evolution
{

    /// <summary>
    /// The network variant adds no behaviour; it passes the parameter and option straight to the
    /// base skill.
    /// </summary>
    public NetworkSkill_cant_evolution(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
