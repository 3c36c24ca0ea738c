/*
 * Holds skill-granting tags whose arguments are AIGiveSkill objects. It answers whether a card's
 * passing tags grant a given skill type, and it applies a granted skill to a virtual card when a
 * tag is added.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// スキル付与タグ集合.
    /// </summary>
    public class GiveSkillTagCollection : TagCollection
    {
        // コンストラクタ.
        public GiveSkillTagCollection(){}
        
        // コピーコンストラクタ.
        GiveSkillTagCollection(GiveSkillTagCollection param) : base(param){}

        // クローン生成.
        public override TagCollection Clone()
        {
            return new GiveSkillTagCollection(this);
        }

        // スキルを実行する
        // @return 正常に実行した正否
        public bool ExecuteSkill(AIVirtualCard tagOwner, List<int> playPtn, AIScriptTokenArgType skill )
        {
            if (tagOwner == null || !HasTag)
            {
                return false;
            }
            AIVirtualField field = tagOwner.SelfField;

            // Nothing is run here. The result is true as soon as a tag whose condition passes on
            // the owner's own field grants the requested skill type. It is false otherwise,
            // including for a null owner or an empty collection.
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if(tag.CheckCondition(tagOwner, playPtn, field, null))
                {
                    AIGiveSkill giveSkill = tag.ArgumentExpressions as AIGiveSkill;
                    if (giveSkill != null && giveSkill.GetSkillType() == skill)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// タグの追加時に仮想カードに及ぼす影響を実行.
        /// </summary>
        public override void ExecuteWhenAddTag(AIVirtualCard card, AIVirtualField field,AIPlayTag tag)
        {
            AIGiveSkill giveSkill = tag.ArgumentExpressions as AIGiveSkill;
            // Tags without an AIGiveSkill argument are skipped before their condition is
            // evaluated; the condition uses the field's BestPlayPtn as the play-position
            // candidates because none are passed in.
            if (giveSkill != null && tag.CheckCondition(card, field.BestPlayPtn, field, null))
            {
                AISkillSimulationUtility.GiveSkill(card, field, giveSkill.GetSkillType());
            }
        }

    }
}
