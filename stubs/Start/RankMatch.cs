// The start's way to a ranked match: the free match's steps on the battle page's rank match, with
// the player's rank and points told before and after the battle.
using System;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// A ranked match of the unlimited format against another player of the same server, played
        /// as the free match is, to its result and back to my page; the rank and the points told
        /// before the battle and after it.
        /// </summary>
        private void RankMatch(Player player)
        {
            Add(null, () => true, () => Console.WriteLine("before the ranked match: " + RankAndPoints()));
            FreeMatch(player, true);
            Add(null, () => true, () => Console.WriteLine("after the ranked match: " + RankAndPoints()));
        }

        /// <summary>The player's rank and points in the unlimited format, as the client keeps them.</summary>
        private static string RankAndPoints()
        {
            return "rank " + PlayerStaticData.UserRank(Format.Unlimited) + ", points " + PlayerStaticData.UserBattlePoint(Format.Unlimited);
        }
    }
}
