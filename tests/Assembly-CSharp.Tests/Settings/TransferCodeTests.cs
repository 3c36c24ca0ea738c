/*
 * Issues a transfer code through the data link dialogs against the server session. The code's
 * button opens a notice, its first button opens the password setting, and Send fills both password
 * fields and submits. The server's user shows whether a password was kept. The static
 * IsSetTransitionPassword flag outlives the session, so it is cleared in finally.
 */
using System;
using UnityEngine;
using Wizard.Dialog.DataLink;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Settings
{
    /// <summary>
    /// The data link's transfer code issued through its dialogs: a password without capitals and
    /// digits refused by the game, one with them sent and kept by the server, the code's
    /// confirmation showing the player's id.
    /// </summary>
    public sealed class TransferCodeTests
    {
        [Fact]
        public void AWeakPasswordIsRefusedAndAStrongOneIssuesTheCode()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    DialogBase page = UIManager.GetInstance().AccountTransferHelper.CreateAccountTransferDialog(AccountBase.DisplayType.OTHER, AccountBase.TransitionOriginalScreen.OTHER);
                    // The account dialog is created directly rather than through a button, so the
                    // test waits until it is idle before tapping.
                    game.Settle(() => page.GetNowScene() == DialogBase.DialogScene.WAIT);
                    DialogBase notice = TapForDialog(game, page.InsideObject.GetComponent<AccountBase>().ButtonGetCode.buttons[0].gameObject);
                    Assert.Equal("Account_0101", notice.GetTitleLabelStr());
                    DialogBase setting = TapForDialog(game, notice.Btn1GameObject);
                    PasswordSetting password = setting.GetComponentInChildren<PasswordSetting>();
                    UICamera.Notify(PrefabBuilder.Get<UIToggle>(password._acceptToggle, "_toggle").gameObject, "OnClick", null);

                    DialogBase refused = Send(game, setting, password, "abcdefgh");
                    // The refusal is read from the dialog's DetailMsg label, and the server's
                    // password staying empty shows nothing was kept.
                    Assert.Equal("Account_0107", refused.transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text);
                    Assert.Equal("", game.User.TransitionPassword);
                    // Closing the refusal returns to the setting dialog, so the second password is
                    // sent from the same dialog.
                    refused.Close();

                    DialogBase issued = Send(game, setting, password, "Abcd1234");
                    NguiObjs confirm = Array.Find(issued.GetComponentsInChildren<NguiObjs>(), o => o.name.StartsWith("PasswordConfirm"));
                    // The id is grouped by thousands with spaces: 1234567 becomes 1,234,567 and
                    // then 1 234 567 where the culture groups with commas.
                    Assert.Contains(game.User.ViewerId.ToString("#,0").Replace(",", " "), confirm.labels[2].text);
                    // The server keeps the MD5 that Cryptographer makes of the password, not the
                    // typed text.
                    Assert.Equal(Cryptographer.MakeMd5("Abcd1234"), game.User.TransitionPassword);
                    Assert.True(Cute.GameStartCheckTask.IsSetTransitionPassword);
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    Cute.GameStartCheckTask.IsSetTransitionPassword = false;
                }
            }
        }

        /// <summary>The password typed twice and sent; the dialog that answers.</summary>
        private static DialogBase Send(GameAtMyPage game, DialogBase setting, PasswordSetting password, string text)
        {
            // Typing the same text in both fields ensures a mismatch is never the reason for a
            // refusal.
            password._firstInput.value = text;
            password._secondInput.value = text;
            return TapForDialog(game, setting.Btn1GameObject);
        }

        /// <summary>Taps the button and waits for a new dialog waiting for input.</summary>
        private static DialogBase TapForDialog(GameAtMyPage game, GameObject target)
        {
            UIManager ui = UIManager.GetInstance();
            DialogBase before = ui.NowOpenDialog;
            UICamera.Notify(target, "OnClick", null);
            game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog != before && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
            return ui.NowOpenDialog;
        }
    }
}
