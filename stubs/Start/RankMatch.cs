// The start's way to a ranked match: the free match's steps on the battle page's rank match, with
// the player's rank and points told before and after the battle, and the ranked result's own part.
using System;
using UnityEngine;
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

        /// <summary>
        /// The ranked result's own part: a rank up (or down) the points reached, shown until the
        /// screen is tapped, tapped; the points the result shows once it has played; a lost battle's
        /// panel, shown after the result for a new player, closed by its button.
        /// </summary>
        private void RankResult(Player player)
        {
            RankMatchBattleResult rank = null;
            Add(null, () =>
            {
                rank = Battle.BattleResultControl != null ? Battle.BattleResultControl.RankMatchBattleResultObject : null;
                // its state past NONE: the rank up or down shown, waiting for the tap
                if (rank != null && Convert.ToInt32(PrefabBuilder.Get<object>(rank, "resultState")) != 0)
                {
                    Console.WriteLine("the result's rank " + rank.BeforeRankLv + " to " + PlayerStaticData.UserRank(Format.Unlimited) + ": tap on the screen");
                    player.Tap(rank.BgBtn);
                    return false;
                }
                return IsResultShown();
            }, () => Console.WriteLine("the result: points " + PrefabBuilder.Get<UILabel>(rank, "RankExpLabel").text + " (" + rank.AddRankExp.ToString("+0;-0;+0")
                + "), to the next rank " + PrefabBuilder.Get<UILabel>(rank, "RankExpNextLabel").text + ", gauge " + PrefabBuilder.Get<UIGauge>(rank, "RankGaugeBar").Value));
            BattleFailedNtPanel failed = null;
            Add(null, () => Battle.IsPlayerWin || (failed = PrefabBuilder.Get<BattleFailedNtPanel>(Battle.BattleResultControl, "_battleFailedNewPanel")).isShow && !failed.isAnimating, () =>
            {
                if (failed != null)
                {
                    Console.WriteLine("the lost battle's panel: close");
                    player.Tap(PrefabBuilder.Get<GameObject>(failed, "CloseButton").transform);
                }
            });
        }

        /// <summary>The player's rank and points in the unlimited format, as the client keeps them.</summary>
        private static string RankAndPoints()
        {
            return "rank " + PlayerStaticData.UserRank(Format.Unlimited) + ", points " + PlayerStaticData.UserBattlePoint(Format.Unlimited);
        }
    }
}
