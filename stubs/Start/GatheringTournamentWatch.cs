// The start's way to a gathering's tournament match watched: three clients of one server, the first
// making a tournament of four seats whose matches every member may watch, the others entering it; the
// first match is played by two while the third, given the bye, watches it from the bracket's watch button,
// then plays the final against its winner.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The seconds the watcher waits, once the battles began, for the match's players to come to its room.</summary>
        private const float TOURNAMENT_WATCH_WAIT = 3 * ROOM_STAY;

        /// <summary>
        /// A gathering's tournament match watched, between three clients of one server: each first
        /// builds a deck. The first (no GATHERING_ID) turns the rule dialog's member drum to four and
        /// its watch drum to every member, turns its kind to the single elimination tournament,
        /// creates it and enters its deck; the second and the third (GATHERING_ID, the third with
        /// WATCH=1) enter it with a deck. All three see the three of them in the member list and
        /// write in the chat until the battles began: the owner and the member who entered first
        /// (as the bracket shows) are drawn into the first match and play it as
        /// gathering-tournament does; the other member, its bye taken, opens
        /// the tournament's bracket, turns to the first round and taps the watch button between the
        /// two players' cells, enters the match's room as its watcher and watches its battle, each
        /// turn as the node relays it, to its result; the players leave the room and the watcher,
        /// each notice closed, is back in the gathering. Then each reads the bracket as the double
        /// elimination's way does: the final (the winner against the third, the winner owning its
        /// room) is played by its two, the first match's loser reading the bracket until it names
        /// the champion. Each writes a word in the chat and goes back to my page, the owner (whose
        /// server the others use) once both members wrote theirs, and a while after.
        /// </summary>
        private void GatheringTournamentWatchRun(Player player)
        {
            // GATHERING_ID: the gathering the second and the third client enter; WATCH=1: the third (its word in the chat a watcher's)
            string gatheringId = Environment.GetEnvironmentVariable("GATHERING_ID");
            bool owner = string.IsNullOrEmpty(gatheringId);
            bool watcher = !owner && Environment.GetEnvironmentVariable("WATCH") == "1";
            if (owner)
            {
                GameServer.Apis.GatheringDeckEntrySeconds = TOURNAMENT_DECK_ENTRY_SECONDS;
            }
            GatheringOwnDeck(player);
            GatheringPanel(player, owner ? "_gatheringCreateButton" : "_gatheringEntryButton");
            if (owner)
            {
                // the member drum's rows: 2, 4, 8, ...; the watch drum's: the owner only, every member, none
                GatheringRuleDrum(player, "_maxMemberChangeButton", 1, rule => rule.MaxMember == GATHERING_WATCH_MEMBERS, "the members");
                GatheringRuleDrum(player, "_watchChangeButton", (int)GatheringRule.eWatchSetting.ALL_MEMBER - 1, rule => rule.WatchSetting == GatheringRule.eWatchSetting.ALL_MEMBER, "the watching");
                TournamentCreate(player);
            }
            else
            {
                GatheringEnter(player, gatheringId, () => TournamentDeckEntry(player));
            }
            GatheringMembers(player, count => count == 3, "all three in the gathering");
            GatheringChatMessage(player, owner ? GATHERING_OWNER_MESSAGE : watcher ? GATHERING_WATCHER_MESSAGE : GATHERING_MEMBER_MESSAGE, owner ? GATHERING_MEMBER_MESSAGE : GATHERING_OWNER_MESSAGE);
            GatheringBattlesBegan(player);
            if (owner)
            {
                TournamentMatch(player, true);
            }
            else
            {
                TournamentMatchOrBye(player);
            }
            // the final (the first match's winner against the member given the bye) played off the bracket; the
            // first match's loser reads it until it names the champion
            DoubleBracketNext(player);
            GatheringChatMessage(player, owner ? DOUBLE_OWNER_WORD : DOUBLE_MEMBER_WORD, owner ? DOUBLE_MEMBER_WORD : DOUBLE_OWNER_WORD, owner ? 2 : 1);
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

        /// <summary>
        /// The bracket read: the member of the two who entered first is drawn against the owner
        /// and plays the first match in its second seat; the other, given the bye, watches it.
        /// </summary>
        private void TournamentMatchOrBye(Player player)
        {
            Add("tap on the tournament's bracket", () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect,
                () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_rankingButton"));
            Wizard.GatheringTournament bracket = null;
            System.Collections.Generic.List<TournamentData> brackets = null;
            Add("the bracket: the first match or the bye", () => (bracket = GatheringPart<Wizard.GatheringTournament>()) != null && !Cute.Toolbox.NetworkManager.isConnect
                && (brackets = PrefabBuilder.Get<System.Collections.Generic.List<TournamentData>>(bracket, "_tournamentDataList")) != null
                && bracket.GetComponentsInChildren<TournamentCell>().Any(c => c.Data != null && c.gameObject.activeInHierarchy), () =>
                {
                    bool drawn = DoubleMatchToPlay(brackets) != null;
                    Console.WriteLine(drawn ? "drawn into the first match against the owner" : "given the bye: the first match to watch");
                    Later(() =>
                    {
                        if (drawn)
                        {
                            TournamentMatch(player, false);
                        }
                        else
                        {
                            TournamentWatcher(player);
                        }
                    });
                });
        }

        /// <summary>
        /// The watcher: a while for the match's players to come to its room; the bracket opened
        /// (the ranking button), turned back to the round of the match with a room (its watch
        /// button shown and enabled only on the round chosen), the watch button tapped; the room
        /// watched and its battle followed to its result, back to the gathering (RoomWatched).
        /// </summary>
        private void TournamentWatcher(Player player)
        {
            float beganAt = 0f;
            Add(null, () => true, () => beganAt = Time.time);
            Add("a while for the match's players to come to its room", () => Time.time - beganAt > TOURNAMENT_WATCH_WAIT);
            Add("tap on the tournament's bracket", () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect,
                () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_rankingButton"));
            Wizard.GatheringTournament bracket = null;
            TournamentWatch watch = null;
            Func<TournamentWatch> offered = () => bracket.GetComponentsInChildren<TournamentWatch>().FirstOrDefault(w => w.Data != null && w.gameObject.activeInHierarchy);
            Add("the bracket offers a match to watch", () => (bracket = GatheringPart<Wizard.GatheringTournament>()) != null && !Cute.Toolbox.NetworkManager.isConnect && (watch = offered()) != null,
                () => Console.WriteLine("the bracket offers the room " + watch.Data.RoomId + " to watch: " + string.Join(" vs ", bracket.GetComponentsInChildren<TournamentCell>()
                    .Where(c => c.Data != null && (c.Data.ViewerId == watch.Data.ViewerId0 || c.Data.ViewerId == watch.Data.ViewerId1)).Select(c => c.Data.Name))));
            // the watch button takes taps on the round chosen alone: the bracket turned back until it is
            Add("turn the bracket to the match's round", () =>
            {
                if (PrefabBuilder.Get<BoxCollider>(watch, "_collider").enabled)
                {
                    return true;
                }
                TournamentController controller = bracket.GetComponentsInChildren<TournamentController>().FirstOrDefault(c => c.GetComponentsInChildren<TournamentWatch>().Contains(watch));
                player.Tap(controller, "_prevButton");
                return false;
            }, () => player.Tap(watch, "_watchButton"));
            RoomWatched(player, UIManager.ViewScene.Gathering);
        }
    }
}
