/*
 * Narrows a list of candidate cards through target tags. Each condition-passing tag whose argument
 * carries filters keeps the candidates that pass those filters. The result is the union of
 * everything kept. With no owner, no tags, or an empty union, the original list comes back
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Cute;

namespace Wizard
{
    public class TargetTagCollection : TagCollection
    {
        public TargetTagCollection() : base() { }

        private TargetTagCollection(TargetTagCollection param) : base(param) { }

        public override TagCollection Clone()
        {
            return new TargetTagCollection(this);
        }

        public List<AIVirtualCard> FilteringTargetCards(AIVirtualCard tagOwner, List<AIVirtualCard> targetCards, List<int> playPtn, AISituationInfo situation)
        {
            IEnumerable<AIVirtualCard> retValue = new List<AIVirtualCard>();
            if (tagOwner == null || !HasTag)
            {
                return targetCards;
            }

            AIVirtualField field = tagOwner.SelfField;
            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                // Tags without a filter argument are ignored even when their condition would pass.
                if (!(tag.ArgumentExpressions is AIFiltersArgument))
                {
                    continue;
                }
                
                if (!tag.CheckCondition(tagOwner, playPtn, field, situation))
                {
                    continue;
                }

                AIFiltersArgument targetArg = tag.ArgumentExpressions as AIFiltersArgument;
                List<AIVirtualCard> temp = 
                    AIFilteringUtility.MultipleFiltering(targetCards, targetArg.Filters, tagOwner, playPtn, situation, true);
                
                if (temp != null)
                {
                    // Union drops duplicates and keeps first-seen order; for example, tags keeping
                    // A,B and B,C give A,B,C.
                    retValue = retValue.Union(temp);
                }
            }

            return !retValue.IsNotNullOrEmpty() ? targetCards : retValue.ToList();
        }
    }
}
