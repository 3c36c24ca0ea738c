/*
 * Reads an optional "use minimum" switch from the last expression of a script argument. A subclass
 * can move that position by overriding the offset.
 */
namespace Wizard
{
    public class AIUseMinArgument : AIScriptArgumentExpressions
    {
        public bool IsUseMin { get; private set; }

        protected virtual int USE_MIN_INDEX_OFFSET => 1;

        public AIUseMinArgument(string text) : base(text)
        {

        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            AIPolishConvertedExpression useMinExpression = _exprList[_exprList.Count - USE_MIN_INDEX_OFFSET];

            // The flag is set only when that expression is exactly one argument token. In every
            // other case IsUseMin keeps its default of false.
            if (useMinExpression.TokenList[0] is AIScriptArgumentToken && useMinExpression.TokenList.Count < 2)
            {
                if ((useMinExpression.TokenList[0] as AIScriptArgumentToken).ArgumentType ==
                    AIScriptTokenArgType.USE_MIN)
                {
                    IsUseMin = true;
                }
                else
                {
                    IsUseMin = false;
                }
            }
        }
    }
}
