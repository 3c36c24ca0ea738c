/*
 * Drives the battle screen's buttons: turn end, the keyword and buff panels, and an in-battle menu
 * from which the retire, settings, quest-mission and performance dialogs open. Start caches the
 * battle manager and player view, and every handler depends on them. Each sub-dialog checks the
 * open flags before it opens and sets its own flag. Its OnClose reopens the battle menu unless the
 * battle has ended or a retire was confirmed. While the menu or a keyword dialog is up, a
 * CanNotTouchCardVfx is registered and then ended on close. HideAllMenu clears the close handlers
 * so that tearing everything down reopens nothing.
 */
using LitJson;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;


namespace Wizard
{
    public class BattleButtonControl : MonoBehaviour
    {
        bool _isBattleMenuOpen;
        public bool IsBattleMenuOpen { get { return _isBattleMenuOpen; } }
        /// <summary>
        /// Set by Retire and cleared by its dialog's OnClose or by HideAllMenu. While it is true,
        /// Retire, Setting, ShowQuestMissionDialog and PerformanceMenu all return without opening
        /// anything.
        /// </summary>
        bool _isRetireMenuOpen;
        public bool IsRetireMenuOpen { get { return _isRetireMenuOpen; } }
        bool _isSettingMenuOpen;
        public bool IsSettingMenuOpen { get { return _isSettingMenuOpen; } }
        /// <summary>
        /// Set only by RetireConfirm and never reset in this class. Once it is true, the menu
        /// button is ignored and closing any sub-dialog no longer reopens the battle menu.
        /// </summary>
        bool IsRetire = false;

        /// <summary>
        /// Filled in Start. If no manager instance exists at that point, this and _battlePlayerView
        /// stay null and the button handlers cannot run.
        /// </summary>
        private BattleManagerBase _battleMgr;
        private Battle.View.IPlayerView _battlePlayerView;

        private BattleMenuMgr _battleMenu;

        /// <summary>リタイアダイアログ</summary>
        private DialogBase _retireDialog;
        public DialogBase RetireMenu { get { return _retireDialog; } }
        /// <summary>設定ダイアログ</summary>
        private DialogBase _settingDialog;
        public DialogBase SettingMenu { get { return _settingDialog; } }
        /// <summary>KW解説ダイアログ</summary>
        private DialogBase _keyWordDialog;
        /// <summary>
        /// Blocker that belongs to the dialog currently held in _keyWordDialog. It is kept so
        /// HideKeyWordDialog can end it directly after it strips that dialog's OnClose.
        /// </summary>
        private CanNotTouchCardVfx _keyWordCanNotTouchVfx;
        /// <summary>
        /// When false, ShowBattleMenu disables the settings button on each menu it builds.
        /// </summary>
        public bool _isBattleMenuOptionsButtonPressable = true;
        /// <summary>クエストミッションダイアログ</summary>
        private DialogBase _questMissionDialog;
        public bool IsQuestMissionOpen { get; private set; }

        /// <summary>
        /// Touch blocker for the battle menu, or null when none is active. Each sub-dialog close
        /// calls ShowBattleMenu again, and the null check there keeps those calls from stacking
        /// blockers.
        /// </summary>
        private CanNotTouchCardVfx _canNotTouchCardVfx;
        private bool _isPerformanceMenuOpen;

