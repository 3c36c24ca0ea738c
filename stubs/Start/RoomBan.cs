// The start's way to a room of several decks with a ban: two clients of one server meet in a room of
// best of three with a ban, each registers three decks and bans one of the other's, the room's battles
// are played with the decks left until one player has won with two; then both ask for a rematch, which
// begins the room's results anew, register and ban again and play the rematch's first battle; both
// leave the room.
using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;
using BattleRule = Wizard.RoomMatch.RoomConnectController.BattleRule;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// A room of best of three with a ban between two clients of one server: the first (no
        /// ROOM_ID) makes the room as room-rules does with the rule's drum on best of three with a
        /// ban (best of five with a ban is the same path with one deck more) and prints its id;
        /// the second, given the id in ROOM_ID, enters it. Each registers three decks as room-rules
        /// does and sets them; the opponent's decks shown, each taps one of them, the ban button and
        /// the confirmation's OK; both bans decided, its own banned deck is marked and not offered.
        /// The battles are played as room-rules plays them, with the decks left, until one side has
        /// won with two. Then the owner taps the rematch button and the guest, told, taps its own;
        /// the room's results begin anew, each sets its decks again, bans again, and the rematch's
        /// first battle is played, after which the room's past battles are that one alone. Then the
        /// guest leaves, the owner is told and leaves too; both back to my page.
        /// </summary>
        private void RoomBan(Player player)
        {
            const BattleRule rule = BattleRule.Bo3Ban;
            // ROOM_ID: the room the second client enters (the first client prints it)
            string roomId = Environment.GetEnvironmentVariable("ROOM_ID");
            bool owner = string.IsNullOrEmpty(roomId);
            if (owner)
            {
                RoomCreateOfRule(player, rule);
            }
            else
            {
                RoomJoin(player, roomId);
            }
            RoomDecksRegister(player);
            RoomBanDeck(player, "");
            RoomRulesBattle(this, player, 1, RoomRulesMostBattles(rule));
            RoomRematch(player);
            RoomDecksSet(player);
            RoomBanDeck(player, "the rematch: ");
            RoomRulesBattle(this, player, 1, 1);
            RoomEnd(player, owner);
        }

        /// <summary>
        /// The ban: the opponent's last deck slot tapped (its frame moves there), the ban button
        /// and the confirmation's OK; once the opponent's ban is in too, the decks each banned, and
        /// the player's own slots, the banned one marked and not offered for a battle.
        /// </summary>
        private void RoomBanDeck(Player player, string prefix)
        {
            RoomDeckDisplay slot = null;
            Add(prefix + "tap on the opponent's last deck", () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null
                && PrefabBuilder.Get<UIButton>(RoomBase.GetInstance(), "_banButton").gameObject.activeInHierarchy && (slot = RoomDeckSlots(true).LastOrDefault()) != null && slot.DeckData != null,
                () => player.Tap(slot, "_selectedDeckButton"));
            UIButton ban = null;
            Add(prefix + "tap on the ban button", () => slot.IsSelectFrameVisible && (ban = PrefabBuilder.Get<UIButton>(RoomBase.GetInstance(), "_banButton")).GetComponent<Collider>().enabled,
                () => player.Tap(ban));
            DialogBase confirm = null;
            Add(prefix + "the ban's confirmation: OK", () => (confirm = UIManager.GetInstance().NowOpenDialog) != null && confirm.GetNowScene() == DialogBase.DialogScene.WAIT
                && confirm.GetComponentInChildren<RoomMultiDeckBanConfirmDialog>() != null,
                () => player.Tap(confirm.transform.Find("ButtonBase/Button1")));
            Add(prefix + "the bans", () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null
                && RoomBase.ConnectController.OppoCtrl.Target.BanDeckStatus == Wizard.RoomMatch.Player.eBanDeckStatus.DecideBoth
                && RoomBase.ConnectController.OwnCtrl.Target.BanDeck != null,
                () =>
                {
                    Wizard.RoomMatch.Player own = RoomBase.ConnectController.OwnCtrl.Target;
                    Wizard.RoomMatch.Player oppo = RoomBase.ConnectController.OppoCtrl.Target;
                    Console.WriteLine(prefix + "banned the opponent's " + RoomDecksText(new[] { oppo.BanDeck }) + "; the opponent banned " + RoomDecksText(new[] { own.BanDeck })
                        + "; own slots: " + string.Join(", ", RoomDeckSlots(false).Select(s => RoomDecksText(new[] { s.DeckData })
                            + (PrefabBuilder.Get<GameObject>(s, "_deckBanRoot").activeSelf ? " banned" : "") + (s.BattleDeckSelectEnable ? " offered" : " not offered"))));
                });
        }

        /// <summary>
        /// The rematch: the rematch button once it may be tapped (the owner's first, the guest's
        /// once the owner's is in); both in, the room's results and the opponent's decks and ban
        /// are gone and the deck set button is back.
        /// </summary>
        private void RoomRematch(Player player)
        {
            GameObject rematch = null;
            Add("tap on the rematch button", () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null
                && (rematch = RoomRematchButton(RoomBase.GetInstance())).activeInHierarchy && rematch.GetComponent<Collider>().enabled,
                () => player.Tap(rematch.transform));
            Add("the rematch", () => PrefabBuilder.Get<UIButton>(RoomBase.GetInstance(), "_deckSetButton").gameObject.activeInHierarchy
                && !RoomBase.ConnectController.OwnCtrl.Target.IsDeckListSendFinish && RoomBase.ConnectController.OppoCtrl.Target.DeckList == null,
                () =>
                {
                    Wizard.RoomMatch.Player own = RoomBase.ConnectController.OwnCtrl.Target;
                    Wizard.RoomMatch.Player oppo = RoomBase.ConnectController.OppoCtrl.Target;
                    Console.WriteLine("the rematch: the past battles " + own.GetMultiDeckHistoryCount(oppo.ViewerId) + ", wins " + own.MultiDeckWinClassCount + " : " + oppo.MultiDeckWinClassCount
                        + "; own decks kept: " + RoomDecksText(own.DeckList) + "; bans " + (own.BanDeck == null && oppo.BanDeck == null ? "cleared" : "kept"));
                });
        }
    }
}
