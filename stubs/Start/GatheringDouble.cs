// The start's way to a gathering's double elimination tournament: two clients of one server, as the
// tournament's way, the first choosing the double elimination with its final's reset; after the
// winners' bracket's match, the matches the bracket asks of them (the grand final, its reset if the
// losers' side wins it), each read off the bracket; the bracket read back with its champion.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The seconds the second seat waits, once its next match's room is offered, before it
        /// enters: the room is offered as its owner leaves the match before, and the owner comes
        /// to it by the gathering, its bracket and its chat.
        /// </summary>
        private const float DOUBLE_OWNER_WAIT = 20f;

        /// <summary>The words in the chat once the tournament is over, and the seconds the owner stays after them.</summary>
        private const string DOUBLE_OWNER_WORD = "Well played, both of us";
        private const string DOUBLE_MEMBER_WORD = "Thanks for the tournament";
        private const float DOUBLE_OWNER_STAY = 20f;

        /// <summary>
        /// A gathering's double elimination tournament between two clients of one server: each
        /// first builds a deck of its own; the first (no GATHERING_ID) turns the rule dialog's
        /// drum to the double elimination with its final's reset, creates it and enters a deck;
        /// the second, given the id in GATHERING_ID, enters it with a deck. Both in the member
        /// list and the chat until the battles begin; both play the winners' bracket's match in
        /// its room (the owner of the gathering owning it). Then, after each match, the bracket
        /// (on the ranking button) is read, both its brackets told; while it shows the player in a
        /// match still to play (the loser of the first in the grand final, by the losers'
        /// bracket; the grand final's reset when the losers' side won it), the player plays it,
        /// its first seat owning its room. The bracket at last names its champion; both write a
        /// word in the chat and go back to my page (the owner a while after the member).
        /// </summary>
        private void GatheringDoubleRun(Player player)
        {
            // GATHERING_ID: the gathering the second client enters (the first client prints it)
            string gatheringId = Environment.GetEnvironmentVariable("GATHERING_ID");
            bool owner = string.IsNullOrEmpty(gatheringId);
            if (owner)
            {
                GameServer.Apis.GatheringDeckEntrySeconds = TOURNAMENT_DECK_ENTRY_SECONDS;
            }
            GatheringOwnDeck(player);
            GatheringPanel(player, owner ? "_gatheringCreateButton" : "_gatheringEntryButton");
            if (owner)
            {
                TournamentCreate(player, GatheringRule.eTournamentType.DOUBLE_ELIMINATION, true);
            }
            else
            {
                GatheringEnter(player, gatheringId, () => TournamentDeckEntry(player));
            }
            GatheringMembers(player, count => count == 2, "both in the gathering");
            GatheringChatMessage(player, owner ? GATHERING_OWNER_MESSAGE : GATHERING_MEMBER_MESSAGE, owner ? GATHERING_MEMBER_MESSAGE : GATHERING_OWNER_MESSAGE);
            GatheringBattlesBegan(player);
            // the winners' bracket's first match: its first seat, the gathering's owner, owns its room
            TournamentMatch(player, owner);
            DoubleBracketNext(player);
            // the tournament over, a word each in the chat; the owner (whose server the member's
            // client uses) stays a while longer, for the member to be back on my page first
            GatheringChatMessage(player, owner ? DOUBLE_OWNER_WORD : DOUBLE_MEMBER_WORD, owner ? DOUBLE_MEMBER_WORD : DOUBLE_OWNER_WORD);
            if (owner)
            {
                float toldAt = 0f;
                Add(null, () => true, () => toldAt = Time.time);
                Add("a while for the member to go back", () => Time.time - toldAt > DOUBLE_OWNER_STAY);
            }
            Add(null, () => GatheringScreen() != null && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && GatheringScreen() == null,
                () => Console.WriteLine("my page; in a gathering: " + (Wizard.Data.MyPage.data.GatheringMyPageInfo.IsEntry ? "yes" : "no")));
        }

        /// <summary>
        /// The bracket read after a match: both its brackets told (each round's cells: player,
        /// state, the champion, the final's reset); when it shows the player in a match to play,
        /// that match's steps (its first seat owning its room) and this reading again come next;
        /// while others' matches are still to be played (no champion yet), it is read again a
        /// while later (a bracket other than the one before).
        /// </summary>
        private void DoubleBracketNext(Player player, Wizard.GatheringTournament before = null)
        {
            Add("tap on the tournament's bracket", () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect,
                () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_rankingButton"));
            Wizard.GatheringTournament bracket = null;
            List<TournamentData> brackets = null;
            Add("the tournament's brackets", () => (bracket = GatheringPart<Wizard.GatheringTournament>()) != null && bracket != before && !Cute.Toolbox.NetworkManager.isConnect
                && (brackets = PrefabBuilder.Get<List<TournamentData>>(bracket, "_tournamentDataList")) != null
                && bracket.GetComponentsInChildren<TournamentCell>().Any(c => c.Data != null && c.gameObject.activeInHierarchy), () =>
                {
                    string told = "the tournament's brackets (" + PrefabBuilder.Get<UILabel>(bracket, "_ruleLabel").text + "; "
                        + (PrefabBuilder.Get<UnityEngine.GameObject>(bracket, "_doubleRoot").activeSelf ? "winners' and losers' tabs" : "one bracket") + ")";
                    for (int i = 0; i < brackets.Count; i++)
                    {
                        told += "\n  " + (i == 0 ? "winners'" : "losers'") + ": " + string.Join("; ", brackets[i].Rounds.SelectMany(r => r.Cells.Where(c => c != null)).Select(c => "round " + c.Round.RoundNo
                            + (c.Round.IsExtraRound ? " (the final's reset)" : "") + " " + (c.Name == "" ? "(empty)" : c.Name + " (" + c.ViewerId + ")") + " " + c.State
                            + (c.IsPreExtra ? " grand final" : "") + (c.IsFinalMatchReset ? " one more win" : "") + (c.IsChampion ? " champion" : "")));
                    }
                    // told again only when it changed
                    if (told != m_DoubleBracketTold)
                    {
                        m_DoubleBracketTold = told;
                        Console.WriteLine(told);
                    }
                    TournamentCellData next = DoubleMatchToPlay(brackets);
                    if (next == null)
                    {
                        TournamentCellData champion = brackets[0].Rounds.Last().Cells.FirstOrDefault(c => c != null && c.IsChampion && c.State == TournamentCellData.CellState.Win);
                        if (champion != null)
                        {
                            Console.WriteLine("no match left to play; the champion: " + champion.Name + " (" + champion.ViewerId + ")");
                            return;
                        }
                        // matches of others still to be played (the player waits for its seat's opponent, or is out): the bracket read again a while later
                        Later(() =>
                        {
                            float readAt = 0f;
                            Add(null, () => true, () => readAt = Time.time);
                            Add(null, () => Time.time - readAt > DOUBLE_LOOK);
                            DoubleBracketNext(player, bracket);
                        });
                        return;
                    }
                    bool roomOwner = next.Line == TournamentCellData.LineType.Down;
                    Console.WriteLine("a match to play in the " + (brackets.IndexOf(brackets.First(b => b.Rounds.Contains(next.Round))) == 0 ? "winners'" : "losers'") + " bracket's round " + next.Round.RoundNo
                        + (next.Round.IsExtraRound ? " (the final's reset)" : "") + ", in its " + (roomOwner ? "first seat (owning its room)" : "second seat"));
                    Later(() =>
                    {
                        TournamentMatch(player, roomOwner, DOUBLE_OWNER_WAIT);
                        DoubleBracketNext(player);
                    });
                });
        }

        /// <summary>The seconds between two readings of the bracket while no match is the player's to play and the tournament is not over.</summary>
        private const float DOUBLE_LOOK = 10f;

        /// <summary>The brackets as last told.</summary>
        private string m_DoubleBracketTold;

        /// <summary>The player's cell of a match to play (both seats filled, no winner yet) in the brackets, or null.</summary>
        private static TournamentCellData DoubleMatchToPlay(List<TournamentData> brackets)
        {
            return brackets.SelectMany(b => b.Rounds).SelectMany(r => r.Cells)
                .FirstOrDefault(c => c != null && c.ViewerId == PlayerStaticData.UserViewerID && c.State == TournamentCellData.CellState.Active);
        }

        /// <summary>The steps the action adds, taken next (before the steps still to come).</summary>
        private void Later(Action add)
        {
            List<Step> rest = m_Steps.GetRange(m_Next, m_Steps.Count - m_Next);
            m_Steps.RemoveRange(m_Next, rest.Count);
            add();
            m_Steps.AddRange(rest);
        }
    }
}
