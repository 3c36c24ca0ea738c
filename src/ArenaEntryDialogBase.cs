/*
 * Drives the entry cost dialog. Start asks the subclass to fill its text ids and sprite name
 * through Init, reads the costs from GetEntryData, and writes holdings and costs into the labels
 * held by the sibling ArenaEntryDialogData. Ticket and rupy buttons are greyed out up front when
 * the cost exceeds what the player holds, while the crystal button checks regulation and shortage
 * only when pressed. Each usable button opens a confirmation dialog whose first button calls
 * Entry, and records in _payType which currency that confirmation was for. ParentDialog must be
 * assigned before any click, since every handler reads it.
 */
using System;
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using static Cute.ResourcesManager;
using Wizard;

public abstract class ArenaEntryDialogBase : MonoBehaviour
{
    private const int           CHECK_DIALOG_DEPTH  = 10;    // 確認ダイアログのパネルの深度
    private ArenaEntryDataBase  _entryData;                  // エントリーダイアログデータ
    private ArenaEntryDialogData _dialogData;
    protected Se.TYPE           _entryButtonSe = Se.TYPE.SYS_BTN_DECIDE_TRANS;    // 購入ボタン成功時の再生するサウンドID
    protected ArenaData.eARENA_PAY  _payType;               // 支払先のタイプ

    protected string        _mainTextId;                    // Main Text GetID
    protected string        _ticketHaveTitleId          = "Arena_0037";
    protected string        _ticketHaveUnitId           = "Common_0117";
    protected string        _ticketButtonTitleId        = "Arena_0004";
    protected string        _ticketSpriteName;                    // チケットの名前
    protected string        _ticketButtonSubTitleId     = "Arena_0038";
    protected string        _arenaNameTextId;                     // アリーナ名

    protected abstract void Init();
    protected abstract int GetTicketNum();                  // チケット所持数取得

    public DialogBase ParentDialog
    {
        get; set;
    }

    protected abstract ArenaEntryDataBase GetEntryData();   // エントリーデータの取得

    /// <summary>
    /// 開始処理
    /// </summary>
    private void Start()
    {
        // Init must come first because the id and sprite fields it sets are read a few lines
        // below; the default ticket ids apply when a subclass leaves them alone.
        Init();

        _entryData = GetEntryData();
        _dialogData = GetComponent<ArenaEntryDialogData>();

        var systemText = Data.SystemText;
        _dialogData._mainText.text = systemText.Get(_mainTextId);
        _dialogData._ticketHaveTitle.text = systemText.Get(_ticketHaveTitleId);
        // GetTicketNum is asked again for the disable check and again on click, so each reads the
        // count current at that moment.
        _dialogData._ticketHaveNum.text = GetTicketNum().ToString();
        _dialogData._ticketHaveUnit.text = systemText.Get(_ticketHaveUnitId);
        _dialogData._ticketButtonTitle.text = systemText.Get(_ticketButtonTitleId);
        _dialogData._ticketButtonSubTitle.text = systemText.Get(_ticketButtonSubTitleId);
        _dialogData._ticketButtonUseNum.text = _entryData.ticketCost.ToString();
        _dialogData._rupyHaveTitle.text = systemText.Get("Shop_0065");
        _dialogData._rupyHaveNum.text = PlayerStaticData.UserRupyCount.ToString();
        _dialogData._rupyHaveUnit.text = systemText.Get("Common_0120");
        _dialogData._rupyButtonTitle.text = systemText.Get("Arena_0036");
        _dialogData._rupyButtonSubTitle.text = systemText.Get("Shop_0062");
        _dialogData._rupyButtonUseNum.text = _entryData.rupyCost.ToString();
        _dialogData._crystalHaveTitle.text = systemText.Get("Shop_0064");
        _dialogData._crystalHaveNum.text = PlayerStaticData.UserCrystalCount.ToString();
        _dialogData._crystalHaveUnit.text = systemText.Get("Common_0116");
        _dialogData._crystalButtonTitle.text = systemText.Get("Arena_0023");
        _dialogData._crystalButtonSubTitle.text = systemText.Get("Shop_0061");
        _dialogData._crystalButtonUseNum.text = _entryData.crystalCost.ToString();
        _dialogData._ticketSprite.spriteName = _ticketSpriteName;

        // Clicks are ignored unless the parent dialog reports the WAIT scene, so a press during
        // any other scene does nothing.
        _dialogData._ticketButton.onClick.Add(new EventDelegate(delegate() {
            if (ParentDialog.GetNowScene() != DialogBase.DialogScene.WAIT)
                return;
            OnClickTicketEntryButton();
        }));

        _dialogData._rupyButton.onClick.Add(new EventDelegate(delegate() {
            if (ParentDialog.GetNowScene() != DialogBase.DialogScene.WAIT)
                return;
            OnClickRupyEntryButton();
        }));

        // The test is a strict greater-than: cost 1 with 0 tickets disables the button, while cost
        // 1 with 1 ticket keeps it usable. The handler added above is not removed; only the
        // button's enabled state changes.
        if (_entryData.ticketCost > GetTicketNum())
        {
            SetButtonDisable(_dialogData._ticketButton, _dialogData._ticketButtonTitle);
        }

        if (_entryData.rupyCost > PlayerStaticData.UserRupyCount)
        {
            SetButtonDisable(_dialogData._rupyButton, _dialogData._rupyButtonTitle);
        }

        // The crystal button is never disabled here; OnClickCrystalEntryButton decides at press
        // time instead.
        _dialogData._crystalButton.onClick.Add(new EventDelegate(delegate() {
            if (ParentDialog.GetNowScene() != DialogBase.DialogScene.WAIT)
                return;
            OnClickCrystalEntryButton();
        }));
    }

