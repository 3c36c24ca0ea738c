/*
 * Collects the token-processing tags (token evolution, token skill removal, life set to one) that
 * apply at a given timing. GetTokenConds keeps each tag whose condition passes for the card and
 * whose evaluated argument, taken as an int, equals the timing value.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class TokenProcessTagCollection : TagCollection
    {
        private readonly AIPlayTagType[] _managedTagTypes = new[]
        {
            AIPlayTagType.ActivateTokenEvolution, AIPlayTagType.RemoveTokenSkill, AIPlayTagType.SetTokenLifeToOne
        };
        protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;
        
        public TokenProcessTagCollection() : base() { }

        private TokenProcessTagCollection(TokenProcessTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new TokenProcessTagCollection(this);
        }

        /// <summary>
        /// トークンを処理するコンデションを取得する
        /// </summary>
        public List<AIPlayTag> GetTokenConds(AIVirtualField field, AIVirtualCard card, AIScriptTokenArgType timing)
        {
            // Always returns a list, empty when nothing matches. Conditions and arguments are
            // evaluated with no play pattern and no situation.
            List<AIPlayTag> ret = new List<AIPlayTag>();
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (!tag.CheckCondition(card, null, field, null))
                {
                    continue;
                }

                int cond = 0;
                if ((int)tag.EvalArg(card, null, field, null, cond) == (int)timing)
                {
                    ret.Add(tag);
                }
            }

            return ret;
        }
    }
}
