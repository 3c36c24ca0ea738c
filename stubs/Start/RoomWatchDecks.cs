// The start's way to a room of several decks watched: two clients of one server meet in a room of
// best of three whose friends may watch it, register their decks and play its first battle, while a
// third watches the room (the decks each registered) and its battle to its result.
using System;
using System.Linq;
using Wizard;
using Wizard.RoomMatch;
using BattleRule = Wizard.RoomMatch.RoomConnectController.BattleRule;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// A room of the best-of-three rule watched, between three clients of one server: the first
        /// (no ROOM_ID) makes the room as room-watch does, the rule changed on the rule dialog's
        /// drum to best of three as room-rules does, and prints its id; the second, given the id in
        /// ROOM_ID, enters it. Each registers its two decks and sets them as in room-rules; the
        /// guest waits a while, and the room's first battle is played to its result and back in the
        /// room; the guest waits a while again and leaves, the owner is told and leaves too. The
        /// third (ROOM_ID and WATCH=1) enters the room as its watcher as room-watch does: the
        /// decks each player registered shown on each side's deck slots, the watched battle with
        /// its number and the class each side plays, to its result, and back in the room each
        /// side's wins as the server keeps them; then the players' leaving, and my page.
        /// </summary>
        private void RoomWatchDecks(Player player)
        {
            const BattleRule rule = BattleRule.Bo3;
            // ROOM_ID: the room the second and the third client enter (the first client prints it); WATCH=1: the third, its watcher
            string roomId = Environment.GetEnvironmentVariable("ROOM_ID");
            if (Environment.GetEnvironmentVariable("WATCH") == "1")
            {
                RoomIdEntered(player, roomId, "watch", "_roomWatchButton");
                RoomWatched(player, UIManager.ViewScene.MyPage, r => r.RoomWatchedDecks(), r => r.RoomWatchedWins());
                return;
            }
            bool owner = string.IsNullOrEmpty(roomId);
            if (owner)
            {
                RoomCreateWatched(player, rule);
            }
            else
            {
                RoomJoin(player, roomId);
            }
            RoomDecksRegister(player);
            if (!owner)
            {
                RoomWatchWait();
            }
            RoomRulesBattle(this, player, 1, 1);
            if (!owner)
            {
                RoomWatchWait();
            }
            RoomEnd(player, owner);
            if (owner)
            {
                RoomWatchWait();
            }
        }

        /// <summary>The watcher: the decks each player registered, as the room's deck slots of each side show them; then the watched battle's number and the class each side plays.</summary>
        private void RoomWatchedDecks()
        {
            Add("the players' decks watched", () => RoomBase.GetInstance() is RoomMultiDeckUI && RoomBase.ConnectController.OwnCtrl.Target.DeckList != null && RoomBase.ConnectController.OppoCtrl.Target.DeckList != null
                && RoomDeckSlots(false).Count(s => s.DeckData != null) == RoomBase.ConnectController.SelectDeckCount && RoomDeckSlots(true).Count(s => s.DeckData != null) == RoomBase.ConnectController.SelectDeckCount,
                () => Console.WriteLine("the watched room's decks: the owner's " + RoomDecksText(RoomDeckSlots(false).Select(s => s.DeckData)) + "; the guest's " + RoomDecksText(RoomDeckSlots(true).Select(s => s.DeckData))));
            Add("the watched battle's decks", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle && Battle is NetworkWatchBattleMgr
                && Battle.SBattleLoad != null && Battle.SBattleLoad.isLoadEnd,
                () => Console.WriteLine("watching battle " + RoomBase.ConnectController.TotalBattleNum + " of the room: the owner plays class " + GameMgr.GetIns().GetNetworkUserInfoData().GetSelfClassId()
                    + ", the guest class " + GameMgr.GetIns().GetNetworkUserInfoData().GetOpponentClassId()));
        }

        /// <summary>The watcher back in the room: each side's wins (the classes it won with), as the room's past results give them.</summary>
        private void RoomWatchedWins()
        {
            Add("the watched room's wins", () => RoomBase.GetInstance() is RoomMultiDeckUI && RoomBase.ConnectController.OwnCtrl.Target.MultiDeckWinClassList != null && RoomBase.ConnectController.OppoCtrl.Target.MultiDeckWinClassList != null
                && RoomBase.ConnectController.OwnCtrl.Target.MultiDeckWinClassCount + RoomBase.ConnectController.OppoCtrl.Target.MultiDeckWinClassCount > 0,
                () => Console.WriteLine("the watched room's wins: the owner's classes " + string.Join(", ", RoomBase.ConnectController.OwnCtrl.Target.MultiDeckWinClassList)
                    + " : the guest's " + string.Join(", ", RoomBase.ConnectController.OppoCtrl.Target.MultiDeckWinClassList) + "; decks still shown: "
                    + RoomDeckSlots(false).Count(s => s.DeckData != null) + " : " + RoomDeckSlots(true).Count(s => s.DeckData != null)));
        }
    }
}