        //--------------------------------------------------
        // BattleRoomのSceneに生成される。
        //--------------------------------------------------
        public void Start()
        {
            _battleMgr = BattleManagerBase.GetIns();
            if (_battleMgr != null)
            {
                _battlePlayerView = _battleMgr.BattlePlayer.PlayerBattleView;
            }
        }
        /// <summary>
        /// A touch processor being active takes priority and no turn end is issued. Otherwise the
        /// turn ends at once or a confirmation dialog is shown.
        /// </summary>
        public void OnPressTurnEnd()
        {
            // 優先権エフェクト中
            if (_battleMgr.TouchControl.HasTouchProcessor)
            {
                // Pause followed immediately by Resume is the only response while a touch
                // processor exists, and the method returns before the turn-end check.
                _battleMgr.Pause();
                _battleMgr.Resume();
                return;
            }

            bool confirmTurnEnd = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.CONFIRM_TURN_END);
            // Example: with the confirm preference on and CanPlayerEndTurnImmediately false, the
            // dialog opens. With the preference off, the turn ends immediately whatever the view
            // reports.
            if (_battlePlayerView.CanPlayerEndTurnImmediately || !confirmTurnEnd)
            {
                TurnEndConfirm();
            }
            else
            {
                _battlePlayerView.ShowTurnEndDialog(this.gameObject);
            }

        }
        private void TurnEndConfirm()
        {
            // The VfxBase returned by PlayerTurnEnd(false) is queued as sequential VFX rather than
            // run immediately.
            _battleMgr.VfxMgr.RegisterSequentialVfx<VfxBase>(_battleMgr.OperateMgr.PlayerTurnEnd(false));
        }

