/*
 * Shows the cards of one card set that can be exchanged for a point currency, grouped by class
 * tab, and runs the exchange. Init loads the currency icon and the profile atlas, then builds the
 * class tabs and asks the server for the card list and the user's point count. Picking a tab loads
 * card objects for that class into the scroll view, whose plates each show one card. An exchange
 * goes through a confirm dialog and a server call, then fetches the list again. Card objects and
 * the asset paths recorded for them are released before each new load and on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Cute;

/// <summary>
/// トクテンカード交換ダイアログ
/// </summary>
public class NtCardExchange : MonoBehaviour
{
    /// <summary>
    /// タブラベル
    /// </summary>
    private const string SPRITE_CLASS_TAB_NEUTRAL = "class_tab_neutral";

    /// <summary>
    /// 確認ダイアログの深度
    /// </summary>
    private const int CONFIRM_DIALOG_DEPTH = 100;

    /// <summary>
    /// カードオブジェクトの深度
    /// </summary>
    private const int CARD_OBJECT_DEPTH = 20;

    /// <summary>
    /// カードオブジェクトのスケール
    /// </summary>
    private const float CARD_OBJECT_SCALE = 0.36f;

    /// <summary>
    /// カードオブジェクト当たり判定のスケール
    /// </summary>
    private const float CARD_OBJECT_COLLIDER_SCALE = 0.9f;

    /// <summary>
    /// 表示するカードポイント画像
    /// </summary>
    [SerializeField]
    private UITexture _cardPointTexture = null;

    /// <summary>
    /// カードポイントのGoボタン
    /// </summary>
    [SerializeField]
    private GameObject _webBtn = null;

    /// <summary>
    /// カードポイントのラベル
    /// </summary>
    [SerializeField]
    private UILabel _labelCardPoint = null;

    /// <summary>
    /// カードのスクロールビュー
    /// </summary>
    [SerializeField]
    private Wizard.SimpleScrollViewUI _cardScrollView = null;

    /// <summary>
    /// カードがない場合のラベル
    /// </summary>
    [SerializeField]
    private UILabel _labelNoCardList = null;

    /// <summary>
    /// クラスのタブ一覧
    /// </summary>
    [SerializeField]
    private Wizard.UI.Common.TabList _tabListClass = null;

    /// <summary>
    /// クラスのタブ
    /// </summary>
    [SerializeField]
    private UISprite _spriteClassTab = null;

    /// <summary>
    /// 購入確認ダイアログ
    /// </summary>
    [SerializeField]
    private Wizard.PurchaseConfirm _purchaseConfirmDialog = null;

    /// <summary>
    /// profileアトラス
    /// </summary>
    private UIAtlas _atlasProfile = null;

    /// <summary>
    /// ロードしたリソースリスト
    /// </summary>
    private List<string> _loadedResourceList = new List<string>();

    /// <summary>
    /// ロードしたカードリソースリスト
    /// </summary>
    private List<string> _loadedCardResourceList = new List<string>();

    /// <summary>
    /// 表示するカード情報のDictionary
    /// </summary>
    private Dictionary<CardBasePrm.ClanType, List<NtCardExchangeInfo>> _CardDict = new Dictionary<CardBasePrm.ClanType, List<NtCardExchangeInfo>>();

    /// <summary>
    /// カードオブジェクト一覧
    /// </summary>
    private List<UIBase_CardManager.CardObjData> _cardObjectList = null;

    /// <summary>
    /// カードオブジェクトのルート
    /// </summary>
    [SerializeField]
    private GameObject _cardObjectRoot = null;

    /// <summary>
    /// カードの詳細UI
    /// </summary>
    [SerializeField]
    private GameObject _cardDetailRoot = null;

    /// <summary>
    /// カードの詳細画面
    /// </summary>
    private CardDetailUI _cardDetail = null;

    /// <summary>
    /// カードの詳細で表示しているカードの番号
    /// </summary>
    private int _cardDetailIndex = 0;

    /// <summary>
    /// 表示しているクラスタイプ
    /// </summary>
    private CardBasePrm.ClanType _displayClassType;

    /// <summary>
    /// 選択中のトクテンカードシリーズIDTable
    /// </summary>
    private ExchangeInfoTask.ExchangeSeries _exchangeSeries = null;

    /// <summary>
    /// 保持カードポイント数
    /// </summary>
    private int _userCount = 0;

    /// <summary>
    /// アイコン
    /// </summary>
    private Texture _icon;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(ExchangeInfoTask.ExchangeSeries exchangeSeries)
    {
        // The series is kept because later server calls, plates and dialogs read its currency id
        // and target card set.
        _exchangeSeries = exchangeSeries;
        string texName = Wizard.ShopCommonUtility.GetExchangeTexName(_exchangeSeries.currency_type, _exchangeSeries.currency_id, Wizard.ShopCommonUtility.TexType.currency);
        string resourcesPath = Toolbox.ResourcesManager.GetAssetTypePath(texName, ResourcesManager.AssetLoadPathType.ExchangeCurrency, true);
        _icon = Toolbox.ResourcesManager.LoadObject(resourcesPath, true, false) as Texture;
        // The same texture is passed to every plate and the confirm dialog, so it is loaded once
        // here.
        _cardPointTexture.mainTexture = _icon;

        UIEventListener.Get(_webBtn).onClick = (g) =>
        {
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(Wizard.Data.SystemText.Get("Nt_tokuten_card_kit_004"), Wizard.Data.SystemText.Get("Nt_Common_008"));
        };

        // Stays hidden until the first server response in UpdateExchangeableCardList sets the real
        // point count.
        _labelCardPoint.gameObject.SetActive(false);
        InitCardDetail();
        // The tabs need the profile atlas for their sprite, so they are built only after the atlas
        // has loaded; the first list shown is ClanType.ALL.
        StartCoroutine(LoadInitialResources(() =>
        {
            InitClassTab();
            UpdateExchangeableCardList(CardBasePrm.ClanType.ALL);
        }));
    }

    /// <summary>
    /// 初期表示用リソースのロード
    /// </summary>
    private IEnumerator LoadInitialResources(System.Action onFinish)
    {
        // The loading indicator covers the atlas load and is closed before onFinish runs.
        UIManager.GetInstance().createInSceneCenterLoading(false, false);
        yield return StartCoroutine(LoadProfileAtlas());

        // ロード終了
        UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        onFinish.Call();
    }

    /// <summary>
    /// profileアトラスのロード
    /// </summary>
    private IEnumerator LoadProfileAtlas()
    {
        string profileAtlasName = UIManager.GetInstance().GetSceneAssetPath(Wizard.UIAtlasManager.AssetBundleNames.Profile, null, false);
        // The asset is loaded by the path built with false, and that path is the one recorded for
        // unloading; the object itself is then read through the path built with true.
        yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetAsync(profileAtlasName));
        _loadedResourceList.Add(profileAtlasName);
        profileAtlasName = UIManager.GetInstance().GetSceneAssetPath(Wizard.UIAtlasManager.AssetBundleNames.Profile, null, true);
        _atlasProfile = Toolbox.ResourcesManager.LoadObject<GameObject>(profileAtlasName, true, false).GetComponent<UIAtlas>();
    }

    /// <summary>
    /// 使用したリソースのアンロード
    /// </summary>
    private void UnloadResources()
    {
        // Releases only the atlas asset recorded in LoadProfileAtlas; card assets are tracked
        // apart and released by UnloadCardObject.
        Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
        _loadedResourceList.Clear();
    }

    /// <summary>
    /// 破棄時呼び出し
    /// </summary>
    private void OnDestroy()
    {
        UnloadResources();
        UnloadCardObject();
    }

    /// <summary>
    /// カードの詳細の初期化
    /// </summary>
    private void InitCardDetail()
    {
        // The detail dialog is created once and reused; its drag and update callbacks let it step
        // through _cardObjectList by _cardDetailIndex.
        _cardDetail = Wizard.DialogCreator.CreateCardDetailDialog(_cardDetailRoot, "Detail");
        _cardDetail.OnDragCard = CardDetailDragCallback;
        _cardDetail.OnDetailCardUpdate = UpdateCardDetailArrowButtonVisible;
        _cardDetail.gameObject.SetActive(false);
    }

    /// <summary>
    /// カードオブジェクトのロード
    /// </summary>
    /// <param name="cardIdList">ロードするカードIDリスト</param>
    /// <param name="onFinish">ロード終了時に呼び出されるfunction</param>
    private IEnumerator LoadCardObject(List<int> cardIdList, System.Action onFinish)
    {
        // An empty list finishes at once and keeps the current card objects.
        if (cardIdList.Count == 0)
        {
            onFinish.Call();
            yield break;
        }

        // The previous class's objects and their assets are released before the new set is loaded.
        UnloadCardObject();

        var uiMgr = UIManager.GetInstance();
        //ロード開始
        uiMgr.createInSceneCenterLoading(false, false);
        bool isLoaded = false;
        // CardLoadSelect reports completion through a callback, so the flag is polled once per
        // frame until it is set.
        uiMgr.CardLoadSelect(null, cardIdList, gameObject.layer, true, () =>
        {
            isLoaded = true;
        });
        while (isLoaded == false)
        {
            yield return null;
        }
        //ロード終了
        InitCardObject();

        uiMgr.closeInSceneCenterLoading(true, false);
        onFinish.Call();
    }

    /// <summary>
    /// カードオブジェクトの初期化
    /// </summary>
    private void InitCardObject()
    {
        List<UIBase_CardManager.CardObjData> determinationList = UIManager.GetInstance().getCardList2DObjs();
        // The objects are copied into this dialog's own list and the shared list is cleared, so
        // from here on this dialog destroys them.
        _cardObjectList = new List<UIBase_CardManager.CardObjData>(determinationList);
        determinationList.Clear();

        List<string> assetPathList = Toolbox.ResourcesManager.CardListAssetPathList;
        // The asset paths are taken over the same way, so UnloadCardObject can release them later.
        _loadedCardResourceList.AddRange(new List<string>(assetPathList));
        assetPathList.Clear();

        if (_cardObjectList == null)
        {
            return;
        }

        for (int i = 0; i < _cardObjectList.Count; i++)
        {
            GameObject cardObject = _cardObjectList[i].CardObj;
            // Objects start hidden and parked under _cardObjectRoot; a plate makes one visible
            // when it takes it in SetCardObject.
            cardObject.SetActive(false);

            // マテリアル上のテクスチャをuiテクスチャに変更する
            foreach (UITexture tempTexture in cardObject.GetComponentsInChildren<UITexture>())
            {
                // For each child texture named CardTexture, the texture held by its material is
                // moved to mainTexture and the material is dropped.
                if (tempTexture.name.Contains("CardTexture"))
                {
                    var cardTexture = tempTexture.GetComponent<UITexture>();
                    var material = cardTexture.material;
                    cardTexture.mainTexture = material.mainTexture;
                    cardTexture.material = null;
                }
            }
            cardObject.transform.parent = _cardObjectRoot.transform;

            var template = cardObject.GetComponent<Wizard.CardListTemplate>();
            template.HideNum();
            template._newLabel.gameObject.SetActive(false);
            template.SetId(_cardObjectList[i].ids);
            template.SetScale(CARD_OBJECT_SCALE);
            template.AddDepth(CARD_OBJECT_DEPTH);

            // The loop index is copied so each click handler keeps its own card index instead of
            // sharing i.
            int tempIndex = i;
            template.AddColliderToFrame(CARD_OBJECT_COLLIDER_SCALE).onClick = (g) =>
            {
                // Storing the index lets drags and the arrow buttons step from the card the user
                // opened.
                _cardDetailIndex = tempIndex;
                _cardDetail.OnPushCardDetailOn(cardObject);
            };
        }
    }

    /// <summary>
    /// カードの詳細をドラッグした時のコールバック
    /// </summary>
    private void CardDetailDragCallback(Vector2 vec)
    {
        // 描画中は終了
        if (!_cardDetail.IsEnableShowDetail)
        {
            return;
        }

        float x = vec.x;
        // Drags with a horizontal distance under 70 are ignored.
        if (Mathf.Abs(x) < 70f)
        {
            return;
        }

        // A drag to the right goes back one card, a drag to the left goes forward: from index 2, x
        // = 120 gives 1 and x = -120 gives 3.
        int newIndex = _cardDetailIndex + (x > 0 ? -1 : 1);
        // Past either end the drag does nothing; with 4 cards, stepping forward from index 3 gives
        // 4, which is rejected.
        if (newIndex < 0 || _cardObjectList.Count <= newIndex)
        {
            return;
        }

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
        // The open detail is closed before the next card is shown, and the index is updated after
        // the switch.
        _cardDetail.CloseDefault(false);
        _cardDetail.ShowCardDetail(_cardObjectList[newIndex].CardObj);
        _cardDetailIndex = newIndex;
        UpdateCardDetailArrowButtonVisible();
    }

    /// <summary>
    /// カード詳細の矢印ボタンの表示を更新
    /// </summary>
    private void UpdateCardDetailArrowButtonVisible()
    {
        // With 5 cards, index 0 hides the left arrow and index 4 hides the right arrow; in between
        // both show.
        _cardDetail.LeftButtonVisible = _cardDetailIndex > 0;
        _cardDetail.RightButtonVisible = _cardDetailIndex < (_cardObjectList.Count - 1);
    }

    /// <summary>
    /// カードオブジェクトのアンロード
    /// </summary>
    private void UnloadCardObject()
    {
        Toolbox.ResourcesManager.RemoveAssetGroup(_loadedCardResourceList);
        _loadedCardResourceList.Clear();

        // The list is null until the first load, so the first call only clears the empty path
        // list.
        if (_cardObjectList != null)
        {
            for (int i = 0; i < _cardObjectList.Count; i++)
            {
                Destroy(_cardObjectList[i].CardObj.gameObject);
            }
            _cardObjectList.Clear();
        }
    }

    /// <summary>
    /// クラスのタブの初期化
    /// </summary>
    private void InitClassTab()
    {
        _spriteClassTab.atlas = _atlasProfile;
        // Builds one tab for each class value from 0 to 8; ALL_NOT_BASE gets the neutral sprite
        // and every other value gets a two-digit name, so 3 gives class_tab_03.
        for (int i = 0; i < 9; i++)
        {
            CardBasePrm.ClanType classType = (CardBasePrm.ClanType)i;
            string spriteName = (classType == CardBasePrm.ClanType.ALL_NOT_BASE
                                ? SPRITE_CLASS_TAB_NEUTRAL
                                : "class_tab_" + i.ToString("00"));
            var classTab = _tabListClass.AddTab((g) =>
            {
                // Choosing the class already on screen does nothing, which avoids reloading the
                // same card objects.
                if (classType == _displayClassType)
                {
                    return;
                }
                ShowExchangeableCardList(classType);
            }, spriteName);
            classTab.name = "Class_" + i.ToString() + "(Clone)";
        }

        // Resets the tab list once every tab has been added.
        _tabListClass.Reset();
    }

    /// <summary>
    /// 表示して入る所持カードポイントを更新
    /// </summary>
    private void UpdateDisplayCardPoint()
    {
        _labelCardPoint.text = GetHaveCardPoint().ToString();
    }

    /// <summary>
    /// 保持カードポイント数を取得する
    /// </summary>
    private int GetHaveCardPoint()
    {
        return _userCount;
    }

    /// <summary>
    /// 交換できるカードの一覧の更新(トクテンカードセット一つ分)
    /// </summary>
    /// <param name="displayClassType">表示するクラスのタイプ</param>
    private void UpdateExchangeableCardList(CardBasePrm.ClanType displayClassType)
    {
        // The server returns both the per-class card lists and the user's point count for the
        // target card set.
        var exchangeCardSetInfoTask = new ExchangeCardSetInfoTask();
        exchangeCardSetInfoTask.SetParameter(_exchangeSeries.target_card_set);
        StartCoroutine(Toolbox.NetworkManager.Connect(exchangeCardSetInfoTask,
        (code) =>
        {
            // The whole dictionary is replaced, so exchanged flags and costs come from this
            // response.
            _CardDict = exchangeCardSetInfoTask.ExchangCardDict;
            // The count must be set before ShowExchangeableCardList, because plates read it to
            // grey out buttons the user cannot afford.
            _userCount = exchangeCardSetInfoTask.UserCount;
            // カード交換ポイント情報の更新
            if (Wizard.Data.Load.data._exchangeCurrency.ContainsKey(_exchangeSeries.currency_id))
            {
                // The cached currency value is updated only when the id is already present; no new
                // entry is added.
                Wizard.Data.Load.data._exchangeCurrency[_exchangeSeries.currency_id] = exchangeCardSetInfoTask.UserCount;
            }
            UpdateDisplayCardPoint();
            _labelCardPoint.gameObject.SetActive(true);
            // Redraws the same class that was shown when the request began.
            ShowExchangeableCardList(displayClassType);
        }, null, null));
    }

    /// <summary>
    ///トクテンカードを交換できるトクテンカードの一覧の表示
    /// </summary>
    private void ShowExchangeableCardList(CardBasePrm.ClanType classType)
    {
        _displayClassType = classType;
        // The dictionary must have an entry for the chosen class; each tab's class comes straight
        // from the loop in InitClassTab.
        List<NtCardExchangeInfo> cardList = _CardDict[_displayClassType];
        // The scroll view is hidden while the new card objects load, so stale plates are not
        // shown.
        _cardScrollView.SetVisiable(false);
        if (cardList.Count > 0)
        {
            // カードの一覧の表示
            List<int> ids = new List<int>(cardList.Count);
            Wizard.CardMaster m = Wizard.CardMaster.GetInstance(Wizard.CardMaster.CardMasterId.Default);
            for (int i = 0; i < cardList.Count; i++)
            {
                // Card objects are loaded by each card's resource id, in the same order as the
                // exchange list.
                Wizard.CardParameter cardParameter = m.GetCardParameterFromId(cardList[i].CardId);
                ids.Add(cardParameter.ResourceCardId);
            }
            StartCoroutine(LoadCardObject(ids, () =>
            {
                _cardScrollView.SetVisiable(true);
                // One plate is made for each card, and InitializePlate fills each by index.
                _cardScrollView.CreateScrollView(cardList.Count, InitializePlate);
                // カードが無いときのラベルを初期化
                _labelNoCardList.gameObject.SetActive(false);
            }));
        }
        else
        {
            // カードがない場合
            _labelNoCardList.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// スクロールビューのプレートの初期化
    /// </summary>
    private void InitializePlate(int index, GameObject plate)
    {
        List<NtCardExchangeInfo> cardList = _CardDict[_displayClassType];
        // Indexes past the end of the list hide the plate.
        if (cardList.Count <= index)
        {
            plate.SetActive(false);
            return;
        }

        var ntCardExchangePlate = plate.GetComponent<NtCardExchangePlate>();
        ntCardExchangePlate.SetData(cardList[index], GetHaveCardPoint(), OnClickConfirmExchangeButton, _icon, _exchangeSeries.target_card_set);
        // The same index is used for the exchange list and _cardObjectList, so the two must stay
        // in the same order.
        ntCardExchangePlate.SetCardObject(_cardObjectList[index].CardObj, _cardObjectRoot);
    }

    /// <summary>
    /// 交換ボタン押された
    /// </summary>
    private void OnClickConfirmExchangeButton(NtCardExchangeInfo cardExchangeInfo)
    {
        // The decide sound plays here; the exchange request itself is sent only from the confirm
        // dialog's first button.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        ShowConfirmExchangeDialog(cardExchangeInfo);
    }

    /// <summary>
    /// 交換確認ダイアログの表示
    /// </summary>
    private void ShowConfirmExchangeDialog(NtCardExchangeInfo cardExchangeInfo)
    {
        var st = Wizard.Data.SystemText;
        var dlg = UIManager.GetInstance()
                           .CreateDialogClose(false);
        dlg.SetSize(DialogBase.Size.S);
        dlg.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        // The title is filled with the long name of the series' target card set.
        dlg.SetTitleLabel(st.Get("Nt_tokuten_card_kit_005", Wizard.Data.Master.CardSetNameMgr.Get(_exchangeSeries.target_card_set.ToString()).LongName));
        dlg.SetButtonText(st.Get("Shop_0154"), null, null, null);
        dlg.SetPanelDepth(CONFIRM_DIALOG_DEPTH);
        // Only the first button triggers the exchange; the cancel button just closes the dialog.
        dlg.onPushButton1 += () =>
        {
            OnClickExchangeButton(cardExchangeInfo);
        };
        // A copy of the purchase confirm prefab becomes the dialog body and shows cost, card name,
        // current points and the icon.
        var purchaseConfirmDlg = Instantiate(_purchaseConfirmDialog);
        dlg.SetObj(purchaseConfirmDlg.gameObject);
        //トクテンカード交換の確認
        purchaseConfirmDlg.SetNtCardExchangeConfirmDialog(_exchangeSeries.target_card_set, cardExchangeInfo.ExchangePoint, st.Get("Shop_0152", cardExchangeInfo.GetExchangeCardText()), GetHaveCardPoint(), _icon);
    }

    /// <summary>
    /// カードの交換ボタンがクリックされた
    /// </summary>
    private void OnClickExchangeButton(NtCardExchangeInfo cardExchangeInfo)
    {
        var exchangeCardExchangeTask = new ExchangeCardExchangeTask();
        // The request names the card set and the card id chosen on the plate.
        exchangeCardExchangeTask.SetParameter(_exchangeSeries.target_card_set, cardExchangeInfo.CardId);
        StartCoroutine(Toolbox.NetworkManager.Connect(exchangeCardExchangeTask,
        (code) =>
        {
            // After the server accepts, a success dialog opens and the list is fetched again to
            // refresh points, exchanged flags and button states.
            ShowSuccessExchangeDialog(cardExchangeInfo.GetExchangeCardText());
            UpdateDisplayCardPoint();
            UpdateExchangeableCardList(_displayClassType);
        }, null, null));
    }

    /// <summary>
    /// 交換成功ダイアログの表示
    /// </summary>
    private void ShowSuccessExchangeDialog(string exchangedCardName)
    {
        var st = Wizard.Data.SystemText;
        var dlg = UIManager.GetInstance()
                           .CreateDialogClose(false);
        dlg.SetTitleLabel(st.Get("Common_0021"));
        dlg.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        dlg.SetText(st.Get("Shop_0155", exchangedCardName), true);
        // Uses the same panel depth as the confirm dialog, so it is drawn above the card list.
        dlg.SetPanelDepth(CONFIRM_DIALOG_DEPTH);
    }
}
