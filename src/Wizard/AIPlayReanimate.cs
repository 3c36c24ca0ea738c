/*
 * Parses a reanimate-on-play script whose first expression is the reanimate cost and whose second
 * is the count, and evaluates each against the tag owner's own field on request. When fewer than
 * two expressions are parsed, both stay null, so the cost reads as -1 and the count as 0.
 */
namespace Wizard
{
    using System.Collections.Generic;

    /// <summary>
    /// 《場に出たときに死体をリアニメイト召喚》を解析
    /// </summary>
    public class AIPlayReanimate : AIScriptArgumentExpressions
    {
        private AIPolishConvertedExpression _reanimateCostArg = null;
        private AIPolishConvertedExpression _reanimateCountArg = null;

        private const int REANIMATE_COST_INDEX = 0;
        private const int REANIMATE_COUNT_INDEX = 1;

        /// <summary>
        /// 文字列をとってこれないときは「-1」を返す
        /// </summary>
        /// <param name="text">リアニメイト召喚のコスト文字列</param>
        public AIPlayReanimate(string text)
            : base(text)
        {
        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            // 引数がない場合は終了
            if (_exprList.Count <= REANIMATE_COUNT_INDEX)
            {
                return;
            }

            _reanimateCostArg = _exprList[REANIMATE_COST_INDEX];
            _reanimateCountArg = _exprList[REANIMATE_COUNT_INDEX];
        }

        /// <summary>
        /// リアニメイトコストを取得する。-1は取れない時。
        /// </summary>
        public int GetReanimateCost(AIVirtualCard tagOwner, List<int> playPtn)
        {
            // Returns -1 when no cost expression was parsed; otherwise returns the evaluated value
            // truncated to int.
            if (_reanimateCostArg == null)
            {
                return -1;
            }

            return (int)_reanimateCostArg.EvalArg(tagOwner, playPtn, tagOwner.SelfField);
        }

        /// <summary>
        /// リアニメ枚数
        /// </summary>
        public int GetReanimateCount(AIVirtualCard tagOwner, List<int> playPtn)
        {
            // A missing count yields 0 rather than -1.
            if (_reanimateCountArg == null)
            {
                return 0;
            }

            return (int)_reanimateCountArg.EvalArg(tagOwner, playPtn, tagOwner.SelfField);
        }
    }
}
