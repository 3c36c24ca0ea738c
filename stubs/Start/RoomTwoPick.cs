// The start's way to take two in a room: two clients of one server meet in a room of the take-two
// rule, each drafts its deck there (a class of three, then pairs of cards until the deck is whole),
// both get ready and the room's battle is played with the drafted decks; back in the room, both
// leave it.
using System;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// Take two in a room between two clients of one server: the first (no ROOM_ID) taps the
        /// battle page's room creation and its take-two battle, and the rule dialog's create (the
        /// take-two rule as offered, one battle), printing the room's id; the second, given the id
        /// in ROOM_ID, enters it as in room-match. Each, the opponent in the room, taps the room's
        /// draft button, the first class offered and its decide, the left pair of each pick until
        /// the deck is whole, and is back in the room with the drafted deck chosen; each taps the
        /// ready button, the room's battle is played to its result and leads back to the room.
        /// Then the guest leaves, the owner is told and leaves too; both back to my page.
        /// </summary>
        private void RoomTwoPick(Player player, TwoPickFormat format = TwoPickFormat.Normal, Action drafted = null)
        {
            // ROOM_ID: the room the second client enters (the first client prints it)
            string roomId = Environment.GetEnvironmentVariable("ROOM_ID");
            bool owner = string.IsNullOrEmpty(roomId);
            if (owner)
            {
                RoomCreateTwoPick(player, format);
            }
            else
            {
                RoomJoin(player, roomId);
            }
            RoomTwoPickDraft(player);
            drafted?.Invoke();
            RoomReady(player);
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle,
                () => Console.WriteLine("the battle's deck: class " + GameMgr.GetIns().GetDataMgr()._roomTwoPickDeckData.GetDeckClassID() + ", "
                    + GameMgr.GetIns().GetDataMgr()._roomTwoPickDeckData.GetCardIdList().Count + " cards"));
            RoomBattlePlay();
            RoomBase room = null;
            Add("the room again", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("the room again: " + RoomSide(room, "_roomSingleDeckDisplayPlayer") + ", the drafted deck "
                    + (RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null ? "kept" : "gone") + "; the draft-again button "
                    + (PrefabBuilder.Get<GameObject>(room, "_twoPickDeckReCreate").activeInHierarchy ? "shown" : "hidden")));
            RoomEnd(player, owner);
        }

        /// <summary>The battle page's room creation of take two: its create button, the take-two battle, the rule dialog's create; the room shown with its id.</summary>
        private void RoomCreateTwoPick(Player player, TwoPickFormat format = TwoPickFormat.Normal)
        {
            MyPageItemBattle page = null;
            Add("tap on the room match", () => (page = MyPageMenu.Instance.BattleMenu as MyPageItemBattle) != null && IsAt(UIManager.ViewScene.MyPage)
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(page, "_cardMove").IsCardMoving,
                () => player.Tap(page, "_roomMatchButton"));
            Add("tap on the room's create button", () => Shows(PrefabBuilder.Get<UIButton>(page, "_roomCreateButton")) && PrefabBuilder.Get<UIButton>(page, "_roomCreateButton").isEnabled,
                () => player.Tap(page, "_roomCreateButton"));
            Add("tap on the room's take-two battle", () => Shows(PrefabBuilder.Get<UIButton>(page, "_roomCreate2PickBattleButton")),
                () => player.Tap(page, "_roomCreate2PickBattleButton"));
            if (format == TwoPickFormat.Chaos)
            {
                RoomRulesChaos(player);
            }
            RoomRuleSelectDialog rules = null;
            Add("the room's rules: create", () => (rules = RoomRulesDialog()) != null,
                () =>
                {
                    Console.WriteLine("the room's rules: " + PrefabBuilder.Get<UILabel>(rules, "_twoPickLabel").text + ", " + PrefabBuilder.Get<UILabel>(rules, "_normalRuleLabel").text);
                    player.Tap(UIManager.GetInstance().NowOpenDialog.transform.Find("ButtonBase/Button1"));
                });
            RoomBase room = null;
            Add("the room shows", () => IsAt(UIManager.ViewScene.Room) && (room = RoomBase.GetInstance()) != null && room.IsInitializeDone && UIManager.GetInstance().NowOpenDialog == null,
                () => Console.WriteLine("room id: " + room.m_labelRoomID.text + "; battle type " + RoomBase.ConnectController.BattleParameterInstance.BattleType + ", rule "
                    + RoomBase.ConnectController.BattleParameterInstance.Rule + ", take two's " + RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat
                    + "; " + RoomSide(room, "_roomSingleDeckDisplayPlayer") + "; opponent: " + (room.IsExistOppo ? RoomSide(room, "_roomSingleDeckDisplayEnemy") : "awaited")));
        }

        /// <summary>
        /// The room's draft: its button once the opponent is in the room, the first class offered
        /// and its decide, the left pair of each of take two's picks until the deck is whole; back
        /// in the room with the drafted deck chosen.
        /// </summary>
        private void RoomTwoPickDraft(Player player)
        {
            GameObject create = null;
            Add("tap on the room's draft button", () => IsAt(UIManager.ViewScene.Room) && RoomBase.GetInstance() is RoomTwoPickUI && RoomBase.GetInstance().IsInitializeDone
                && RoomBase.GetInstance().IsExistOppo && UIManager.GetInstance().NowOpenDialog == null
                && (create = PrefabBuilder.Get<GameObject>(RoomBase.GetInstance(), "_twoPickDeckCreate")).activeInHierarchy && create.GetComponent<Collider>().enabled,
                () => player.Tap(create.transform));
            TwoPickClassSelectView classes = null;
            Add("the draft's classes: tap on the first", () => (classes = ShownClasses()) != null && classes.ClassObjs[0].GetComponent<UIPanel>().alpha >= 1f
                && !UIManager.GetInstance().IsLocked() && !Cute.Toolbox.NetworkManager.isConnect,
                () =>
                {
                    Console.WriteLine("the draft's classes: " + string.Join(", ", Data.RoomTwoPickInfo.candidateClassIds));
                    player.Tap(classes.ClassObjs[0].transform);
                });
            Add("the draft: tap on the class's decide", () => Shows(classes.ChoiceBaseObject) && !UIManager.GetInstance().IsLocked(),
                () => player.Tap(classes.DecideButton));
            for (int i = 1; i <= TwoPickUI.MAX_PICK_NUM; i++)
            {
                int pick = i;
                TwoPickCardSelectView cards = null;
                Func<UIButton> left = () => cards.SelectBtnObjs[0].buttons[0];
                Add(pick == 1 || pick == TwoPickUI.MAX_PICK_NUM ? "the draft: pick " + pick + " of " + TwoPickUI.MAX_PICK_NUM + ": tap on the left pair" : null,
                    () => (cards = ShownCards()) != null && Data.RoomTwoPickInfo.deckData.cardIds.Length == 2 * (pick - 1)
                    && Shows(left()) && !UIManager.GetInstance().IsLocked() && !Cute.Toolbox.NetworkManager.isConnect,
                    () => player.Tap(left()));
            }
            Add("the draft done: the room", () => IsAt(UIManager.ViewScene.Room) && UIManager.GetInstance().NowOpenDialog == null && ShownCards() == null
                && RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null && ((RoomSingleDeckUIBase)RoomBase.GetInstance()).RoomBasePanel.gameObject.activeInHierarchy,
                () =>
                {
                    DeckData deck = RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck;
                    Console.WriteLine("the room's drafted deck: " + deck.GetDeckName() + " (class " + deck.GetDeckClassID() + "), " + deck.GetCardIdList().Count
                        + " cards; the opponent's cards picked " + RoomBase.ConnectController.OppoCtrl.Target.DeckCreateNumber);
                });
        }

        /// <summary>The room's draft's class choice, when it shows.</summary>
        private static TwoPickClassSelectView ShownClasses()
        {
            RoomClassSelect select = UnityEngine.Object.FindObjectOfType<RoomClassSelect>();
            return select != null && select.gameObject.activeInHierarchy ? select.GetComponent<TwoPickClassSelectView>() : null;
        }

        /// <summary>The room's draft's card picks, when they show.</summary>
        private static TwoPickCardSelectView ShownCards()
        {
            RoomCardSelect select = UnityEngine.Object.FindObjectOfType<RoomCardSelect>();
            return select != null && select.gameObject.activeInHierarchy ? select.GetComponent<TwoPickCardSelectView>() : null;
        }
    }
}
