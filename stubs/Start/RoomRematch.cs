// The start's way to rooms played again: two clients of one server play a room of the normal rule
// twice over (its rule has no rematch button: both simply get ready again), then a room of best of
// five without a ban to its end, ask for its rematch, which begins the room's results anew, and play
// the rematch's first battle; both leave each room to my page.
using System;
using System.IO;
using UnityEngine;
using Wizard.RoomMatch;
using BattleRule = Wizard.RoomMatch.RoomConnectController.BattleRule;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// Rooms played again between two clients of one server. The first (no ROOM_ID) makes a room
        /// of the normal rule as room-battle does and prints its id; the second, given the id in
        /// ROOM_ID, enters it; each chooses its deck and is ready, the battle is played, and back in
        /// the room (its seats and wins shown) each is ready again and the second battle is played.
        /// The guest leaves, the owner is told and leaves too. Then the first makes a room of best of
        /// five without a ban as room-rules does and writes its id to the file NEXT_ROOM_FILE names
        /// (by default room-rematch-PORT-ID in the temporary folder, PORT the server's, ID the first
        /// room's); the second, back on my page, reads it there and enters. Each registers three
        /// decks and sets them, the battles are played until one side has won with three; the owner
        /// taps the rematch button, the guest, told, taps its own; the room's results begin anew,
        /// each sets its decks again and the rematch's first battle is played, after which the
        /// room's past battles are that one alone. Then the guest leaves, the owner is told and
        /// leaves too; both back to my page.
        /// </summary>
        private void RoomRematchWay(Player player)
        {
            const BattleRule rule = BattleRule.Bo5;
            // ROOM_ID: the room the second client enters (the first client prints it)
            string roomId = Environment.GetEnvironmentVariable("ROOM_ID");
            bool owner = string.IsNullOrEmpty(roomId);
            string nextRoomFile = null;
            if (owner)
            {
                RoomCreate(player);
                Add(null, () => RoomBase.IsConnectControllerActive() && !string.IsNullOrEmpty(RoomBase.ConnectController.RoomID),
                    () =>
                    {
                        nextRoomFile = NextRoomFile(RoomBase.ConnectController.RoomID);
                        File.Delete(nextRoomFile);
                    });
                RoomDeck(player);
                Add("the room's opponent", () => IsAt(UIManager.ViewScene.Room) && RoomBase.GetInstance().IsExistOppo,
                    () => Console.WriteLine("the room's opponent: " + RoomSide(RoomBase.GetInstance(), "_roomSingleDeckDisplayEnemy")));
            }
            else
            {
                Add(null, () => true, () => nextRoomFile = NextRoomFile(roomId));
                RoomJoin(player, roomId);
                RoomDeck(player);
            }
            for (int number = 1; number <= 2; number++)
            {
                RoomAgainBattle(player, number);
            }
            RoomEnd(player, owner);

            if (owner)
            {
                RoomCreateOfRule(player, rule);
                Add("the next room's id written", () => true, () =>
                {
                    File.WriteAllText(nextRoomFile, RoomBase.ConnectController.RoomID);
                    Console.WriteLine("the next room's id " + RoomBase.ConnectController.RoomID + " written to " + nextRoomFile);
                });
            }
            else
            {
                string nextRoomId = null;
                Add("the next room's id", () => IsAt(UIManager.ViewScene.MyPage) && File.Exists(nextRoomFile) && (nextRoomId = File.ReadAllText(nextRoomFile).Trim()).Length > 0,
                    () =>
                    {
                        File.Delete(nextRoomFile);
                        // the room's entry, its id known only now, comes next
                        Route join = new Route();
                        join.RoomJoin(player, nextRoomId);
                        m_Steps.InsertRange(m_Next, join.m_Steps);
                    });
            }
            RoomDecksRegister(player);
            RoomRulesBattle(this, player, 1, RoomRulesMostBattles(rule));
            RoomRematch(player);
            RoomDecksSet(player);
            RoomRulesBattle(this, player, 1, 1);
            RoomEnd(player, owner);
        }

        /// <summary>The file the next room's id is passed in: NEXT_ROOM_FILE, or one of the temporary folder named after the server's port and the first room.</summary>
        private static string NextRoomFile(string firstRoomId)
        {
            string file = Environment.GetEnvironmentVariable("NEXT_ROOM_FILE");
            int port = new Uri(Cute.CustomPreference.GetApplicationServerURL()).Port;
            return string.IsNullOrEmpty(file) ? Path.Combine(Path.GetTempPath(), "room-rematch-" + port + "-" + firstRoomId) : file;
        }

        /// <summary>
        /// A battle of a room of one deck: the room's ready button (its deck kept from the battle
        /// before), the battle played; back in the room, its seats and each side's wins (as the
        /// room's server tells them) shown.
        /// </summary>
        private void RoomAgainBattle(Player player, int number)
        {
            RoomReady(player);
            Add("battle " + number, () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            RoomBattlePlay();
            RoomBase room = null;
            Add("the room again after battle " + number, () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () =>
                {
                    RoomConnectController connect = RoomBase.ConnectController;
                    Console.WriteLine("the room again: " + RoomSide(room, "_roomSingleDeckDisplayPlayer") + ", wins " + connect.OwnCtrl.Target.WinCount
                        + "; opponent: " + (room.IsExistOppo ? RoomSide(room, "_roomSingleDeckDisplayEnemy") + ", wins " + connect.OppoCtrl.Target.WinCount : "gone")
                        + "; the room's battles " + connect.TotalBattleNum + "; own deck " + (connect.OwnCtrl.Target.SelectedDeck != null ? "kept" : "to choose again"));
                });
        }
    }
}
