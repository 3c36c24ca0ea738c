// The start's way to a room's battle watched: two clients of one server play their room's battle
// (as room-battle does) while a third enters the room as its watcher and watches the battle to its
// end as the node relays it; all three go back to my page.
using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>Seconds the guest stays in the room before it gets ready and after the battle before it goes, and the owner on my page at the end, so that the watcher keeps up.</summary>
        private const float ROOM_WATCH_WAIT = 10f;

        /// <summary>
        /// A room's battle watched, between three clients of one server: the first (no ROOM_ID)
        /// makes a room whose rules let friends watch it (the rule dialog's watch toggle) and
        /// chooses its deck; the second, given the id in ROOM_ID, enters it and chooses its deck,
        /// and gets ready a while later; both play the room's battle as room-battle does and
        /// leave the room. The third (ROOM_ID and WATCH=1) taps the battle page's watch button,
        /// types the id and enters the room as its watcher: the room shows its players; once both
        /// are in the battle, the watched battle shows each turn (the leaders' life, the cards on
        /// each side's field) as the node relays it, to its result, which leads back to the room;
        /// there each notice of the players leaving (the guest, then the owner closing the room)
        /// is closed, and my page.
        /// </summary>
        private void RoomWatch(Player player)
        {
            // ROOM_ID: the room the second and the third client enter (the first client prints it); WATCH=1: the third, its watcher
            string roomId = Environment.GetEnvironmentVariable("ROOM_ID");
            if (Environment.GetEnvironmentVariable("WATCH") == "1")
            {
                RoomWatcher(player, roomId);
                return;
            }
            bool owner = string.IsNullOrEmpty(roomId);
            if (owner)
            {
                RoomCreateWatched(player);
                RoomDeck(player);
                Add("the room's opponent", () => IsAt(UIManager.ViewScene.Room) && RoomBase.GetInstance().IsExistOppo,
                    () => Console.WriteLine("the room's opponent: " + RoomSide(RoomBase.GetInstance(), "_roomSingleDeckDisplayEnemy")));
            }
            else
            {
                RoomJoin(player, roomId);
                RoomDeck(player);
                RoomWatchWait();
            }
            RoomReady(player);
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            RoomBattlePlay();
            RoomBase room = null;
            Add("the room again", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the room again: " + RoomSide(room, "_roomSingleDeckDisplayPlayer") + "; opponent: " + (room.IsExistOppo ? RoomSide(room, "_roomSingleDeckDisplayEnemy") : "gone")));
            // the guest stays a while (the watcher is back from the battle too) before it goes; the owner is told and closes the room
            if (!owner)
            {
                RoomWatchWait();
            }
            RoomEnd(player, owner);
            // the owner's client runs the server: it stays on my page a while, for the watcher to be told the room is closed
            if (owner)
            {
                RoomWatchWait();
            }
        }

        /// <summary>A while (in the room, or on my page), for the watcher to keep up.</summary>
        private void RoomWatchWait()
        {
            float from = 0f;
            Add(null, () => true, () => from = Time.time);
            Add("a while for the watcher", () => Time.time - from > ROOM_WATCH_WAIT);
        }

        /// <summary>
        /// The battle page's room creation as RoomCreate's, its rule dialog's friends' watch toggle
        /// switched on before create; given a rule, the rule changed on its drum first (as
        /// RoomCreateOfRule does); the battle's button the normal battle's, or the one given (take two's).
        /// </summary>
        private void RoomCreateWatched(Player player, Wizard.RoomMatch.RoomConnectController.BattleRule? rule = null, string battleButton = "_roomCreateNormalBattleButton")
        {
            MyPageItemBattle page = null;
            Add("tap on the room match", () => (page = MyPageMenu.Instance.BattleMenu as MyPageItemBattle) != null && IsAt(UIManager.ViewScene.MyPage)
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(page, "_cardMove").IsCardMoving,
                () => player.Tap(page, "_roomMatchButton"));
            Add("tap on the room's create button", () => Shows(PrefabBuilder.Get<UIButton>(page, "_roomCreateButton")) && PrefabBuilder.Get<UIButton>(page, "_roomCreateButton").isEnabled,
                () => player.Tap(page, "_roomCreateButton"));
            Add("tap on the room's " + (battleButton == "_roomCreateNormalBattleButton" ? "normal" : "take-two") + " battle", () => Shows(PrefabBuilder.Get<UIButton>(page, battleButton)),
                () => player.Tap(page, battleButton));
            DialogBase rules = null;
            RoomRuleSelectDialog select = null;
            string wanted = null;
            if (rule != null)
            {
                DialogBase drum = null;
                Transform row = null;
                Add("the room's rules: tap on the rule's button", () => (select = RoomRulesDialog()) != null,
                    () => player.Tap(select, "_normalRuleChangeButton"));
                Add("the rule's drum: tap on " + rule, () => (wanted = RoomRuleSetting.GetWinTypeString(rule.Value)) != null && (drum = UIManager.GetInstance().NowOpenDialog) != null
                    && drum.GetNowScene() == DialogBase.DialogScene.WAIT && drum.GetComponentInChildren<DrumrollDialog>() != null
                    && (row = drum.GetComponentInChildren<DrumrollDialog>().GetComponentsInChildren<UILabel>().Where(l => l.text == wanted).Select(l => l.transform).FirstOrDefault()) != null,
                    () => player.Tap(row));
                Add("the rule's drum: decide", () => drum.GetComponentInChildren<DrumrollDialog>().CurrentIndex == row.GetSiblingIndex(),
                    () => player.Tap(drum.transform.Find("ButtonBase/Button1")));
            }
            Add("the room's rules: let friends watch", () => (rules = UIManager.GetInstance().NowOpenDialog) != null && rules.GetNowScene() == DialogBase.DialogScene.WAIT
                && (select = rules.GetComponentInChildren<RoomRuleSelectDialog>()) != null && (wanted == null || PrefabBuilder.Get<UILabel>(select, "_normalRuleLabel").text == wanted),
                () =>
                {
                    if (!PrefabBuilder.Get<UIToggle>(select, "_friendWatchToggle").value)
                    {
                        player.Tap(select, "_friendWatchToggle");
                    }
                });
            Add("the room's rules: create", () => PrefabBuilder.Get<UIToggle>(select, "_friendWatchToggle").value,
                () => player.Tap(rules.transform.Find("ButtonBase/Button1")));
            RoomBase room = null;
            Add("the room shows", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("room id: " + room.m_labelRoomID.text + "; " + RoomSide(room, "_roomSingleDeckDisplayPlayer")
                    + "; opponent: " + (room.IsExistOppo ? RoomSide(room, "_roomSingleDeckDisplayEnemy") : "awaited") + "; friends may watch: " + RoomBase.ConnectController.IsPermitFriendWatch
                    + (rule != null ? "; rule " + RoomBase.ConnectController.BattleParameterInstance.Rule + " (" + RoomBase.ConnectController.SelectDeckCount + " decks a player)" : "")));
        }

        /// <summary>
        /// The watcher: the battle page's room match and its watch button, the id typed into the
        /// game's id input and decided; the room shows its players as the watch tells them. Then
        /// the watched battle: each turn as it is relayed (the leaders' life, the cards on each
        /// side's field), to its result and back to the room, whose players leave it; my page.
        /// </summary>
        private void RoomWatcher(Player player, string roomId)
        {
            RoomIdEntered(player, roomId, "watch", "_roomWatchButton");
            RoomWatched(player, UIManager.ViewScene.MyPage);
        }

        /// <summary>
        /// The room entered as its watcher: its players as the watch tells them, then the watched
        /// battle, each turn as it is relayed, to its result and back to the room; each notice of
        /// its players leaving closed until the scene the room goes back to (my page, or a
        /// gathering's screen) shows. The steps a room's rule adds (its decks, its draft) come
        /// after the room is first shown (beforeBattle) and once it shows again (afterBattle).
        /// </summary>
        private void RoomWatched(Player player, UIManager.ViewScene back, Action<Route> beforeBattle = null, Action<Route> afterBattle = null)
        {
            RoomBase room = null;
            Add("the room watched", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && RoomBase.ConnectController != null && RoomBase.ConnectController.IsWatch,
                () => Console.WriteLine("watching room " + room.m_labelRoomID.text + ": owner " + RoomBase.ConnectController.OwnCtrl.Target.Name
                    + ", guest " + (RoomBase.ConnectController.OppoCtrl.Target.IsValid ? RoomBase.ConnectController.OppoCtrl.Target.Name : "awaited")));
            beforeBattle?.Invoke(this);
            Add("the watched battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle && Battle is NetworkWatchBattleMgr
                && Battle.SBattleLoad != null && Battle.SBattleLoad.isLoadEnd && Battle.BattlePlayer != null && Battle.BattlePlayer.Class != null,
                () => Console.WriteLine("the watched battle: leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life));
            string shown = null;
            Add("the watched turns until the battle has a result", () =>
            {
                if (Battle is NetworkWatchBattleMgr && Battle.BattlePlayer != null && Battle.BattleEnemy != null && Battle.BattlePlayer.Class != null && Battle.BattleEnemy.Class != null)
                {
                    string now = "turn " + Battle.BattlePlayer.Turn + " : " + Battle.BattleEnemy.Turn + " (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life
                        + "; on the field " + string.Join(",", Battle.BattlePlayer.InPlayCards.Select(c => c.CardId)) + " : " + string.Join(",", Battle.BattleEnemy.InPlayCards.Select(c => c.CardId)) + ")";
                    if (now != shown)
                    {
                        Console.WriteLine("watched " + now);
                        shown = now;
                    }
                }
                return Battle is NetworkWatchBattleMgr && Battle.IsBattleEnd;
            }, () => Console.WriteLine("the watched battle is over: " + (Battle.IsPlayerWin ? "the owner" : "the guest") + " won"));
            RoomBase room2 = null;
            Add("the room watched again", () => IsAt(UIManager.ViewScene.Room) && (room2 = RoomBase.GetInstance()) != null && room2.IsInitializeDone && RoomBase.ConnectController != null,
                () => Console.WriteLine("the room watched again after " + RoomBase.ConnectController.TotalBattleNum + " battle(s)"));
            afterBattle?.Invoke(this);
            // the players leave the room (the guest, then the owner closes it): each notice of it closed, until my page
            DialogBase told = null;
            float tappedAt = 0f;
            Add("the players left the room: each notice closed", () =>
            {
                DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
                if (dialog != null && dialog != told && dialog.GetNowScene() == DialogBase.DialogScene.WAIT && Time.time - tappedAt > PACE)
                {
                    told = dialog;
                    tappedAt = Time.time;
                    Transform text = dialog.transform.Find("ScrollView/DetailMsg");
                    Console.WriteLine("the room's notice: " + (text != null ? text.GetComponent<UILabel>().text : dialog.GetTitleLabelStr()) + ": close");
                    Transform button = dialog.transform.Find("ButtonBase/Button1");
                    player.Tap(button != null && button.gameObject.activeInHierarchy ? button : dialog.transform.Find("CloseButton"));
                }
                return IsAt(back) && !RoomBase.IsConnectControllerActive();
            });
            Add(back == UIManager.ViewScene.MyPage ? "my page" : "back to " + back, () => IsAt(back) && !RoomBase.IsConnectControllerActive());
        }
    }
}
