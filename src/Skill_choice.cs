/*
 * Marks a skill as a choice type; its Start does nothing and returns the shared empty effect.
 */
using Wizard;
using Wizard.Battle.Model;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;

public class Skill_choice : SkillBase
{
    public Skill_choice(SkillParameter skillPrm, string option) : base(skillPrm, option) { }
    public override bool IsChoiceType
    {
        get
        {
            return true;
        }
    }
    public override VfxWithLoading Start(CallParameter parameter)
    {
        return NullVfxWithLoading.GetInstance();
    }
}
