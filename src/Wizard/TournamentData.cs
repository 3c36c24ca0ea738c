/*
 * Holds the bracket's rounds and collects every round's resource paths into one shared list, in
 * round order.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// トーナメント用データ.
    /// </summary>
    public class TournamentData
    {
        public List<TournamentRoundData> Rounds;

        public void CollectResourcePath(ref List<string> resourceList)
        {
            foreach (var round in Rounds)
            {
                round.CollectResourcePath(ref resourceList);
            }
        }
    }
}
