/*
 * Parses an end-of-turn token summon and replays it on a simulated field for the owner's side, the
 * opposing side or both. The expression layout is fixed by position: token id, token count, the
 * ally-turn flag, then an optional side. Execute resolves the token ids and calls the shared
 * summon utility once per affected side. For threat scoring it contributes nothing.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
    public class AITurnEndToken : AICommonTokenArgument, IAITurnEndArgument
    {
        public bool IsAllyTurn { get; private set; }

        public AIScriptTokenArgType TokenSideType = AIScriptTokenArgType.ALLY;

        private static readonly AIScriptTokenArgType[] _legalSideTypes =
        {
            AIScriptTokenArgType.ALLY, AIScriptTokenArgType.OPPONENT, AIScriptTokenArgType.BOTH
        };

        public AITurnEndToken(string text) : base(text)
        {

        }

        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            tokenId = _exprList[0];
            tokenCount = _exprList[1];

            // Index 2 holds the ally-turn flag, right after the id and count expressions.
            IsAllyTurn = TurnEndTagCollection.IsAllyTurn(_exprList, GetType(), 2);

            // The side argument is optional. With only three expressions the summon goes to the
            // owner's side, and a given side must be one of ALLY, OPPONENT or BOTH.
            if (_exprList.Count > 3)
            {
                SideType = AIPlayTagInitializingUtility.CreateSingleArgType(
                    _exprList[3], _legalSideTypes);
            }
            else
            {
                SideType = AIScriptTokenArgType.ALLY;
            }
        }

        public override void Execute(AIVirtualCard tagOwner, AIVirtualField field,
            List<int> playPtn, AISituationInfo situation = null)
        {
            List<int> idList = GetTokenIds(tagOwner, playPtn, situation);

            // A null id list means no token could be resolved, so the field is left unchanged.
            if (idList == null)
            {
                return;
            }

            // isAlly is relative to the tag owner, so ALLY summons onto the owner's side and
            // OPPONENT onto the other side, whichever player is simulated.
            bool isAlly = tagOwner.IsAlly;

            switch (SideType)
            {
                case AIScriptTokenArgType.BOTH:
                    // BOTH summons the same id list twice, first for the owner's side and then for
                    // the opposite side.
                    AISummonTokenUtility.SummonTokenOnVirtualField(idList, tagOwner, field, situation, isAlly,
                        AISummonTokenUtility.TokenType.Default, true, null);
                    AISummonTokenUtility.SummonTokenOnVirtualField(idList, tagOwner, field, situation, !isAlly,
                        AISummonTokenUtility.TokenType.Default, true, null);
                    return;
                case AIScriptTokenArgType.ALLY:
                    AISummonTokenUtility.SummonTokenOnVirtualField(idList, tagOwner, field, situation, isAlly,
                        AISummonTokenUtility.TokenType.Default, true, null);
                    return;
                case AIScriptTokenArgType.OPPONENT:
                    AISummonTokenUtility.SummonTokenOnVirtualField(idList, tagOwner, field, situation, !isAlly,
                        AISummonTokenUtility.TokenType.Default, true, null);
                    return;
            }
        }

        public float CalculateThreaten(AIVirtualCard tagOwner, ref Tuple<int, int>[] allInplayStatusList)
        {
            // Token summons add no threat score and leave the shared status array untouched.
            return 0.0f;
        }
    }
}
