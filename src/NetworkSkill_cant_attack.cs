/// <summary>
/// アタックができなくなる
/// </summary>
public class NetworkSkill_cant_attack : Skill_cant_attack
{
    /// <summary>
    /// The network variant adds no behaviour; it passes the parameter and option straight to the
    /// base skill.
    /// </summary>
    public NetworkSkill_cant_attack(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
