// The start's way to a gathering's double elimination tournament of four: four clients of one server,
// the first making it (four seats, its final's reset) and the others entering it; every match of its
// winners' and losers' brackets and its grand final played, each read off the bracket, to its champion.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The seconds of the deck-entry period of the tournament of four (the three others, started once its id is printed, must be in first).</summary>
        private const int DOUBLE_FOUR_DECK_ENTRY_SECONDS = 150;

        /// <summary>The players of the tournament of four (the member drum's second row).</summary>
        private const int DOUBLE_FOUR_MEMBERS = 4;

        /// <summary>
        /// A gathering's double elimination tournament of four, between four clients of one
        /// server: each first builds a deck of its own; the first (no GATHERING_ID) turns the rule
        /// dialog's member drum to four and its kind's drum to the double elimination with its
        /// final's reset, creates it and enters a deck; the others, given the id in GATHERING_ID,
        /// enter it with a deck. All see the four of them in the member list and write in the chat
        /// until the battles begin. Then each reads the bracket (its ranking button) again and
        /// again: while it shows the player in a match to play (the winners' first round, its
        /// final, the losers' bracket's two rounds, the grand final and its reset), the player
        /// plays it, its first seat owning its room; while others' matches are still to be played
        /// it waits; once the bracket names its champion, each writes a word in the chat and goes
        /// back to my page, the owner (whose server the others use) once all three have written
        /// theirs, and a while after.
        /// </summary>
        private void GatheringDoubleFourRun(Player player)
        {
            // GATHERING_ID: the gathering the other clients enter (the first client prints it)
            string gatheringId = Environment.GetEnvironmentVariable("GATHERING_ID");
            bool owner = string.IsNullOrEmpty(gatheringId);
            if (owner)
            {
                GameServer.Apis.GatheringDeckEntrySeconds = DOUBLE_FOUR_DECK_ENTRY_SECONDS;
            }
            GatheringOwnDeck(player);
            GatheringPanel(player, owner ? "_gatheringCreateButton" : "_gatheringEntryButton");
            if (owner)
            {
                // the member drum's rows: 2, 4, 8, ...
                GatheringRuleDrum(player, "_maxMemberChangeButton", 1, rule => rule.MaxMember == DOUBLE_FOUR_MEMBERS, "the members");
                TournamentCreate(player, GatheringRule.eTournamentType.DOUBLE_ELIMINATION, true);
            }
            else
            {
                GatheringEnter(player, gatheringId, () => TournamentDeckEntry(player));
            }
            GatheringMembers(player, count => count == DOUBLE_FOUR_MEMBERS, "all four in the gathering");
            GatheringChatMessage(player, owner ? GATHERING_OWNER_MESSAGE : GATHERING_MEMBER_MESSAGE, owner ? GATHERING_MEMBER_MESSAGE : GATHERING_OWNER_MESSAGE);
            GatheringBattlesBegan(player);
            DoubleBracketNext(player);
            GatheringChatMessage(player, owner ? DOUBLE_OWNER_WORD : DOUBLE_MEMBER_WORD, owner ? DOUBLE_MEMBER_WORD : DOUBLE_OWNER_WORD, owner ? DOUBLE_FOUR_MEMBERS - 1 : 1);
            if (owner)
            {
                float toldAt = 0f;
                Add(null, () => true, () => toldAt = Time.time);
                Add("a while for the members to go back", () => Time.time - toldAt > DOUBLE_OWNER_STAY);
            }
            Add(null, () => GatheringScreen() != null && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && GatheringScreen() == null,
                () => Console.WriteLine("my page; in a gathering: " + (Wizard.Data.MyPage.data.GatheringMyPageInfo.IsEntry ? "yes" : "no")));
        }
    }
}
