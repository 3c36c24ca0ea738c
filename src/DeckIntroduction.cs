/*
 * Shows a deck-introduction screen inside a close dialog, with decks fetched over the network and
 * grouped by class and format. Create builds the component and a hidden dialog. Start loads the
 * atlas, runs the introduction task, preloads class art, shows the dialog and sets up the format
 * buttons and class tabs. Picking a tab runs ChangePage, then LoadTopCardResource, then
 * InitDeckList, which lists the task results for that class and format. Picking a deck loads its
 * card assets and swaps the dialog for a deck view until that view closes. Changing series,
 * recommendation mode or format reruns the task or rebuilds the tabs, and each loaded asset group
 * is tracked in a list so it can be released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;
using Wizard.UI.Common;

public class DeckIntroduction : MonoBehaviour
{
    [SerializeField] private TabList _tabList;
    [SerializeField] private UISprite _classIcon;
    [SerializeField] private UITexture _classCharaTexture;
    [SerializeField] private UILabel _className;
    [SerializeField] private UITexture _classBG;
    
    private Format _formatState;
    [SerializeField] private UIButton _btnRotation;
    [SerializeField] private UIButton _btnUnlimited;

    private UIAtlas _classIconAtlas;

    private List<string> _resourceList = new List<string>();
    private List<string> _loadTopCardAssetList = new List<string>();
    private List<string> _loadCardAssetList;  // 開いたデッキのカードアセットロードリスト

    // もっと見るからのダイアログ
    [SerializeField] private GameObject _dialogAttachRoot;

    // デッキ詳細から渡されたprefab
    [SerializeField] private GameObject _deckViewPrefab;
    [SerializeField] private GameObject _cardDetailPrefab;
    [SerializeField] private GameObject _introductionItemPrefab;

    [SerializeField] private UIGrid _deckListGrid;
    [SerializeField] private UIScrollView _scrollView;
    
    private List<DeckIntroductionItem> _deckIntroductionItem = new List<DeckIntroductionItem>();
    private DialogBase _dialog;
    private DeckIntroductionTask _introductionTask;

    private GameObject _deckViewObj;
    private UICardList _cardList;

    private GameObject _cardDetailObj;
    private CardDetailUI _cardDetail;


    private CardBasePrm.ClanType _classType = CardBasePrm.ClanType.NONE;
    private bool _isUpdateDeckList = true;
    private bool isBaseRecommand = false;

    private int _seriesId;
    public const int LATEST_SERIES_ID = -1;

    
    /// <summary>
    /// Instantiates the prefab under parent and stores series and format before Unity calls Start
    /// on it. The dialog is created inactive and is only shown by Start once loading is done.
    /// Format.Max means "use the format the task reports". Buttons 1 and 3 are flagged not to close
    /// the window, so their handlers run with the dialog still open.
    /// </summary>
    public static void Create(GameObject prefab, GameObject parent, int seriesId = LATEST_SERIES_ID, Format format = Format.Max, bool isEnableBase = false)
    {
        // deckIntroductionの初期化
        var item = NGUITools.AddChild(parent, prefab);
        var deckIntroduction = item.GetComponent<DeckIntroduction>();
        deckIntroduction.SetSeriesId(seriesId);
        deckIntroduction.SetFormatState(format);

        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.AddButton(DialogBase.ButtonType.Gray, false, Wizard.Data.SystemText.Get("OtherTop_0065"));
        dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE;
        dialog.isNotCloseWindowButton1 = true;
        // The first button opens the series drumroll, or reloads the normal task first when in
        // recommendation mode.
        dialog.onPushButton1 = deckIntroduction.ChangeToSelectSeriesIdDialog;

        dialog.AddButton(DialogBase.ButtonType.Close, true, null);

        dialog.AddButton(DialogBase.ButtonType.Gray, true, Wizard.Data.SystemText.Get("Nt_Recommend_001"));
        dialog.ClickSe_Btn3 = Se.TYPE.SYS_BTN_DECIDE;
        dialog.isNotCloseWindowButton3 = true;
        // The third button switches to the recommendation task and refreshes the tabs.
        dialog.onPushButton3 = deckIntroduction.ChangeToBaseRecommand;

        dialog.TitleOnOff(false);
        dialog.CloseOnOff(false);
        dialog.SetSize(DialogBase.Size.XL);
        // Closing destroys the whole screen, so OnDestroy releases every tracked asset group.
        dialog.OnClose += () =>
        {
            Destroy(item);
        };
        dialog.SetObj(deckIntroduction._dialogAttachRoot);
        deckIntroduction._dialog = dialog;
        deckIntroduction.isBaseRecommand = isEnableBase;
        UIManager.GetInstance().AttachAtlas(dialog.gameObject);
        dialog.gameObject.SetActive(false);
    }

    private void SetSeriesId(int seriesId)
    {
        this._seriesId = seriesId;
    }

    private void SetFormatState(Format format)
    {
        _formatState = format;
    }

    /// <summary>
    /// The order matters: the atlas must exist before InitClassTab assigns it, and the task must
    /// finish before its series id and format are read. Class tabs are built last because they
    /// query the task for which classes have decks.
    /// </summary>
    private IEnumerator Start()
    {
        // アトラスをロードする
        yield return LoadAtlas();

        // デッキ紹介タスクを始める
        yield return StartCoroutine(StartDeckIntroductionTask());

        // Adopts the series the server actually returned, so the drumroll can preselect it later.
        SetSeriesId(_introductionTask.DisplaySeriesId);

        // リソースをロードする
        yield return LoadResource();
        _dialog.gameObject.SetActive(true);

        // Format.Max is the marker for "no format given", e.g. Create called with defaults.
        if (_formatState == Format.Max)
        {
            _formatState = _introductionTask.DisplayFormat;
        }

        InitFormatBtn(_formatState);
        InitClassTab(_introductionTask);
    }

    private void OnDestroy()
    {
        ReleaseResource();
    }
    /// <summary>
    /// Builds the normal or the recommendation task depending on isBaseRecommand, so callers flip
    /// that flag before calling. LATEST_SERIES_ID (-1) sends no series parameter. It then waits
    /// until the connect callback sets isSuccess; if that callback never runs, the loop keeps
    /// yielding every frame.
    /// </summary>
    private IEnumerator StartDeckIntroductionTask()
    {
        if (!isBaseRecommand)
        {
            _introductionTask = new DeckIntroductionTask();
            
        }
        else
        {
            _introductionTask = new NtDeckIntroductionTask();
        }
        if (_seriesId != LATEST_SERIES_ID)
        {
            _introductionTask.SetParameter(_seriesId);
        }

        bool isSuccess = false;
        yield return StartCoroutine(Cute.Toolbox.NetworkManager.Connect(_introductionTask,
            ret => isSuccess = true));
        while (!isSuccess)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Releases the class art and atlas paths and then the current top-card group; card assets of
    /// an opened deck are released separately in OnCloseDeckView.
    /// </summary>
    private void ReleaseResource()
    {
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_resourceList);
        _resourceList.Clear();

        RemoveTopCardResource();
    }

    /// <summary>
    /// The profile atlas path is requested twice. The first path is loaded asynchronously and
    /// tracked for release, and the second, with the extra true argument, is read synchronously to
    /// get the class icon UIAtlas.
    /// </summary>
    private IEnumerator LoadAtlas()
    {
        // プロフィールのアトラスをロードする
        var profileAtlasPath = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile);
        _resourceList.Add(profileAtlasPath);
        yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetAsync(profileAtlasPath));

        // クラスシンボルのアトラスを取得する
        profileAtlasPath = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile, null, true);
        _classIconAtlas = Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(profileAtlasPath, true).GetComponent<UIAtlas>();
    }

    private static string GetClassBGPath(CardBasePrm.ClanType classType, bool isFetch)
    {
        // The :00 format pads the class number, e.g. class 3 gives "bg_deck_info_03".
        return Cute.Toolbox.ResourcesManager.GetAssetTypePath($"bg_deck_info_{(int)classType:00}", ResourcesManager.AssetLoadPathType.Background, isFetch);
    }

    private string GetClassCharaPath(CardBasePrm.ClanType classType, bool isFetch)
    {
        var classID = (int)classType;
        // The texture name comes from the skin id of that class's character parameters.
        var texName = Wizard.UI.Profile.ClassPage.GetCharaTexName(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId((int)classType).skin_id);
        return Cute.Toolbox.ResourcesManager.GetAssetTypePath(texName, ResourcesManager.AssetLoadPathType.ClassCharaProfile, isFetch);
    }

    /// <summary>
    /// Loops classes 1 to 8 (count 9 is exclusive) and adds two paths each, 16 in total, built with
    /// isFetch false for loading. ChangePage later builds the same paths with isFetch true to read
    /// them.
    /// </summary>
    private IEnumerator LoadResource()
    {
        var loadList = new List<string>();

        var count = 9;
        for (int i = 1; i < count; i++)
        {
            loadList.Add(GetClassCharaPath((CardBasePrm.ClanType)i, false));
            loadList.Add(GetClassBGPath ((CardBasePrm.ClanType)i, false));
        }

        yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(loadList));

        // The paths are only recorded after loading finishes, so ReleaseResource removes exactly
        // this group.
        _resourceList.AddRange(loadList);
    }

    /// <summary>
    /// Collects one top-card material path per deck matching the class and the current format;
    /// Contains skips duplicates when decks share a top card. The previous group is copied and
    /// removed only after the new group has loaded, and onFinish gets the class type once the
    /// assets are ready. A loading indicator covers the whole wait.
    /// </summary>
    private IEnumerator LoadTopCardResource(CardBasePrm.ClanType classType, Action<CardBasePrm.ClanType> onFinish)
    {
        UIManager.GetInstance().createInSceneCenterLoading();

        List<string> tempLoadList = new List<string>(_loadTopCardAssetList);
        _loadTopCardAssetList.Clear();
        for (int i = 0; i < _introductionTask._result.Count; i++)
        {
            DeckIntroductionTask.IntroductionData data = _introductionTask._result[i];
            var path = DeckIntroductionItem.GetCardMaterialPath(data.TopCardId);
            if (data.Deck.Format == _formatState
                && data.Deck.GetDeckClassID() == (int)classType
                && !_loadTopCardAssetList.Contains(path))
            {
                _loadTopCardAssetList.Add(path);
            }
        }

        // カードをまとめてロード
        yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadTopCardAssetList));

        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(tempLoadList);
        onFinish.Call(classType);
        UIManager.GetInstance().closeInSceneCenterLoading();
    }
    
    private void RemoveTopCardResource()
    {
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadTopCardAssetList);
        _loadTopCardAssetList.Clear();
    }

    /// <summary>
    /// Creates 8 tabs, where tab index i-1 maps to class i, so class 1 is index 0. Each closure
    /// captures its own classType because it is declared inside the loop. Classes with no decks in
    /// the current format are grayed out, and the first class that has decks is selected.
    /// </summary>
    private void InitClassTab(DeckIntroductionTask task)
    {
        _classIcon.atlas = _classIconAtlas;

        var count = 9;
        var existClanType = CardBasePrm.ClanType.NONE;
        for (int i = 1; i < count; i++)
        {
            var classType = (CardBasePrm.ClanType)i;

            var tab = _tabList.AddTab(delegate
            {
                ChangePage(classType);
            }, $"class_tab_{i:00}");

            // クラスの存在チェック
            if (task.IsExistClass(classType, _formatState))
            {
                if (existClanType == CardBasePrm.ClanType.NONE)
                {
                    existClanType = classType;
                }
            }
            else
            {
                // なければグレーアウト
                _tabList.SetTabToGrayByIndex(i - 1, true);
            }

            // Renames the tab object to Class_i(Clone), e.g. Class_3(Clone).
            tab.name = $"Class_{i}(Clone)";
        }

        _tabList.Reset();
        // Tabの初期作成
        _tabList.SelectTabByIndex((int)existClanType - 1, true);
    }

    /// <summary>
    /// Reselecting the shown class does nothing unless _isUpdateDeckList is set. It starts true so
    /// the first selection always loads, and UpdateClassTab sets it again after a series or format
    /// change.
    /// </summary>
    private void ChangePage(CardBasePrm.ClanType classType)
    {
        if (_classType == classType && !_isUpdateDeckList) { return; }

        _classType = classType;
        _isUpdateDeckList = false;

        var param = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId((int)classType);
        _className.text = param._className;

        ClassCharaPrm.SetClassLabelSetting(_className, classType);

        _classCharaTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(GetClassCharaPath(classType, true), true) as Texture;
        _classBG.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(GetClassBGPath(classType, true), true) as Texture;

        StartCoroutine(LoadTopCardResource(classType, InitDeckList));
    }

    /// <summary>
    /// Items are pooled and never destroyed: all are hidden, then reused by index and created only
    /// when the list is longer. For example, with 5 pooled items and 3 matching decks, items 0–2
    /// are reinitialised and 3–4 stay hidden. OnClick is reassigned rather than added, so handlers
    /// do not stack on reused items.
    /// </summary>
    private void InitDeckList(CardBasePrm.ClanType classType)
    {
        for (int i = 0; i < _deckIntroductionItem.Count; i++)
        {
            _deckIntroductionItem[i].gameObject.SetActive(false);
        }

        List<DeckIntroductionTask.IntroductionData> introList = new List<DeckIntroductionTask.IntroductionData>();
        for (int i = 0; i < _introductionTask._result.Count; i++)
        {
            DeckIntroductionTask.IntroductionData data = _introductionTask._result[i];
            if (data.Deck.GetDeckClassID() == (int)classType && data.Deck.Format == _formatState)
            {
                introList.Add(data);
            }
        }
        for (int i = 0; i < introList.Count; i++)
        {
            DeckIntroductionItem target = null;
            if (i < _deckIntroductionItem.Count)
            {
                target = _deckIntroductionItem[i];
                target.gameObject.SetActive(true);
            }
            else
            {
                target = NGUITools.AddChild(_deckListGrid.gameObject, _introductionItemPrefab).GetComponent<DeckIntroductionItem>();
                _deckIntroductionItem.Add(target);
            }
            target.Initialize(introList[i]);
            target.OnClick = (data) =>
            {
                OnClickDeck(data);
            };
        }

        // Grid and scroll view are reset after items change visibility so the layout and scroll
        // position match the new list.
        _deckListGrid.Reposition();
        _scrollView.ResetPosition();
    }

    /// <summary>
    /// CheckExistFormatDeck may override the requested format before the sprites are drawn. The
    /// click handlers are assigned, not added, so calling this again replaces them.
    /// </summary>
    private void InitFormatBtn(Format format)
    {
        this._formatState = format;

        CheckExistFormatDeck();
        UpdateFormatBtnSprite(this._formatState);

        UIEventListener.Get(_btnRotation.gameObject).onClick = delegate { OnClickFormatBtn(Format.Rotation); };
        UIEventListener.Get(_btnUnlimited.gameObject).onClick = delegate { OnClickFormatBtn(Format.Unlimited); };
    }

    private void OnClickDeck(DeckIntroductionTask.IntroductionData data)
    {
        ShowDeckView(data.Deck);
    }

    /// <summary>
    /// The card detail and deck view are created once and reused, and the card detail comes first
    /// because the deck view's Init takes it. Both use the "Detail" layer, and OnCloseDeckView is
    /// passed as the view's close callback. The loading indicator opened here is closed at the end
    /// of CardLoadCoroutine.
    /// </summary>
    private void ShowDeckView(DeckData deck)
    {
        // 詳細同期用のレイヤー
        const string detailLayerStr = "Detail";

        // もっと見る - デッキ詳細画面と等価のlayerのもの
        if (_cardDetailObj == null)
        {
            _cardDetailObj = NGUITools.AddChild(gameObject, _cardDetailPrefab);
            _cardDetail = _cardDetailObj.GetComponent<CardDetailUI>();
            _cardDetail.Initialize(LayerMask.NameToLayer(detailLayerStr), CardMaster.CardMasterId.Default);
            _cardDetail.IsShowVoiceButton = false;
            _cardDetailObj.SetActive(false);
        }

        // もっと見る - デッキリスト
        if (_deckViewObj == null)
        {
            _deckViewObj = Instantiate(_deckViewPrefab);
            _cardList = _deckViewObj.GetComponent<UICardList>();
            _cardList.Init(gameObject, _cardDetail, null, OnCloseDeckView, detailLayerStr, true, null, 40);
            _deckViewObj.SetActive(false);
        }

        _scrollView.DisableSpring();
        UIManager.GetInstance().createInSceneCenterLoading();
        StartCoroutine(CardLoadCoroutine(deck));
    }

    /// <summary>
    /// Clears the previous deck from the list, loads the asset files for this deck's card ids, then
    /// fills the list. After one more frame it hides the dialog and shows the deck view. The loaded
    /// list is kept in _loadCardAssetList so closing the view can release it.
    /// </summary>
    private IEnumerator CardLoadCoroutine(DeckData deck)
    {
        var cardIDs = deck.GetCardIdList();
        _cardList.RemoveData();
        _loadCardAssetList = _cardList.GetLoadFileList(cardIDs as List<int>);
        yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadCardAssetList));
        _cardList.SetDeck(deck);
        _cardList.UpdateShortageRedEther();
        _cardList.SetShortageCardVisible(_cardList.IsEnableShortageCardVisible);
        _cardList.SetEnableDeckIntroductionObj();
        _cardList.ShowQRCode();
        yield return null;
        _dialog.SetDisp(false);
        _deckViewObj.SetActive(true);
        UIManager.GetInstance().closeInSceneCenterLoading();
    }

    /// <summary>
    /// The null check covers closing before any deck was opened, since the asset list is only
    /// assigned in CardLoadCoroutine.
    /// </summary>
    private void OnCloseDeckView()
    {
        _dialog.SetDisp(true);
        _deckViewObj.SetActive(false);
        _scrollView.UpdatePosition();

        if (_loadCardAssetList != null)
        {
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadCardAssetList);
            _loadCardAssetList.Clear();
        }
    }
    
    private void ChangeToBaseRecommand()
    {
        isBaseRecommand = true;
        StartCoroutine(ChangeDeckIntroductionSeries());
    }

    /// <summary>
    /// In recommendation mode the series list comes from the normal task, so that task is run again
    /// before the drumroll opens.
    /// </summary>
    private void ChangeToSelectSeriesIdDialog()
    {
        if (isBaseRecommand)
        {
            StartCoroutine(InitIntroductionSeries());
        }
        else
        {
            CreateSelectSeriesIdDialog();
        }
    }

    private IEnumerator InitIntroductionBase()
    {
        yield return StartCoroutine(StartDeckIntroductionTask());
    }
    
    /// <summary>
    /// The flag is false only while the task is built, so a normal task is created. It is then set
    /// back to true so the drumroll's confirm and cancel handlers know recommendation mode was
    /// active.
    /// </summary>
    private IEnumerator InitIntroductionSeries()
    {
        isBaseRecommand = false;
        yield return StartCoroutine(StartDeckIntroductionTask());
        isBaseRecommand = true;
        SetSeriesId(_introductionTask.DisplaySeriesId);
        CreateSelectSeriesIdDialog();
    }

    /// <summary>
    /// The drumroll index maps to seriesIdList, and _seriesId changes live while scrolling. Confirm
    /// reloads only if the series changed or recommendation mode is being left. Cancel restores the
    /// previous id and, in recommendation mode, reruns the task, which builds the recommendation
    /// task again because the flag is still true.
    /// </summary>
    private void CreateSelectSeriesIdDialog()
    {
        int prevSeriesId = _seriesId;
        var seriesIdList = _introductionTask.ResultDeckSeriesIdList;

        Action<int> OnChangedFormat = (int i) =>
        {
            _seriesId = seriesIdList[i];
        };
        var dropList = _introductionTask.ResultDeckSeriesNameList;
        var selected = seriesIdList.IndexOf(_seriesId);

        var dialog = DrumrollDialog.Create(dropList, selected, OnChangedFormat);
        // Places the drumroll above the attach root's panel, e.g. root depth 10 gives dialog 15
        // and inside panel 16, and child panels are raised by depth + 2 on top of their own
        // values.
        int depth = _dialogAttachRoot.GetComponentInChildren<UIPanel>().depth + 5;
        dialog.SetPanelDepth(depth);
        dialog.InsideObject.GetComponent<UIPanel>().depth = depth + 1;
        foreach (var panel in dialog.InsideObject.GetComponentsInChildren<UIPanel>())
        {
            panel.depth += depth + 2;
        }
        dialog.SetTitleLabel(Wizard.Data.SystemText.Get("OtherTop_0066"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE;
        dialog.onPushButton1 = delegate
        {
            if (_seriesId != prevSeriesId 
                || isBaseRecommand)
            {
                isBaseRecommand = false;
                StartCoroutine(ChangeDeckIntroductionSeries());
            }
        };
        dialog.onCloseWithoutSelect = delegate
        {
            _seriesId = prevSeriesId;
            if (isBaseRecommand)
            {
                StartCoroutine(StartDeckIntroductionTask());
            }
        };
    }

    /// <summary>
    /// Reruns the task with the current flag and series, and only then checks formats, since that
    /// check may force a different format. Sprites and tabs are refreshed to match.
    /// </summary>
    private IEnumerator ChangeDeckIntroductionSeries()
    {
        yield return StartCoroutine(StartDeckIntroductionTask());
        CheckExistFormatDeck();
        UpdateFormatBtnSprite(_formatState);
        UpdateClassTab();
    }

    /// <summary>
    /// Reuses the existing tabs and grays or un-grays each one, unlike InitClassTab which only
    /// grays. Setting _isUpdateDeckList makes ChangePage reload even when the selected class stays
    /// the same.
    /// </summary>
    private void UpdateClassTab()
    {
        _isUpdateDeckList = true;
        var count = 9;
        var existClanType = CardBasePrm.ClanType.NONE;
        for (int i = 1; i < count; i++)
        {
            var classType = (CardBasePrm.ClanType)i;

            // クラスの存在チェック
            if (_introductionTask.IsExistClass(classType, _formatState))
            {
                if (existClanType == CardBasePrm.ClanType.NONE)
                {
                    existClanType = classType;
                }

                _tabList.SetTabToGrayByIndex(i - 1, false);
            }
            else
            {
                _tabList.SetTabToGrayByIndex(i - 1, true);
            }
        }

        _tabList.Reset();
        // Tabの初期作成
        _tabList.SelectTabByIndex((int)existClanType - 1, true);
    }

    // フォーマットボタンタップ処理
    private void OnClickFormatBtn(Format inFormat)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

        if (_formatState == inFormat)
        {
            return;
        }

        UpdateFormatBtnSprite(inFormat);

        _formatState = inFormat;

        UpdateClassTab();
    }

    // スプライトを書き換える
    private string RenameSpriteString(string str, bool isEnable)
    {
        var offStr = isEnable ? "_off" : "_on";
        var onStr = isEnable ? "_on" : "_off";

        return str.Replace(offStr, onStr);
    }

    /// <summary>
    /// Formats other than Rotation and Unlimited leave both sprites as they are.
    /// </summary>
    private void UpdateFormatBtnSprite(Format inFormat)
    {
        switch (inFormat)
        {
            case Format.Rotation:
                _btnRotation.normalSprite = RenameSpriteString(_btnRotation.normalSprite, true);
                _btnUnlimited.normalSprite = RenameSpriteString(_btnUnlimited.normalSprite, false);
                break;
            case Format.Unlimited:
                _btnRotation.normalSprite = RenameSpriteString(_btnRotation.normalSprite, false);
                _btnUnlimited.normalSprite = RenameSpriteString(_btnUnlimited.normalSprite, true);
                break;
        }
    }

    /// <summary>
    /// Grays out each format button that has no decks and forces the other format. If neither
    /// format has decks, the first branch chooses Unlimited.
    /// </summary>
    private void CheckExistFormatDeck()
    {
        bool existRotation = _introductionTask.IsExistFormat(Format.Rotation);
        bool existUnlimited = _introductionTask.IsExistFormat(Format.Unlimited);
        UIManager.SetObjectToGrey(_btnRotation.gameObject, !existRotation);
        UIManager.SetObjectToGrey(_btnUnlimited.gameObject, !existUnlimited);
        if (!existRotation)
        {
            _formatState = Format.Unlimited;
        }
        else if(!existUnlimited)
        {
            _formatState = Format.Rotation;
        }
    }
}
