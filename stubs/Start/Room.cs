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
        /// its header's back button, back to my page.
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
                () => Console.WriteLine("room id: " + room.m_labelRoomID.text + "; " + RoomBase.ConnectController.PositionModeValue + ", opponent " + (room.IsExistOppo ? "here" : "awaited")));
            Add(null, () => true, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }
    }
}
