/*
 * Scores a target card for a tag owner: the bonus expression is evaluated only when the target
 * passes the filters parsed from the script, and 0 is returned otherwise or when the in-battle
 * ignore option applies.
 */
namespace Wizard
{
    using System.Collections.Generic;

    public class AIOtherBreakBonus : AIBonusArgumentWithIgnoreInBattle
    {
        private List<AIScriptTokenBase> _filters;

        public AIOtherBreakBonus(string text)
            : base(text)
        {
        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);
            // The last _valueIndexOffset expressions hold the bonus value, so only the ones before
            // them become filters.
            List<AIPolishConvertedExpression> args = _exprList.GetRange(0, _exprList.Count - _valueIndexOffset);
            _filters = GetFilters(args);
        }

        /// <summary>
        /// tagOwnerからみたtargetの値を返す
        /// </summary>
        public float GetBonusValue(AIVirtualCard tagOwner, AIVirtualCard target,
            AIVirtualField field, List<int> playPtn, bool useIgnoreInBattle)
        {
            // 戦闘時は補正をかけないオプション
            if (useIgnoreInBattle && IsIgnoreInBattle)
            {
                return 0.0f;
            }

            bool isConditionTrue = AIFilteringUtility.CheckMatchTargetFiltering(
                target, field.CardListSet.AllReferableCards, _filters, playPtn, tagOwner);

            float bonus = isConditionTrue ? this._bonusValueArg.EvalArg(tagOwner, playPtn, field) : 0.0f;
            return bonus;
        }
    }
}
