using System.IO;
using System.Linq;
using UnityEngine;
using Wizard.UIFriend;
using Xunit;
using Zenvalor;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// A deck shared to a friend from the friends' dialog the deck's share opens: the friends
    /// listed, a friend's row, the deck's code and the message typed both sent and kept by the
    /// server, the dialog closed; another share before the interval asks to wait.
    /// </summary>
    public sealed class DeckShareTests
    {
        private const string DECK = "2#code#My deck";

        [Fact]
        public void TheDeckAndTheMessageGoToTheFriendChosen()
        {
            using (var game = new GameAtMyPage())
            {
                GameServer.User friend = game.Session.Server.Users.SignUp("friend", u => u.Name = "Friend");
                game.Session.Server.Users.Update(friend, f => f.Friends.Add(game.User.ViewerId));
                game.Session.Server.Users.Update(game.User, u => u.Friends.Add(friend.ViewerId));
                UIManager ui = UIManager.GetInstance();
                // a while into the game: a share's interval since none was sent has passed
                game.Settle(() => Time.realtimeSinceStartup > 5f);

                // as the deck's detail opens it for the friend's channel
                NtHandleFriendDialog handle = Object.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<NtHandleFriendDialog>(Friend.HANDLEFRIEND_PREFAB_PATH));
                DialogBase friends = ui.CreateDialogClose();
                friends.SetObj(handle.gameObject);
                handle.Init();
                handle.SetShareCardInfoString(DECK);
                NtHandleFriendColum row = null;
                game.Settle(() => (row = handle.GetComponentsInChildren<NtHandleFriendColum>().FirstOrDefault(r => PrefabBuilder.Get<UILabel>(r, "FriendName").text == "Friend")) != null);
                // the friends' dialog of a share again, its list shown before the share is sent: no
                // answer of the server is waited for in the interval
                NtHandleFriendDialog next = Object.Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<NtHandleFriendDialog>(Friend.HANDLEFRIEND_PREFAB_PATH));
                DialogBase again = ui.CreateDialogClose();
                again.SetObj(next.gameObject);
                next.Init();
                NtHandleFriendColum nextRow = null;
                game.Settle(() => (nextRow = next.GetComponentsInChildren<NtHandleFriendColum>().FirstOrDefault(r => PrefabBuilder.Get<UILabel>(r, "FriendName").text == "Friend")) != null);

                UICamera.Notify(row.ButtonObject.gameObject, "OnClick", null);
                DialogBase share = null;
                game.Settle(() => (share = ui.NowOpenDialog) != null && share.GetComponentInChildren<NtShareCardToFriendDialog>() != null);
                PrefabBuilder.Get<UIInput>(share.GetComponentInChildren<NtShareCardToFriendDialog>(), "inpInput").value = "Try it";
                UICamera.Notify(share.Btn1GameObject, "OnClick", null);
                // at once as the deck's send is answered, again: the player is asked to wait
                game.RunUntil(() => ui.NowOpenDialog.GetTitleLabelStr() == "Nt_Friend_053");
                UICamera.Notify(nextRow.ButtonObject.gameObject, "OnClick", null);
                Assert.Equal("Nt_Friend_059", ui.NowOpenDialog.GetTitleLabelStr());
                game.Settle(() => !friends);

                Assert.Equal(new[] { "3 " + DECK, "1 Try it" }, friend.FriendMessages.OrderByDescending(m => m.Type).Select(m => m.Type + " " + m.Text));
                Assert.All(friend.FriendMessages, m => Assert.Equal(game.User.ViewerId, m.From));
                ui.dialogAllClear();
            }
        }

        [Fact]
        public void ADecksSharedPictureCarriesTheDecksQrCode()
        {
            using (var game = new GameAtMyPage())
            {
                bool isReady = false;
                CardMaster.InitializeCardMaster(Wizard.Data.Load.data.CardMasterUpdateInfo, () => isReady = true);
                game.RunUntil(() => isReady);
                // as the deck's detail gives them to its share: class, deck type and cards
                int[] cards = { 100011010, 100011010, 100011020 };
                string path = null;
                string code = QRCodeMgr.GenerateCodeByParams(QRCodeMgr.QRType.DeckEdit, (ok, file) => path = ok ? file : "", new object[] { 1, 1, cards });
                Assert.EndsWith("AADE" + NtDeckLongCode.ConvToLongCode(1, 1, cards), code);
                Assert.True(File.Exists(path));
            }
        }
    }
}
