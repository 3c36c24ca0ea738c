/// <summary>
/// Network-battle subclass of Skill_attack_by_life that adds nothing; its constructor only forwards
/// to the base.
/// </summary>
public class NetworkSkill_attack_by_life : Skill_attack_by_life
{
    public NetworkSkill_attack_by_life(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
