/*
 * Removes skills from a virtual card when a skill-removal tag fires at the given timing. Execute
 * scans the tags in order and skips any whose timing differs or whose condition fails on the
 * owner's field and best play pattern. The first remaining tag asking for all skills or for the
 * killer flag is applied, and the scan stops.
 */
namespace Wizard
{
    public class RemoveSkillTagCollection : TagCollection
    {
        public RemoveSkillTagCollection() : base() { }
        
        private RemoveSkillTagCollection(RemoveSkillTagCollection param) : base(param) { }
        
        public override TagCollection Clone()
        {
            return new RemoveSkillTagCollection(this);
        }
        
        public void Execute(AIVirtualCard tagOwner, AIScriptTokenArgType timing, AISituationInfo situation)
        {
            if (tagOwner == null || !HasTag)
            {
                return;
            }
            
            AIVirtualField field = tagOwner.SelfField;
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                AIRemoveSkill removeSkillTag = tag.ArgumentExpressions as AIRemoveSkill;
                if (removeSkillTag.Timing != timing || !tag.CheckCondition(tagOwner, field.BestPlayPtn, field, situation))
                {
                    continue;
                }
                
                // Only the first passing tag of type ALL or KILLER takes effect; a passing tag
                // with any other removal type is skipped and the scan continues.
                if (removeSkillTag.RemoveSkillType == AIScriptTokenArgType.ALL)
                {
                    tagOwner.RemoveAllSkills();
                    return;
                }
                
                if (removeSkillTag.RemoveSkillType == AIScriptTokenArgType.KILLER)
                {
                    tagOwner.IsKiller = false;
                    return;
                }
            }
        }
    }
}
