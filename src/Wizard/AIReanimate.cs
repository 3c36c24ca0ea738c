/*
 * Simulates a reanimate summon on a virtual field: the first parsed expression is a cost, which is
 * evaluated and converted into a token ID, and that single token is summoned for the owner's side
 * as a reanimate token.
 */
namespace Wizard
{
    using System.Collections.Generic;

    /// <summary>
    /// 《場に出たとき:リアニメイト召喚》クラス
    /// </summary>
    public class AIReanimate : AIScriptArgumentExpressions
    {
        private AIPolishConvertedExpression _costArgument;

        public AIReanimate(string text)
            : base(text)
        {
        }

        /// <summary>
        /// 式解析場を作成
        /// </summary>
        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            if (_exprList.Count > 0)
            {
                _costArgument = _exprList[0];
            }
        }

        public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation = null)
        {
            int cost = AIReanimateSimulationUtility.EvalReanimateTokenID(
                tagOwner, (int)_costArgument.EvalArg(tagOwner, playPtn, field, situation), playPtn);

            // Only a positive result is summoned; a result of 0 or below places nothing on the
            // field.
            if (cost > 0)
            {
                AISummonTokenUtility.SummonTokenOnVirtualField(
                    new List<int> { cost }, tagOwner, field, situation,
                    tagOwner.IsAlly, AISummonTokenUtility.TokenType.Reanimate);
            }
        }
    }
}
