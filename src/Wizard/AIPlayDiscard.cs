/*
 * Handles the discard effect on play. The base class parses filters and select type, and this type
 * also reads the last expression as the number of cards to discard. That count is evaluated on
 * each call against the tag owner's own field.
 */
namespace Wizard
{
    using System.Collections.Generic;

    /// <summary>
    /// 場に出たときの【手札を捨てる】を管理する。
    /// </summary>
    public class AIPlayDiscard : AIFiltersAndSelectTypeArgument
    {
        private AIPolishConvertedExpression _discardCountArg;
        private const int DISCARD_COUNT_ARG_OFFSET = 1;

        /// <summary>
        /// Target指定を飛ばした先頭Tokenインデックス、
        /// オーバーライドしなければ0を返す
        /// </summary>
        protected override int SELECT_TYPE_OFFSET
        {
            get
            {
                // Set to 2 so that the final slot is left for the discard count read in
                // InitExpressions.
                return 2;
            }
        }

        public AIPlayDiscard(string text)
            : base(text)
        {
        }

        protected override void CreateLegalSelectTypes()
        {
            LegalSelecyTypes = new AIScriptTokenArgType[]
            {
                AIScriptTokenArgType.ALL_SELECT,
                AIScriptTokenArgType.RANDOM_SELECT,
                AIScriptTokenArgType.TARGET_SELECT
            };
        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);
            _discardCountArg = _exprList[_exprList.Count - DISCARD_COUNT_ARG_OFFSET];
        }

        /// <summary>
        /// カードから捨てる枚数を取得
        /// </summary>
        public int GetDiscardCount(AIVirtualCard tagOwner, List<int> playPtn)
        {
            // A missing count yields 0; otherwise the evaluated value is truncated by the int
            // cast.
            if (_discardCountArg == null)
            {
                return 0;
            }
            return (int)_discardCountArg.EvalArg(tagOwner, playPtn, tagOwner.SelfField);
        }
    }
}
