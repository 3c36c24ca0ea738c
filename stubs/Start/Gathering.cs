// The start's way to a gathering (a convention players hold among themselves): two clients of one
// server, the first making a gathering from my page's convention panel, the second entering it by its
// id; both see its members and write in its chat, then the member leaves and the owner ends the gathering.
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>Seconds between two looks at the member list while the way waits for a member to come or go.</summary>
        private const float GATHERING_LOOK = 3f;

        /// <summary>
        /// A gathering between two clients of one server: the first (no GATHERING_ID) taps the
        /// arena page's convention panel and the gathering's create button, creates the gathering
        /// with the rules its dialog offers and, on the gathering's screen, prints its id; the
        /// second, given the id in GATHERING_ID, taps the entry button, types the id into the
        /// gathering's id input, searches and enters the gathering its confirmation shows. Both
        /// open the member list until it shows the two of them, then the chat, where each sends a
        /// message and waits for the other's. The member drops out from its plate in the member
        /// list and is back on my page; the owner, the list down to itself again, ends the
        /// gathering from the information's settings and is back on my page too.
        /// With battles, the gathering's deck-entry period is short (the owner's server stand-in
        /// told so), each with a deck of its own built first; after the chat both wait for the
        /// gathering's battles to begin and play a room battle between them (GatheringBattle), then
        /// the member drops out and the owner ends it.
        /// </summary>
        private void Gathering(Player player, bool battles = false)
        {
            // GATHERING_ID: the gathering the second client enters (the first client prints it)
            string gatheringId = Environment.GetEnvironmentVariable("GATHERING_ID");
            bool owner = string.IsNullOrEmpty(gatheringId);
            if (owner && battles)
            {
                GameServer.Apis.GatheringDeckEntrySeconds = GATHERING_DECK_ENTRY_SECONDS;
            }
            if (battles)
            {
                GatheringOwnDeck(player);
            }
            GatheringPanel(player, owner ? "_gatheringCreateButton" : "_gatheringEntryButton");
            if (owner)
            {
                GatheringCreate(player);
            }
            else
            {
                GatheringEnter(player, gatheringId);
            }
            GatheringMembers(player, count => count == 2, "both in the gathering");
            GatheringChatMessage(player, owner ? GATHERING_OWNER_MESSAGE : GATHERING_MEMBER_MESSAGE, owner ? GATHERING_MEMBER_MESSAGE : GATHERING_OWNER_MESSAGE);
            if (battles)
            {
                GatheringBattle(player, owner);
            }
            if (owner)
            {
                GatheringMembers(player, count => count == 1, "the member left");
                GatheringEnd(player);
            }
            else
            {
                GatheringMembers(player, count => count == 2, "the member list again");
                GatheringDropOut(player);
            }
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && GatheringScreen() == null,
                () => Console.WriteLine("my page; in a gathering: " + (Wizard.Data.MyPage.data.GatheringMyPageInfo.IsEntry ? "yes" : "no")));
        }

        /// <summary>The seconds of the gathering's deck-entry period in the way with battles (the shortest its dialog offers is 5 minutes).</summary>
        private const int GATHERING_DECK_ENTRY_SECONDS = 75;

        /// <summary>
        /// The gathering's battles: in the chat, the notice that they began closed (back to my
        /// page, where the arena page offers the gathering joined), the gathering entered again and shown in its battles. The
        /// owner taps the chat's room match and, in the gathering's room, waits for the member; the
        /// member taps the join button of the room the chat offers (as soon as it is offered). Both pick their own deck, get
        /// ready and play the room's battle to its result; back in the room, both leave it (the
        /// member first) for the gathering, whose ranking shows the battle's result. A battle
        /// watched (gathering-watch): the member gets ready, and leaves the room, a while later.
        /// </summary>
        private void GatheringBattle(Player player, bool owner, bool watched = false)
        {
            GatheringBattlesBegan(player);
            Add("tap on the chat", () => true, () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_chatButton"));
            if (owner)
            {
                GatheringChatSendRoomMatchUI roomMatch = null;
                Add("tap on the chat's room match", () => GatheringPart<GatheringChat>() != null && (roomMatch = PrefabBuilder.Get<GatheringChatSendRoomMatchUI>(GatheringPart<GatheringChat>(), "_sendRoomMatchUI")) != null && Shows(PrefabBuilder.Get<UIButton>(roomMatch, "_buttonRoomMatch"))
                    && GatheringPart<Chat>() != null && GatheringPart<Chat>().transform.localPosition == Vector3.zero && !Cute.Toolbox.NetworkManager.isConnect,
                    () => player.Tap(roomMatch, "_buttonRoomMatch"));
            }
            else
            {
                ChatLogContentRoom offered = null;
                Add("tap on the join button of the room the chat offers", () => UnityEngine.Object.FindObjectOfType<ChatLogUI>() != null
                    && (offered = Array.Find(UnityEngine.Object.FindObjectOfType<ChatLogUI>().GetComponentsInChildren<ChatLogContentRoom>(), c => Shows(PrefabBuilder.Get<UIButton>(c, "_btnJoinRoomVisitor")))) != null
                    && !Cute.Toolbox.NetworkManager.isConnect,
                    () => player.Tap(offered, "_btnJoinRoomVisitor"));
            }
            Wizard.RoomMatch.RoomBase room = null;
            Add("the gathering's room", () => IsAt(UIManager.ViewScene.Room) && (room = Wizard.RoomMatch.RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the gathering's room " + Wizard.RoomMatch.RoomBase.ConnectController.RoomID + (room.IsGathering ? " (the gathering's)" : "")));
            // a gathering's room plays its members' own decks (each built one first)
            RoomDeck(player);
            // a battle watched: the member gets ready a while later, so that the watcher is in the room
            if (watched && !owner)
            {
                RoomWatchWait();
            }
            RoomReady(player);
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            RoomBattlePlay();
            Add("the room again", () => IsAt(UIManager.ViewScene.Room) && (room = Wizard.RoomMatch.RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null);
            if (owner)
            {
                OpponentLeftClose(player);
            }
            else
            {
                float enteredAt = 0f;
                Add(null, () => true, () => enteredAt = Time.time);
                Add("a while in the room", () => Time.time - enteredAt > (watched ? ROOM_WATCH_WAIT : ROOM_STAY));
            }
            Add(null, () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            DialogBase leave = null;
            Add("leave the room", () => (leave = WaitingDialog()) != null, () => player.Tap(leave.transform.Find("ButtonBase/Button1")));
            Add("the gathering again", () => JoinedGathering() != null && !Wizard.RoomMatch.RoomBase.IsConnectControllerActive() && UIManager.GetInstance().NowOpenDialog == null);
            GatheringRanking ranking = null;
            Add("tap on the ranking", () => true, () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_rankingButton"));
            Add("the ranking", () => (ranking = GatheringPart<GatheringRanking>()) != null && PrefabBuilder.Get<GameObject>(ranking, "_rootObject").activeInHierarchy && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("the gathering's ranking: " + ranking.GetComponentsInChildren<GatheringRankingPlate>().Length + " players; " + string.Join(", ", Array.ConvertAll(ranking.GetComponentsInChildren<GatheringRankingPlate>(),
                    plate => PrefabBuilder.Get<UILabel>(plate, "_ranking").text + ". " + PrefabBuilder.Get<UILabel>(plate, "_labelMemberName").text + " " + PrefabBuilder.Get<UILabel>(plate, "_winCount").text))));
        }

        /// <summary>
        /// My page's arena page opens on the menu of the gathering joined (else its convention card
        /// and gathering button lead there): its button to the gathering, tapped every few seconds
        /// until the gathering shows.
        /// </summary>
        private void TapToGathering(Player player)
        {
            MyPageItemArena arena = null;
            float tappedAt = -GATHERING_LOOK;
            Add("tap on the arena page's button to the gathering", () =>
            {
                if (IsAt(UIManager.ViewScene.Gathering))
                {
                    return true;
                }
                if (!IsAt(UIManager.ViewScene.MyPage) || (arena = ArenaPage()) == null || Time.time - tappedAt < GATHERING_LOOK)
                {
                    return false;
                }
                tappedAt = Time.time;
                if (PrefabBuilder.Get<GameObject>(arena, "_gatheringRunnninRoot").activeInHierarchy)
                {
                    player.Tap(arena, "_moveGatheringPageButton");
                }
                else if (Shows(PrefabBuilder.Get<UIButton>(arena, "_gatheringButton")) && PrefabBuilder.Get<GameObject>(arena, "_conventionModeSelectRoot").activeInHierarchy)
                {
                    player.Tap(arena, "_gatheringButton");
                }
                else if (Shows(PrefabBuilder.Get<MyPageCardPanel>(arena, "_conventionCardPanel")) && !PrefabBuilder.Get<MyPageCardPanelAnimation>(arena, "_cardMove").IsCardMoving)
                {
                    player.Tap(PrefabBuilder.Get<MyPageCardPanel>(arena, "_conventionCardPanel").transform);
                }
                return false;
            });
        }

        /// <summary>
        /// The gathering's battles began: the chat's notice of it closed (back to my page), the
        /// arena page's button to the gathering joined tapped until the gathering shows again, in
        /// its battles.
        /// </summary>
        private void GatheringBattlesBegan(Player player)
        {
            AnswerGatheringDialog(player, "the gathering's battles began: close", "ButtonBase/Button1");
            TapToGathering(player);
            GatheringInfo info = null;
            Add("the gathering in its battles", () => (info = JoinedGathering()) != null && info.State == GatheringInfo.eState.ACTIVE_BATTLE && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the gathering " + info.Id + ": " + info.State + " from " + info.BattleStartTime + " to " + info.FinishTime));
        }

        /// <summary>A deck of the player's own built in the deck editor and saved, as the decks way does; back to my page.</summary>
        private void GatheringOwnDeck(Player player)
        {
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_deckButton", UIManager.ViewScene.NtDeckPage, false);
            NewDeckFromClass(player);
            BuildDeck(player);
            SaveDeck(player, null);
            Add(null, () => IsAt(UIManager.ViewScene.NtDeckPage) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>The arena page's convention panel, the gathering's choice where the official conventions are offered too, then the button named.</summary>
        private void GatheringPanel(Player player, string button)
        {
            MyPageItemArena arena = null;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance.IsSetupComplete, () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Arena));
            Add("tap on the convention card", () => IsAt(UIManager.ViewScene.MyPage) && (arena = ArenaPage()) != null
                && Shows(PrefabBuilder.Get<MyPageCardPanel>(arena, "_conventionCardPanel")) && !PrefabBuilder.Get<MyPageCardPanelAnimation>(arena, "_cardMove").IsCardMoving,
                () => player.Tap(PrefabBuilder.Get<MyPageCardPanel>(arena, "_conventionCardPanel").transform));
            Add(null, () => Shows(PrefabBuilder.Get<UIButton>(arena, "_gatheringButton")) || Shows(PrefabBuilder.Get<UIButton>(arena, button)), () =>
            {
                if (!Shows(PrefabBuilder.Get<UIButton>(arena, button)))
                {
                    Console.WriteLine("tap on the gathering");
                    player.Tap(arena, "_gatheringButton");
                }
            });
            Add("tap on " + (button == "_gatheringCreateButton" ? "the gathering's create button" : "the gathering's entry button"),
                () => Shows(PrefabBuilder.Get<UIButton>(arena, button)), () => player.Tap(arena, button));
        }

        /// <summary>The rule dialog: the rules it offers told and created; the gathering's screen prints the gathering's id.</summary>
        private void GatheringCreate(Player player)
        {
            DialogBase dialog = null;
            GatheringCreateDialog rules = null;
            Add("the gathering's rules: create", () => (dialog = WaitingDialog()) != null && (rules = dialog.GetComponentInChildren<GatheringCreateDialog>()) != null, () =>
            {
                Console.WriteLine("the gathering's rules: " + string.Join("; ", Array.ConvertAll(new[] { "_typeLabel", "_maxMemberLabel", "_battleStyleLabel", "_formatLabel", "_watchLabel", "_battleHourLabel" },
                    label => PrefabBuilder.Get<UILabel>(rules, label).text)));
                player.Tap(dialog.transform.Find("ButtonBase/Button1"));
            });
            GatheringInfo info = null;
            Add("the gathering shows", () => (info = JoinedGathering()) != null,
                () => Console.WriteLine("gathering id: " + info.Id + "; " + info.Role + ", " + info.State + ", " + info.Rule.GetGatheringTypeString() + ", members up to " + info.Rule.MaxMember));
        }

        /// <summary>
        /// The entry view: the id typed into its input and searched; the gathering found entered by
        /// its confirmation's entry button (then, for a gathering entered with decks, the steps of entryDecks).
        /// </summary>
        private void GatheringEnter(Player player, string gatheringId, Action entryDecks = null)
        {
            GatheringIDInput input = null;
            Add("type the gathering id " + gatheringId, () => IsAt(UIManager.ViewScene.Gathering) && (input = UnityEngine.Object.FindObjectOfType<GatheringIDInput>()) != null
                && Shows(input) && UIManager.GetInstance().NowOpenDialog == null, () =>
                {
                    UIInputWizard field = PrefabBuilder.Get<UIInputWizard>(input, "_idInput");
                    field.isSelected = true;
                    field.value = "";
                    field.Insert(gatheringId);
                    field.isSelected = false;
                });
            Add("tap on the search button", () => true, () => player.Tap(input, "_searchButton"));
            DialogBase dialog = null;
            GatheringEntryConfirm confirm = null;
            Add("the gathering found: enter", () => (dialog = WaitingDialog()) != null && (confirm = dialog.GetComponentInChildren<GatheringEntryConfirm>()) != null, () =>
            {
                GatheringInfo found = PrefabBuilder.Get<GatheringInfo>(confirm, "_info");
                Console.WriteLine("the gathering found: " + found.Id + ", held by " + found.OwnerInfo.Name + ", " + found.CurrentMemberCount + " of " + found.Rule.MaxMember + " members");
                player.Tap(dialog.transform.Find("ButtonBase/Button1"));
            });
            if (entryDecks != null)
            {
                entryDecks();
            }
            GatheringInfo info = null;
            Add("the gathering shows", () => (info = JoinedGathering()) != null,
                () => Console.WriteLine("in the gathering " + info.Id + "; " + info.Role + ", " + info.State));
        }

        /// <summary>
        /// The member list's category, opened (and, once it shows its members, opened anew every
        /// few seconds) until the members it shows are as many as wanted; the members told.
        /// </summary>
        private void GatheringMembers(Player player, Func<int, bool> wanted, string what)
        {
            float lookedAt = -GATHERING_LOOK;
            List<string> members = null;
            Add(what, () =>
            {
                if (JoinedGathering() == null || UIManager.GetInstance().NowOpenDialog != null)
                {
                    return false;
                }
                members = ShownMembers();
                if (members != null && wanted(members.Count))
                {
                    return true;
                }
                if ((members != null || GatheringPart<GatheringMemberList>() == null) && Time.time - lookedAt >= GATHERING_LOOK)
                {
                    lookedAt = Time.time;
                    player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_memberListButton");
                }
                return false;
            }, () => Console.WriteLine("the member list: " + string.Join(", ", members) + " (" + PrefabBuilder.Get<UILabel>(GatheringPart<GatheringMemberList>(), "_memberCount").text + ")"));
        }

        private const string GATHERING_OWNER_MESSAGE = "Welcome to the gathering";
        private const string GATHERING_MEMBER_MESSAGE = "Glad to be here";

        /// <summary>
        /// The chat's category: a message typed into the chat's text input and sent, then the
        /// chat's log (asking the server for new messages every few seconds) until it shows the
        /// other player's message too (as many times as awaitedCount, one from each other player who writes it).
        /// </summary>
        private void GatheringChatMessage(Player player, string message, string awaited, int awaitedCount = 1)
        {
            Add("tap on the chat", () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_chatButton"));
            ChatSendTextUI send = null;
            Add("tap on the chat's text input", () => GatheringPart<Chat>() != null && (send = PrefabBuilder.Get<ChatSendTextUI>(GatheringPart<Chat>(), "_chatSendTextUI")) != null
                && GatheringPart<Chat>().transform.localPosition == Vector3.zero && !Cute.Toolbox.NetworkManager.isConnect,
                () => player.Tap(send, "_buttonStartInput"));
            Add("type the message \"" + message + "\"", () => send.IsOpen, () => Type(PrefabBuilder.Get<UIInputWizard>(send, "_uiInputPC"), message));
            Add("tap on send", () => true, () => player.Tap(send, "_buttonSendMessage"));
            Add("the other's message", () => Array.FindAll(ChatTexts(), text => text == awaited).Length >= awaitedCount && Array.IndexOf(ChatTexts(), message) >= 0,
                () => Console.WriteLine("the gathering's chat shows: " + string.Join(" | ", ChatTexts())));
        }

        /// <summary>The member's drop out button on its own plate, its question and the notice closed; my page.</summary>
        private void GatheringDropOut(Player player)
        {
            Add("tap on the drop out button", () => true, () =>
            {
                foreach (GatheringMemberPlate plate in GatheringPart<GatheringMemberList>().GetComponentsInChildren<GatheringMemberPlate>())
                {
                    if (Shows(PrefabBuilder.Get<UIButton>(plate, "_dropOutButton")))
                    {
                        player.Tap(plate, "_dropOutButton");
                    }
                }
            });
            AnswerGatheringDialog(player, "drop out", "ButtonBase/Button1");
            AnswerGatheringDialog(player, "dropped out: close", "ButtonBase/Button1");
        }

        /// <summary>The information's category, its settings button, the settings' stop button, its question and the notice closed.</summary>
        private void GatheringEnd(Player player)
        {
            Add("tap on the information", () => JoinedGathering() != null && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(GatheringPart<GatheringJoiningCategorySelect>(), "_infoButton"));
            Add("tap on the settings", () => GatheringPart<GatheringJoiningInfo>() != null && Shows(GatheringPart<GatheringJoiningInfo>()) && !Cute.Toolbox.NetworkManager.isConnect,
                () => player.Tap(GatheringPart<GatheringJoiningInfo>(), "_settingButton"));
            GatheringSettingDialog settings = null;
            Add("tap on the gathering's stop button", () => WaitingDialog() != null && (settings = WaitingDialog().GetComponentInChildren<GatheringSettingDialog>()) != null,
                () => player.Tap(settings, "_stopButton"));
            AnswerGatheringDialog(player, "end the gathering", "ButtonBase/Button1");
            AnswerGatheringDialog(player, "the gathering ended: close", "ButtonBase/Button1");
        }

        /// <summary>The dialogs the way has answered.</summary>
        private readonly HashSet<DialogBase> m_GatheringAnswered = new HashSet<DialogBase>();

        /// <summary>The dialog on top, once one the way has not answered waits, answered by the button at path; its text told.</summary>
        private void AnswerGatheringDialog(Player player, string name, string button)
        {
            DialogBase dialog = null;
            Add(name, () => (dialog = WaitingDialog()) != null && !m_GatheringAnswered.Contains(dialog) && dialog.GetComponentInChildren<GatheringSettingDialog>() == null, () =>
            {
                m_GatheringAnswered.Add(dialog);
                Console.WriteLine("dialog \"" + dialog.GetTitleLabelStr() + "\": " + dialog.transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text);
                player.Tap(dialog.transform.Find(button));
            });
        }

        /// <summary>The gathering screen, while it is the one shown.</summary>
        private static Gathering GatheringScreen()
        {
            UIBase view = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Gathering);
            return view != null && IsAt(UIManager.ViewScene.Gathering) ? view as Gathering : null;
        }

        /// <summary>The gathering the screen's joined view shows, once it shows one.</summary>
        private static GatheringInfo JoinedGathering()
        {
            Gathering screen = GatheringScreen();
            GatheringJoining joining = screen != null ? PrefabBuilder.Get<GatheringJoining>(screen, "_joiningRoot") : null;
            return joining != null && Shows(joining) ? PrefabBuilder.Get<GatheringInfo>(joining, "_gatheringInfo") : null;
        }

        /// <summary>A part of the joined view now shown (a category or its choice), or null.</summary>
        private static T GatheringPart<T>() where T : Component
        {
            Gathering screen = GatheringScreen();
            return screen != null ? screen.GetComponentInChildren<T>() : null;
        }

        /// <summary>The members' names the member list shows, the owner marked, once its plates show the members it was told of; else null.</summary>
        private static List<string> ShownMembers()
        {
            GatheringMemberList list = GatheringPart<GatheringMemberList>();
            GatheringGetSelfInfoTask told = list != null ? PrefabBuilder.Get<GatheringGetSelfInfoTask>(list, "_task") : null;
            if (told == null || Cute.Toolbox.NetworkManager.isConnect)
            {
                return null;
            }
            List<string> names = new List<string>();
            foreach (GatheringMemberPlate plate in list.GetComponentsInChildren<GatheringMemberPlate>())
            {
                names.Add(PrefabBuilder.Get<UILabel>(plate, "_labelMemberName").text + " (" + PrefabBuilder.Get<UILabel>(plate, "_ownerOrGuestLabel").text + ")");
            }
            return names.Count == told.Info.MemberList.Count ? names : null;
        }
    }
}
