// The start's way to a room's player gone: two clients of one server meet in a room; the guest's
// connection is lost, the owner is told and removes it, keeping its room; the guest, its own
// connection gone, leaves the room by itself. Back, the guest enters the room again; now the owner's
// connection is lost, the guest is told the room is closed and goes back, as the owner does by itself.
using System;
using System.Linq;
using UnityEngine;
using Wizard.RoomMatch;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// A room's player gone. The first client (no ROOM_ID) makes the room and chooses its deck
        /// as room-battle does; the second, given the id in ROOM_ID, enters it and chooses its
        /// deck. A while later the guest's node connection is closed, as a network gone: the owner's
        /// room shows the opponent's connection lost, and once the node counts it timed out the
        /// owner removes the guest (its force kick) and is told so; the room stays, awaiting an
        /// opponent. The guest's room shows its own connection lost and, at the end of its time,
        /// leaves the room by itself to the page it came from. It enters the room again; a while
        /// later the owner's connection is closed: the guest's room shows the owner's connection
        /// lost, and once timed out the guest closes the room (its force release) and is told the
        /// room is closed; both go back to my page (the owner at the end of its own time).
        /// </summary>
        private void RoomDisconnect(Player player)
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
                RoomOpponentLost();
                RoomToldClose(player, "the guest removed", () => !RoomBase.GetInstance().IsExistOppo);
                Add("the room kept", () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null && !RoomBase.GetInstance().IsExistOppo,
                    () => Console.WriteLine("the room kept: id " + RoomBase.GetInstance().m_labelRoomID.text + "; opponent awaited"));
                Add("the room's opponent again", () => IsAt(UIManager.ViewScene.Room) && RoomBase.GetInstance().IsExistOppo,
                    () => Console.WriteLine("the room's opponent again: " + RoomSide(RoomBase.GetInstance(), "_roomSingleDeckDisplayEnemy")));
                RoomConnectionDrop(player);
            }
            else
            {
                RoomJoin(player, roomId);
                RoomDeck(player);
                RoomConnectionDrop(player);
                RoomJoin(player, roomId);
                RoomOpponentLost();
                RoomToldClose(player, "the room closed", () => true);
                Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && !RoomBase.IsConnectControllerActive());
            }
        }

        /// <summary>
        /// A while in the room, then the client's node connection closed for good, as a network
        /// gone (nothing more is sent or received); its room shows its own connection lost and, at
        /// the end of its time, leaves by itself: its notice closed, the page it came from.
        /// </summary>
        private void RoomConnectionDrop(Player player)
        {
            float stayFrom = 0f;
            Add(null, () => true, () => stayFrom = Time.time);
            Add("the connection dropped", () => Time.time - stayFrom > ROOM_STAY && IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null,
                () => RoomBase.ConnectController.NetworkAgent.SocketManager.Close());
            Add("the own connection lost", () => RoomBase.GetInstance() != null && RoomBase.GetInstance().RoomConnectChecker != null && RoomBase.GetInstance().RoomConnectChecker.IsSelfDisconnect,
                () => Console.WriteLine("the own connection lost: shown"));
            RoomToldClose(player, "the room left by itself", () => true);
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && !RoomBase.IsConnectControllerActive());
        }

        /// <summary>The room shows the opponent's connection lost (the node's keep-alive says it is away).</summary>
        private void RoomOpponentLost()
        {
            Add("the opponent's connection lost", () => RoomBase.GetInstance() != null && RoomBase.GetInstance().RoomConnectChecker != null
                && RoomBase.GetInstance().RoomConnectChecker.IsDispOpponentDisconnect,
                () => Console.WriteLine("the opponent's connection lost: shown"));
        }

        /// <summary>The room's notice (once ready says so) printed and closed by its button (or, having none, its close button).</summary>
        private void RoomToldClose(Player player, string name, Func<bool> ready)
        {
            DialogBase told = null;
            Add(name, () => (told = UIManager.GetInstance().NowOpenDialog) != null && told.GetNowScene() == DialogBase.DialogScene.WAIT && ready(),
                () =>
                {
                    Console.WriteLine(name + ": " + string.Join(" / ", told.GetComponentsInChildren<UILabel>().Select(l => l.text).Where(t => !string.IsNullOrEmpty(t))));
                    Transform button = told.transform.Find("ButtonBase/Button1");
                    player.Tap(button.gameObject.activeInHierarchy ? button : told.transform.Find("CloseButton"));
                });
        }
    }
}
