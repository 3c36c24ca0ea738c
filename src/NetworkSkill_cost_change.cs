/// <summary>
/// The cost_change skill as a network battle makes it; it works as the base does. The battle log tells
/// its attached kind apart (BattleLogUtility).
/// </summary>
public class NetworkSkill_cost_change : Skill_cost_change
{
    public NetworkSkill_cost_change(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
