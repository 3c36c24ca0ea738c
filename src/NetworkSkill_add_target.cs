/// <summary>
/// Network-battle subclass of Skill_add_target that adds nothing; its constructor only forwards to
/// the base.
/// </summary>
public class NetworkSkill_add_target : Skill_add_target
{
    public NetworkSkill_add_target(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
