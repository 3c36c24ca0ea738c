// The start's way to a room (private match): from the battle page a room is made with the rules
// its dialog offers, shown with its id while it waits for an opponent, and left again.
using System;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>Seconds a guest stays in the room with its deck before it leaves.</summary>
        private const float ROOM_STAY = 5f;

        /// <summary>
        /// The battle page's room match: its create button, the normal battle and the rule
        /// dialog's create button (the rules as offered); the room view shows the room's id and
        /// the owner's side waiting for an opponent; a deck chosen in the room; the room left by
        /// its header's back button and its question, back to my page.
        /// </summary>
        private void Room(Player player)
        {
            RoomCreate(player);
            RoomDeck(player);
            RoomLeave(player);
        }

        /// <summary>The battle page's room creation: its create button, the normal battle, the rule dialog's create; the room shown with its id.</summary>
        private void RoomCreate(Player player)
        {
            MyPageItemBattle page = null;
            Add("tap on the room match", () => (page = MyPageMenu.Instance.BattleMenu as MyPageItemBattle) != null && IsAt(UIManager.ViewScene.MyPage)
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(page, "_cardMove").IsCardMoving,
                () => player.Tap(page, "_roomMatchButton"));
            Add("tap on the room's create button", () => Shows(PrefabBuilder.Get<UIButton>(page, "_roomCreateButton")) && PrefabBuilder.Get<UIButton>(page, "_roomCreateButton").isEnabled,
                () => player.Tap(page, "_roomCreateButton"));
            Add("tap on the room's normal battle", () => Shows(PrefabBuilder.Get<UIButton>(page, "_roomCreateNormalBattleButton")),
                () => player.Tap(page, "_roomCreateNormalBattleButton"));
            DialogBase rules = null;
            Add("the room's rules: create", () => (rules = UIManager.GetInstance().NowOpenDialog) != null && rules.GetNowScene() == DialogBase.DialogScene.WAIT
                && rules.GetComponentInChildren<RoomRuleSelectDialog>() != null,
                () => player.Tap(rules.transform.Find("ButtonBase/Button1")));
            RoomBase room = null;
            Add("the room shows", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("room id: " + room.m_labelRoomID.text + "; " + RoomSide(room, "_roomSingleDeckDisplayPlayer")
                    + "; opponent: " + (room.IsExistOppo ? RoomSide(room, "_roomSingleDeckDisplayEnemy") : "awaited")));
        }

        /// <summary>The room's deck button, the first deck that may be played and its confirmation.</summary>
        private void RoomDeck(Player player)
        {
            RoomBase room = null;
            Add("tap on the room's deck button", () => (room = RoomBase.GetInstance()) != null, () => player.Tap(PrefabBuilder.Get<GameObject>(room, "_deckButton").transform));
            Wizard.DeckListMenuUI decks = null;
            Add("tap on the first deck that may be played", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null,
                () => player.Tap(FirstDeck(decks)));
            Add("the room's deck", () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null && RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null,
                () => Console.WriteLine("the room's deck: " + RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck.GetDeckName() + " (class "
                    + RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck.GetDeckClassID() + "); ready button " + (PrefabBuilder.Get<UISprite>(room, "m_btnReady").GetComponent<UIButton>().isEnabled ? "enabled" : "disabled")));
        }

        /// <summary>
        /// The room's end: the owner waits to be told the guest left and closes the notice; the guest
        /// stays a while (the owner sees it back) before it goes. Then each leaves; my page.
        /// </summary>
        private void RoomEnd(Player player, bool owner)
        {
            if (owner)
            {
                OpponentLeftClose(player);
            }
            else
            {
                float stayFrom = 0f;
                Add(null, () => true, () => stayFrom = Time.time);
                Add("a while in the room", () => Time.time - stayFrom > ROOM_STAY);
            }
            RoomLeave(player);
        }

        /// <summary>The room left by its header's back button and its question; my page.</summary>
        private void RoomLeave(Player player)
        {
            Add(null, () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            DialogBase leave = null;
            Add("leave the room", () => (leave = UIManager.GetInstance().NowOpenDialog) != null && leave.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(leave.transform.Find("ButtonBase/Button1")));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && !RoomBase.IsConnectControllerActive());
        }

        /// <summary>
        /// A room between two clients of one server: the first (no ROOM_ID) makes the
        /// room as the room way does, prints its id and, its deck chosen, waits for the
        /// opponent; the second, given the id in ROOM_ID, taps the battle page's room join
        /// button, types the id into the game's id input and enters. Each sees the other in the
        /// room; the guest leaves the room, the owner is told and leaves it too; back to my page.
        /// </summary>
        private void RoomMatch(Player player)
        {
            // ROOM_ID: the room the second client enters (the first client prints it)
            string roomId = Environment.GetEnvironmentVariable("ROOM_ID");
            if (string.IsNullOrEmpty(roomId))
            {
                RoomCreate(player);
                RoomDeck(player);
                Add("the room's opponent", () => IsAt(UIManager.ViewScene.Room) && RoomBase.GetInstance().IsExistOppo,
                    () => Console.WriteLine("the room's opponent: " + RoomSide(RoomBase.GetInstance(), "_roomSingleDeckDisplayEnemy")));
                OpponentLeftClose(player);
            }
            else
            {
                RoomJoin(player, roomId);
                RoomDeck(player);
                // the owner sees the guest a while before it goes
                float decidedAt = 0f;
                Add(null, () => true, () => decidedAt = Time.time);
                Add("a while in the room", () => Time.time - decidedAt > ROOM_STAY);
            }
            RoomLeave(player);
        }

        /// <summary>The battle page's room join button, the id typed digit by digit into the game's id input, and its decide button.</summary>
        private void RoomJoin(Player player, string roomId)
        {
            RoomIdEntered(player, roomId, "join", "_roomJoinButton");
            RoomBase room = null;
            Add("the room shows", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("room id: " + room.m_labelRoomID.text + "; " + RoomSide(room, "_roomSingleDeckDisplayPlayer")
                    + "; opponent: " + (room.IsExistOppo ? RoomSide(room, "_roomSingleDeckDisplayEnemy") : "awaited")));
        }

        /// <summary>The battle page's room match and its room button (join or watch), the id typed digit by digit into the game's id input, and its decide button.</summary>
        private void RoomIdEntered(Player player, string roomId, string what, string button)
        {
            MyPageItemBattle page = null;
            Add("tap on the room match", () => (page = MyPageMenu.Instance.BattleMenu as MyPageItemBattle) != null && IsAt(UIManager.ViewScene.MyPage)
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(page, "_cardMove").IsCardMoving,
                () => player.Tap(page, "_roomMatchButton"));
            Add("tap on the room's " + what + " button", () => Shows(PrefabBuilder.Get<UIButton>(page, button)) && PrefabBuilder.Get<UIButton>(page, button).isEnabled,
                () => player.Tap(page, button));
            IDInput input = null;
            Add("type the room id " + roomId, () => (input = UnityEngine.Object.FindObjectOfType<IDInput>()) != null && UIManager.GetInstance().NowOpenDialog != null
                && UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT,
                () =>
                {
                    foreach (char digit in roomId)
                    {
                        player.Tap(Array.Find(PrefabBuilder.Get<UIButton[]>(input, "m_InputBtns"), b => b.name == digit.ToString()));
                    }
                });
            Add("tap on the id's decide button", () => input.InputID == roomId,
                () => player.Tap(UIManager.GetInstance().NowOpenDialog.transform.Find("ButtonBase/Button1")));
        }

        /// <summary>A side of the room as its display shows it: the player's name and whether owner or guest.</summary>
        private static string RoomSide(RoomBase room, string display)
        {
            // a room of several decks (or of take two) has the displays of its base alone
            RoomPlayerDisplayBase side = room is RoomSingleDeckUIBase && !(room is RoomTwoPickUICommon) ? PrefabBuilder.Get<RoomPlayerDisplayBase>(room, display)
                : PrefabBuilder.Get<RoomPlayerDisplayBase>(room, display.EndsWith("Enemy") ? "_roomDisplayBaseEnemy" : "_roomDisplayBasePlayer");
            return PrefabBuilder.Get<UILabel>(side, "_playerName").text + " (" + PrefabBuilder.Get<UILabel>(side, "_ownerOrGuestLabel").text + ")";
        }

        /// <summary>The owner told the opponent left: the room's notice, which has its close button alone, closed.</summary>
        private void OpponentLeftClose(Player player)
        {
            DialogBase told = null;
            Add("the opponent left: close", () => (told = UIManager.GetInstance().NowOpenDialog) != null && told.GetNowScene() == DialogBase.DialogScene.WAIT && !RoomBase.GetInstance().IsExistOppo,
                () =>
                {
                    Transform button = told.transform.Find("ButtonBase/Button1");
                    player.Tap(button.gameObject.activeInHierarchy ? button : told.transform.Find("CloseButton"));
                });
        }
    }
}
