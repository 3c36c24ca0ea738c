/*
 * Sums the leave bonus of every tag whose condition passes for the owner, its play-position
 * candidates and an optional situation, starting from zero.
 */
using System.Collections.Generic;

namespace Wizard
{

    /// <summary>
    /// 退去おまけタグ集合.
    /// </summary>
    public class LeaveBonusTagCollection : TagCollection
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public LeaveBonusTagCollection()
        {
        }

        /// <summary>
        /// コピーコンストラクタ.
        /// </summary>
        /// <param name="tagCollection">Tag collection.</param>
        public LeaveBonusTagCollection(LeaveBonusTagCollection tagCollection) : base(tagCollection)
        {
        }

        /// <summary>
        /// クローン生成.
        /// </summary>
        public override TagCollection Clone()
        {
            return new LeaveBonusTagCollection(this);
        }

        /// <summary>
        /// 退去時のボーナスを取得する.
        /// </summary>
        /// <returns>The leave bonus.</returns>
        /// <param name="tagOwner">タグ保持者.</param>
        /// <param name="playPtn">配置候補.</param>
        /// <param name="situation">戦況. 退去時では、戦況は無い.</param>
        /// <param name="useIgnoreInBattle">戦況=nullとなったときに退去ボーナスの'戦闘中のみ'指定を無視するかどうか。戦況=nullで起動して"退去する可能性をランダムに考慮する"場合に指定. </param>
        public float GetLeaveBonus(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool useIgnoreInBattle)
        {
            // A null owner or an empty collection gives 0, the same as when no tag passes.
            if(tagOwner == null || !HasTag)
            {
                return 0.0f;
            }

			float result = 0.0f;
            AIVirtualField field = tagOwner.SelfField;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                // situation may be null; it is passed to both CheckCondition and GetBonusValue
                // unchanged.
                if (tag.CheckCondition(tagOwner, playPtn, field, situation))
                {
                    // Tags whose argument is not an AIBonusArgumentWithIgnoreInBattle add nothing.
                    // For example, passing tags worth 1.0 and 0.5 give 1.5.
                    AIBonusArgumentWithIgnoreInBattle argValue = tag.ArgumentExpressions as AIBonusArgumentWithIgnoreInBattle;
                    if (argValue != null)
                    {
                        // useIgnoreInBattle is forwarded as is; how it changes a bonus is decided
                        // inside GetBonusValue.
                        result += argValue.GetBonusValue(tagOwner, playPtn, situation, useIgnoreInBattle);
                    }
                }
            }
			return result;
        }
    }
}
