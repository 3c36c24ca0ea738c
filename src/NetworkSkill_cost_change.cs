/// <summary>
/// Adds nothing to Skill_cost_change; the constructor passes both arguments through unchanged.
/// </summary>
public class NetworkSkill_cost_change : Skill_cost_change
{
    public NetworkSkill_cost_change(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
