/*
 * Instantiates the other page's buttons from the my page prefab and taps them through UICamera
 * while a GameAtMyPage session runs. Tap sends the click, then lets the game settle until a dialog
 * is open and waiting for input, and each test inspects that dialog. The tests cover the sound
 * setting kept in PlayerPrefs, the item history's empty list, a refused serial code and the data
 * link's move to the transfer page. Each test clears all dialogs before the game is disposed.
 */
using UnityEngine;
using Wizard.Dialog.Setting;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// The other page's buttons, tapped as my page shows them: the settings keep a change, the
    /// item history lists what the server answers, a serial code gets the server's answer, and
    /// the data link goes on to its page.
    /// </summary>
    public sealed class OtherButtonsTests
    {
        /// <summary>The other page's buttons, as my page's other page holds them.</summary>
        private static MyPageOtherButtons Buttons()
        {
            // Reads the private _pagePrefabOther field of the MyPageMenu on the loaded my page
            // prefab, then instantiates a copy so the prefab itself is left as it is.
            GameObject otherPage = PrefabBuilder.Get<GameObject>(
                Resources.Load<GameObject>(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.MyPage).GetComponent<MyPageMenu>(), "_pagePrefabOther");
            // Passing true also searches inactive children of the copy.
            return Object.Instantiate(otherPage).GetComponentInChildren<MyPageOtherButtons>(true);
        }

        private static DialogBase Tap(GameAtMyPage game, MyPageOtherButtons buttons, string button)
        {
            UIManager ui = UIManager.GetInstance();
            // The button is read from its private field, and its GameObject receives OnClick as
            // NGUI delivers a tap.
            UICamera.Notify(PrefabBuilder.Get<UIButton>(buttons, button).gameObject, "OnClick", null);
            // Waiting for the WAIT scene, and not just for an open dialog, keeps callers from
            // touching a dialog that is still opening.
            game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
            return ui.NowOpenDialog;
        }

        [Fact]
        public void TheSettingsSoundTurnedOffIsKeptWhenTheyOpenAgain()
        {
            // The mute preference is saved first and restored in the finally, with the sound
            // manager muted to match, so the test leaves the setting as it found it.
            bool mute = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE);
            using (var game = new GameAtMyPage())
            {
                try
                {
                    PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SOUND_MUTE, false);
                    MyPageOtherButtons buttons = Buttons();
                    DialogBase dialog = Tap(game, buttons, "_btnSetting");
                    ItemToggle sound = (ItemToggle)dialog.GetComponentInChildren<SettingBase>().FindItem(SettingBase.ID.SOUND);
                    // With mute off, the sound toggle reads true.
                    Assert.True(sound.GetValue());
                    // The click writes mute = true to PlayerPrefs at once, before any dialog is
                    // closed.
                    UICamera.Notify(PrefabBuilder.Get<UIToggle>(sound, "_toggle").gameObject, "OnClick", null);
                    Assert.True(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE));
                    UIManager.GetInstance().dialogAllClear();

                    // The reopened settings read the stored preference, so the toggle now shows
                    // false.
                    dialog = Tap(game, buttons, "_btnSetting");
                    sound = (ItemToggle)dialog.GetComponentInChildren<SettingBase>().FindItem(SettingBase.ID.SOUND);
                    Assert.False(sound.GetValue());
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SOUND_MUTE, mute);
                    GameMgr.GetIns().GetSoundMgr().AllMute(mute);
                }
            }
        }

        [Fact]
        public void TheItemHistoryShowsTheServersEmptyListWithItsEmptyLabel()
        {
            using (var game = new GameAtMyPage())
            {
                DialogBase dialog = Tap(game, Buttons(), "_btnItemsHistory");
                Assert.Equal("Mail_0050", dialog.GetTitleLabelStr());
                DialogRewardScroll scroll = dialog.GetComponentInChildren<DialogRewardScroll>();
                // The server gives no histories, so the scroll shows its empty label.
                Assert.Empty(Wizard.Data.ItemAcquireHistoryInfo.Histories);
                Assert.True(PrefabBuilder.Get<UILabel>(scroll, "_emptyLabel").gameObject.activeSelf);
                UIManager.GetInstance().dialogAllClear();
            }
        }

        [Fact]
        public void ASerialCodeTheServerDoesNotKnowIsRefusedWithTheGamesText()
        {
            using (var game = new GameAtMyPage())
            {
                DialogBase input = Tap(game, Buttons(), "_btnCodeInput");
                // A code the server has no entry for.
                input.GetComponentInChildren<UIInput>().value = "abc123";
                // The input dialog's Button1 sends the code.
                UICamera.Notify(input.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                UIManager ui = UIManager.GetInstance();
                // The refusal opens a second dialog, and requiring it to differ from the input
                // dialog keeps the wait from ending on the input that is still open.
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog != input && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
                Assert.Equal("Nt_Serialcode_006", ui.NowOpenDialog.GetTitleLabelStr());
                // Texts collects the dialog's label texts, among which the refusal's text key must
                // appear.
                Assert.Contains("Nt_Serialcode_008", GameAtMyPage.Texts(ui.NowOpenDialog));
                ui.dialogAllClear();
            }
        }

        [Fact]
        public void TheDataLinkGoesOnFromItsNoticeToThePageOfTransferWays()
        {
            using (var game = new GameAtMyPage())
            {
                DialogBase notice = Tap(game, Buttons(), "_btnData");
                Assert.Contains("Account_0098", GameAtMyPage.Texts(notice));
                UICamera.Notify(notice.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                UIManager ui = UIManager.GetInstance();
                // The link opens a second dialog, so the wait skips the notice that is still open.
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog != notice && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
                AccountBase page = ui.NowOpenDialog.GetComponentInChildren<AccountBase>();
                Assert.Equal("Account_0001", ui.NowOpenDialog.GetTitleLabelStr());
                Assert.Equal("Account_0094", page.BtnTransferCode.labels[0].text);
                // Google's link button is hidden on this page.
                Assert.False(page.BtnGoogle.gameObject.activeSelf);
                ui.dialogAllClear();
            }
        }
    }
}
