// The start's way to a room's battle: two clients of one server meet in a room, both get ready, and
// the room's battle is played to its result; both go back to the room and leave it.
using System;
using UnityEngine;
using Wizard.RoomMatch;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// A room's battle between two clients of one server: the first (no ROOM_ID) makes the
        /// room and chooses its deck as the room way does and waits for the opponent; the second,
        /// given the id in ROOM_ID, enters it as in room-match and chooses its deck. Each taps the
        /// room's ready button; both ready, the room's battle starts and is played to its result,
        /// which, reported, leads back to the room by itself. Then the guest leaves the room, the
        /// owner is told and leaves it too; both back to my page.
        /// </summary>
        private void RoomBattle(Player player)
        {
            // ROOM_ID: the room the second client enters (the first client prints it)
            string roomId = Environment.GetEnvironmentVariable("ROOM_ID");
            bool owner = string.IsNullOrEmpty(roomId);
            if (owner)
            {
                RoomCreate(player);
                RoomDeck(player);
                Add("the room's opponent", () => IsAt(UIManager.ViewScene.Room) && RoomBase.GetInstance().IsExistOppo,
                    () => Console.WriteLine("the room's opponent: " + RoomSide(RoomBase.GetInstance(), "_roomSingleDeckDisplayEnemy")));
            }
            else
            {
                RoomJoin(player, roomId);
                RoomDeck(player);
            }
            RoomReady(player);
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            RoomBattlePlay();
            RoomBase room = null;
            Add("the room again", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the room again: " + RoomSide(room, "_roomSingleDeckDisplayPlayer") + "; opponent: " + (room.IsExistOppo ? RoomSide(room, "_roomSingleDeckDisplayEnemy") : "gone")));
            RoomEnd(player, owner);
        }

        /// <summary>
        /// The room's battle: the mulligan kept and each of the player's turns ended (as a network
        /// battle is played here) until the battle has a result; the room's result shows its title
        /// and, reported to the server, goes back to the room by itself.
        /// </summary>
        private void RoomBattlePlay()
        {
            Add("mulligan: keep the hand", () => IsIdle() && Battle.GetCurrentPhase() is Wizard.Battle.Phase.NetworkMulliganPhase,
                () => Battle.MulliganSubmit());
            Add("turns played until the battle has a result", () =>
            {
                if (!Battle.IsBattleEnd && IsIdle() && Battle.BattlePlayer.IsSelfTurn && !Battle.TouchControl.HasTouchProcessor && !Battle.IsStopOperate)
                {
                    Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": end (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life + ")");
                    Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.TurnEndOperation(true));
                }
                return Battle.IsBattleEnd;
            });
            Add("battle result", () => true, () => Console.WriteLine("battle over: " + (Battle.IsPlayerWin ? "won" : "lost")));
            BattleResultUIController result = null;
            Add("the room's result shows", () => Battle != null && (result = Battle.BattleResultControl) != null && result.MainPanel.alpha == 1f
                && (result.TitleWin.gameObject.activeInHierarchy || result.TitleLose.gameObject.activeInHierarchy || result.TitleDraw.gameObject.activeInHierarchy),
                () => Console.WriteLine("the result: " + (result.TitleWin.gameObject.activeInHierarchy ? "win" : result.TitleLose.gameObject.activeInHierarchy ? "lose" : "draw")
                    + "; reported to the server: " + (Wizard.Data.RoomMatchFinish.data != null ? "yes" : "no")));
        }

        /// <summary>The room's ready button, once the room has both players and the button may be tapped; the room's side then ready.</summary>
        private void RoomReady(Player player)
        {
            RoomBase room = null;
            UISprite ready = null;
            Add("tap on the room's ready button", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsExistOppo && UIManager.GetInstance().NowOpenDialog == null
                && (ready = PrefabBuilder.Get<UISprite>(room, "m_btnReady")).gameObject.activeInHierarchy && ready.GetComponent<UIButton>().isEnabled,
                () => player.Tap(ready.transform));
            Add("the room's side ready", () => RoomBase.ConnectController == null || RoomBase.ConnectController.OwnCtrl.Target.IsReady || room.IsRoomReadyComplete,
                () => Console.WriteLine("ready; the opponent " + (RoomBase.ConnectController != null && RoomBase.ConnectController.OppoCtrl.Target.IsReady ? "ready too" : "not yet ready")));
        }
    }
}
