/// <summary>
/// The rush skill as a network battle makes it; it works as the base does. The battle log tells
/// its attached kind apart (BattleLogUtility).
/// </summary>
public class NetworkSkill_rush : Skill_rush
{
    public NetworkSkill_rush(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
