/*
 * Drives the arena section of the my page: a row of mode card panels (new mode or 2Pick,
 * colosseum, convention, offline race) and the submenus each one opens. Show resets the convention
 * UI and starts ShowCoroutine, which waits for the my page request and the UI lock, then reads
 * _startMenu. Outside callers set _startMenu and its companion fields through the GoTo* methods
 * before the page is shown. Each branch resets _startMenu to CARD_PANEL, so a plain card panel
 * view is the default on the next Show. Submenus install temporary back-button handlers through
 * SetBackButtonHandler, and each handler restores the handler it replaced once it has run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Cute;
using static Cute.Toolbox;
using Wizard;
using Wizard.RoomMatch;
using Wizard.UI;
using NetworkTask = Cute.NetworkTask;

public class MyPageItemArena : MyPageItem
{
    public const int ARENA_CONFIG_DIALOG_DEPTH = 100;

    /// <summary>
    /// Local card panel positions. With two panels they sit at x = ±203; with three they sit at x =
    /// -367, 0 and 367, and the middle one is raised 20 units. CARD_PANEL_LEFT_POS is where a
    /// chosen panel slides to while its submenu is open.
    /// </summary>
    readonly Vector3 CARD_POS_LEFT = new Vector3(-203f, 0f, 0f);
    readonly Vector3 CARD_POS_RIGHT = new Vector3(203f, 0f, 0f);
    readonly Vector3 CARD_POS_3_LEFT = new Vector3(-367f, 0f, 0f);
    readonly Vector3 CARD_POS_CENTER = new Vector3(0f, 20f, 0f);
    readonly Vector3 CARD_POS_3_RIGHT = new Vector3(367f, 0f, 0f);
    readonly Vector2 CARD_PANEL_LEFT_POS = new Vector2(-328f, 0f);
    List<EventDelegate> _conventionMenuStartBackEvent;
    bool _isSetConventionListMenuBackEvent;
    /// <summary>
    /// Chosen by GoToColosseum. When true, the colosseum branch of ShowCoroutine fetches entry info
    /// from the server first; when false it builds the menu from data already loaded.
    /// </summary>
    private bool _goColosseumStartTask;
    /// <summary>
    /// Menu that the next ShowCoroutine opens. It is read once and then reset to CARD_PANEL in
    /// every non-default branch.
    /// </summary>
    private StartMenu _startMenu;
    /// <summary>
    /// Used only by the CONVENTION start menu: null opens the convention list, and a value opens
    /// that convention's room menu directly.
    /// </summary>
    private ConventionInfo _goConventionInfo;

    /// <summary>
    /// Asset paths loaded for the special colosseum panel. OnDestroy releases them as one group and
    /// clears the list.
    /// </summary>
    public List<string> _colosseumResource = new List<string>();

    [SerializeField]
    UIButton _conventionRoomJoinButton = null;
    [SerializeField]
    UIButton _conventionRoomCreateButton = null;
    [SerializeField]
    UIButton _conventionDeckViewButton = null;
    [SerializeField]
    GameObject _conventionButtonBase = null;

    [SerializeField]
    private MyPageCardPanel _newModeCardPanel = null;
    [SerializeField]
    private MyPageCardPanel _2PickCardPanel = null;
    [SerializeField]
    private MyPageCardPanel _colosseumCardPanel = null;
    [SerializeField]
    private MyPageCardPanel _conventionCardPanel = null;
    [SerializeField]
    private MyPageCardPanel _offlineRaceCardPanel = null;
    [SerializeField]
    private GameObject _conventionBadge = null;

    [SerializeField]
    private UIButton _newModeCardPanelButton;
    [SerializeField]
    private UIButton _2PickCardPanelButton;


    [SerializeField]
    private GameObject _newModeMenuRoot = null;
    [SerializeField]
    private GameObject _2pickRoot = null;
    [SerializeField]
    private GameObject _colosseumRoot = null;
    [SerializeField]
    private GameObject _colosseumEntryRoot = null;
    [SerializeField]
    private GameObject _offlineRaceEntryRoot = null;
    /// <summary>
    /// Makes sure the special colosseum texture path is added and loaded at most once for the
    /// lifetime of this component, even though ShowCoroutine runs on every Show.
    /// </summary>
    bool _specialColosseumResourceLoaded;

    [SerializeField]
    GameObject _conventionModeSelectRoot = null;
    [SerializeField]
    UIButton _officialConventionButton = null;
    [SerializeField] GameObject _conventionSelectGatheringInviteBadge;
    [SerializeField]
    UIButton _gatheringButton = null;

    [SerializeField]
    GameObject _gatheringActionSelectRoot = null;
    [SerializeField]
    UIButton _gatheringCreateButton = null;
    [SerializeField]
    UIButton _gatheringEntryButton = null;
    [SerializeField]
    GameObject _gatheringRunnninRoot = null;
    [SerializeField] GameObject _gatheringRunningBadge;
    [SerializeField]
    UIButton _moveGatheringPageButton = null;
    [SerializeField]
    GameObject _gatheringCreateDialogPrefab = null;
    [SerializeField]
    GameObject _gatheringEntryBadge = null;

    [SerializeField]
    private ArenaConfigDialog _arenaConfigDialog = null;
    [SerializeField]
    UIButton _arenaConfigDialogButton = null;

    [SerializeField]
    private UIButton _challangeHistoryButton = null;

    [SerializeField]
    private GameObject _challangeHistoryDialogPrefab = null;

    [SerializeField] UILabel _conventionCardButtonTitle = null;
    [SerializeField] UILabel _conventionCardButtonSubTitle = null;
    [SerializeField] GameObject _deckEntryLimitRoot = null;
    [SerializeField] UILabel _deckEntryLimitLabel = null;
    [SerializeField] GameObject _gatheringEntryLimitRoot = null;
    [SerializeField] UILabel _gatheringEntryLimitLabel = null;

    [SerializeField] ConventionListUI _conventionListPrefab = null;
    /// <summary>
    /// The only live instance of the convention list prefab. ShowConventionListMenu and the list
    /// back handler destroy it before replacing or leaving it.
    /// </summary>
    ConventionListUI _conventionList;
    /// <summary>
    /// Plates returned by SetMaintenanceVisible are stored here and passed back on the next call
    /// for the same button.
    /// </summary>
    CardPanelMaintenancePlate _gatheringAllMaintenancePlate;
    CardPanelMaintenancePlate _gatheringCreateMaintenancePlate;

    /// <summary>
    /// True for players who joined a convention and for admin watchers. When false, the convention
    /// card panel leads straight to gatherings.
    /// </summary>
    bool IsEnableOfficialConvention => Data.MyPage.data._isJoinConvention || Data.MyPage.data._isAdminWatcher;

    /// <summary>
    /// Records default positions for every root that later slides in, so RestoreDefaultPosition can
    /// put each one back before the next slide-in animation starts.
    /// </summary>
    public override void Initialize(MyPageMenu parent)
    {
        base.Initialize(parent);

        SaveDefaultPosition(_newModeMenuRoot);
        SaveDefaultPosition(_2pickRoot);
        SaveDefaultPosition(_colosseumRoot);
        SaveDefaultPosition(_conventionButtonBase);
        SaveDefaultPosition(_conventionModeSelectRoot);
        SaveDefaultPosition(_gatheringActionSelectRoot);
        SaveDefaultPosition(_gatheringRunnninRoot);
        // Gives the colosseum card panel the free-entry icon owned by the colosseum entry
        // component, so both refer to the same object.
        _colosseumCardPanel.GetComponent<ColosseumCardPanel>().MyPageFreeEntryIcon = _colosseumEntryRoot.GetComponent<ColosseumEntry>()._freeEntryIcon;
        _gatheringEntryLimitRoot.SetActive(false);
    }

    /// <summary>
    /// Hides every convention and gathering submenu and the convention badge right away, before any
    /// waiting. The coroutine decides later which of them to show again.
    /// </summary>
    public override void Show(bool skipCardAnimation = false)
    {
        base.Show(skipCardAnimation);
        if (_conventionList != null)
        {
            _conventionList.gameObject.SetActive(false);
        }
        _conventionCardPanel.gameObject.SetActive(false);
        _conventionModeSelectRoot.gameObject.SetActive(false);
        _gatheringActionSelectRoot.gameObject.SetActive(false);
        _gatheringRunnninRoot.gameObject.SetActive(false);
        _conventionBadge.gameObject.SetActive(false);

        // The coroutine runs on the UIManager rather than on this component, so it is tied to the
        // UIManager's lifetime instead of this GameObject's active state.
        UIManager.GetInstance().StartCoroutine(ShowCoroutine());
    }
    /// <summary>
    /// Hides the submenu roots, then holds the card animation disabled until setup is done. Card
    /// animation is re-enabled only on the last line, after the start-menu branch, badges and
    /// labels are in place.
    /// </summary>
    IEnumerator ShowCoroutine()
    {
        _newModeMenuRoot.SetActive(false);
        _2pickRoot.SetActive(false);
        CardAnimation.enabled = false;
        _colosseumEntryRoot.SetActive(false);
        // The branches below read Data.MyPage and Data.ArenaData, so the loop waits here until the
        // my page request has finished and the UI lock has been released.
        while (!MyPageMenu.IsMyPageRequestEnd)
        {
            yield return null;
        }
        while (UIManager.GetInstance().IsLocked())
        {
            yield return null;
        }

        // Loads the special colosseum panel texture only once, and only while the special mode is
        // active. The load runs synchronously behind a loading indicator, and the texture is
        // attached once the load has finished.
        if (_specialColosseumResourceLoaded == false && Data.ArenaData.ColosseumData.IsSpecialMode == true)
        {
            _specialColosseumResourceLoaded = true;
            _colosseumResource.Add(_colosseumCardPanel.GetResourcePath());
            UIManager.GetInstance().createInSceneCenterLoading();
            yield return Toolbox.ResourcesManager.LoadAssetGroupSync(_colosseumResource, null, true);
            UIManager.GetInstance().closeInSceneCenterLoading();
            _colosseumCardPanel.AttachCardPanelTexture();
        }

        base.Show(false);
        _arenaConfigDialogButton.onClick.Clear();
        _arenaConfigDialogButton.onClick.Add(new EventDelegate(() => OnClickArenaConfigButton()));
        _challangeHistoryButton.onClick.Clear();
        _challangeHistoryButton.onClick.Add(new EventDelegate(() => OnClickChallangeHistoryButton()));
        _challangeHistoryButton.gameObject.SetActive(Data.MyPage.data.IsChallangeMissionEnable);

        // Tags the convention panel with the gathering-wide maintenance type when the player can
        // only reach gatherings through it.
        if (!IsEnableOfficialConvention)
        {
            _conventionCardPanel.MaintenanceType = NetworkDefine.MAINTENANCE_TYPE.GATHERING_ALL;
        }
        // Index 0 is shared by TwoPick and NewMode, so this one slot holds the new-mode panel when
        // it is released and the 2Pick panel otherwise.
        CardPanelList[(int)(eCardPanelIndex.TwoPick)] = (Data.ArenaData.SealedMyPageResponseData.IsReleased == true) ? _newModeCardPanel : _2PickCardPanel;
        _conventionButtonBase.SetActive(false);

        // A copy is kept because every branch resets _startMenu; the check at the end still needs
        // to know whether this pass opened the convention menu.
        var saveStartMenu = _startMenu;

        if (_startMenu == StartMenu.NEW_MODE)
        {
            _startMenu = StartMenu.CARD_PANEL;
            SetCardPanelAnimation();
            ShowNewModeMenu(false);
        }
        else if (_startMenu == StartMenu.TWO_PICK)
        {
            _startMenu = StartMenu.CARD_PANEL;
            SetCardPanelAnimation();
            Show2PickMenu(false);
        }
        else if (_startMenu == StartMenu.COLOSSEUM)
        {
            _startMenu = StartMenu.CARD_PANEL;
            var ta = _colosseumCardPanel.gameObject.GetComponent<UITweenAlpha>();
            if (ta != null)
            {
                ta.End();
            }
            // Both paths end in ColosseumEntryInfoTaskSuccess. The direct call passes Success
            // because no request was made.
            if (_goColosseumStartTask)
            {
                yield return UIManager.GetInstance().StartCoroutine(
                    Toolbox.NetworkManager.Connect(new ColosseumEntryInfoTask(), ColosseumEntryInfoTaskSuccess));
            }
            else
            {
                ColosseumEntryInfoTaskSuccess(NetworkTask.ResultCode.Success);
            }

            SetCardPanelAnimation();
            CardAnimation.SetCardPanelAngle();

            /// 他のパネルを非表示
            for (var i = 0; i < CardPanelList.Length; i++)
            {
                CardPanelList[i].gameObject.SetActive(false);
            }

            // Only the colosseum panel stays visible. It is placed at the left slot with alpha 0,
            // and its effect is turned on after the fade-in completes.
            _colosseumCardPanel.gameObject.SetActive(true);
            _colosseumCardPanel.gameObject.transform.localPosition = new Vector3(CARD_PANEL_LEFT_POS.x, CARD_PANEL_LEFT_POS.y);
            _colosseumCardPanel.GetComponent<UIPanel>().alpha = 0f;
            FadeInObject(_colosseumCardPanel.gameObject.AddMissingComponent<UITweenAlpha>(), () =>
            {
                _colosseumCardPanel.EffectActive = true;
            });
        }
        else if (_startMenu == StartMenu.CONVENTION)
        {
            _startMenu = StartMenu.CARD_PANEL;
            ConventionInfoTask task = new ConventionInfoTask();
            // Runs after the convention info request returns. Labels are updated here only for the
            // list view; the room menu sets its own labels in ShowConventionRoomMenu.
            yield return StartCoroutine(Toolbox.NetworkManager.Connect(task, result =>
            {
                if(_goConventionInfo == null)
                {
                    ShowConventionListMenu(task);
                    UpdateConventionCardPanelLabelOnConventionSelect();
                }
                else
                {
                    ShowConventionRoomMenu(task, _goConventionInfo);
                }
                _conventionCardPanel.gameObject.SetActive(true);
                TweenMoveTo(_conventionCardPanel.gameObject, CARD_PANEL_LEFT_POS.x, CARD_PANEL_LEFT_POS.y);
                this.IsEnableFooterCurrentMenu = true;
                Parent.SetBackButtonEnable();
            }));
        }
        else if (_startMenu == StartMenu.GATHERING)
        {
            _startMenu = StartMenu.CARD_PANEL;
            _conventionCardPanel.gameObject.SetActive(true);
            IsEnableFooterCurrentMenu = true;
            Parent.SetBackButtonEnable();
            // A player already entered in a gathering goes to the running-gathering menu; anyone
            // else gets the create/entry choice.
            if (Data.MyPage.data.GatheringMyPageInfo.IsEntry)
            {
                ShowGatheringActiveMenu();
            }
            else
            {
                ShowGatheringCreateOrEntry();
            }
            CardAnimation.StopMove();
            TweenMoveTo(_conventionCardPanel.gameObject, CARD_PANEL_LEFT_POS.x, CARD_PANEL_LEFT_POS.y);
        }
        else
        {
            // Default view: rebuilds the card panel row and re-attaches the convention panel click
            // that the submenus clear.
            ShowCardPanel();
            _conventionCardPanel.GetComponent<UIButton>().onClick.Clear();
            _conventionCardPanel.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            {
                OnClickConventionCardPanel();
            }));
        }

        ShowGatheringBadge();

        // Cleared on every show. OnClickConvention and the deck view button set it before they
        // leave for the deck scenes.
        Convention.Offline.IsConventionMode = false;
        // Skipped for CONVENTION because that branch already set the labels inside its network
        // callback.
        if (saveStartMenu != StartMenu.CONVENTION)
        {
            UpdateConventionCardPanelLabelOnConventionSelect();
        }
        CardAnimation.enabled = true;
    }
    /// <summary>
    /// Entry point for a tap on the convention card panel. Admin watchers go to the ID input flow,
    /// joined players to the official-or-gathering choice, and everyone else straight to
    /// gatherings.
    /// </summary>
    void OnClickConventionCardPanel()
    {
        // Taps during a card move are dropped so the row cannot be rearranged while it is still
        // moving.
        if (CardAnimation.IsCardMoving)
        {
            return;
        }
        if (Data.MyPage.data._isAdminWatcher)
        {
            OnClickConventionCardPanelForAdmin();
            return;
        }
        Parent.SetDefaultBackButtonHandler();
        this.Parent.SetBackButtonEnable();
        IsEnableFooterCurrentMenu = true;

        // Clearing every panel click here stops a second panel from opening while the other three
        // fade out and the convention panel slides left.
        CardAnimation.OnClicked(_conventionCardPanel.Index, skipCardRotation: true);
        _conventionCardPanel.GetComponent<UIButton>().onClick.Clear();
        AllClickEventClear();
        FadeOutCardPanelAndNonActive(_newModeCardPanel);
        FadeOutCardPanelAndNonActive(_2PickCardPanel);
        FadeOutCardPanelAndNonActive(_colosseumCardPanel);

        TweenMoveTo(_conventionCardPanel.gameObject, CARD_PANEL_LEFT_POS.x, CARD_PANEL_LEFT_POS.y);
        if (Data.MyPage.data._isJoinConvention)
        {
            ShowConventionSelectMenu();
        }
        else
        {
            OnClickGathering(false);
        }
    }
    /// <summary>
    /// Shows the choice between gatherings and official conventions. The select-menu badge lights
    /// up when there is a gathering invite or a matching notification.
    /// </summary>
    void ShowConventionSelectMenu()
    {
        FadeUtility.ShowSoon(_gatheringButton.gameObject);
        FadeUtility.ShowSoon(_officialConventionButton.gameObject);
        RestoreDefaultPosition(_conventionModeSelectRoot);
        AppearAnimationFromRight(_conventionModeSelectRoot);
        this.TopBar.SetTitleLabel(Data.SystemText.Get("MyPage_0024"));
        _conventionSelectGatheringInviteBadge.SetActive(Data.Load.data.IsInviteGathering || Data.MyPage.data.GatheringMyPageInfo.IsMatchingNotification);

        _gatheringButton.onClick.Clear();
        _gatheringButton.onClick.Add(new EventDelegate(() => OnClickGathering(true)));
        _officialConventionButton.onClick.Clear();
        _officialConventionButton.onClick.Add(new EventDelegate(() => OnClickOfficialConvention()));

        // The maintenance plate is drawn one depth above the button label so it covers the label
        // while GATHERING_ALL maintenance is listed.
        bool isMaintenance = Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.GATHERING_ALL);
        _gatheringAllMaintenancePlate = SetMaintenanceVisible(isMaintenance, _gatheringButton, _gatheringAllMaintenancePlate, _gatheringButton.GetComponentInChildren<UILabel>().depth + 1);
        if (_gatheringAllMaintenancePlate != null)
        {
            _gatheringAllMaintenancePlate.NtSetMaintenanceSize(350, ARENA_CONFIG_DIALOG_DEPTH, 32);
        }
    }
    void FadeOutConventionGatheringSelect()
    {
        FadeUtility.FadeOutObjectAndNonActive(_gatheringButton.gameObject);
        FadeUtility.FadeOutObjectAndNonActive(_officialConventionButton.gameObject);
    }
    /// <summary>
    /// The convention badge combines the two conditions; the entry badge and the running badge each
    /// show only one of them.
    /// </summary>
    public void ShowGatheringBadge()
    {
        _conventionBadge.SetActive(Data.Load.data.IsInviteGathering || Data.MyPage.data.GatheringMyPageInfo.IsMatchingNotification);
        _gatheringEntryBadge.SetActive(Data.Load.data.IsInviteGathering);
        _gatheringRunningBadge.SetActive(Data.MyPage.data.GatheringMyPageInfo.IsMatchingNotification);
    }

    private void OnClickOfficialConvention()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        FadeOutConventionGatheringSelect();
        _conventionCardPanel.GetComponent<UIButton>().onClick.Clear();
        OnClickConventionCardButtonNew();
    }

    /// <summary>
    /// playSe is false when OnClickConventionCardPanel calls this directly, because that tap has
    /// not played the decide sound here.
    /// </summary>
    void OnClickGathering(bool playSe)
    {
        if (playSe)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        }
        IsEnableFooterCurrentMenu = true;
        _gatheringButton.onClick.Clear();
        FadeOutConventionGatheringSelect();
        if (Data.MyPage.data.GatheringMyPageInfo.IsEntry)
        {
            ShowGatheringActiveMenu();
        }
        else
        {
            ShowGatheringCreateOrEntry();
        }
    }
    /// <summary>
    /// Shows the create/entry buttons for players without a gathering entry. Gathering creation
    /// gets its own maintenance plate, checked against GATHERING_CREATE.
    /// </summary>
    void ShowGatheringCreateOrEntry()
    {
        TopBar.SetTitleLabel(Data.SystemText.Get("Gathering_0002"));
        _gatheringActionSelectRoot.SetActive(true);
        RestoreDefaultPosition(_gatheringActionSelectRoot);
        AppearAnimationFromRight(_gatheringActionSelectRoot);
        FadeUtility.ShowSoon(_gatheringCreateButton.gameObject);
        FadeUtility.ShowSoon(_gatheringEntryButton.gameObject);

        _gatheringCreateButton.onClick.Clear();
        _gatheringCreateButton.onClick.Add(new EventDelegate(() => OnClickGatheringCreate()));
        _gatheringEntryButton.onClick.Clear();
        _gatheringEntryButton.onClick.Add(new EventDelegate(() => OnClickGatheringEntry()));

        bool isMaintenance = Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.GATHERING_CREATE);
        _gatheringCreateMaintenancePlate = SetMaintenanceVisible(isMaintenance, _gatheringCreateButton, _gatheringCreateMaintenancePlate, _gatheringCreateButton.GetComponentInChildren<UILabel>().depth + 1);
        if (_gatheringCreateMaintenancePlate != null)
        {
            _gatheringCreateMaintenancePlate.NtSetMaintenanceSize(350, ARENA_CONFIG_DIALOG_DEPTH, 32);
        }

        // With official convention access, back returns to the gathering/official choice. Without
        // it there is no choice to return to, so the parent's default back handler is used.
        if (IsEnableOfficialConvention)
        {
            SetBackButtonHandler(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                FadeUtility.FadeOutObjectAndNonActive(_gatheringCreateButton.gameObject);
                FadeUtility.FadeOutObjectAndNonActive(_gatheringEntryButton.gameObject);
                ShowConventionSelectMenu();
            });
        }
        else
        {
            Parent.SetDefaultBackButtonHandler();
        }
    }
    /// <summary>
    /// Shows the single button that moves to the gathering scene for a player already entered in a
    /// gathering.
    /// </summary>
    void ShowGatheringActiveMenu()
    {
        _gatheringRunnninRoot.SetActive(true);
        RestoreDefaultPosition(_gatheringRunnninRoot);
        AppearAnimationFromRight(_gatheringRunnninRoot);

        TopBar.SetTitleLabel(Data.SystemText.Get("Gathering_0002"));
        FadeUtility.ShowSoon(_moveGatheringPageButton.gameObject);

        _moveGatheringPageButton.onClick.Clear();
        _moveGatheringPageButton.onClick.Add(new EventDelegate(() => OnClickMoveGatheringPageButton()));

        // The back handler is replaced only when the gathering/official choice exists; otherwise
        // the back button keeps its current handler.
        if (IsEnableOfficialConvention)
        {
            SetBackButtonHandler(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                FadeOutRunningGatheringActionMenu();
                ShowConventionSelectMenu();
            });
        }
    }
    /// <summary>
    /// Swaps in a one-shot back handler. The current handler list is copied first; after
    /// onBackButton runs, the copy is put back. So one press undoes one submenu level, and the next
    /// press runs the previous handler.
    /// </summary>
    void SetBackButtonHandler(System.Action onBackButton)
    {
        var originalBackEvent = new List<EventDelegate>(TopBar.BackButton.onClick);
        TopBar.SetBackButtonEvent(null, UIManager.ViewScene.None, new EventDelegate(() =>
        {
            onBackButton.Invoke();
            TopBar.BackButton.onClick = originalBackEvent;
        }));
    }
    void FadeOutRunningGatheringActionMenu()
    {
        FadeUtility.FadeOutObjectAndNonActive(_moveGatheringPageButton.gameObject);
    }
    private void OnClickMoveGatheringPageButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Gathering);
    }
    /// <summary>
    /// Opens the gathering creation dialog; the rule chosen in it comes back through
    /// OnDecideGatheringRule.
    /// </summary>
    void OnClickGatheringCreate()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        var dialog = GatheringCreateDialog.Create(_gatheringCreateDialogPrefab);
        dialog.OnDecideRule = OnDecideGatheringRule;
    }
    void OnDecideGatheringRule(GatheringRule rule)
    {
        // Decks are picked up front only when the owner takes part in battles and the rule allows
        // entered decks only. Every other rule creates the gathering with a null deck list.
        if (rule.IsOwnerEntryBattle && rule.IsEntryDeckOnly)
        {
            ShowConfirmCreateDeck(rule);
        }
        else
        {
            CreateGathering(rule, null);
        }
    }
    void ShowConfirmCreateDeck(GatheringRule rule)
    {
        var text = Data.SystemText;
        var dialogBase = UIManager.GetInstance().CreateConfirmationDialog(text.Get("Gathering_0021"), "");
        dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialogBase.SetTitleLabel(text.Get("Gathering_0025"));
        dialogBase.SetButtonText(text.Get("Gathering_0022"));
        // Only the first (blue) button continues to deck selection; cancel simply closes the
        // dialog.
        dialogBase.onPushButton1 = () =>
        {
            ShowDeckListDialog(rule);
        };
    }
    void ShowDeckListDialog(GatheringRule rule)
    {
        string title = Data.SystemText.Get("Gathering_0026");
        // A static flag on the deck list UI is set before the dialog is created. The number of
        // decks to pick comes from the battle rule and the format from the rule's deck format.
        DeckListMenuUI.ntIsGathering = true;
        var dialog = MultiDeckSelectDialog.Create(RoomConnectController.RuleSelectDeckCount(rule.BattleParameterInstance.Rule), rule.BattleParameterInstance.DeckFormat, title);
        dialog.OnDecide = (List<DeckData> deckList) =>
        {
            OnDecideGatheringDeck(deckList, rule);
        };
    }
    void OnDecideGatheringDeck(List<DeckData> deckList, GatheringRule rule)
    {
        CreateGathering(rule, deckList);
    }
    /// <summary>
    /// Sends a different create task for free battle and for tournament rules; any other type is
    /// only logged. Both tasks get the same rule and deck list, and both continue to
    /// OnSuccessCreateGathering.
    /// </summary>
    void CreateGathering(GatheringRule rule, List<DeckData> deckList)
    {
        if (rule.Type == GatheringRule.eType.FREE_BATTLE)
        {
            var task = new GatheringCreateTask();
            task.SetParameter(rule, deckList);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code =>
            {
                OnSuccessCreateGathering();
            }));
        }
        else if (rule.Type == GatheringRule.eType.TOURNAMENT)
        {
            var task = new GatheringTornamentCreateTask();
            task.SetParameter(rule, deckList);
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code =>
            {
                OnSuccessCreateGathering();
            }));
        }
        else
        {
            Debug.LogError("大会方式が不正です " + rule.Type);
        }
    }
    /// <summary>
    /// Resets the last-read chat message ID so the new gathering's chat does not carry an earlier
    /// read position, then moves to the gathering scene.
    /// </summary>
    void OnSuccessCreateGathering()
    {
        GatheringChat.ResetLatestReadChatMessageId();
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Gathering);
    }
    void OnClickGatheringEntry()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Gathering);
    }
    /// <summary>
    /// Picks the convention panel labels. A gathering entry without a convention battle start time
    /// shows the gathering labels; otherwise the deck entry limit appears when a start time exists,
    /// and admin watchers get their own title pair.
    /// </summary>
    void UpdateConventionCardPanelLabelOnConventionSelect()
    {
        var text = Wizard.Data.SystemText;
        if(Data.MyPage.data.GatheringMyPageInfo.IsEntry && Data.MyPage.data._conventionBattleStartTime == null)
        {
            UpdateConventionCardPanelLabelGathering();
        }
        else
        {
            _gatheringEntryLimitRoot.SetActive(false);
            // Admin watchers never see the deck entry limit, even when a convention start time is
            // set.
            if (Data.MyPage.data._conventionBattleStartTime != null && !Data.MyPage.data._isAdminWatcher)
            {
                _deckEntryLimitRoot.SetActive(true);
                _deckEntryLimitLabel.text = text.Get("Arena_0070", Data.MyPage.data._conventionBattleStartTime);
            }
            else
            {
                _deckEntryLimitRoot.SetActive(false);
            }
            if (Data.MyPage.data._isAdminWatcher)
            {
                _conventionCardButtonTitle.text = text.Get("Arena_0128");
                _conventionCardButtonSubTitle.text = text.Get("Arena_0129");
            }
            else
            {
                _conventionCardButtonTitle.text = text.Get("MyPage_0024");
                _conventionCardButtonSubTitle.text = text.Get("Arena_0127");
            }
        }
    }
    /// <summary>
    /// Shows the gathering time line instead of the deck entry limit.
    /// </summary>
    void UpdateConventionCardPanelLabelGathering()
    {
        _deckEntryLimitRoot.SetActive(false);
        _gatheringEntryLimitRoot.SetActive(true);
        var text = Data.SystemText;
        _conventionCardButtonTitle.text = text.Get("MyPage_0024");
        _conventionCardButtonSubTitle.text = text.Get("Arena_0127");
        // Order of priority: deck-entry end time first, then the opening text, then the gathering
        // finish time.
        if (Data.MyPage.data.GatheringMyPageInfo.IsDeckEntry)
        {
            _gatheringEntryLimitLabel.text = text.Get("Gathering_0023", Data.MyPage.data.GatheringMyPageInfo.DeckEntryFinishTime);
        }
        else if (Data.MyPage.data.GatheringMyPageInfo.IsOpening)
        {
            _gatheringEntryLimitLabel.text = text.Get("Gathering_0032");
        }
        else
        {
            _gatheringEntryLimitLabel.text = text.Get("Gathering_0024", Data.MyPage.data.GatheringMyPageInfo.FinishTime);
        }
        // Comes after the label choice so that a finished battle hides the root that was switched
        // on above, whatever text it holds.
        if (Data.MyPage.data.GatheringMyPageInfo.IsBattleFinish)
        {
            _gatheringEntryLimitRoot.SetActive(false);
        }
    }
    /// <summary>
    /// Releases the colosseum asset group loaded in ShowCoroutine and empties the path list.
    /// </summary>
    protected void OnDestroy()
    {
        Toolbox.ResourcesManager.RemoveAssetGroup(_colosseumResource);
        _colosseumResource.Clear();
    }
    /// <summary>
    /// Restores the full card row: fade leftovers are removed, every panel button is rebound to its
    /// menu, the colosseum submenu is hidden, and the appear animation runs.
    /// </summary>
    private void ShowCardPanel()
    {
        FadeUtility.RemoveFadeObject(_conventionCardPanel.gameObject);
        FadeUtility.RemoveFadeObject(_colosseumCardPanel.gameObject);
        FadeUtility.RemoveFadeObject(_newModeCardPanel.gameObject);

        _colosseumCardPanel.GetComponent<ColosseumCardPanel>().SetIconDisplayPermission(isPermission: true);

        var colosseumButton = _colosseumCardPanel.GetComponent<UIButton>();
        var offlineRaceButton = _offlineRaceCardPanel.GetComponent<UIButton>();

        _newModeCardPanelButton.onClick.Clear();
        _newModeCardPanelButton.onClick.Add(new EventDelegate(() =>
        {
            OnClickNewModeCardPanel();
        }));

        _2PickCardPanelButton.onClick.Clear();
        _2PickCardPanelButton.onClick.Add(new EventDelegate(() =>
        {
            Show2PickMenu(true);
        }));

        colosseumButton.onClick.Clear();
        colosseumButton.onClick.Add(new EventDelegate(() =>
        {
            OnClickColosseumCardButton(false);
        }));

        _colosseumRoot.SetActive(false);

        offlineRaceButton.onClick.Clear();
        offlineRaceButton.onClick.Add(new EventDelegate(() =>
        {
            OnClickOfflineRaceCardButton();
        }));

        _conventionCardPanel.GetComponent<UIButton>().enabled = true;

        this.SetCardPanelAnimation();

        this.StartCardPanelAppearAnimation();
    }

    /// <summary>
    /// Lays out the card row for CardAnimation. Every panel is activated and its maintenance state
    /// checked, then the row is arranged by colosseum period and only the active panels are handed
    /// over.
    /// </summary>
    void SetCardPanelAnimation()
    {
        for (var i = 0; i < CardPanelList.Length; i++)
        {
            var cardPanel = CardPanelList[i];
            cardPanel.gameObject.SetActive(true);
            cardPanel.EffectActive = false;
            // The off-then-on assignment runs the EffectActive setter through both states, even
            // when the panel's effect was already on.
            cardPanel.EffectActive = true;
            cardPanel.CheckMaintenanceType();
        }
        // Outside a colosseum period there are two panels: slot 0 at x = -203 and convention at x
        // = 203, with colosseum hidden. During one there are three, at -367, 0 (y 20) and 367.
        if (!Data.ArenaData.ColosseumData.IsColosseumPeriod)    // コロシアム非開催時
        {
            CardPanelList[(int)eCardPanelIndex.NewMode].transform.localPosition = CARD_POS_LEFT;
            CardPanelList[(int)eCardPanelIndex.Convention].transform.localPosition = CARD_POS_RIGHT;
            CardPanelList[(int)eCardPanelIndex.Colosseum].gameObject.SetActive(false);
        }
        else
        {
            CardPanelList[(int)eCardPanelIndex.NewMode].transform.localPosition = CARD_POS_3_LEFT;
            CardPanelList[(int)eCardPanelIndex.Colosseum].transform.localPosition = CARD_POS_CENTER;
            CardPanelList[(int)eCardPanelIndex.Convention].transform.localPosition = CARD_POS_3_RIGHT;
        }
        // The offline race panel is always hidden here, whatever its state.
        CardPanelList[(int)eCardPanelIndex.OfflineRace].gameObject.SetActive(false);

        // Only active panels go to CardAnimation. Outside a colosseum period that excludes
        // colosseum and offline race, leaving slot 0 and convention from the four indexed slots.
        var cardPanelList = new List<GameObject>();
        for (var i = 0; i < CardPanelList.Length; i++)
        {
            var cardPanel = CardPanelList[i];
            if (cardPanel.isActiveAndEnabled)
            {
                cardPanelList.Add(cardPanel.gameObject);
            }
        }
        // Default positions are saved after the layout above, so later restores return to the
        // current two-panel or three-panel arrangement.
        this.SaveCardPanelDefaultPosition();
        CardAnimation.PanelClear();
        CardAnimation.SetCardPanelList(cardPanelList.ToArray());
        CardAnimation.SetCardPanelAngle();
    }

    /// <summary>
    /// Prepares the next Show to open the colosseum menu. It also clears panel clicks, sets the
    /// default back handler and skips the pending card move.
    /// </summary>
    public void GoToColosseum(bool isColosseumTask)
    {
        _startMenu = StartMenu.COLOSSEUM;
        _goColosseumStartTask = isColosseumTask;
        this.AllClickEventClear();
        MyPageMenu.Instance.SetDefaultBackButtonHandler();
        CardAnimation.SkipMoveAnimation();
    }
    /// <summary>
    /// The next Show opens the convention list: _goConventionInfo is null.
    /// </summary>
    public void GoToConventionListMenu()
    {
        _startMenu = StartMenu.CONVENTION;
        _goConventionInfo = null;
    }
    /// <summary>
    /// The next Show opens the room menu of the given convention.
    /// </summary>
    public void GoToConventionActionMenu(ConventionInfo conventionInfo)
    {
        _startMenu = StartMenu.CONVENTION;
        _goConventionInfo = conventionInfo;
    }
    /// <summary>
    /// The next Show opens the gathering menus; any convention target is cleared.
    /// </summary>
    public void GoToGatheringMenu()
    {
        _startMenu = StartMenu.GATHERING;
        _goConventionInfo = null;
    }
    enum CONVENTION_JOING_BUTTON
    {
        JOING,
        HISTORY,
    }
    enum CONVENTION_START_BUTTON
    {
        HOLDING,
        ENTRY,
        HISTORY,
    }
    /// <summary>
    /// Values of _startMenu; CARD_PANEL is the default view that ShowCoroutine falls back to.
    /// </summary>
    enum StartMenu
    {
        CARD_PANEL,
        TWO_PICK,
        COLOSSEUM,
        CONVENTION,
        NEW_MODE,
        GATHERING,
    }
    /// <summary>
    /// Slots in CardPanelList. TwoPick and NewMode both map to 0, since only one of those panels
    /// fills that slot, as chosen in ShowCoroutine.
    /// </summary>
    public enum eCardPanelIndex
    {
        TwoPick = 0,
        Convention = 2,
        Colosseum = 1,
        NewMode = 0,
        OfflineRace = 3,
    }
    /// <summary>
    /// Slides obj in along x. The target is the current x plus APPEAR_ANIMATION_DISTANCE_X, and
    /// iTween.MoveFrom moves the object from there back to its current position in 0.3 s after a
    /// 0.1 s delay.
    /// </summary>
    public void AppearAnimation(GameObject obj, string completeMessage = "")
    {
        obj.gameObject.SetActive(true);

        // The first iTween already on the object is destroyed, so the new move does not run
        // alongside one still in progress.
        var io = obj.gameObject.GetComponent<iTween>();
        if (io != null)
        {
            UnityEngine.Object.Destroy(io);
        }
        var ht = new Hashtable();
        ht.Add("x", (obj.transform.localPosition.x + APPEAR_ANIMATION_DISTANCE_X));
        ht.Add("time", 0.3f);
        ht.Add("delay", 0.1f);
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.easeOutExpo);
        // When a message name is given, iTween sends it to the colosseum entry root when the move
        // completes, whatever object was animated.
        if (completeMessage != "")
        {
            ht.Add("oncomplete", completeMessage);
            ht.Add("oncompletetarget", _colosseumEntryRoot);
        }
        iTween.MoveFrom(obj, ht);
    }
    /// <summary>
    /// Opens the 2Pick submenu. The 2Pick tutorial page opens from the first-tips check callback,
    /// and the headline UI is refreshed only if its instance exists.
    /// </summary>
    void Show2PickMenu(bool isAnimate)
    {
        AllClickEventClear();
        IsEnableFooterCurrentMenu = true;
        this.Parent.SetBackButtonEnable();

        this.TopBar.SetTitleLabel(Data.SystemText.Get("Arena_0002"));
        CardAnimation.StopMove();
        ShowMenu(_2PickCardPanel, _2pickRoot, isAnimate);
        UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.TwoPick, () =>
        {
            Tutorial.NtTutorialMgr.Instance.OpenTutorialByPageId(Tutorial.NtTutorialPageId.TwoPickPage, this);
        });

        if(TwoPickHeadLine.GetInstance())
        {
            TwoPickHeadLine.GetInstance().UpdateUI();
        }

    }
    /// <summary>
    /// Handles the offline race panel by race state. While the race runs, a joined player gets a
    /// message and anyone else gets the entry dialog; Hold and Finish each show a message; any
    /// other state only plays the sound.
    /// </summary>
    void OnClickOfflineRaceCardButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        if (Data.ArenaData.OfflineRaceData.RaceState == ArenaOfflineRaceData.eOfflineRaceState.Doing)
        {
            // The block after this if runs only for players who have not joined, because the
            // joined case returns.
            if (Data.ArenaData.OfflineRaceData.isJoin)
            {
                // 出場済み
                UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_007"), "");
                return;

            }
            {
                // 出場可能
                OfflineRaceEntry.MainType windowType = Data.ArenaData.OfflineRaceData.WindowType;
                var systemText = Data.SystemText;
                // The entry content is a fresh copy of _offlineRaceEntryRoot. It gets a large
                // dialog with blue/cancel buttons for MType1 and a medium one with OK otherwise.
                var dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetSize(windowType == OfflineRaceEntry.MainType.MType1 ? DialogBase.Size.L : DialogBase.Size.M);
                dialog.SetTitleLabel(systemText.Get("Nt_Arena_OfflineRace_009"));
                dialog.SetButtonLayout(windowType == OfflineRaceEntry.MainType.MType1 ? DialogBase.ButtonLayout.BlueBtn_CancelBtn : DialogBase.ButtonLayout.OkBtn);

                GameObject obj = GameObject.Instantiate(_offlineRaceEntryRoot);
                OfflineRaceEntry entry = obj.GetComponent<OfflineRaceEntry>();
                entry.Init(windowType);
                dialog.SetObj(obj);
                // Button 1 no longer closes the window by itself, so each window type has to close
                // it or act in the handler below.
                dialog.isNotCloseWindowButton1 = true;

                if (windowType == OfflineRaceEntry.MainType.MType1)
                {
                    // エントリー前
                    dialog.SetButtonText(systemText.Get("Nt_Arena_OfflineRace_013"), systemText.Get("Common_0008"));
                    dialog.onPushButton1 = () =>
                    {
                        entry.Submit();
                    };
                }
                else if (windowType == OfflineRaceEntry.MainType.MType2)
                {
                    // エントリー後
                    dialog.onPushButton1 = () =>
                    {
                        // After entry, the OK button closes the dialog explicitly, since automatic
                        // closing on button 1 is turned off above.
                        dialog.Close();
                    };
                }
                obj.SetActive(true);
            }
            return;
        }
        else if (Data.ArenaData.OfflineRaceData.RaceState == ArenaOfflineRaceData.eOfflineRaceState.Hold)
        {
            // 準備中
            UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_006"), "");
            return;
        }
        else if (Data.ArenaData.OfflineRaceData.RaceState == ArenaOfflineRaceData.eOfflineRaceState.Finish)
        {
            // 終了
            UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_008"), "");
            return;
        }
    }
    /// <summary>
    /// skipCardRotation only decides whether CardAnimation.OnClicked runs; when it does, the
    /// rotation is always skipped. The colosseum menu opens from the entry info request callback.
    /// </summary>
    void OnClickColosseumCardButton(bool skipCardRotation)
    {
        this.AllClickEventClear();
        if (!skipCardRotation)
        {
            CardAnimation.OnClicked(_colosseumCardPanel.Index, skipCardRotation: true);
        }
        ColosseumEntryInfoTask task = new ColosseumEntryInfoTask();
        StartCoroutine(Toolbox.NetworkManager.Connect(
            task,
            ColosseumEntryInfoTaskSuccess
            ));
    }
    /// <summary>
    /// Builds the colosseum menu. It serves both as the network callback and as a direct call from
    /// ShowCoroutine, and the result code is not read.
    /// </summary>
    void ColosseumEntryInfoTaskSuccess(NetworkTask.ResultCode inResult)
    {
        IsEnableFooterCurrentMenu = true;
        _colosseumCardPanel.GetComponent<ColosseumCardPanel>().SetIconDisplayPermission(isPermission: false);
        _colosseumEntryRoot.SetActive(true);
        this.Parent.SetBackButtonEnable();
        this.TopBar.SetTitleLabel(Data.SystemText.Get("Colosseum_0001"));
        TweenMoveTo(_colosseumCardPanel.gameObject, CARD_PANEL_LEFT_POS.x, CARD_PANEL_LEFT_POS.y);
        _newModeCardPanel.EffectActive = false;
        FadeOutCardPanelAndNonActive(_newModeCardPanel);
        _2PickCardPanel.EffectActive = false;
        FadeOutCardPanelAndNonActive(_2PickCardPanel);
        // The convention panel is faded only when it is active, because outside the card row it
        // may already be hidden.
        if (_conventionCardPanel.gameObject.activeSelf)
        {
            _conventionCardPanel.EffectActive = false;
            FadeOutCardPanelAndNonActive(_conventionCardPanel);
        }

        RestoreDefaultPosition(_colosseumRoot);
        // With a deleted deck, the slide-in ends by sending the receiver message to the colosseum
        // entry root through AppearAnimation.
        if (Data.ArenaData.ColosseumData.IsDeckDeleted)    // コロシアム参加中にデッキが削除されている場合
        {
            AppearAnimation(_colosseumRoot, "ColosseumDeckDeletedDialogMessageReceiver");
        }
        else
        {
            AppearAnimation(_colosseumRoot);
        }
        _colosseumCardPanel.GetComponent<ColosseumCardPanel>().NowUpdate();

        MyPageMenu.Instance.SetDefaultBackButtonHandler();

        var data = Data.ArenaData.ColosseumData;
        // Tips open on the first visit, or for a colosseum whose ID is above the stored one. For
        // example, stored 5 and current 6 with NeedsFirstTips opens them and stores 6; on the next
        // visit 6 is not above 6, so they stay closed.
        if (FirstTips.IsFirstTipsOpen(FirstTips.TipsType.Colosseum) || (data.NeedsFirstTips && data.ColosseumId > PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.FIRST_TIPS_COLOSSEUM_ID)))
        {
            UIManager.GetInstance().StartFirstTips(FirstTips.TipsType.Colosseum);
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.FIRST_TIPS_COLOSSEUM_ID, data.ColosseumId);
        }
    }

    /// <summary>
    /// Fades inFadeObject with a 0.1 s linear tween from alpha 0 to 1. Showing activates the object
    /// first and plays forward; hiding plays in reverse and deactivates the object in the finish
    /// callback. inFinishAction may be null.
    /// </summary>
    private void SetFade(bool inDisp, GameObject inFadeObject, Action inFinishAction)
    {
        UITweenAlpha fade = NGUITools.AddMissingComponent<UITweenAlpha>(inFadeObject);
        fade._from = 0.0f;
        fade._to = 1.0f;
        fade._curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        fade._endTime = 0.1f;
        if (inDisp)
        {
            fade._finishCallBack = (ta) =>
            {
                inFadeObject.SetActive(true);
                if (inFinishAction != null)
                    inFinishAction();
            };
            inFadeObject.SetActive(true);
            fade.PlayForward();
        }
        else
        {
            fade._finishCallBack = (ta) =>
            {
                inFadeObject.SetActive(false);
                if (inFinishAction != null)
                    inFinishAction();
            };
            fade.PlayReverse();
        }
    }

    /// <summary>
    /// Goes straight to the colosseum detail view: all four card panels and the entry root are
    /// hidden, the colosseum root is shown, and the detail opens.
    /// </summary>
    private void DetailStart()
    {
        var ce = _colosseumEntryRoot.GetComponent<ColosseumEntry>();
        _newModeCardPanel.gameObject.SetActive(false);
        _2PickCardPanel.gameObject.SetActive(false);
        _colosseumCardPanel.gameObject.SetActive(false);
        _conventionCardPanel.gameObject.SetActive(false);
        _colosseumRoot.SetActive(true);
        _colosseumEntryRoot.SetActive(false);
        ce.OpenDetail();
        Parent.SetBackButtonEnable();
        this.TopBar.SetTitleLabel(Data.SystemText.Get("Colosseum_0001"));
    }

    /// <summary>
    /// First step of the admin watch flow: a convention ID is asked for, then a room ID, then the
    /// admin joins that room as a watcher.
    /// </summary>
    void OnClickConventionCardPanelForAdmin()
    {
        IDInput.StartInputDialog(Data.SystemText.Get("Arena_0130"), 5, OnDecideConventionId);
    }
    void OnClickConventionDeckEntryButton()
    {
        var text = Data.SystemText;
        // The title suffix uses one text key for Unlimited and the other for every other format.
        TopBar.SetTitleLabel(text.Get("Arena_0058") + " " + (Data.CurrentFormat == Format.Unlimited ? text.Get("Common_0154") : text.Get("Common_0155")));
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage);
    }
    /// <summary>
    /// The closure captures conventionId so the room ID dialog can pass both IDs on.
    /// </summary>
    void OnDecideConventionId(string conventionId)
    {
        Action<string> onDecide = (roomId) =>
        {
            OnDecideConventionWatch(conventionId, roomId);
        };
        IDInput.StartInputDialog(Data.SystemText.Get("RoomBattle_0006"), 5, onDecide);
    }
    void OnDecideConventionWatch(string conventionId, string roomId)
    {
        // Watcher parameters use fixed values: free battle type, Format.Max, no TwoPick format and
        // a Bo1 rule. A ConventionInfo built from the typed ID is attached.
        var parameter = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.WATCHER, new BattleParameter(NetworkDefine.ServerBattleType.Free, Format.Max, TwoPickFormat.None, RoomConnectController.BattleRule.Bo1, false), roomId);
        var conventionInfo = new ConventionInfo(conventionId);
        parameter.ConventionInfo = conventionInfo;
        StartCoroutine(Parent.BattleMenu.JoinRoom(parameter, false));
    }
    /// <summary>
    /// Leaves the card row for the official convention list: panel clicks are cleared, the other
    /// panels fade and the convention panel slides left while the convention info request runs.
    /// </summary>
    void OnClickConventionCardButtonNew()
    {
        AllClickEventClear();
        FadeOutCardPanelAndNonActive(_newModeCardPanel);
        FadeOutCardPanelAndNonActive(_2PickCardPanel);
        FadeOutCardPanelAndNonActive(_colosseumCardPanel);
        TweenMoveTo(_conventionCardPanel.gameObject, CARD_PANEL_LEFT_POS.x, CARD_PANEL_LEFT_POS.y);
        ConventionInfoTask task = new ConventionInfoTask();
        StartCoroutine(Toolbox.NetworkManager.Connect(task, result =>
        {
            ShowConventionListMenu(task);
        }));
    }
    /// <summary>
    /// Shows the convention list from the request's offline convention list, replacing any list
    /// already open.
    /// </summary>
    void ShowConventionListMenu(ConventionInfoTask task)
    {
        if (_conventionList != null)
        {
            UnityEngine.Object.Destroy(_conventionList.gameObject);
        }
        _conventionCardButtonTitle.text = Data.SystemText.Get("MyPage_0024");
        TopBar.SetTitleLabel(Data.SystemText.Get("Gathering_0001"));
        IsEnableFooterCurrentMenu = true;

        // A new list is instantiated under this object from the prefab; choosing a convention goes
        // through OnClickConvention with the same task.
        _conventionList = NGUITools.AddChild(gameObject, _conventionListPrefab.gameObject).GetComponent<ConventionListUI>();
        _conventionList.Show(task.OfflineConventionList);
        AppearAnimationFromRight(_conventionList.gameObject);
        _conventionList.OnSelect = (ConventionInfo convention) =>
        {
            OnClickConvention(task, convention);
        };

        // The flag keeps this handler from being stacked. Going list, then room menu, then back
        // re-enters here with the flag still set, so the room menu restores this handler instead
        // of a duplicate. A second back then destroys the list and reopens the gathering/official
        // choice.
        if (!_isSetConventionListMenuBackEvent)
        {
            _isSetConventionListMenuBackEvent = true;
            SetBackButtonHandler(() =>
            {
                _isSetConventionListMenuBackEvent = false;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                if (_conventionList != null)
                {
                    UnityEngine.Object.Destroy(_conventionList.gameObject);
                }
                ShowConventionSelectMenu();
            });
        }
    }
    void OnClickConvention(ConventionInfoTask task, ConventionInfo convention)
    {
        // A convention with a started game opens its room menu behind a fade. Any other status
        // sets convention mode and goes to the deck list for the convention's deck format.
        if(convention.Status == ConventionInfo.ConventionStatus.GameStart)
        {
            UIManager.GetInstance().CreatFadeClose(() =>
                {
                    UIManager.GetInstance().CreatFadeOpen();
                    ShowConventionRoomMenu(task, convention);
                    if (_conventionList != null)
                    {
                        _conventionList.Hide();
                    }
                });
        }
        else
        {
            Convention.Offline.IsConventionMode = true;
            DeckListUI.ChangeSceneToDeckList(convention.BattleParameterInstance.DeckFormat, null, convention);
        }
    }
    /// <summary>
    /// Opens the room menu of one convention with create, join and deck view buttons. The back
    /// handler returns to the list for the same task.
    /// </summary>
    void ShowConventionRoomMenu(ConventionInfoTask task, ConventionInfo data)
    {
        this.AllClickEventClear();

        // Sets the global current format to the convention's deck format; the title below and the
        // deck page rely on it.
        Data.CurrentFormat = data.BattleParameterInstance.DeckFormat;

        var text = Data.SystemText;
        TopBar.SetTitleLabel(text.Get("MyPage_0042") + " " + (Data.CurrentFormat == Format.Unlimited ? text.Get("Common_0154") : text.Get("Common_0155")));
        _conventionCardButtonTitle.text = text.Get("MyPage_0042");
        _conventionCardButtonSubTitle.text = text.Get("MyPage_0044");
        // The deck entry limit is shown only while the convention is in its deck entry status.
        if(data.Status == ConventionInfo.ConventionStatus.DeckEntry)
        {
            _deckEntryLimitLabel.text = text.Get("Arena_0070", Data.MyPage.data._conventionBattleStartTime);
            _deckEntryLimitRoot.SetActive(true);
        }
        else
        {
            _deckEntryLimitRoot.SetActive(false);
        }

        _conventionButtonBase.SetActive(true);
        _conventionCardPanel.GetComponent<UIButton>().onClick.Clear();
        RestoreDefaultPosition(_conventionButtonBase);
        AppearAnimation(_conventionButtonBase);
        // The three room buttons are reactivated and their alpha and tweens reset, since earlier
        // fades may have left them hidden or transparent.
        GameObject[] obj = {_conventionRoomCreateButton.gameObject, _conventionRoomJoinButton.gameObject, _conventionDeckViewButton.gameObject};
        for (int i = 0; i < obj.Length; ++i)
        {
            obj[i].SetActive(true);
            this.ResetAlphaAndRemoveTween(obj[i].GetComponent<UISprite>());
        }

        _conventionRoomCreateButton.onClick.Clear();
        _conventionRoomCreateButton.onClick.Add(new EventDelegate(() =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Creating a room joins as OWNER with the convention's battle parameters. Turn
            // selection is allowed only when the convention permits it.
            var parameter = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.OWNER, data.BattleParameterInstance);
            parameter.IsEnableTurnSelect = data.IsSelectableTurn;
            parameter.ConventionInfo = data;
            StartCoroutine(Parent.BattleMenu.JoinRoom(parameter, false));
        }));

        _conventionRoomJoinButton.onClick.Clear();
        // Joining goes through the room ID input with this convention attached.
        _conventionRoomJoinButton.onClick.Add(new EventDelegate(() =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            Parent.BattleMenu.StartRoomIDInput(false, data);
        }));

        _conventionDeckViewButton.onClick.Clear();
        _conventionDeckViewButton.onClick.Add(new EventDelegate(() =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Convention mode is set before the scene change; ShowCoroutine clears it again when
            // the arena page is shown.
            Convention.Offline.IsConventionMode = true;
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage);
        }));

        // Going back fades out, rebuilds the list, resets the panel labels to the list view and
        // hides the room buttons.
        SetBackButtonHandler(() =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            UIManager.GetInstance().CreatFadeClose(() =>
            {
                UIManager.GetInstance().CreatFadeOpen();
                ShowConventionListMenu(task);
                UpdateConventionCardPanelLabelOnConventionSelect();
                _conventionButtonBase.SetActive(false);
            });
        });
    }
    /// <summary>
    /// Removes the click handlers of the new-mode, 2Pick, colosseum and convention panels, so no
    /// panel opens a second menu while one is active.
    /// </summary>
    void AllClickEventClear()
    {
        _newModeCardPanelButton.onClick.Clear();
        _2PickCardPanelButton.onClick.Clear();
        _colosseumCardPanel.GetComponent<UIButton>().onClick.Clear();
        _conventionCardPanel.GetComponent<UIButton>().onClick.Clear();
    }
    /// <summary>
    /// Same release check as the slot choice in ShowCoroutine, so the menu opened matches the panel
    /// placed in slot 0.
    /// </summary>
    public void GoToNewModeMenu()
    {
        if (Data.ArenaData.SealedMyPageResponseData.IsReleased == true)
        {
            _startMenu = StartMenu.NEW_MODE;
        }
        else
        {
            _startMenu = StartMenu.TWO_PICK;
        }
    }
    /// <summary>
    /// Taps during a card move are ignored, as for the convention panel.
    /// </summary>
    void OnClickNewModeCardPanel()
    {
        if (this.IsCardMoving == true)
        {
            return;
        }
        ShowNewModeMenu(true);
    }
    /// <summary>
    /// Opens the new-mode submenu beside its panel; isAnimate is false when ShowCoroutine opens it
    /// directly.
    /// </summary>
    void ShowNewModeMenu(bool isAnimate)
    {
        this.AllClickEventClear();
        this.IsEnableFooterCurrentMenu = true;
        this.Parent.SetBackButtonEnable();

        this.TopBar.SetTitleLabel(Data.SystemText.Get("Arena_NewMode"));

        this.ShowMenu(_newModeCardPanel, _newModeMenuRoot, isAnimate);
        UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.ArenaNewMode);
    }

    // アリーナ設定
    void OnClickArenaConfigButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        CreateArenaConfigDialog();
    }

    /// <summary>
    /// Builds the arena config dialog: a copy of the config component is initialized and set as the
    /// dialog content at depth 100. Its Final is called when the dialog closes.
    /// </summary>
    void CreateArenaConfigDialog()
    {
        var dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetSize(DialogBase.Size.M);
        dialog.SetTitleLabel(Data.SystemText.Get("Colosseum_0120"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

        var dialogObject = Instantiate(_arenaConfigDialog);
        dialogObject.Initialize();

        dialog.SetObj(dialogObject.gameObject);

        dialog.SetPanelDepth(ARENA_CONFIG_DIALOG_DEPTH);
        dialog.OnClose += () => { dialogObject.Final(); };
    }

    /// <summary>
    /// Plays the decide sound and opens the challenge history dialog from its prefab.
    /// </summary>
    private void OnClickChallangeHistoryButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        ChallangeHistroyDialog.Create(_challangeHistoryDialogPrefab);
    }
}
