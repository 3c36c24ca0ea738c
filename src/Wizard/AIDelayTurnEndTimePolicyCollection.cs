/*
 * Returns the turn-end delay from the first policy that holds an AIDelayTurnEndTime argument and
 * whose condition passes for the owner card, the play pattern and the owner's own field. If there
 * are no policies or none match, the delay is 0.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class AIDelayTurnEndTimePolicyCollection : AIPolicyCollection
    {
        public AIDelayTurnEndTimePolicyCollection() : base() { }

        public float GetDelayTime( AIVirtualCard ownerCard, List<int> playPtn )
        {
            if ( !HasPolicy ) { return 0f; }

            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                var policy = PolicyList[i];
                if ( policy.Argument is AIDelayTurnEndTime )
                {
                    // The first match wins, and later policies are never checked.
                    if ( policy.CheckCondition( ownerCard, playPtn, ownerCard.SelfField ) )
                    {
                        return ( policy.Argument as AIDelayTurnEndTime ).GetDelayTime( ownerCard, playPtn );
                    }
                }
            }

            return 0f;
        }
    }
}
