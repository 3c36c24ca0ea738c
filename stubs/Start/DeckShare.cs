// The start's way of a deck shared to a friend: two clients of one server; the first, its server
// opening the card share to friends, makes a friend of the second and shares a deck it built from
// its detail's share button to that friend, with a message.
using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.DeckCardEdit;
using Wizard.UIFriend;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The environment variable giving the second client the first one's viewer id.</summary>
        private const string FRIEND_ID = "FRIEND_ID";

        /// <summary>
        /// Two clients of one server. The first (no FRIEND_ID), its server stand-in opening the card
        /// share to friends, prints its id, accepts the friend request that comes, builds and saves
        /// a deck; the deck's detail, its share button, the share's channels, the friend's: the
        /// friends listed, the friend's row tapped, a message typed and sent with the deck; the
        /// sending told, the detail closed, back to my page. The second, given the id, asks the
        /// first to be friends. Both end on my page.
        /// </summary>
        private void DeckShare(Player player)
        {
            string friend = Environment.GetEnvironmentVariable(FRIEND_ID);
            if (friend != null)
            {
                AskFriend(player, friend);
                Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
                return;
            }
            GameServer.Apis.FriendCardShareOpen = true;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () => Console.WriteLine("friend id: " + PlayerStaticData.UserViewerID));
            AcceptFriendRequest(player);
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_deckButton", UIManager.ViewScene.NtDeckPage, false);
            NewDeckFromClass(player);
            BuildDeck(player);
            int deckId = 0;
            SaveDeck(player, () => deckId = DeckCardEditUI.CurrentDeckId);
            UIButton frame = null;
            Add("tap on the deck", () => (frame = DeckFrame(deck => deck.GetDeckID() == deckId)) != null, () => player.Tap(frame));
            NtDeckDetailDialog detail = null;
            DialogBase detailDialog = null;
            Add("tap on the detail's share", () => (detailDialog = WaitingDialog()) != null && (detail = detailDialog.GetComponentInChildren<NtDeckDetailDialog>()) != null
                && PrefabBuilder.Get<UIButton>(detail, "_deckShareButton").gameObject.activeInHierarchy,
                () => player.Tap(detail, "_deckShareButton"));
            Zenvalor.NtRankingShareDialog channels = null;
            Add("the share's channels: tap on the friend's", () => DialogTitled("NtShare_001") != null && (channels = DialogTitled("NtShare_001").GetComponentInChildren<Zenvalor.NtRankingShareDialog>()) != null, () =>
            {
                Console.WriteLine("the share's channels: " + string.Join(", ", channels.GetComponentsInChildren<UIButton>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.name)));
                player.Tap(channels, "mBtnShareToFriend");
            });
            NtHandleFriendColum row = null;
            Add("tap on the friend to share to", () => WaitingDialog() != null && (row = WaitingDialog().GetComponentsInChildren<NtHandleFriendColum>().FirstOrDefault(r => Text(r, "FriendName") != "")) != null
                && !UIManager.GetInstance().LoadingViewManager.IsEnableInSceneCenterObj(), () =>
            {
                Console.WriteLine("dialog \"" + WaitingDialog().GetTitleLabelStr() + "\": " + string.Join(", ", WaitingDialog().GetComponentsInChildren<NtHandleFriendColum>().Select(r => Text(r, "FriendName")).Where(n => n != "")));
                player.Tap(row.ButtonObject);
            });
            NtShareCardToFriendDialog share = null;
            Add("type a message and send the deck", () => WaitingDialog() != null && (share = WaitingDialog().GetComponentInChildren<NtShareCardToFriendDialog>()) != null, () =>
            {
                Type(PrefabBuilder.Get<UIInput>(share, "inpInput"), "My new deck");
                Console.WriteLine("dialog \"" + WaitingDialog().GetTitleLabelStr() + "\": to " + Text(share, "FriendName") + ", \"" + share.GetInputString() + "\"");
                player.Tap(WaitingDialog().transform.Find("ButtonBase/Button1"));
            });
            DialogBase sent = null;
            Add("the deck sent: OK", () => (sent = WaitingDialog()) != null && sent.GetTitleLabelStr() == Data.SystemText.Get("Nt_Friend_053"), () =>
            {
                Console.WriteLine("dialog \"" + sent.GetTitleLabelStr() + "\": " + Text(sent));
                player.Tap(sent.transform.Find("ButtonBase/Button1"));
            });
            Add("the detail closed", () => WaitingDialog() == detailDialog && Cute.Toolbox.NetworkManager != null && !Cute.Toolbox.NetworkManager.isConnect, () =>
            {
                Console.WriteLine("messages to the friend: " + string.Join(", ", Data.Load.data._chatMessages.Select(m => m.msgType + " \"" + m.message + "\"")));
                player.Tap(detailDialog, "CloseButton");
            });
            Add(null, () => IsAt(UIManager.ViewScene.NtDeckPage) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }
    }
}
