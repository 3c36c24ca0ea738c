/*
 * Checks a break condition: IsPlayBreak returns true when the owner's filters match against the
 * ally hand cards, with the owner as both the checked card and the tag owner.
 */
namespace Wizard
{
    using System.Collections.Generic;

    /// <summary>
    /// 《ブレイク》条件
    /// </summary>
    public class AIPlayBreak : AIFiltersArgument
    {
        public AIPlayBreak(string text)
            : base(text)
        {
        }

        public bool IsPlayBreak(
            AIVirtualCard owner, AIVirtualField field, List<int> playPtn,
            AISituationInfo situation)
        {
            if (AIFilteringUtility.CheckMatchTargetFiltering(
                owner, field.AllyHandCards, Filters, playPtn, owner, situation))
            {
                return true;
            }
            return false;
        }
    }
}
