/*
 * Network subclass of Skill_consume_ep_modifier with no added behaviour; its constructor only
 * forwards to the base.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// 使用APを修正
/// </summary>
public class NetworkSkill_consume_ep_modifier : Skill_consume_ep_modifier
{
    public NetworkSkill_consume_ep_modifier(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }
}
