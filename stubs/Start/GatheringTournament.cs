// The start's way to a gathering's tournament: two clients of one server, the first making a
// gathering of the tournament kind (single elimination) with a deck entered, the second entering it
// with a deck; once its battles begin both play their match in its room, and its bracket shows the result.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The seconds of the tournament's deck-entry period (the second client must be in before the bracket is drawn).</summary>
        private const int TOURNAMENT_DECK_ENTRY_SECONDS = 100;

        /// <summary>
        /// A gathering's tournament between two clients of one server: each first builds a deck of
        /// its own. The first (no GATHERING_ID) taps the arena page's convention card and the
        /// gathering's create button, changes the rule dialog's kind on its drum to the single
        /// elimination tournament, creates it and enters the deck it is asked for; the second,
        /// given the id in GATHERING_ID, enters it with a deck. Both see the two of them in the
        /// member list and write in the chat until the notice that the battles began (the owner's
        /// server stand-in shortens the deck-entry period), then enter the gathering again in its
        /// battles; in the chat each taps the join button of its match's room (the owner first),
        /// picks its deck, gets ready and plays the battle to its result. Back in the room, whose
        /// match is settled, the member leaves it first, the owner once told; the gathering, its
        /// battles over, shows the tournament's bracket with its champion on its ranking button;
        /// then both go back to my page.
        /// </summary>
        private void GatheringTournamentRun(Player player)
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
                TournamentCreate(player);
            }
            else
            {
                GatheringEnter(player, gatheringId, () => TournamentDeckEntry(player));
            }
            GatheringMembers(player, count => count == 2, "both in the gathering");
            GatheringChatMessage(player, owner ? GATHERING_OWNER_MESSAGE : GATHERING_MEMBER_MESSAGE, owner ? GATHERING_MEMBER_MESSAGE : GATHERING_OWNER_MESSAGE);
            GatheringBattlesBegan(player);
            TournamentMatch(player, owner);
            TournamentBracket(player);
            Add(null, () => GatheringScreen() != null && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && GatheringScreen() == null,
                () => Console.WriteLine("my page; in a gathering: " + (Wizard.Data.MyPage.data.GatheringMyPageInfo.IsEntry ? "yes" : "no")));
        }

        /// <summary>
        /// The rule dialog: its kind's button, the drum turned to the tournament of the kind (the
        /// single elimination unless told; a double elimination with its final's reset or not) and
        /// decided; the rules told and created; the decks asked for entered; the gathering's
        /// screen prints the gathering's id.
        /// </summary>
        private void TournamentCreate(Player player, GatheringRule.eTournamentType kind = GatheringRule.eTournamentType.SINGLE_ELIMINATION, bool reset = false)
        {
            GatheringCreateDialog rules = null;
            Add("the gathering's rules: tap on its kind", () => WaitingDialog() != null && (rules = WaitingDialog().GetComponentInChildren<GatheringCreateDialog>()) != null,
                () => player.Tap(rules, "_typeChangeButton"));
            // the kind as the drum names it (the game's text)
            string wanted = null;
            DialogBase drum = null;
            Transform row = null;
            Add("the kind's drum: tap on the " + (kind == GatheringRule.eTournamentType.SINGLE_ELIMINATION ? "single" : "double") + " elimination tournament" + (reset ? " with its final's reset" : ""),
                () => (wanted = GatheringUtility.GetGatheringTypeString(GatheringRule.eType.TOURNAMENT, kind, reset)) != null
                && (drum = WaitingDialog()) != null && drum.GetComponentInChildren<DrumrollDialog>() != null
                && (row = drum.GetComponentInChildren<DrumrollDialog>().GetComponentsInChildren<UILabel>().Where(l => l.text == wanted).Select(l => l.transform).FirstOrDefault()) != null,
                () => player.Tap(row));
            Add("the kind's drum: decide", () => drum.GetComponentInChildren<DrumrollDialog>().CurrentIndex == row.GetSiblingIndex(),
                () => player.Tap(drum.transform.Find("ButtonBase/Button1")));
            DialogBase dialog = null;
            Add("the gathering's rules: create", () => (dialog = WaitingDialog()) != null && (rules = dialog.GetComponentInChildren<GatheringCreateDialog>()) != null
                && PrefabBuilder.Get<UILabel>(rules, "_typeLabel").text == wanted, () =>
                {
                    Console.WriteLine("the gathering's rules: " + string.Join("; ", Array.ConvertAll(new[] { "_typeLabel", "_maxMemberLabel", "_battleStyleLabel", "_formatLabel", "_watchLabel" },
                        label => PrefabBuilder.Get<UILabel>(rules, label).text)) + "; deck-entry-only and time rows " + (PrefabBuilder.Get<GameObject>(rules, "_timeLimitObjectRoot").activeSelf ? "shown" : "hidden"));
                    player.Tap(dialog.transform.Find("ButtonBase/Button1"));
                });
            TournamentDeckEntry(player);
            GatheringInfo info = null;
            Add("the gathering shows", () => (info = JoinedGathering()) != null,
                () => Console.WriteLine("gathering id: " + info.Id + "; " + info.Role + ", " + info.State + ", " + info.Rule.GetGatheringTypeString() + " (tournament: " + info.Rule.IsTournament + "), members up to " + info.Rule.MaxMember));
        }

        /// <summary>The question whether to enter with decks answered, the first deck that may be played tapped in the deck list (its confirmation decided) and the entry sent.</summary>
        private void TournamentDeckEntry(Player player)
        {
            DialogBase ask = null;
            Add("the decks to enter: choose", () => (ask = WaitingDialog()) != null && ask.GetComponentInChildren<GatheringCreateDialog>() == null && ask.GetComponentInChildren<GatheringEntryConfirm>() == null
                && ask.GetComponentInChildren<Wizard.DeckListMenuUI>() == null && ask.GetComponentInChildren<DeckDecisionUI>() == null, () =>
                {
                    Transform text = ask.transform.Find("ScrollView/DetailMsg");
                    Console.WriteLine("dialog \"" + ask.GetTitleLabelStr() + "\"" + (text != null ? ": " + text.GetComponent<UILabel>().text : ""));
                    player.Tap(ask.transform.Find("ButtonBase/Button1"));
                });
            Wizard.DeckListMenuUI decks = null;
            Add("tap on the first deck that may be played", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null && WaitingDialog() != null,
                () => player.Tap(FirstDeck(decks)));
            // the deck's confirmation is decided by the player (it answers that dialog by its title)
            Add("the deck entered", () => WaitingDialog() == null && UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>() == null && !Cute.Toolbox.NetworkManager.isConnect);
        }

        /// <summary>
        /// The player's match: in the chat, the join button of the match's room the chat offers
        /// (the member a while after the owner, so the owner opens the room); the room shown, the
        /// player's deck picked, ready, the battle played to its result; back in the room (its
        /// match settled), the room left for the gathering. The member's while is ownerWait
        /// seconds (longer where the owner comes to the room from another match's).
        /// </summary>
        private void TournamentMatch(Player player, bool owner, float ownerWait = ROOM_STAY)
        {
            Add("tap on the chat", () => true, () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_chatButton"));
            ChatLogContentInfoGatheringTournamentRoom offered = null;
            Add("the chat offers the match's room", () => GatheringPart<Chat>() != null && GatheringPart<Chat>().transform.localPosition == Vector3.zero && !Cute.Toolbox.NetworkManager.isConnect
                && (offered = TournamentRoomOffered()) != null,
                () => Console.WriteLine("the chat offers the match's room: " + PrefabBuilder.Get<UILabel>(offered, "_labelInfoText").text + "; " + PrefabBuilder.Get<ChatMessageInfo.GatheringTournamentRoomData>(offered, "_tournamentRoom").User1.Name + " vs "
                    + PrefabBuilder.Get<ChatMessageInfo.GatheringTournamentRoomData>(offered, "_tournamentRoom").User2.Name + "; "
                    + PrefabBuilder.Get<UILabel>(offered, "_labelWinType").text + ", " + PrefabBuilder.Get<UILabel>(offered, "_labelBattleFormat").text));
            if (!owner)
            {
                float seenAt = 0f;
                Add(null, () => true, () => seenAt = Time.time);
                Add("a while for the owner to open the room", () => Time.time - seenAt > ownerWait);
            }
            Add("tap on the join button of the match's room", () => (offered = TournamentRoomOffered()) != null && !Cute.Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(offered, "_btnJoinRoomVisitor"));
            Wizard.RoomMatch.RoomBase room = null;
            Add("the match's room", () => IsAt(UIManager.ViewScene.Room) && (room = Wizard.RoomMatch.RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the match's room " + Wizard.RoomMatch.RoomBase.ConnectController.RoomID + (room.IsTournament ? " (the tournament's)" : "") + " as "
                    + Wizard.RoomMatch.RoomBase.ConnectController.PositionModeValue));
            RoomDeck(player);
            RoomReady(player);
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            RoomBattlePlay();
            Add("the room again", () => IsAt(UIManager.ViewScene.Room) && (room = Wizard.RoomMatch.RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the room again: the match " + (room.IsTournamentRoomEnd() ? "settled" : "not settled") + "; ready button " + (PrefabBuilder.Get<GameObject>(room, "_readyButtonRoot").activeInHierarchy ? "shown" : "hidden")));
            // the member leaves first (a while after it is back), the owner once told so
            if (owner)
            {
                OpponentLeftClose(player);
            }
            else
            {
                float backAt = 0f;
                Add(null, () => true, () => backAt = Time.time);
                Add("a while in the room", () => Time.time - backAt > ROOM_STAY);
            }
            Add(null, () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            DialogBase leave = null;
            Add("leave the room", () => (leave = WaitingDialog()) != null, () =>
            {
                Transform text = leave.transform.Find("ScrollView/DetailMsg");
                Console.WriteLine("dialog \"" + leave.GetTitleLabelStr() + "\"" + (text != null ? ": " + text.GetComponent<UILabel>().text : ""));
                player.Tap(leave.transform.Find("ButtonBase/Button1"));
            });
            Add("the gathering again", () => JoinedGathering() != null && !Wizard.RoomMatch.RoomBase.IsConnectControllerActive() && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the gathering again: " + JoinedGathering().State));
        }

        /// <summary>The plate of the chat's offer of the player's match room whose join button shows, or null.</summary>
        private static ChatLogContentInfoGatheringTournamentRoom TournamentRoomOffered()
        {
            ChatLogUI log = UnityEngine.Object.FindObjectOfType<ChatLogUI>();
            return log == null ? null : Array.Find(log.GetComponentsInChildren<ChatLogContentInfoGatheringTournamentRoom>(), c => Shows(PrefabBuilder.Get<UIButton>(c, "_btnJoinRoomVisitor")));
        }

        /// <summary>The ranking button (the tournament's bracket in a tournament), its rounds' cells told: each player, its state, the champion.</summary>
        private void TournamentBracket(Player player)
        {
            Add("tap on the tournament's bracket", () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_rankingButton"));
            Wizard.GatheringTournament bracket = null;
            TournamentCell[] cells = null;
            // the cells the bracket shows (its copies' templates have no data)
            Func<TournamentCell[]> shown = () => bracket.GetComponentsInChildren<TournamentCell>().Where(c => c.Data != null && c.gameObject.activeInHierarchy).ToArray();
            Add("the tournament's bracket", () => (bracket = GatheringPart<Wizard.GatheringTournament>()) != null && !Cute.Toolbox.NetworkManager.isConnect && (cells = shown()).Length > 0,
                () => Console.WriteLine("the tournament's bracket (" + PrefabBuilder.Get<UILabel>(bracket, "_ruleLabel").text + "): " + string.Join("; ", cells.Select(c => "round " + c.Data.Round.RoundNo + " "
                    + (c.Data.Name == "" ? "(empty)" : c.Data.Name + " (" + c.Data.ViewerId + ")") + " " + c.Data.State + (c.Data.IsChampion ? " champion" : "")))));
        }
    }
}
