// The start's way to a gathering's room watched: three clients of one server, the first making a
// gathering whose rooms every member may watch, the others entering it; the owner and one member play
// a room battle of the gathering while the third member watches it from the chat's watch button.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The seconds of the gathering's deck-entry period in this way (all three must be in before its battles begin).</summary>
        private const int GATHERING_WATCH_DECK_ENTRY_SECONDS = 90;

        /// <summary>The members the gathering takes (the member drum's second row).</summary>
        private const int GATHERING_WATCH_MEMBERS = 4;

        private const string GATHERING_WATCHER_MESSAGE = "Here to watch";

        /// <summary>
        /// A gathering's room battle watched, between three clients of one server: the first (no
        /// GATHERING_ID) turns the rule dialog's member drum to four and its watch drum to every
        /// member, and creates the gathering; the second and the third (GATHERING_ID, the third
        /// with WATCH=1) enter it. All three see the three of them in the member list and write in
        /// the chat; the owner and the second build a deck first and, once the battles began,
        /// play a room battle of the gathering as gathering-battle does (the member getting ready
        /// a while later, so that the watcher is in). The third taps the watch button of the room
        /// the chat offers, enters the room as its watcher and watches the battle, each turn as the
        /// node relays it, to its result; back in the room, the players leave it and the watcher,
        /// each notice closed, is back in the gathering. The members drop out, the owner ends the
        /// gathering; all are back on my page.
        /// </summary>
        private void GatheringWatchRun(Player player)
        {
            // GATHERING_ID: the gathering the second and the third client enter; WATCH=1: the third, its watcher
            string gatheringId = Environment.GetEnvironmentVariable("GATHERING_ID");
            bool owner = string.IsNullOrEmpty(gatheringId);
            bool watcher = !owner && Environment.GetEnvironmentVariable("WATCH") == "1";
            if (owner)
            {
                GameServer.Apis.GatheringDeckEntrySeconds = GATHERING_WATCH_DECK_ENTRY_SECONDS;
            }
            if (!watcher)
            {
                GatheringOwnDeck(player);
            }
            GatheringPanel(player, owner ? "_gatheringCreateButton" : "_gatheringEntryButton");
            if (owner)
            {
                // the member drum's rows: 2, 4, 8, ...; the watch drum's: the owner only, every member, none
                GatheringRuleDrum(player, "_maxMemberChangeButton", 1, rule => rule.MaxMember == GATHERING_WATCH_MEMBERS, "the members");
                GatheringRuleDrum(player, "_watchChangeButton", (int)GatheringRule.eWatchSetting.ALL_MEMBER - 1, rule => rule.WatchSetting == GatheringRule.eWatchSetting.ALL_MEMBER, "the watching");
                GatheringCreate(player);
            }
            else
            {
                GatheringEnter(player, gatheringId);
            }
            GatheringMembers(player, count => count == 3, "all three in the gathering");
            GatheringChatMessage(player, owner ? GATHERING_OWNER_MESSAGE : watcher ? GATHERING_WATCHER_MESSAGE : GATHERING_MEMBER_MESSAGE, owner ? GATHERING_MEMBER_MESSAGE : GATHERING_OWNER_MESSAGE);
            if (watcher)
            {
                GatheringWatcher(player);
            }
            else
            {
                GatheringBattle(player, owner, true);
            }
            if (owner)
            {
                GatheringMembers(player, count => count == 1, "the members left");
                GatheringEnd(player);
            }
            else
            {
                GatheringMembers(player, count => count >= 1, "the member list again");
                GatheringDropOut(player);
            }
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && GatheringScreen() == null,
                () => Console.WriteLine("my page; in a gathering: " + (Wizard.Data.MyPage.data.GatheringMyPageInfo.IsEntry ? "yes" : "no")));
        }

        /// <summary>
        /// The rule dialog's drum of a rule: its button tapped, the drum's row at index tapped and
        /// decided; the dialog again, once its rule is as wanted.
        /// </summary>
        private void GatheringRuleDrum(Player player, string button, int index, Func<GatheringRule, bool> wanted, string what)
        {
            GatheringCreateDialog rules = null;
            Add("the gathering's rules: tap on " + what, () => WaitingDialog() != null && (rules = WaitingDialog().GetComponentInChildren<GatheringCreateDialog>()) != null,
                () => player.Tap(rules, button));
            DialogBase drum = null;
            Transform row = null;
            Add(what + "' drum: tap on its row " + index, () => (drum = WaitingDialog()) != null && drum.GetComponentInChildren<DrumrollDialog>() != null
                && (row = drum.GetComponentInChildren<DrumrollDialog>().GetComponentsInChildren<UILabel>().Select(l => l.transform).FirstOrDefault(t => t.GetSiblingIndex() == index)) != null,
                () => player.Tap(row));
            Add(what + "' drum: decide", () => drum.GetComponentInChildren<DrumrollDialog>().CurrentIndex == index,
                () => player.Tap(drum.transform.Find("ButtonBase/Button1")));
            Add("the gathering's rules: " + what + " set", () => WaitingDialog() != null && (rules = WaitingDialog().GetComponentInChildren<GatheringCreateDialog>()) != null
                && wanted(PrefabBuilder.Get<GatheringRule>(rules, "_rule")));
        }

        /// <summary>
        /// The watcher: once the battles began, the chat's room offered with its watch button
        /// shown (the gathering lets its members watch), the button tapped; the room watched and
        /// its battle followed to its result, back to the gathering (RoomWatched).
        /// </summary>
        private void GatheringWatcher(Player player)
        {
            GatheringBattlesBegan(player);
            Add("tap on the chat", () => true, () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_chatButton"));
            ChatLogContentRoom offered = null;
            Add("tap on the watch button of the room the chat offers", () => UnityEngine.Object.FindObjectOfType<ChatLogUI>() != null
                && (offered = Array.Find(UnityEngine.Object.FindObjectOfType<ChatLogUI>().GetComponentsInChildren<ChatLogContentRoom>(), c => Shows(PrefabBuilder.Get<UIButton>(c, "_btnJoinRoomWatcher")))) != null
                && !Cute.Toolbox.NetworkManager.isConnect,
                () =>
                {
                    Console.WriteLine("the chat offers the room " + PrefabBuilder.Get<ChatMessageInfo.RoomMatchData>(offered, "_roomData").RoomId + " to watch");
                    player.Tap(offered, "_btnJoinRoomWatcher");
                });
            RoomWatched(player, UIManager.ViewScene.Gathering);
        }
    }
}