    /// <summary>
    /// ボタンを無効にする
    /// </summary>
    private void SetButtonDisable(UIButton in_Button, UILabel in_Label)
    {
        // Expects a TweenColor on the same object; its duration is set to zero alongside the
        // disabled label colour.
        in_Button.GetComponent<UIButton>().isEnabled = false;
        in_Label.color = LabelDefine.TEXT_COLOR_BUTTON_DISABLE;
        in_Button.GetComponent<TweenColor>().duration = 0;
    }

    /// <summary>
    /// チケット参加ボタンが押された
    /// </summary>
    private void OnClickTicketEntryButton()
    {
        // Builds the ticket confirmation from the buy-dialog prefab with the cost, the count held
        // now, the arena name id and the ticket sprite; its first button routes into Entry.
        int haveNum = GetTicketNum();
        var systemText = Data.SystemText;
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        {
            DialogBase t_dialogBase = UIManager.GetInstance().CreateDialogClose();
            t_dialogBase.SetTitleLabel(systemText.Get("Arena_0005"));
            t_dialogBase.SetPanelDepth(CHECK_DIALOG_DEPTH);
            ArenaBuyDialog t_script = GameObject.Instantiate(_dialogData.BuyDialogObject).GetComponent<ArenaBuyDialog>();
            t_dialogBase.SetObj(t_script.gameObject);

            t_script.SetTicketConfirmDialog(_entryData.ticketCost, haveNum, _arenaNameTextId, _ticketSpriteName);
            t_dialogBase.onPushButton1 = new Action(Entry);

            t_dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            t_dialogBase.SetButtonText(systemText.Get("Dia_Arena_003_Button"));
            t_dialogBase.ClickSe_Btn1 = _entryButtonSe;
            // _payType is set when the confirmation opens, not when it is accepted, so cancelling
            // leaves it set until another button overwrites it.
            _payType = ArenaData.eARENA_PAY.Ticket;
        }
    }

    /// <summary>
    /// クリスタル参加ボタンが押された
    /// </summary>
    private void OnClickCrystalEntryButton()
    {
        // Regulation is checked before the balance, so a regulated player sees the regulation
        // dialog and never reaches the shortage popup or the confirmation.
        if (PlayerStaticData.IsLootBoxRegulation(_entryData.LootBoxType))
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            LootBoxDialogUtility.CreateLootBoxRegulationDialog(_entryData.LootBoxType);
            return;
        }

        if (_entryData.crystalCost > PlayerStaticData.UserCrystalCount)
        {
            // If crystals run short, pressing the popup's first button also closes the entry
            // dialog.
            ShopCommonUtility.CreateCrystalShortagePopup().onPushButton1 += () =>
            {
                ParentDialog.Close();
            };
            return;
        }

        int haveNum = PlayerStaticData.UserCrystalCount;
        var systemText = Data.SystemText;
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        {
            DialogBase t_dialogBase = UIManager.GetInstance().CreateDialogClose();
            t_dialogBase.SetTitleLabel(systemText.Get("Arena_0005"));
            t_dialogBase.SetPanelDepth(CHECK_DIALOG_DEPTH);
            ArenaBuyDialog t_script = GameObject.Instantiate(_dialogData.BuyDialogObject).GetComponent<ArenaBuyDialog>();
            t_dialogBase.SetObj(t_script.gameObject);
            // Unlike the ticket path, no sprite name is passed, and the count shown is the crystal
            // balance read just above.
            t_script.SetClystalConfirmDialog(_entryData.crystalCost, haveNum, _arenaNameTextId);
            t_dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            t_dialogBase.SetButtonText(systemText.Get("Dia_Arena_004_Button"));
            t_dialogBase.ClickSe_Btn1 = _entryButtonSe;
            t_dialogBase.onPushButton1 = new Action(Entry);
            _payType = ArenaData.eARENA_PAY.Crystal;
        }
    }

    /// <summary>
    /// ルッピー参加ボタンが押された
    /// </summary>
    private void OnClickRupyEntryButton()
    {
        // There is no balance check here; the only guard is the disable step in Start, which
        // compares the cost with the balance read at that time.
        int haveNum = PlayerStaticData.UserRupyCount;
        var systemText = Data.SystemText;
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        {
            DialogBase t_dialogBase = UIManager.GetInstance().CreateDialogClose();
            t_dialogBase.SetTitleLabel(systemText.Get("Arena_0005"));
            t_dialogBase.SetPanelDepth(CHECK_DIALOG_DEPTH);
            ArenaBuyDialog t_script = GameObject.Instantiate(_dialogData.BuyDialogObject).GetComponent<ArenaBuyDialog>();
            t_dialogBase.SetObj(t_script.gameObject);
            t_script.SetRupyConfirmDialog(_entryData.rupyCost, haveNum, _arenaNameTextId);
            t_dialogBase.onPushButton1 = new Action(Entry);
            t_dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            t_dialogBase.SetButtonText(systemText.Get("Dia_Arena_005_Button"));
            t_dialogBase.ClickSe_Btn1 = _entryButtonSe;
            _payType = ArenaData.eARENA_PAY.Rupy;
        }
    }

    /// <summary>
    /// アリーナ参加ボタンが押された
    /// </summary>
    protected virtual void Entry()
    {
        // The base action only closes the entry dialog without a selection; overrides can read
        // _payType to know which confirmation led here.
        ParentDialog.CloseWithoutSelect();
    }
}
