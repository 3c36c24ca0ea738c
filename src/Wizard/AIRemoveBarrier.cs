/*
 * Parses a barrier-removal script into a timing, filters, a barrier type, a damage type, a cut or
 * clip value and an optional clipping interval. The timing token is found first: the expressions
 * before it are the filters, and the one after it names the barrier type. Only damage cut or clip
 * barriers go on to read the damage type and values. A missing piece ends parsing early and leaves
 * the properties at their reset defaults.
 */
namespace Wizard
{
    using System.Collections.Generic;
    using System.Linq;

    public class AIRemoveBarrier : AIScriptArgumentExpressions
    {
        /// <summary>
        /// バリア除去タイミング
        /// </summary>
        public AIScriptTokenArgType Timing { get; private set; }

        /// <summary>
        /// 除去対象者を絞るための条件
        /// </summary>
        public List<AIScriptTokenBase> Filters { get; private set; }

        /// <summary>
        /// 除去するバリアのタイプ
        /// </summary>
        public AIScriptTokenArgType BarrierType { get; private set; }

        /// <summary>
        /// カットか削りかのと削り間隔
        /// </summary>
        public AIScriptTokenArgType DamageType { get; private set; }

        /// <summary>
        /// カットか削り毎回ののダメージ
        /// </summary>
        public AIPolishConvertedExpression CutOrClippingValue { get; private set; }

        /// <summary>
        /// 削り間隔
        /// </summary>
        public AIPolishConvertedExpression ClippingRange { get; private set; }

        /// <summary>
        /// Only these two argument types are recognised as the timing token.
        /// </summary>
        private readonly AIScriptTokenArgType[] LEGAL_TIMING_ARGS = new AIScriptTokenArgType[]
        {
            AIScriptTokenArgType.WHEN_DESTROY,
            AIScriptTokenArgType.WHEN_DAMAGED
        };

        public AIRemoveBarrier(string text)
            : base(text)
        {
        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            // These are reset before any early return, so a short or malformed script leaves known
            // defaults.
            Timing = AIScriptTokenArgType.NONE;
            Filters = null;
            BarrierType = AIScriptTokenArgType.NONE;
            CutOrClippingValue = null;
            ClippingRange = null;

            // 最低でもタイミング、フィルター、バリアタイプ、バリア効果値は指定
            if (_exprList.Count < 4)
            {
                return;
            }

            // タイミングを取得
            int timingExprNo = -1;
            // The first expression whose leading token is a legal timing wins; later ones are
            // ignored.
            for (int i = 0; i < _exprList.Count; i++)
            {
                AIScriptTokenArgType timingtemp = AIScriptTokenArgType.NONE;
                if (IsLegalTiming(_exprList[i], out timingtemp))
                {
                    timingExprNo = i;
                    Timing = timingtemp;
                    break;
                }
            }

            // タイミングがないor最初にタイミング
            if (timingExprNo <= 0)
            {
                return;
            }

            // タイミング以降にバリア情報が絶対ある場所以前が正常なはず
            if (timingExprNo + 2 >= _exprList.Count)
            {
                return;
            }
          
            // タイミング以前をフィルターにする
            Filters = this.GetFilters(_exprList.GetRange(0, timingExprNo));

            // バリアを取得
            int barrierIndex = timingExprNo + 1;
            AIPolishConvertedExpression barrierType = _exprList[barrierIndex];
            // The barrier type stays NONE unless the expression starts with an argument token.
            if (barrierType.TokenList != null && barrierType.TokenList.Count > 0)
            {
                AIScriptTokenBase barrier = barrierType.TokenList[0];
                if (barrier is AIScriptArgumentToken)
                {
                    BarrierType = ((AIScriptArgumentToken)barrier).ArgumentType;
                }
            }

            // カット、クリッピングしかこれ以上いらない
            if (BarrierType != AIScriptTokenArgType.DAMAGE_CUT && BarrierType != AIScriptTokenArgType.DAMAGE_CLIP)
            {
                return;
            }

            // ALL is the default when no damage type token follows the barrier.
            DamageType = AIScriptTokenArgType.ALL;
            int damageExprIndex = barrierIndex + 1;
            // Leading argument tokens after the barrier are consumed, each advancing
            // damageExprIndex, until an expression that does not start with one; the last listed
            // damage type wins.
            for (int i = damageExprIndex; i < _exprList.Count; i++)
            {
                AIScriptArgumentToken token = _exprList[i].TokenList[0] as AIScriptArgumentToken;
                if (token == null)
                {
                    break;
                }

                // ダメージのターゲットを取得(ない時はすべて)
                if (AIScriptArgumentExpressions.DAMAGE_TYPE_ARGS.Contains(token.ArgumentType))
                {
                    DamageType = token.ArgumentType;
                }

                damageExprIndex++;
            }

            // カットクリップ以外数値か?
            CutOrClippingValue = _exprList[damageExprIndex];

            // 続く式があれば削り間隔とする
            if (damageExprIndex + 1 < _exprList.Count)
            {
                ClippingRange = _exprList[damageExprIndex + 1];
            }
        }

        /// <summary>
        /// Reports whether an expression's first token is an argument token in LEGAL_TIMING_ARGS,
        /// returning that type through timing, or NONE otherwise.
        /// </summary>
        private bool IsLegalTiming(AIPolishConvertedExpression arg, out AIScriptTokenArgType timing)
        {
            timing = AIScriptTokenArgType.NONE;
            if (arg.TokenList != null && arg.TokenList.Count > 0)
            {
                AIScriptTokenBase token = arg.TokenList[0];
                if (token is AIScriptArgumentToken)
                {
                    AIScriptTokenArgType argType = ((AIScriptArgumentToken)token).ArgumentType;
                    if (LEGAL_TIMING_ARGS.Contains(argType))
                    {
                        timing = argType;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
