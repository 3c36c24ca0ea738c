// The start's way to a room of another rule: two clients of one server meet in a room of several
// decks a player (best of three), each registers the decks the rule asks for, and the room's
// battles are played, each with a deck that has not won yet, until one player has won with all of
// its decks; then both leave the room.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;
using BattleRule = Wizard.RoomMatch.RoomConnectController.BattleRule;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The most battles a room of the rule can take: one fewer than twice the decks each plays.</summary>
        private static int RoomRulesMostBattles(BattleRule rule)
        {
            return 2 * RoomConnectController.RuleBattleDeckCount(rule) - 1;
        }

        /// <summary>
        /// A room of the best-of-three rule between two clients of one server: the first (no
        /// ROOM_ID) taps the battle page's room creation and the normal battle, in the rule dialog
        /// the rule's button, best of three on its drum and its decide button, and creates the
        /// room, printing its id; the second, given the id in ROOM_ID, enters it as in room-match.
        /// Each taps its first deck slot, chooses in the deck list as many decks as the rule asks
        /// for (of classes of their own) and confirms them, and, the opponent in the room, taps
        /// the deck set button; the opponent's decks shown, each taps a deck slot whose deck has
        /// not won and the ready button; the battle is played to its result and back in the room
        /// the past results the server keeps are shown on each side, the next battle following
        /// until one side has won with each of its decks. Then the guest leaves, the owner is told
        /// and leaves too; both back to my page.
        /// </summary>
        private void RoomRules(Player player)
        {
            const BattleRule rule = BattleRule.Bo3;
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
            RoomRulesBattle(this, player, 1, RoomRulesMostBattles(rule));
            RoomEnd(player, owner);
        }

        /// <summary>The battle page's room creation with the rule dialog's rule changed on its drum to the one given; the room shown with its id.</summary>
        private void RoomCreateOfRule(Player player, BattleRule rule)
        {
            MyPageItemBattle page = null;
            Add("tap on the room match", () => (page = MyPageMenu.Instance.BattleMenu as MyPageItemBattle) != null && IsAt(UIManager.ViewScene.MyPage)
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(page, "_cardMove").IsCardMoving,
                () => player.Tap(page, "_roomMatchButton"));
            Add("tap on the room's create button", () => Shows(PrefabBuilder.Get<UIButton>(page, "_roomCreateButton")) && PrefabBuilder.Get<UIButton>(page, "_roomCreateButton").isEnabled,
                () => player.Tap(page, "_roomCreateButton"));
            Add("tap on the room's normal battle", () => Shows(PrefabBuilder.Get<UIButton>(page, "_roomCreateNormalBattleButton")),
                () => player.Tap(page, "_roomCreateNormalBattleButton"));
            RoomRuleSelectDialog rules = null;
            Add("the room's rules: tap on the rule's button", () => (rules = RoomRulesDialog()) != null,
                () => player.Tap(rules, "_normalRuleChangeButton"));
            // the rule as the drum names it (the game's text, there once the game has booted)
            string wanted = null;
            DialogBase drum = null;
            Transform row = null;
            Add("the rule's drum: tap on " + rule, () => (wanted = RoomRuleSetting.GetWinTypeString(rule)) != null && (drum = UIManager.GetInstance().NowOpenDialog) != null && drum.GetNowScene() == DialogBase.DialogScene.WAIT
                && drum.GetComponentInChildren<DrumrollDialog>() != null
                && (row = drum.GetComponentInChildren<DrumrollDialog>().GetComponentsInChildren<UILabel>().Where(l => l.text == wanted).Select(l => l.transform).FirstOrDefault()) != null,
                () => player.Tap(row));
            Add("the rule's drum: decide", () => drum.GetComponentInChildren<DrumrollDialog>().CurrentIndex == row.GetSiblingIndex(),
                () => player.Tap(drum.transform.Find("ButtonBase/Button1")));
            Add("the room's rules: create", () => (rules = RoomRulesDialog()) != null && PrefabBuilder.Get<UILabel>(rules, "_normalRuleLabel").text == wanted,
                () => player.Tap(UIManager.GetInstance().NowOpenDialog.transform.Find("ButtonBase/Button1")));
            RoomBase room = null;
            Add("the room shows", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("room id: " + room.m_labelRoomID.text + "; rule " + RoomBase.ConnectController.BattleParameterInstance.Rule + " ("
                    + RoomBase.ConnectController.SelectDeckCount + " decks a player); " + RoomSide(room, "_roomSingleDeckDisplayPlayer")
                    + "; opponent: " + (room.IsExistOppo ? RoomSide(room, "_roomSingleDeckDisplayEnemy") : "awaited")));
        }

        /// <summary>The room's rule dialog once it waits for a tap, or null.</summary>
        private static RoomRuleSelectDialog RoomRulesDialog()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog.GetComponentInChildren<RoomRuleSelectDialog>() : null;
        }

        /// <summary>The deck slots of a side of the room of several decks, with a ban or not (the player's, or the opponent's).</summary>
        private static List<RoomDeckDisplay> RoomDeckSlots(bool isEnemy)
        {
            RoomMultiDeckPlayerDisplayBase display = PrefabBuilder.Get<RoomMultiDeckPlayerDisplayBase>(RoomBase.GetInstance(), isEnemy ? "_enemyDisplay" : "_playerDisplay");
            return PrefabBuilder.Get<List<RoomDeckDisplay>>(display, "_deckButtonList");
        }

        private static string RoomDecksText(IEnumerable<DeckData> decks)
        {
            return string.Join(", ", decks.Select(d => d == null ? "none" : (string.IsNullOrEmpty(d.GetDeckName()) ? "deck " + d.GetDeckID() : d.GetDeckName()) + " (class " + d.GetDeckClassID() + ")"));
        }

        /// <summary>The rematch button of a room of several decks (with a ban, or not).</summary>
        private static GameObject RoomRematchButton(RoomBase room)
        {
            return room is RoomMultiDeckBanUI ? PrefabBuilder.Get<UIButton>(room, "_reMatchButton").gameObject : PrefabBuilder.Get<GameObject>(room, "_rematchButton");
        }

        /// <summary>
        /// The decks the rule asks for: the first deck slot tapped, which opens the deck list; a
        /// deck that may be played, of a class not yet chosen, tapped once for each (the last
        /// one's confirmation is answered); then the decks set (RoomDecksSet).
        /// </summary>
        private void RoomDecksRegister(Player player)
        {
            Add("tap on the room's first deck slot", () => IsAt(UIManager.ViewScene.Room) && (RoomBase.GetInstance() is RoomMultiDeckUI || RoomBase.GetInstance() is RoomMultiDeckBanUI) && RoomBase.GetInstance().IsInitializeDone
                && UIManager.GetInstance().NowOpenDialog == null && RoomDeckSlots(false).Count > 0,
                () => player.Tap(RoomDeckSlots(false)[0], "_deckSelectButton"));
            List<DeckData> chosen = new List<DeckData>();
            Wizard.DeckListMenuUI decks = null;
            UIButton next = null;
            Func<UIButton> nextDeck = () =>
            {
                foreach (KeyValuePair<UIButton, DeckData> frame in PrefabBuilder.Get<List<KeyValuePair<UIButton, DeckData>>>(decks, "_frames"))
                {
                    if (frame.Key != null && frame.Key.isEnabled && frame.Key.gameObject.activeInHierarchy && frame.Value != null && frame.Value.IsUsable()
                        && !chosen.Any(d => d.GetDeckClassID() == frame.Value.GetDeckClassID()))
                    {
                        return frame.Key;
                    }
                }
                return null;
            };
            int count = 0;
            Add(null, () => RoomBase.ConnectController != null, () => count = RoomBase.ConnectController.SelectDeckCount);
            for (int i = 0; i < RoomConnectController.RuleSelectDeckCount(BattleRule.Bo5Ban); i++)
            {
                int index = i;
                Add(null, () => index >= count || (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && (next = nextDeck()) != null,
                    () =>
                    {
                        if (index >= count)
                        {
                            return;
                        }
                        DeckData deck = PrefabBuilder.Get<List<KeyValuePair<UIButton, DeckData>>>(decks, "_frames").First(f => f.Key == next).Value;
                        chosen.Add(deck);
                        Console.WriteLine("[" + Time.time.ToString("0.0") + " s] the deck list: tap on " + deck.GetDeckName() + " (class " + deck.GetDeckClassID() + ")");
                        player.Tap(next);
                    });
            }
            Add("the room's decks chosen", () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null && RoomBase.ConnectController.OwnCtrl.Target.DeckList != null,
                () => Console.WriteLine("the room's decks: " + RoomDecksText(RoomBase.ConnectController.OwnCtrl.Target.DeckList)));
            RoomDecksSet(player);
        }

        /// <summary>Once the opponent is in the room, the deck set button; then the opponent's decks (once both have set theirs).</summary>
        private void RoomDecksSet(Player player)
        {
            UIButton set = null;
            Add("tap on the deck set button", () => RoomBase.GetInstance().IsExistOppo && (set = PrefabBuilder.Get<UIButton>(RoomBase.GetInstance(), "_deckSetButton")).gameObject.activeInHierarchy
                && set.GetComponent<Collider>().enabled && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(set));
            Add("the opponent's decks", () => RoomBase.ConnectController.OwnCtrl.Target.IsDeckListSendFinish && RoomBase.ConnectController.OppoCtrl.Target.DeckList != null,
                () => Console.WriteLine("the opponent's decks: " + RoomDecksText(RoomBase.ConnectController.OppoCtrl.Target.DeckList)));
        }

        /// <summary>
        /// The room's battle of the number given: a deck slot whose deck has not won tapped, the
        /// ready button, the battle played; back in the room, each side's wins as the server's
        /// past results give them; while no side has won with each of its decks, the next battle,
        /// its steps put next in the way that runs.
        /// </summary>
        private void RoomRulesBattle(Route running, Player player, int number, int most)
        {
            RoomDeckDisplay slot = null;
            Add("battle " + number + ": tap on a deck that has not won", () => IsAt(UIManager.ViewScene.Room) && RoomBase.GetInstance().IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null
                && PrefabBuilder.Get<UISprite>(RoomBase.GetInstance(), "m_btnReady").gameObject.activeInHierarchy
                && (slot = RoomDeckSlots(false).FirstOrDefault(s => s.DeckData != null && s.BattleDeckSelectEnable)) != null,
                () => player.Tap(slot, "_selectedDeckButton"));
            Add("the deck of the battle", () => RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null,
                () => Console.WriteLine("battle " + number + "'s deck: " + RoomDecksText(new[] { RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck })));
            RoomReady(player);
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            RoomBattlePlay();
            RoomBase room = null;
            Add("the room again", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null
                && RoomBase.ConnectController.OwnCtrl.Target.GetMultiDeckHistoryCount(RoomBase.ConnectController.OppoCtrl.Target.ViewerId) >= number,
                () =>
                {
                    RoomConnectController connect = RoomBase.ConnectController;
                    Wizard.RoomMatch.Player own = connect.OwnCtrl.Target;
                    Wizard.RoomMatch.Player oppo = connect.OppoCtrl.Target;
                    Console.WriteLine("the room again: the past battles " + own.GetMultiDeckHistoryCount(oppo.ViewerId) + "; won with the classes "
                        + string.Join(", ", own.MultiDeckWinClassList) + " : the opponent's " + string.Join(", ", oppo.MultiDeckWinClassList));
                    bool over = own.IsMultiDeckWinner(connect) || oppo.IsMultiDeckWinner(connect);
                    if (over)
                    {
                        Console.WriteLine("the room's rule is decided: " + (own.IsMultiDeckWinner(connect) ? "won" : "lost") + "; the rematch button "
                            + (RoomRematchButton(room).activeInHierarchy ? "shown" : "hidden"));
                    }
                    else if (number < most)
                    {
                        // the next battle's steps come next
                        Route next = new Route();
                        next.RoomRulesBattle(running, player, number + 1, most);
                        running.m_Steps.InsertRange(running.m_Next, next.m_Steps);
                    }
                });
        }
    }
}
