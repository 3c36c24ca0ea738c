/*
 * Parses a PP-recovery script into filters and an amount: the last expression is the amount, and
 * all expressions before it are filters. GetFilteredCards checks a played card against those
 * filters, and GetPlayRecoverPp evaluates the amount for the given field.
 */
namespace Wizard
{
    using System.Collections.Generic;

    public class AIPlayRecoverPP : AIScriptArgumentExpressions
    {
        public List<AIScriptTokenBase> Filters { get; private set; }

        private AIPolishConvertedExpression _numberArgument;
        private readonly int NUM_ARG_OFFSET = 1; //数値引数は最後から1つ

        public AIPlayRecoverPP(string text)
            : base(text)
        {
        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            //数値引数より前はフィルター
            int numberArgIndex = _exprList.Count - NUM_ARG_OFFSET;
            _numberArgument = _exprList[numberArgIndex];

            // With only the amount present, a SELF expression is inserted at the front and the
            // index is shifted, so the filters become just SELF; for example, a count of 1 gives
            // number index 1 and filter range [0,1). The amount was already captured before the
            // insert.
            if (_exprList.Count == 1)
            {
                AIPolishConvertedExpression selfArg = new AIPolishConvertedExpression("SELF");
                _exprList.Insert(0, selfArg);
                numberArgIndex++;
            }

            Filters = GetFilters(_exprList.GetRange(0, numberArgIndex));
        }

        public bool GetFilteredCards(AIVirtualCard tagOwner, AIVirtualCard playCard,
            AIVirtualField field, List<int> playPtn, List<AIVirtualCard> candidates,
            AISituationInfo situation)
        {
            return AIFilteringUtility.CheckMatchTargetFiltering(playCard, candidates, this.Filters, playPtn, tagOwner, situation);
        }

        public int GetPlayRecoverPp(AIVirtualCard tagOwner, List<int> playPtn, AIVirtualField field, AISituationInfo situation)
        {
            return (int)_numberArgument.EvalArg(tagOwner, playPtn, field, situation);
        }
    }
}
