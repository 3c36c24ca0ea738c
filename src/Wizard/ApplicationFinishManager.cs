/*
 * Decides whether the application may quit, and shows the confirmation and Escape-key menu dialogs
 * that lead to quitting. WantsToQuit returns true to let a quit proceed and false to hold it, and
 * while holding it opens a confirmation dialog whose confirm button kills the process. The static
 * _canQuit flag is set by ApplicationQuit or by that button, and it makes the next WantsToQuit
 * call end the process at once. HandleEscapeDialog relies on GetKeyDown, so it reacts only when
 * called in the frame of the press. _quitDialog and _keyOpenMenuDialog remember which dialogs are
 * up, so repeated requests don't stack them.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Cute;

namespace Wizard
{
    public class ApplicationFinishManager
    {

        /// <summary>
        /// The open quit confirmation, cleared by its OnClose callback; it is used to refuse a
        /// second dialog while one is showing.
        /// </summary>
        private DialogBase _quitDialog = null;
        private DialogBase _keyOpenMenuDialog = null;
        public DialogBase QuitDialog { get { return _quitDialog; } }

        /// <summary>
        /// Static, so it is shared by all instances; once true, WantsToQuit stops asking and kills
        /// the process.
        /// </summary>
        static private bool _canQuit;
        static public bool CanQuit { get { return _canQuit; } }

        private const int QUIT_DIALOG_SORTING_ORDER = 3; // ダイアログのSortingOrder（UIManagerでも設定されるが確実にするため）

        static public void ApplicationQuit()
        {
            // Set before Application.Quit so that a WantsToQuit call that follows takes its first
            // branch instead of opening the confirmation.
            _canQuit = true;
            Application.Quit();
        }

        /// <summary>
        /// ゲーム終了用のハンドラ
        /// </summary>
        /// <returns> ゲームを終了する場合はtrue</returns>
        public bool WantsToQuit()
        {

            //既に終了可能になっていたら終了
            if (_canQuit)
            {
                // Ends the process directly rather than letting the normal quit sequence continue.
                Process.GetCurrentProcess().Kill();
                return true;
            }

            //ソフトリセットしていたら終了可能
            if (SoftwareResetBase.IsSoftwareReset())
            {
                // After a software reset, quitting is allowed without a dialog.
                return true;
            }

            var scene = UIManager.GetInstance().GetCurrentScene();

            //カード演出中は終了できない
            if ((scene == UIManager.ViewScene.Gacha && GachaUI.GetInstance() != null && GachaUI.GetInstance().IsDuringPackOpen) ||
                scene == UIManager.ViewScene.SealedCardPackOpen)
            {
                // Holds the quit without any dialog while a gacha pack is opening or the sealed
                // pack opening scene is current.
                return false;
            }

            /////いろいろ確認しつつダイアログを出して終了確認する/////

            //すでに終了確認ダイアログが表示されていないか（明示的にCloseしてしまうと、閉じた後に新しい確認を作ってしまいダイアログが積み重なる、ので、閉じたいのは遷移して消えるはずのダイアログのみ、今いるシーンで表示されることがあるダイアログではcloseを呼ばない）
            if (_quitDialog != null)
            {
                // A visible dialog means the user is already being asked, so no second one is
                // made; an inactive leftover is closed below and replaced.
                if (_quitDialog.gameObject.activeInHierarchy && _quitDialog.isActiveAndEnabled)
                    return false;

                //otherだけど確認ダイアログを開いたまま戻るでCloseが必要
                _quitDialog.CloseSoon();

            }


            var dialog = UIManager.GetInstance().CreateDialogClose(true);
            var systemText = Data.SystemText;
            string text = systemText != null ? systemText.Get("Dia_close_001_Title") : null;

            //nullの場合は終了する
            if (dialog == null || systemText == null || String.IsNullOrEmpty(text))
            {
                // If the dialog, the system text or the title text is missing, the quit is allowed
                // rather than held with no way to confirm it.
                return true;
            }
            BattleManagerBase mgr = BattleManagerBase.GetIns();
            if (mgr != null)
            {
                // During battle, a pause followed by a resume is queued as an instant effect in
                // the battle's sequential effect queue.
                mgr.VfxMgr.RegisterSequentialVfx(Battle.View.Vfx.InstantVfx.Create(() =>
                {
                    mgr.Pause();
                    mgr.Resume();
                }));
            }
            //////ボタンを押したときの動作/////

            _quitDialog = dialog;

            //OtherMenuBaseから来た場合はplayerBuffPanelが上にあるので前面に出す
            dialog.SetPanelDepth(7000);
            dialog.SetPanelSortingOrder(QUIT_DIALOG_SORTING_ORDER);

            //ダイアログ内容
            dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
            dialog.SetTitleLabel(systemText.Get("Dia_close_001_Title"));
            dialog.SetText(systemText.Get("System_0036"), false);
            //ゲーム終了
            dialog.SetButtonText(systemText.Get("Dia_close_001_Button"));
            dialog.onPushButton1 = () =>
            {
                // Marks quitting as allowed, closes and clears Toolbox.mute if it is set, then
                // kills the process.
                _canQuit = true;
                if (Toolbox.mute != null)
                {
                    Toolbox.mute.Close();
                    Toolbox.mute = null;
                }
                Process.GetCurrentProcess().Kill();
            };
            dialog.OnClose = () =>
            {
                // Clearing the reference lets the next quit request build a new dialog.
                _quitDialog = null;
            };
            // False keeps the application running until the user confirms with the red button.
            return false;
        }

        public bool IsQuitDialog()
        {
            // True only while the confirmation exists and is active and enabled in the hierarchy.
            return _quitDialog != null && _quitDialog.gameObject.activeInHierarchy && _quitDialog.isActiveAndEnabled;
        }

        public void HandleEscapeDialog()
        {
            //チュートリアル中かどうか
            bool isTutoriaMode = Data.Load != null && Data.Load.data != null && Data.Load.data._userTutorial.tutorial_step == 100;

            UIManager uiMgr = UIManager.GetInstance();
            var currentScene = uiMgr.GetCurrentScene();

            // Acts only on the frame Escape is pressed, outside the battle, splash, title, login
            // bonus and None scenes, with no loading screen or fade, tutorial_step equal to 100
            // (false when load data is null), the back key enabled and no mouse input.
            if ((Input.GetKeyDown(KeyCode.Escape) && currentScene != UIManager.ViewScene.Battle && currentScene != UIManager.ViewScene.None && currentScene != UIManager.ViewScene.Splash && currentScene != UIManager.ViewScene.Title && currentScene != UIManager.ViewScene.LoginBonus && !uiMgr.isOpenLoading() && !uiMgr.isFading()) & isTutoriaMode && GameMgr.GetIns().GetInputMgr().isBackKeyEnable && !GameMgr.GetIns().GetInputMgr().IsAnyMouse())
            {
                if (!uiMgr.isOpenDialog())
                {
                    // With no dialog open, builds the menu from EscapeDialogPrefab; button 0 leads
                    // to settings and button 1 quits.
                    DialogBase dialog = uiMgr.CreateDialogClose(true);
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
                    GameObject contents = NGUITools.AddChild(dialog.gameObject, dialog.EscapeDialogPrefab);
                    dialog.SetObj(contents);
                    var table = contents.GetComponent<NguiObjs>();
                    table.buttons[0].onClick.Add(new EventDelegate(() =>
                    {
                        // OnClose is assigned before Close, so the settings dialog opens only
                        // after the menu has closed.
                        dialog.OnClose = () =>
                        {
                            //設定ボタンのみ特別なので.ひとまず設定-なし-つけとく
                            Wizard.Dialog.Setting.SettingBase.CreateDialog(Wizard.Dialog.Setting.SettingBase.Type.NORMAL, "OtherTop_0003");
                        };
                        dialog.Close();
                        _keyOpenMenuDialog = null;
                    }));
                    table.buttons[1].onClick.Add(new EventDelegate(() =>
                    {
                        // Calls Application.Quit directly rather than through ApplicationQuit, so
                        // _canQuit stays false.
                        dialog.OnClose = Application.Quit;
                        dialog.Close();
                        _keyOpenMenuDialog = null;
                    }));

                    var systemText = Data.SystemText;
                    //メニューを表示する時のテキストは「かえる」なので、「メニューを開く」に語弊があるとおもい
                    //メニュー
                    dialog.SetTitleLabel(systemText.Get("System_0037"));
                    _keyOpenMenuDialog = dialog;
                }
                else if(_keyOpenMenuDialog != null)
                {
                    // While any dialog is open, Escape closes the remembered menu, if one is
                    // recorded, without choosing an option.
                    _keyOpenMenuDialog.CloseWithoutSelect();
                    _keyOpenMenuDialog = null;
                }
            }
        }
    }
}
