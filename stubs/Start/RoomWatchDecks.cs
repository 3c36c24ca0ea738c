// The start's ways to a room of several decks, or of take two, watched: two clients of one server
// meet in a room of best of three (or of take two) whose friends may watch it, register their decks
// (or draft them) and play its first battle, while a third watches the room (the decks each
// registered, or the owner's draft and the guest's progress) and its battle to its result.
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

        /// <summary>
        /// Take two in a room watched, between three clients of one server: the first (no ROOM_ID)
        /// makes a room of take two (the battle page's take-two battle) whose rule dialog's
        /// friends' watch toggle is on, and prints its id; the second, given the id in ROOM_ID,
        /// enters it. Each drafts its deck as in room-twopick; the guest waits a while, both get
        /// ready and the room's battle is played to its result and back in the room; the guest
        /// waits a while again and leaves, the owner is told and leaves too. The third (ROOM_ID and
        /// WATCH=1) enters the room as its watcher: the owner's draft as the watch tells it (the
        /// classes offered, the class taken, the cards picked until the deck is whole) and the
        /// guest's cards picked; the watched battle with the class each side plays, to its result,
        /// and back in the room the owner's drafted deck (told after the battle); the players'
        /// leaving, and my page.
        /// </summary>
        private void RoomWatchTwoPick(Player player)
        {
            string roomId = Environment.GetEnvironmentVariable("ROOM_ID");
            if (Environment.GetEnvironmentVariable("WATCH") == "1")
            {
                RoomIdEntered(player, roomId, "watch", "_roomWatchButton");
                RoomWatched(player, UIManager.ViewScene.MyPage, r => r.RoomWatchedDraft(), r => r.RoomWatchedDraftedDeck());
                return;
            }
            bool owner = string.IsNullOrEmpty(roomId);
            if (owner)
            {
                RoomCreateWatched(player, null, "_roomCreate2PickBattleButton");
            }
            else
            {
                RoomJoin(player, roomId);
            }
            RoomTwoPickDraft(player);
            if (!owner)
            {
                RoomWatchWait();
            }
            RoomReady(player);
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            RoomBattlePlay();
            Add("the room again", () => IsAt(UIManager.ViewScene.Room) && RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null);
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

        /// <summary>The watcher: the owner's draft as the watch tells it, to its whole deck, and the guest's cards picked; then the watched battle's classes.</summary>
        private void RoomWatchedDraft()
        {
            PlayerControllerForWatching own = null;
            Add("the owner's draft watched: the classes offered", () => RoomBase.GetInstance() is RoomTwoPickUI && (own = RoomBase.ConnectController.OwnCtrl as PlayerControllerForWatching) != null
                && own.TwoPickData.CandidateClassIds != null,
                () => Console.WriteLine("the owner's draft watched: the classes offered " + string.Join(", ", own.TwoPickData.CandidateClassIds)));
            Add("the owner's draft watched: its deck whole", () => own.TwoPickData.Deck != null && own.TwoPickData.Deck.cardIds.Length == 2 * TwoPickUI.MAX_PICK_NUM,
                () => Console.WriteLine("the owner's draft watched: class " + own.TwoPickData.SelectedClassId + " taken, " + own.TwoPickData.Deck.cardIds.Length + " cards picked, "
                    + Enumerable.Range(0, TwoPickUI.MAX_PICK_NUM).Count(t => own.GetTwoPickSelectSide(t) == TwoPickCardSelectBase.PICK_SIDE.LEFT) + " of the picks the left pair"));
            Add("the guest's draft watched", () => RoomBase.ConnectController.OppoCtrl.Target.DeckCreateNumber == 2 * TwoPickUI.MAX_PICK_NUM,
                () => Console.WriteLine("the guest's draft watched: " + RoomBase.ConnectController.OppoCtrl.Target.DeckCreateNumber + " cards picked"));
            Add("the watched battle's decks", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle && Battle is NetworkWatchBattleMgr
                && Battle.SBattleLoad != null && Battle.SBattleLoad.isLoadEnd,
                () => Console.WriteLine("watching the room's battle: the owner plays class " + GameMgr.GetIns().GetNetworkUserInfoData().GetSelfClassId()
                    + ", the guest class " + GameMgr.GetIns().GetNetworkUserInfoData().GetOpponentClassId()));
        }

        /// <summary>The watcher back in the room: the owner's drafted deck, as the owner tells its watchers after the battle.</summary>
        private void RoomWatchedDraftedDeck()
        {
            Add("the owner's drafted deck watched", () => RoomBase.GetInstance() is RoomTwoPickUI && RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null,
                () => Console.WriteLine("the owner's drafted deck watched: class " + RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck.GetDeckClassID() + ", "
                    + RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck.GetCardIdList().Count + " cards"));
        }
    }
}
