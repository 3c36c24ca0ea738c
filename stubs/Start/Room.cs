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
        /// <summary>
        /// The battle page's room match: its create button, the normal battle and the rule
        /// dialog's create button (the rules as offered); the room view shows the room's id and
        /// the owner's side waiting for an opponent; a deck chosen in the room; the room left by
        /// its header's back button and its question, back to my page.
        /// </summary>
        private void Room(Player player)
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
            Add("tap on the room's deck button", () => true, () => player.Tap(PrefabBuilder.Get<GameObject>(room, "_deckButton").transform));
            Wizard.DeckListMenuUI decks = null;
            Add("tap on the first deck that may be played", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null,
                () => player.Tap(FirstDeck(decks)));
            Add("the room's deck", () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null && RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null,
                () => Console.WriteLine("the room's deck: " + RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck.GetDeckName() + " (class "
                    + RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck.GetDeckClassID() + "); ready button " + (PrefabBuilder.Get<UISprite>(room, "m_btnReady").GetComponent<UIButton>().isEnabled ? "enabled" : "disabled")));
            Add(null, () => true, () => Back(player, UIManager.GetInstance()._Footer));
            DialogBase leave = null;
            Add("leave the room", () => (leave = UIManager.GetInstance().NowOpenDialog) != null && leave.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(leave.transform.Find("ButtonBase/Button1")));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && !RoomBase.IsConnectControllerActive());
        }

        /// <summary>A side of the room as its display shows it: the player's name and whether owner or guest.</summary>
        private static string RoomSide(RoomBase room, string display)
        {
            RoomPlayerDisplayBase side = PrefabBuilder.Get<RoomPlayerDisplayBase>(room, display);
            return PrefabBuilder.Get<UILabel>(side, "_playerName").text + " (" + PrefabBuilder.Get<UILabel>(side, "_ownerOrGuestLabel").text + ")";
        }
    }
}
