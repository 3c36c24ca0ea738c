// Stand-in for the game server's double elimination tournament of a gathering: its winners' bracket
// as a single elimination's, the losers of its matches seated in its losers' bracket, the two
// brackets' winners meeting in its grand final, played again (its reset) when the losers' side wins
// it and the tournament says so.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>A match's side (the client's side_type): the winners' bracket, the losers', the grand final's reset.</summary>
        public const int SIDE_WINNERS = 1;
        public const int SIDE_LOSERS = 2;
        public const int SIDE_RESET = 3;

        /// <summary>
        /// The double elimination bracket drawn from the members: the winners' bracket (with the
        /// grand final as its last round, the winners' final feeding its first seat) and the
        /// losers' bracket, whose last match feeds the grand final's second seat. The losers'
        /// bracket's odd rounds pair the players of the round before (its first, the losers of
        /// the winners' first round), its even rounds seat the winners of the round before
        /// against the losers of the next winners' round; for two players it is one match, the
        /// loser of the winners' match alone in it. The grand final comes last in the list.
        /// </summary>
        public static List<TournamentMatch> DrawDoubleBracket(IList<int> members)
        {
            List<TournamentMatch> matches = DrawBracket(members);
            int winnersRounds = matches.Max(m => m.Round);
            TournamentMatch final = new TournamentMatch { MatchId = matches.Count + 1, Round = winnersRounds + 1 };
            TournamentMatch winnersFinal = matches.Last();
            winnersFinal.ParentMatchId = final.MatchId;
            winnersFinal.ParentSeat = 1;
            int id = final.MatchId + 1;
            List<List<TournamentMatch>> losers = new List<List<TournamentMatch>>();
            int roundsOfLosers = winnersRounds == 1 ? 1 : 2 * (winnersRounds - 1);
            for (int round = 1, count = System.Math.Max(1, matches.Count(m => m.Round == 1) / 2); round <= roundsOfLosers; round++)
            {
                List<TournamentMatch> list = new List<TournamentMatch>();
                for (int i = 0; i < count; i++)
                {
                    list.Add(new TournamentMatch { MatchId = id++, Side = SIDE_LOSERS, Round = round, Index = i });
                }
                losers.Add(list);
                if (round % 2 == 0)
                {
                    count /= 2;
                }
            }
            // the losers of the winners' first round, two to a match of the losers' first round
            foreach (TournamentMatch match in matches.Where(m => m.Round == 1))
            {
                match.LoserParentMatchId = losers[0][match.Index / 2].MatchId;
                match.LoserParentSeat = winnersRounds == 1 ? 1 : match.Index % 2 + 1;
            }
            // the losers of the later winners' rounds, each in the second seat of an even round's match
            foreach (TournamentMatch match in matches.Where(m => m.Round > 1))
            {
                match.LoserParentMatchId = losers[2 * (match.Round - 1) - 1][match.Index].MatchId;
                match.LoserParentSeat = 2;
            }
            for (int round = 0; round < losers.Count; round++)
            {
                foreach (TournamentMatch match in losers[round])
                {
                    if (round == losers.Count - 1)
                    {
                        match.ParentMatchId = final.MatchId;
                        match.ParentSeat = 2;
                    }
                    else if (round % 2 == 0)
                    {
                        // an odd round's winner meets a loser of the winners' bracket
                        match.ParentMatchId = losers[round + 1][match.Index].MatchId;
                        match.ParentSeat = 1;
                    }
                    else
                    {
                        match.ParentMatchId = losers[round + 1][match.Index / 2].MatchId;
                        match.ParentSeat = match.Index % 2 + 1;
                    }
                }
            }
            matches.AddRange(losers.SelectMany(round => round));
            matches.Add(final);
            return matches;
        }

        /// <summary>
        /// The grand final's reset, when the decided match is a double elimination's grand final
        /// won by its second seat (the losers' side) and the tournament resets it: the same two
        /// players in a match of the next round, added last; else null.
        /// </summary>
        private static TournamentMatch ResetOf(GatheringState gathering, TournamentMatch match)
        {
            if (gathering.TournamentFormat != TOURNAMENT_DOUBLE_ELIMINATION || !gathering.IsReset || match != gathering.Matches.Last()
                || match.Side != SIDE_WINNERS || match.WinnerViewerId == 0 || match.WinnerViewerId != match.ViewerId2)
            {
                return null;
            }
            TournamentMatch reset = new TournamentMatch
            {
                MatchId = gathering.Matches.Max(m => m.MatchId) + 1,
                Side = SIDE_RESET,
                Round = match.Round + 1,
                ViewerId1 = match.ViewerId1,
                ViewerId2 = match.ViewerId2,
            };
            gathering.Matches.Add(reset);
            return reset;
        }
    }
}
