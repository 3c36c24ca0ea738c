/*
 * Sums a survival bonus for a living card. Every tag whose condition passes adds its evaluated
 * argument, and a null, dead or tagless owner gets 0.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class SurvivedBonusTagCollection : TagCollection
    {
        public SurvivedBonusTagCollection() : base() { }
        
        public SurvivedBonusTagCollection(SurvivedBonusTagCollection tagCollection) : base(tagCollection) { }
        
        public override TagCollection Clone()
        {
            return new SurvivedBonusTagCollection(this);
        }
        
        /// <summary>
        /// 残存ボーナスを返す
        /// </summary>
        /// <param name="tagOwner">タグ持ち主</param>
        /// <param name="playPtn">プレイ位置</param>
        /// <param name="situation">シチュエーション情報</param>
        /// <returns>残存ボーナス</returns>
        public float GetSurvivedBonus(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            if (tagOwner == null || tagOwner.IsDead || !HasTag)
            {
                return 0f;
            }
            
            float retValue = 0f;
            // Conditions and arguments are evaluated on the owner's own field, with the caller's
            // play pattern and situation.
            AIVirtualField field = tagOwner.SelfField;
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (!tag.CheckCondition(tagOwner, playPtn, field, situation))
                {
                    continue;
                }
                
                // Every passing tag contributes, not just the first; for example, two passing tags
                // evaluating to 1.5 and 2 give 3.5.
                retValue += (float)tag.EvalArg(tagOwner, playPtn, field, situation, 0);
            }
            
            return retValue;
        }
    }
}
