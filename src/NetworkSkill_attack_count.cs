/// <summary>
/// Network-battle subclass of Skill_attack_count that adds nothing; its constructor only forwards
/// to the base.
/// </summary>
public class NetworkSkill_attack_count : Skill_attack_count
{
    public NetworkSkill_attack_count(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
