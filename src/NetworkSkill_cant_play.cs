/// <summary>
/// カードをプレイできなくするスキル
/// </summary>
public class NetworkSkill_cant_play : Skill_cant_play
{
    /// <summary>
    /// The network variant adds no behaviour; it passes the parameter and option straight to the
    /// base skill.
    /// </summary>
    public NetworkSkill_cant_play(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
