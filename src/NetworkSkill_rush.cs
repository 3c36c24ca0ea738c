/// <summary>
/// Adds nothing to Skill_rush; the constructor passes both arguments through unchanged.
/// </summary>
public class NetworkSkill_rush : Skill_rush
{
    public NetworkSkill_rush(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
