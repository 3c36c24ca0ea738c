/*
 * Computes a play bonus for a card: a fixed base value plus the bonus of every tag whose condition
 * passes for the owner, its play-position candidates and the battle situation.
 */
using System.Collections.Generic;

namespace Wizard
{

    /// <summary>
    /// 召喚おまけ
    /// </summary>
    public class HandBonusTagCollection : TagCollection
    {
        /// <summary>
        /// 召喚 ボーナス既定値
        /// </summary>
        public static float DEFAULT_HAND_BONUS = 0.1f;

        // コンストラクタ.
        public HandBonusTagCollection(){}
        
        // コピーコンストラクタ.
        HandBonusTagCollection(HandBonusTagCollection param) : base(param){}

        // クローン生成.
        public override TagCollection Clone()
        {
            return new HandBonusTagCollection(this);
        }



        /// <summary>
        /// 召喚おまけ
        /// </summary>
        /// <returns>召喚ボーナス</returns>
        /// <param name="tagOwner">召喚時の対象カード.</param>
        /// <param name="playPtn">配置位置候補.</param>
        /// <param name="situation">戦況.</param>
        /// <param name="isIgnoreInFusion"> 合体したcardに対する影響反映するか </param>
        public float GetHandBonus(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool isIgnoreInFusion)
        {
            // The base is always included: a null owner or no tags returns 0.1, and passing tags
            // worth 0.5 and 0.2 give 0.1 + 0.5 + 0.2 = 0.8.
            float retBonus = HandBonusTagCollection.DEFAULT_HAND_BONUS;

            if (tagOwner == null || !HasTag)
            {
                return retBonus;
            }

            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                AIBonusArgumentWithIgnoreInBattle bonusArg = tag.ArgumentExpressions as AIBonusArgumentWithIgnoreInBattle;
                // CheckCondition runs before the type test, so it is evaluated even for tags whose
                // argument is not an AIBonusArgumentWithIgnoreInBattle; those add nothing.
                if (tag.CheckCondition(tagOwner, playPtn, field, situation) && bonusArg != null)
                {
                    // isIgnoreInFusion is handed to GetBonusValue unchanged; this class does not
                    // interpret it.
                    retBonus += bonusArg.GetBonusValue(tagOwner, playPtn, situation, isIgnoreInFusion);
                }
            }
            return retBonus;
        }
    }
}
