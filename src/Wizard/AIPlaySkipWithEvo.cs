/*
 * Filters targets for the play-time skip-with-evolve effect: candidates are the ally cards in
 * play, and filtering goes through the follower-only utility using the parsed filters.
 */
namespace Wizard
{
    using System.Collections.Generic;

    /// <summary>
    /// 場に出たとき:成長SKIPクラス
    /// </summary>
    public class AIPlaySkipWithEvo : AIFiltersArgument
    {
        public AIPlaySkipWithEvo(string text)
            : base(text)
        {
        }

        public override List<AIVirtualCard> GetFilteredTargets(List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool isBlockDead = true)
        {
            return AIFilteringUtility.FilteringForFollowerOnly(candidates, tagOwner, Filters, playPtn, situation, isBlockDead);
        }

        protected override List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
        {
            return field.AllyInplayCards;
        }
    }
}