        /// <summary>
        /// KeyWordPanelを開閉する
        /// </summary>
        public void OnPressKeyBtn(BattleCardBase card, GameObject labelObject)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // The panel is stored in _keyWordDialog before InitializeKeywordDialog runs, so the
            // identity check there links its blocker to this field.
            _keyWordDialog = _battlePlayerView.CreateKeyPanel(card, labelObject.GetComponent<UILabel>(), CardMaster.BatttleCardMasterId);
            InitializeKeywordDialog(_keyWordDialog);
        }

        /// <summary>
        /// キーワード説明ダイアログの初期化を行う。
        /// </summary>
        /// <param name="dialog">キーワード説明ダイアログ。</param>
        public void InitializeKeywordDialog(DialogBase dialog)
        {
            // A null dialog registers no blocker at all.
            if (dialog != null)
            {
                bool canTouchAtFirst = true;

                // ★ プレイヤーのタッチが可能か、バトル開始時点では不明なため、判定する。
                if (GameMgr.GetIns().IsWatchBattle)
                {
                    // In a watched battle, touch starts allowed only when the network manager is
                    // not at skill-select timing. The cast assumes a NetworkBattleManagerBase
                    // instance.
                    canTouchAtFirst = !(BattleManagerBase.GetIns() as NetworkBattleManagerBase).IsSkillSelectTiming;
                }

                // Each keyword dialog gets its own blocker, and it ends through that dialog's
                // OnClose, or through HideKeyWordDialog when OnClose is cleared.
                CanNotTouchCardVfx canNotTouchVfx = new CanNotTouchCardVfx(canTouchAtFirst);
                BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx<CanNotTouchCardVfx>(canNotTouchVfx);

                // Only the dialog currently stored in _keyWordDialog has its blocker recorded.
                // Other dialogs passed in end their blocker solely through OnClose.
                if (dialog == _keyWordDialog) { _keyWordCanNotTouchVfx = canNotTouchVfx; }
                // The field is cleared only if it still points at this blocker, so closing an
                // older dialog does not drop a newer dialog's blocker.
                dialog.OnClose += () => { canNotTouchVfx.End(); if (_keyWordCanNotTouchVfx == canNotTouchVfx) { _keyWordCanNotTouchVfx = null; } };
            }
        }

        /// <summary>
        /// BuffPanelを開閉する
        /// </summary>
        public void OnPressBuffBtn()
        {
            _battlePlayerView.ShowKeyPanel(2);
        }

        public void KeyPanelCancel()
        {
            _battlePlayerView.HideKeyPanel();
        }
        public void OnPressMenuBtn()
        {
            // Ignored while a menu is already open, after the battle ends, or after a retire, so a
            // double press never builds two menus.
            if (_battlePlayerView.IsMenuOpen || _battleMgr.IsBattleEnd || IsRetire)
            {
                return;
            }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ShowBattleMenu();
        }

        /// <summary>
        /// バトルメニューを表示する。
        /// </summary>
        public void ShowBattleMenu()
        {
            _battleMgr.Pause();
            _battleMgr.Resume();

            // The blocker is created only when none is active. Returning from a sub-dialog calls
            // this method again while the earlier blocker may still exist.
            if (_canNotTouchCardVfx == null)
            {
                bool canTouchAtFirst = true;

                // ★ プレイヤーのタッチが可能か、バトル開始時点では不明なため、判定する。
                if (GameMgr.GetIns().IsWatchBattle)
                {
                    canTouchAtFirst = !(BattleManagerBase.GetIns() as NetworkBattleManagerBase).IsSkillSelectTiming;
                }

                _canNotTouchCardVfx = new CanNotTouchCardVfx(canTouchAtFirst);
                BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx<CanNotTouchCardVfx>(_canNotTouchCardVfx);
            }

            _battlePlayerView.IsMenuOpen = true;
            _battlePlayerView.RearrangeHand();
            // The menu prefab is loaded from Resources and instantiated under this object on every
            // call.
            GameObject menuObject = (GameObject)Instantiate(Resources.Load("Prefab/UI/Menu/BattleMenu"), this.transform);
            menuObject.transform.localScale = Vector3.one;  // 親と縦横比が異なると、UIが伸びるため、初期化する。
            _battleMenu = menuObject.GetComponent<BattleMenuMgr>();
            // The close callback undoes what was set above: it clears IsMenuOpen, ends and drops
            // the menu blocker, and resets touch unless IsMenuCloseEscape is set. It then
            // rearranges the hand and restores the turn-end button on the player's own turn once
            // the turn-start effect has finished.
            _battleMenu.DisplayBattleMenu(Retire, Setting, delegate()
            {
                _battlePlayerView.IsMenuOpen = false;
                if (_canNotTouchCardVfx != null)
                {
                    _canNotTouchCardVfx.End();
                    _canNotTouchCardVfx = null;
                }

                // IsMenuCloseEscape skips the touch reset for a single close and is cleared right
                // after, so the next close resets touch as usual.
                if (!_battlePlayerView.IsMenuCloseEscape)
                {
                    _battlePlayerView.ResetTouchable();
                }
                _battlePlayerView.IsMenuCloseEscape = false;
                _battlePlayerView.RearrangeHand();
                if (_battleMgr.BattlePlayer.IsSelfTurn && !_battleMgr.BattlePlayer.IsTurnStartEffectNotFinished)
                {
                    _battlePlayerView.ForceShowTurnEndButton();
                }
            }, ShowQuestMissionDialog, PerformanceMenu);

            if (!_isBattleMenuOptionsButtonPressable)
            {
                _battleMenu.SetSettingButtonDisable();
            }
            _battlePlayerView.AddPopUpPanel(_battleMenu, Battle.View.BattlePlayerViewBase.BattleDialogItem.Menu);
        }

        /// <summary>
        /// バトルメニューを非表示にする。
        /// </summary>
        /// <param name="isWithoutSE">戻る際に効果音を鳴らさない場合は真。鳴らす場合は偽。</param>
        public void HideBattleMenu(bool isWithoutSE = false)
        {
            // With no menu shown, nothing happens and no sound plays.
            if (_battleMenu != null)
            {
                if (!isWithoutSE)
                {
                    // SE
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
                }
                _battleMenu.Close();
                // Dropping the reference makes a second call a no-op.
                _battleMenu = null;
            }
        }
        public void Retire()
        {
            // クエスト・ミッション表示中は表示しない
            if (_isRetireMenuOpen ||
                _isSettingMenuOpen ||
                IsQuestMissionOpen  ||
                _isPerformanceMenuOpen )
            {
                return;
            }

            _isRetireMenuOpen = true;
            // ダイアログを表示
            var dialog = _battlePlayerView.ShowRetireConfirmPanel();
            // If IsRetire was set while the dialog was open, the menu is not reopened and the
            // retire log is sent with that value.
            dialog.OnClose += () =>
                {
                    if (!_battleMgr.IsBattleEnd && !IsRetire)
                    {
                        ShowBattleMenu();
                    }
                    _isRetireMenuOpen = false;
                    // リタイアする場合は、ここでログを送信
                    if (IsRetire)
                    {
                        NtLogManager.GetInstance().retireBattle(IsRetire);
                    }
                };
            // The dialog gets this gameObject and the name RetireConfirm, which matches the method
            // below.
            dialog.SetReturnMsg(gameObject, "RetireConfirm", "", "", "", "");

            _retireDialog = dialog;
        }

        /// <summary>リタイアダイアログを閉じる。</summary>
        /// <param name="isNotCloseEvent">閉じる際に、OnCloseイベントを実行しない場合は真。する場合は偽。</param>
        public void HideRetireMenu(bool isNotCloseEvent)
        {
            if (_retireDialog != null)
            {
                // Clearing OnClose skips reopening the menu and also leaves _isRetireMenuOpen
                // untouched, so callers such as HideAllMenu reset that flag themselves.
                if (isNotCloseEvent) { _retireDialog.OnClose = null; }
                _retireDialog.Close();
                _retireDialog = null;
            }
        }
        public void RetireConfirm()
        {
            // A retire is refused once either side's class is dead, and IsRetire stays false in
            // that case.
            if (BattleManagerBase.GetIns().BattlePlayer.Class.IsDead || BattleManagerBase.GetIns().BattleEnemy.Class.IsDead)
            {
                // 先にメン死した場合は、キャンセル
                return;
            }

            IsRetire = true;

            // Log data is added only on the player's own turn in a non-watched battle, and only
            // when log info exists.
            if (BattleManagerBase.GetIns().BattlePlayer.IsSelfTurn && !GameMgr.GetIns().IsWatchBattle)
            {
                if (BattleLogUtility.logInfo != null)
                {
                    BattleLogUtility.AddLogData();
                }
            }

            // In a watched battle IsRetire becomes true, but the menu button is left active and
            // PlayRetire is not called.
            if (!GameMgr.GetIns().IsWatchBattle)
            {
                BattleManagerBase.GetIns().MenuButtonObject.SetActive(false);
                BattleManagerBase.GetIns().PlayRetire();
            }
        }


        public void Recording()
        {
        }
        /// <summary>
        /// 設定ダイアログを表示する。
        /// </summary>
        public void Setting()
        {
            // クエスト・ミッション表示中は表示しない
            if (_isRetireMenuOpen ||
                _isSettingMenuOpen ||
                IsQuestMissionOpen  ||
                _isPerformanceMenuOpen )
            {
                return;
            }

            // Same pattern as Retire: set the flag, open the dialog, and have OnClose reopen the
            // menu and clear the flag.
            _isSettingMenuOpen = true;
            DialogBase dialog = _battlePlayerView.CreateBattleSetting();
            dialog.OnClose += () =>
            {
                if (!_battleMgr.IsBattleEnd
                    && !IsRetire)
                {
                    ShowBattleMenu();
                }
                _isSettingMenuOpen = false;
            };
            dialog.SetReturnMsg(gameObject, "", "", "", "", "");
            // Kept so HideSettingMenu can close it. PerformanceMenu stores its dialog in this same
            // field.
            _settingDialog = dialog;
        }
        /// <summary>設定ダイアログを閉じる。</summary>
        /// <param name="isNotCloseEvent">閉じる際に、OnCloseイベントを実行しない場合は真。する場合は偽。</param>
        public void HideSettingMenu(bool isNotCloseEvent)
        {
            if (_settingDialog != null)
            {
                // As in HideRetireMenu, skipping OnClose leaves _isSettingMenuOpen set.
                if (isNotCloseEvent) { _settingDialog.OnClose = null; }
                _settingDialog.Close();
                _settingDialog = null;
            }
        }
        /// <summary>KW解説ダイアログを閉じる。</summary>
        /// <param name="isNotCloseEvent">閉じる際に、OnCloseイベントを実行しない場合は真。する場合は偽。</param>
        public void HideKeyWordDialog(bool isNotCloseEvent)
        {
            if (_keyWordDialog != null)
            {
                // With OnClose stripped, the dialog's own blocker-ending handler never runs, so
                // the blocker is ended here instead.
                if (isNotCloseEvent)
                {
                    _keyWordDialog.OnClose = null;
                    if (_keyWordCanNotTouchVfx != null) { _keyWordCanNotTouchVfx.End(); _keyWordCanNotTouchVfx = null; }
                }
                // _keyWordDialog keeps its reference after Close.
                _keyWordDialog.Close();
            }
        }

        /// <summary>
        /// クエスト・ミッション詳細表示ダイアログの表示
        /// </summary>
        private void ShowQuestMissionDialog()
        {
            // 他ダイアログ表示中は処理しない
            if (_isRetireMenuOpen ||
                _isSettingMenuOpen ||
                IsQuestMissionOpen)
            {
                return;
            }
            // This guard does not check _isPerformanceMenuOpen, unlike the other sub-dialog
            // openers.
            IsQuestMissionOpen = true;

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            // The title text comes from the system text table under the key Quest_0005.
            dialog.SetTitleLabel(Data.SystemText.Get("Quest_0005")); // クエスト・ミッション詳細
            dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            dialog.OnClose += () =>
            {
                if (!_battleMgr.IsBattleEnd && !IsRetire)
                {
                    ShowBattleMenu();
                }
                IsQuestMissionOpen = false;
            };

            // クエスト・ミッション詳細一覧画面
            QuestAllConfirmDialog questDialog = Instantiate(_battleMenu.QuestMissionDialogPrefab).GetComponent<QuestAllConfirmDialog>();
            // The instance above comes from the prefab held by _battleMenu, so this path needs the
            // battle menu to still exist when it is called.
            questDialog.CreateQuestAllConfirmDialog();
            dialog.SetObj(questDialog.gameObject);
            _questMissionDialog = dialog;
        }

        /// <summary>
        /// クエスト・ミッション詳細表示ダイアログを閉じる。
        /// </summary>
        /// <param name="isNotCloseEvent">閉じる際にOnCloseイベントを実行しない場合は真。する場合は偽。</param>
        private void HideQuestMissionDialog(bool isNotCloseEvent)
        {
            if (_questMissionDialog == null)
            {
                return;
            }
            // Without OnClose, IsQuestMissionOpen stays set, and HideAllMenu resets it afterwards.
            if (isNotCloseEvent) { _questMissionDialog.OnClose = null; }
            _questMissionDialog.Close();
            return;
        }




        /// <summary>
        /// 全てのダイアログを閉じる。
        /// </summary>
        /// <param name="isWithoutSE">戻る際に効果音を鳴らさない場合は真。鳴らす場合は偽。</param>
        public void HideAllMenu(bool isWithoutSE = false)
        {
            // The battle menu closes first, honouring isWithoutSE. Every other dialog closes with
            // OnClose cleared so none of them reopens the menu.
            HideBattleMenu(isWithoutSE);
            HideRetireMenu(true);
            HideSettingMenu(true);
            HideKeyWordDialog(true);
            HideQuestMissionDialog(true);
            // The flags are reset by hand because the stripped OnClose handlers that would
            // normally clear them never run.
            _isRetireMenuOpen = false;
            _isSettingMenuOpen = false;
            _isPerformanceMenuOpen = false;
            IsQuestMissionOpen = false;
        }

        public void OnPressMulliganSubmit()
        {
            _battleMgr.MulliganSubmit();
        }

        public void PerformanceMenu()
        {
            if (_isRetireMenuOpen ||
                _isSettingMenuOpen ||
                IsQuestMissionOpen ||
                _isPerformanceMenuOpen)
            {
                return;
            }

            // Same pattern as Setting, but closing this dialog also makes the player view
            // touchable again.
            _isPerformanceMenuOpen = true;
            DialogBase dialog = _battlePlayerView.CreatePerformenceSetting();
            dialog.OnClose += () =>
            {
                if (!_battleMgr.IsBattleEnd
                    && !IsRetire)
                {
                    ShowBattleMenu();
                }
                _isPerformanceMenuOpen = false;
                _battlePlayerView.SetTouchable(true);
            };
            dialog.SetReturnMsg(gameObject, "", "", "", "", "");
            // The dialog is stored in _settingDialog, so HideSettingMenu and HideAllMenu close it
            // through that field.
            _settingDialog = dialog;
        }
    }
}
