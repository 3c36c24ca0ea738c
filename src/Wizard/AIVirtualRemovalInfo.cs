/*
 * Pairs a play-tag list, whose reference is set only by the constructor, with a
 * first-target-selected flag that starts false.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class AIVirtualRemovalInfo
    {
        public bool IsFirstTargetSelected;
        public List<AIPlayTag> Tags
        {
            get;
            private set;
        }

        public AIVirtualRemovalInfo(List<AIPlayTag> tags)
        {
            Tags = tags;
            IsFirstTargetSelected = false;
        }
    }
}
