/*
 * Runs the card pack shop screen, from loading the pack list through buying packs and showing the
 * results. onFirstStart builds the top bar, card detail dialog, all-cards list, skip toggle and
 * the two format buttons, and hands callbacks to the pack area layout. Each onOpen asks the server
 * for pack info; its reply starts LoadCardPack_Coroutine, which shows any pending purchase
 * results, queues every pack's textures and then builds the drumroll for the chosen format and
 * index. A purchase click passes through loot box, affordability, daily limit and crystal checks
 * into a confirm dialog, and PurchasePack then sends the open request and gives the result to the
 * card pack manager. State shared across these steps includes _packOpenData, _isPackOpen,
 * _loadList, _isRotation, m_CurrentPackConfig and the remembered purchase info and count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Zenvalor;
using Tutorial;
using Wizard;
using Object = UnityEngine.Object;

/// <summary>
/// GachaUI.
/// </summary>
public class GachaUI : UIBase
{
  /// <summary>
  /// Reset to false in onFirstStart and again after a skipped-open result dialog has finished
  /// loading.
  /// </summary>
  public bool m_IsResultVibrate
  {
    get; set;
  }

  /// <summary>
  /// Assigned in onFirstStart, so GetInstance returns null until the first screen has started;
  /// onClose does not reset it.
  /// </summary>
  private static GachaUI _gachaUiInstance;

  /// <summary>
  /// Panel depth for the reward dialog and the gacha point confirm dialog; reward contents use
  /// DEPTH_REWARD_DIALOG_INNER (610), so they draw above their own panel.
  /// </summary>
  private const int DEPTH_REWARD_DIALOG_PANEL = 600;
  private const int DEPTH_REWARD_DIALOG_INNER = 610;
  private const int DEPTH_SELECT_BUY_NUM_DIALOG = 610;
  /// <summary>
  /// Tutorial dialogs use depth 1000, above the other depths used here, so they cover the shop
  /// while the guide runs.
  /// </summary>
  private const int DEPTH_TUTORIAL_BUY_CONFIRM = 1000;
  private const int DEPTH_TUTORIAL_LEGEND_PACK_DETAIL_MESSAGE_DIALOG = 1000;
  /// <summary>
  /// Also used as the sorting order of the exchange prompt in OnShowExchangeGachaPointDia.
  /// </summary>
  private const int SORTING_ORDER_TUTORIAL_LEGEND_PACK_DETAIL_MESSAGE_DIALOG = 37;
  private const int ORDER_REWARD_DIALOG = 2;
  /// <summary>
  /// At tutorial step 41 this pack is always the one shown, and it is the only drumroll item left
  /// without grey.
  /// </summary>
  public const int LEGEND_PACK_GACHA_ID = 90001;
  private const int DEFAULT_DRUMROLL_INDEX = 0;
  /// <summary>
  /// Upper bound on packs in one purchase for every multi type, and the fixed count for select-skin
  /// purchases.
  /// </summary>
  private const int MAX_CARD_PACK_NAM = 10;
  private const int DAILY_BUY_PACK_NAM = 1;
  public const int SPECIAL_CARD_PACK_NUM = 10;
  public const int FREE_10_PACKS_NUM = 10;
  /// <summary>
  /// Seconds GoToCardPackList waits after starting the fade-out before it swaps in the all-cards
  /// list.
  /// </summary>
  private const float WAIT_FADEOUT_FOR_DISPOSE = 1f;

  /// <summary>
  /// Asset paths this screen has asked to load; the load coroutine, ShowPackLayout and onClose all
  /// add to it, and UnloadAssets releases the whole group and empties it.
  /// </summary>
  private List<string> _loadList = new List<string>();

  [SerializeField]
  private UIToggle _skipToggleBtn;

  [SerializeField]
  private CardPackManager _cardPackManager;

  [SerializeField]
  private GameObject _cardPackTopPanel;
  [SerializeField]
  private GameObject _backGroundObj;
  [SerializeField]
  private UIAnchor _particleAnchor;

  [SerializeField]
  private CardDetailUI _cardDetailPrefab;
  private CardDetailUI _cardDetailDialog;

  [SerializeField]
  private GameObject _cardPackOpenUiPanel;

  [SerializeField]
  private PurchaseConfirm _prefabDialogPurchaseConfirm;
  [SerializeField]
  private GachaSelectBuyNumPopup _prefabDialogSelectBuyNumber;
  [SerializeField]
  private GachaResultBuyCardPackDialog _gachaResultDialog;

  [SerializeField]
  private GameObject _prefabRewardDialog;

  /// <summary>
  /// Mirrors the skip toggle; it is written to PlayerPrefs on close, passed to the card pack
  /// manager when opening, and sets the toggle checkmark alpha once the tutorial ends.
  /// </summary>
  private bool _isSkipOpen = false;

  private GameObject _cardPackTopBar;
  private TopBar _topBar;

  /// <summary>
  /// Result of the last pack open request, set in PurchasePack's success callback; the next
  /// LoadCardPack_Coroutine reads it to show results and rewards and then sets it back to null.
  /// </summary>
  private PackOpenDetail _packOpenData = null;

  [SerializeField]
  private ShopDrumrollScrollManager _drumrollManager;
  [SerializeField]
  private GameObject _scrollStopCollider;

  /// <summary>
  /// Both set by PurchasePack and read by ShowGachaPointExchangeable, which clears the flag so the
  /// exchange prompt is checked only once per purchase.
  /// </summary>
  private int _openedPackId;
  private bool _isCheckGachaPointConfirmDialog = false;

  private DialogBase _dialogQuickBuyGachaCrystal;
  /// <summary>
  /// Kept so that pressing purchase again while a daily-limit dialog is held creates no second one.
  /// </summary>
  private DialogBase _dialogDialyGachaLimits;

  /// <summary>
  /// Becomes true after the first successful purchase and is not cleared here; while true,
  /// GetViewPackId returns the last purchased pack and onClose destroys the opened card objects.
  /// </summary>
  private bool _isPackOpen;
  /// <summary>
  /// Guards PurchasePack against sending a second request; cleared in the success callback and in
  /// OnFailedErrorCodePackOpen.
  /// </summary>
  private bool _isBuyConnect = false;

  // カードパックの種類
  public enum CardPackType
  {
    NONE,

    CRYSTAL,                // 単発購入（クリスタルのみ）
    CRYSTAL_MULTI,          // 複数回購入（クリスタルのみ）
    DAILY,                  // 1日1回購入（クリスタルのみ）

    TICKET,                 // 単発購入（ショップチケット）
    TICKET_MULTI,           // 複数回購入（ショップチケット）

    RUPY,                   // 単発購入（ルピー）
    RUPY_MULTI,             // 複数回購入（ルピー）

    CRYSTAL_SPECIAL,        // 単発購入（特殊：10個入り）
    CRYSTAL_SELECT_SKIN,    // 単発購入(新規スキン無し時)

    FREE_10_PACKS,           // 単発購入(10パック引き)
  }

  [SerializeField]
  private UIButton _rotationBtn;
  [SerializeField]
  private UIButton _unlimitedBtn;

  /// <summary>
  /// True when the drumroll shows the rotation list, false for the unlimited list; only SetFormat
  /// writes it.
  /// </summary>
  private bool _isRotation = true;

  [SerializeField]
  private GameObject _rotationBadge;
  [SerializeField]
  private GameObject _unlimitedBadge;

  /// <summary>
  /// Sprite names SetFormat swaps between so the selected format button looks pressed.
  /// </summary>
  private const string FORMAT_BTN_ROTATION_ON = "btn_gacha_rotation_on";
  private const string FORMAT_BTN_ROTATION_OFF = "btn_gacha_rotation_off";
  private const string FORMAT_BTN_UNLIMITED_ON = "btn_gacha_unlimited_on";
  private const string FORMAT_BTN_UNLIMITED_OFF = "btn_gacha_unlimited_off";

  // オープン中か
  public bool IsDuringPackOpen
  {
    get;
    private set;
  }

  [SerializeField]
  private GameObject DetailCardBtn1;
  [SerializeField]
  private GameObject DetailCardBtn2;
  [SerializeField]
  private GachaPointExchangeDialog _gachaPointExchangeDialog;

  /// <summary>
  /// True only when the screen first started at tutorial step 41; ShowTutorialFinishTips clears it
  /// after showing the end tips once.
  /// </summary>
  private bool _isTutorial = false;

  /// <summary>
  /// Created in onFirstStart, ticked from onMove, shared with the pack area layout and disposed in
  /// onClose.
  /// </summary>
  private TimerMgr _timerManager;

  [SerializeField]
  private GachaPackAreaLayout _packAreaLayout;

  public static GachaUI GetInstance()
  {
    return _gachaUiInstance;
  }

  public GameObject btnCheckSkinInside;
  public UIButton btnSpecialPackInfo;

  /// <summary>
  /// The static instance is set first; the detail dialog is created before the all-cards list and
  /// the pack area layout, both of which are handed it, and base.onFirstStart runs last.
  /// </summary>
  public override void onFirstStart()
  {
    _gachaUiInstance = this;
    IsShowFooterMenu = true;
    m_IsResultVibrate = false;
    _timerManager = new TimerMgr();

    _backGroundObj.layer = LayerMask.NameToLayer("FrontUI");

    SystemText systemText = Data.SystemText;

    UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
    // The top bar's back target is MyPage with this parameter; once that view change finishes,
    // MyPageMenu is sent on to the card shop.
    param.MyPageMenuIndex = 5;
    param.IsCutCardMotion = true;
    param.OnFinishChangeView = () =>
    {
      MyPageMenu.Instance.GoToShopCard();
    };
    _topBar = UIManager.GetInstance().CreateTopBar(gameObject, systemText.Get("Shop_0001"), UIManager.ViewScene.MyPage, true, param);
    _cardPackTopBar = _topBar.gameObject;
    _cardPackTopBar.SetActive(true);

    // The detail dialog is created only once per screen object; the pack open panel is moved to
    // the same "Detail" layer so its cards and the dialog render together.
    if (_cardDetailDialog == null)
    {
      int detailLayer = LayerMask.NameToLayer("Detail");

      UIManager.GetInstance().SetLayerRecursive(_cardPackOpenUiPanel.transform, detailLayer);

      _cardDetailDialog = Instantiate<CardDetailUI>(_cardDetailPrefab);
      _cardDetailDialog.transform.parent = transform;
      _cardDetailDialog.transform.localPosition = Vector3.zero;
      _cardDetailDialog.transform.localScale = Vector3.one;
      _cardDetailDialog.gameObject.SetActive(false);
      _cardDetailDialog.Initialize(detailLayer);
      _cardDetailDialog.IsShowFlavorTextButton = true;
      _cardDetailDialog.IsShowVoiceButton = true;
      _cardDetailDialog.IsShowEvolutionButton = true;
      _cardDetailDialog.IsShowSpotCard = false;
    }

    if (CardPackAllList == null)
    {
      CardPackAllList = Object.Instantiate<CardPackAllListUI>(CardPackAllListPrefab);
      CardPackAllList.transform.parent = this.gameObject.transform;
      CardPackAllList.transform.localPosition = Vector3.zero;
      CardPackAllList.transform.localScale = Vector3.one;
      CardPackAllList.gameObject.SetActive(false);
      CardPackAllList.SetCardDetail(_cardDetailDialog);
    }

    // Restores the saved skip preference into both the field and the toggle before the onChange
    // handler is added, so setting it here plays no toggle sound.
    if(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.CARDPACK_CARD_AUTO_OPEN) == false)
    {
      _isSkipOpen = false;
      _skipToggleBtn.value = false;
    }
    else
    {
      _isSkipOpen = true;
      _skipToggleBtn.value = true;
    }
    EventDelegate.Add(this._skipToggleBtn.onChange, this.OnChangeSkipBtn);

    _particleAnchor.uiCamera = UIManager.GetInstance().getCamera();
    _particleAnchor.enabled = true;
    UIEventListener.Get(btnCheckSkinInside).onClick += OnClickPackDescription;

    // ファンクション作成
    _rotationBtn.onClick.Add(new EventDelegate(() =>
    {
      if(_isRotation)
      {
        return;
      }
      SetFormat(Format.Rotation);
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
      TweenAlpha.Begin(_drumrollManager.gameObject, 0, 0);
      CreateCardPackTop(0, false);
    }));

    // Same as the rotation handler but for the unlimited list; ignored while already on unlimited.
    _unlimitedBtn.onClick.Add(new EventDelegate(() =>
    {
      if(!_isRotation)
      {
        return;
      }
      SetFormat(Format.Unlimited);
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
      TweenAlpha.Begin(_drumrollManager.gameObject, 0, 0);
      CreateCardPackTop(0, false);
    }));

    // 背景のスケール設定
    if (UIManager.IsIphoneX == true)
    {
      // On these devices the background is scaled to 1.6 on x and y; z is kept as it was.
      _backGroundObj.transform.localScale = new Vector3(1.6f, 1.6f, _backGroundObj.transform.localScale.z);
    }

    // The tutorial purchase flow is used only when the saved step is exactly 41.
    _isTutorial = (Data.Load.data._userTutorial.TutorialStep == 41);
    if (_isTutorial == true)
    {
      ShowTutorialBuyCardPackDialog();
    }

    // ガチャポイント交換オープン対応
    if (FirstTips.IsFirstTipsOpen(FirstTips.TipsType.GachaPointExchange) == true && _isTutorial == false)
    {
      UIManager.GetInstance().StartFirstTips(FirstTips.TipsType.GachaPointExchange, null);
    }

    // These callbacks route the layout's exchange and purchase buttons back into this class, so
    // the layout needs them before any pack is shown.
    _packAreaLayout.SetCardDetailDialog(_cardDetailDialog);
    _packAreaLayout.SetTimer(_timerManager);
    _packAreaLayout.SetOnClickExchangePackPoint(OnPushExchangeGachaPoint);
    _packAreaLayout.SetOnClickPurchaseButton(OnClickPurchaseButton);

    base.onFirstStart();
  }

  /// <summary>
  /// Ticks the shared timer manager on each call before the base update.
  /// </summary>
  public override void onMove()
  {
    _timerManager.Update();
    base.onMove();
  }

  private void ShowTutorialBuyCardPackDialog()
  {
    // An OK-only dialog placed at depth 1000 and sorting order 37 on this screen's layer; when it
    // closes, the layout switches to the tutorial ticket purchase button.
    DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
    dialogBase.SetText(Data.SystemText.Get("Tutorial_0013"), false);
    dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
    dialogBase.gameObject.SetLayer(gameObject.layer);
    dialogBase.SetBackViewLayer(gameObject.layer);
    dialogBase.SetPanelDepth(DEPTH_TUTORIAL_LEGEND_PACK_DETAIL_MESSAGE_DIALOG);
    dialogBase.SetPanelSortingOrder(SORTING_ORDER_TUTORIAL_LEGEND_PACK_DETAIL_MESSAGE_DIALOG);
    MyPageMenu.Instance.SetGuideToOkOnlyDialog(dialogBase);

    dialogBase.OnClose = () =>
    {
      _packAreaLayout.SetTutorialTicketPurchasebutton();
    };
  }

  /// <summary>
  /// Refreshes currency labels and bars, then always requests pack info, which starts the whole
  /// load and drumroll build chain.
  /// </summary>
  protected override void onOpen()
  {
    base.onOpen();
    UIManager.GetInstance().UpDateRupyNum();
    UIManager.GetInstance().UpDateCrystalNum();

    if (_cardPackTopBar != null)
    {
      _cardPackTopBar.SetActive(true);
    }

    UIManager.GetInstance().ShowFooterMenu(true);

    if (IsShowFooterMenu)
    {
      UIManager.GetInstance().ShowFooterMenu(true);
    }
    if (_backGroundObj != null)
    {
      _backGroundObj.SetActive(true);
    }

    // チュートリアル終了後にショップに推移した場合、ショップをグレーアウトしておく
    if (_isTutorial == true && Data.Load.data._userTutorial.TutorialStep == 100)
    {
      SetTutorialMode(false);
      UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();
      UIManager.GetInstance()._Footer.UpdateSoloPlayBadgeIcon();
    }

    GetPackInfoTask();

    SignAppearManager.GetInstance().RemoveSign("100020201");

  }

  /// <summary>
  /// Saves the skip preference, then releases what this screen loaded. The order matters: card
  /// asset paths are moved into _loadList before UnloadAssets so they are freed with the pack
  /// textures.
  /// </summary>
  protected override void onClose()
  {
    base.onClose();

    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.CARDPACK_CARD_AUTO_OPEN, _isSkipOpen);

    // インスタンスの削除
    if (_isPackOpen)
    {
      // Card objects exist only after a pack was opened, so they are destroyed only when
      // _isPackOpen is set.
      List<UIBase_CardManager.CardObjData> cardList = UIManager.GetInstance().getCardList2DObjs();
      if (cardList.Count > 0)
      {
        cardList.ForEach(g =>
        {
          Destroy(g.CardObj);
        });
      }
      if (Toolbox.ResourcesManager.CardListAssetPathList.Count > 0)
      {
        _loadList.AddRange(Toolbox.ResourcesManager.CardListAssetPathList);
        Toolbox.ResourcesManager.CardListAssetPathList.Clear();
      }
      MyPageMenu.SetEnableReloadCard();
    }

    _timerManager.Dispose();
    UnloadAssets();
    UIManager.GetInstance().DestroyView(UIManager.ViewScene.Gacha);
    // When the block above has already moved and cleared the card asset list this finds it empty;
    // otherwise it frees any card assets still listed.
    if (Toolbox.ResourcesManager.CardListAssetPathList != null && Toolbox.ResourcesManager.CardListAssetPathList.Count > 0)
    {
      Toolbox.ResourcesManager.RemoveAssetGroup(Toolbox.ResourcesManager.CardListAssetPathList);
      Toolbox.ResourcesManager.CardListAssetPathList.Clear();
    }

    Wizard.ToolboxGame.UIManager.getUIBase_CardManager().UnloadSleeveTexture();
  }

  /// <summary>
  /// Releases every path in _loadList as one group and empties the list so the same paths are not
  /// released twice.
  /// </summary>
  private void UnloadAssets()
  {
    Toolbox.ResourcesManager.RemoveAssetGroup(_loadList);
    _loadList.Clear();
  }

  /// <summary>
  /// Picks the pack info API by whether the tutorial step is 100; the callback does not look at the
  /// result code, and it starts loading packs and updates the footer shop badge.
  /// </summary>
  private void GetPackInfoTask()
  {
    bool isNotTutorialEnd = (Data.Load.data._userTutorial.TutorialStep != 100);
    PackInfoTask task = new PackInfoTask(isNotTutorialEnd ? ApiType.Type.SHOP_PACK_INFO_V2 : ApiType.Type.SHOP_PACK_INFO_V2_TUTORIAL_END);
    task.SetParameter();
    StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) =>
    {
      StartLoadCardPack(task.PackFirstTransitionData);
      UIManager.GetInstance()._Footer.SetShopBadgeIconVisible(task.NeedsFooterBadgeIcon);
    }));
  }

  private void BackToMyPage()
  {
    UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
    param.NotWait();
    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
  }

  private void StartLoadCardPack(PackInfoTask.PackFirstTransition packFirstTransition)
  {
    // True only when this screen started at step 41 and the saved step is now 100, meaning the
    // tutorial ended while the screen was open.
    bool isTurorialEnd = (_isTutorial && Data.Load.data._userTutorial.TutorialStep == 100);
    StartCoroutine(LoadCardPack_Coroutine(() =>
    {
      int packIdIndex = SetFormatAndGetIndex(isTurorialEnd, packFirstTransition);
      CreateCardPackTop(packIdIndex);
    }));
  }

  /// <summary>
  /// 表示対象のPackIDと初期選択PackIDから、画面の表示フォーマット（ローテ / ローテ無し）と表示対象のIndexを取得します
  /// </summary>
  /// <param name="isTutorialEnd"></param>
  /// <param name="packFirstTransition"></param>
  /// <returns>一致するPackIDが見つからなかった場合は0番目のIndexを返す</returns>
  private int SetFormatAndGetIndex(bool isTutorialEnd, PackInfoTask.PackFirstTransition packFirstTransition)
  {
    // 表示対象のIDを取得する
    int viewPackId = GetViewPackId(isTutorialEnd, packFirstTransition);
    // 表示対象のIDのフォーマットを設定する
    SetFormat(GetFormatByViewPackId(viewPackId));

    // The list must hold at least one pack, because a missing id falls back to element 0. Example:
    // id 10005 is not in the list, so the index becomes 0 and viewPackId becomes that first pack's
    // id before the first-transition check.
    List<PackConfig> currentPackList = GetCurrentFormatPackList();

    // 指定されたPackIDのIndexを表示対象のフォーマットのリストから探す
    int packIdIndex = currentPackList.FindIndex(data => data.PackId == viewPackId);
    // 存在しない場合は0番目を表示する
    if (packIdIndex < 0)
    {
      packIdIndex = 0;
      viewPackId = currentPackList[packIdIndex].PackId;
    }

    // 開始時演出があった場合は登場演出を再生しないように登録しておく
    if (packFirstTransition != null && packFirstTransition.PackId == viewPackId)
    {
      packFirstTransition.SaveViewed();
    }

    return packIdIndex;
  }

  /// <summary>
  /// 表示対象のPackIDを取得します
  /// </summary>
  /// <param name="isTutorialEnd"></param>
  /// <returns></returns>
  private int GetViewPackId(bool isTutorialEnd, PackInfoTask.PackFirstTransition packFirstTransition)
  {
    // チュートリアル中
    if (Data.Load.data._userTutorial.TutorialStep == 41)
    {
      return LEGEND_PACK_GACHA_ID;
    }

    // チュートリアル終了時
    if (isTutorialEnd == true)
    {
      // Takes the highest id in the rotation card set list, moves to its additional pack if one
      // exists, and saves the result as the last purchase so later visits open on it.
      int viewPackIdFromTutorialEnd = Data.Load.data.RotationCardSetList.Max();

      // 追加パックがあったらIDを購入済みにする
      PackConfig _pack = GetAdditionalPackByBasePackId(viewPackIdFromTutorialEnd);
      if(_pack != null)
      {
        viewPackIdFromTutorialEnd = _pack.PackId;
      }

      PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID, viewPackIdFromTutorialEnd);

      // 開始時演出があった場合はチュートリアルで初期表示されたパックIDを購入済みにする
      if (packFirstTransition != null)
      {
        packFirstTransition.SaveViewed();
      }

      return viewPackIdFromTutorialEnd;
    }

    // ガチャ画面からの戻りとかチュートリアルとかじゃない通常時
    if (_isPackOpen)
    {
      // ガチャ実行時
      return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID);
    }

    // 内部データ外から呼ばれた場合(setParamを通っていない場合)
    GachaUIParam param = UIManager.GetInstance().GetCurrentSceneParam<GachaUIParam>();
    // An override from the scene parameter is replaced by its additional pack only in the two
    // cases below; otherwise the requested id is returned unchanged.
    if (param.EnableOverRideDefaultPackId == true)
    {
      // 追加パックがあったらIDを追加パックに.
      int viewPackId = param.OverrideDefaultPackId;
      PackConfig _pack = GetAdditionalPackByBasePackId(viewPackId);
      if(_pack != null)
      {
        // When the pending opening transition is for exactly this additional pack, both saved ids
        // are set to it and it is returned.
        if(packFirstTransition != null && packFirstTransition.IsUpdate() && _pack.PackId == packFirstTransition.PackId)
        {
          // 開始時演出があって、追加パックが用意されている場合。最終購入パックを開始時に変更する（追加ではなく、ベース）
          PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID, packFirstTransition.PackId);

          // あと、追加パックIDが最終追加パックを更新した上で返して演出をスキップさせる
          PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID_IN_EXIST_ADDITIONALPACK, packFirstTransition.PackId);

          return packFirstTransition.PackId;
        }
        else if (_pack.PackId == PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID_IN_EXIST_ADDITIONALPACK))
        {
          // SAOガチャの初期IDの場合、送られて来た初期IDではなく、保存済みの最終購入追加パックIDを強制する
          return _pack.PackId;
        }
        else
        {
          // 追加パック演出を再生しない場合
          return viewPackId;
        }
      }
      else
      {
        // 追加パックが無かった場合
        return viewPackId;
      }
    }

    // 開始時演出があった場合は初期表示されたパックIDを購入済みにする
    if (packFirstTransition != null && packFirstTransition.IsUpdate())
    {
      // 開始時演出があった場合でも後から追加パックがあった可能性があるので、残してあった最終購入パックIDはUpdateする。
      PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID, packFirstTransition.PackId);

      // 今回和りのパックが追加パックだった場合は最終購入追加パックも更新する
      if (IsAdditionalPackId(packFirstTransition.PackId))
      {
        PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID_IN_EXIST_ADDITIONALPACK, packFirstTransition.PackId);
      }
      return packFirstTransition.PackId;
    }

    // ガチャを引いた後でもトップバーの戻るで戻って来たとかシーン遷移を挟んで戻って来た時用。
    return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID);
  }

  /// <summary>
  /// 引数のPackIDからフォーマットを取得します
  /// </summary>
  /// <param name="viewPackId"></param>
  /// <returns></returns>
  private Format GetFormatByViewPackId(int viewPackId)
  {
    // -1 maps to Rotation without looking at the id ranges.
    if (viewPackId != -1 && IsUnlimitedCardPackId(viewPackId))
    {
      return Format.Unlimited;
    }

    return Format.Rotation;
  }

  /// <summary>
  /// Must be paired with ReSetDragEvent; calling it twice in a row stores OnDragDetailCard itself
  /// as the old handler, so the reset would not bring back the original one.
  /// </summary>
  public void SetDragEvent()
  {
    oldDragAction = _cardDetailDialog.OnDragCard;
    _cardDetailDialog.OnDragCard = OnDragDetailCard;
  }

  public void ReSetDragEvent()
  {
    _cardDetailDialog.OnDragCard = oldDragAction;
    oldDragAction = null;
  }

  /// <summary>
  /// Shows any pending purchase results, then queues textures for every pack in PackInfo (both
  /// formats) plus the shop icon, and calls callback once the whole group has loaded.
  /// </summary>
  private IEnumerator LoadCardPack_Coroutine(System.Action callback)
  {
    ResourcesManager resMgr = Toolbox.ResourcesManager;

    // 課金完了時の報酬ダイアログ表示

    bool needTutorialTips = _isTutorial;
    // 演出スキップ対応
    if (_cardPackManager.IsSkipped && _packOpenData != null)
    {
      // The result dialog's own close handlers show the tutorial tips and the exchange prompt, so
      // the branches below must not show the tips again.
      needTutorialTips = false;
      _gachaResultDialog.Create(_packOpenData, _cardDetailDialog, m_PurchaseGachaNum);
      _gachaResultDialog.AddOnCloseStart(() =>
      {
        ShowGachaPointExchangeable();
      });

      _gachaResultDialog.AddOnClose(() =>
      {
        ShowTutorialFinishTips();
      });

      // Waits frame by frame until the result dialog has finished loading, and only then closes
      // the in-scene loading overlay.
      while (_gachaResultDialog.IsLoading == true)
      {
        yield return null;
      }

      UIManager.GetInstance().closeInSceneCenterLoading(true);

      m_IsResultVibrate = false;
    }
    // 演出スキップ対応ここまで

    if (_packOpenData != null)
    {
      // With rewards, the reward dialog's OnClose handles the tips and the exchange prompt, and
      // result dialog flicking stays off until then.
      if (_packOpenData.reward_list.Count > 0)
      {
        _gachaResultDialog.IsFlickEnable = false;

        CreateRewardDialog(needTutorialTips);
      }
      else
      {
        if (needTutorialTips == true)
        {
          ShowTutorialFinishTips();
        }
        // When skipped, the result dialog's close-start handler has already been given the
        // exchange prompt.
        if(!_cardPackManager.IsSkipped)
        {
            ShowGachaPointExchangeable();
        }
      }

      // Stops at the first RR card, so the rater is called at most once per purchase.
      for (int i = 0; i < _packOpenData.pack_list.Count; ++i)
      {
        if (CardMaster.GetInstance().GetCardParameterFromId(_packOpenData.pack_list[i].card_id).Rarity == (int)BuffConverter.Rarity.RR)
        {
          GameMgr.GetIns().GetAppRater().CallRater();
          break;
        }
      }
    }
    // Cleared after CreateRewardDialog has read reward_list, so each result is shown only once.
    _packOpenData = null;

    // 画像のキャッシュ予約中に画面遷移した行った場合の考慮
    List<PackConfig> packList = Data.PackInfo.dataList;
    for (int i = 0; i < packList.Count; i++)
    {
      PackConfig packVo = packList[i];

      _loadList.Add(packVo.GetPackPosterTexturePath(false));
      _loadList.Add(packVo.GetPackTitleLogoTexturePath(false));
      _loadList.Add(packVo.GetPackIconTexturePath(false));
      _loadList.Add(packVo.GetPackDrumrollLogoTexturePath(false));
      // A bonus poster is loaded only for prerelease packs that are not count limited.
      if(packVo.IsPrerelease && !packVo.PrereleasePurchaseInfo.IsCountLimitedPrerelease)
      {
        _loadList.Add(packVo.GetPackBounsPosterTexturePath(false));
      }

      List<PackBannerData> bannerList = packVo.ListPackBanner;
      for (int j = 0; j < bannerList.Count; j++)
      {
        _loadList.Add(resMgr.GetAssetTypePath(bannerList[j].BannerFileName, ResourcesManager.AssetLoadPathType.ShopCardPack));
      }
    }
    _loadList.Add(resMgr.GetAssetTypePath("cmn_shop_icon_1", ResourcesManager.AssetLoadPathType.Effect2D));

    resMgr.StartCoroutine_LoadAssetGroupAsync(_loadList, () =>
    {
      callback.Call();
    });
  }

  /// <summary>
  /// Reads _packOpenData.reward_list as it builds, so it has to run before LoadCardPack_Coroutine
  /// clears that field.
  /// </summary>
  private void CreateRewardDialog(bool needTutorialTips)
  {
    DialogBase _dialogReward = UIManager.GetInstance().CreateDialogClose(false);
    _dialogReward.SetSize(DialogBase.Size.M);
    _dialogReward.SetTitleLabel(Data.SystemText.Get("Dia_BuyCard_004_Title"));
    _dialogReward.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
    _dialogReward.gameObject.layer = LayerMask.NameToLayer("MyPage");
    _dialogReward.SetBackViewLayer(LayerMask.NameToLayer("MyPage"));
    _dialogReward.SetPanelSortingOrder(2);
    _dialogReward.gameObject.transform.localPosition = Vector3.back;
    _dialogReward.SetBackViewPosition(Vector3.back);
    _dialogReward.SetPanelDepth(DEPTH_REWARD_DIALOG_PANEL);
    _dialogReward.OnClose = () =>
    {
      _gachaResultDialog.IsFlickEnable = true;
      if (needTutorialTips)
      {
        ShowTutorialFinishTips();
      }

      if (!_cardPackManager.IsSkipped)
      {
        ShowGachaPointExchangeable();
      }
    };

    // 報酬ダイアログ
    RewardBase _dialogRewardContents = NGUITools.AddChild(_dialogReward.gameObject, _prefabRewardDialog.gameObject).GetComponent<RewardBase>();
    // Inner depth 610 sits above the dialog panel's 600, so the reward list draws over the dialog
    // frame.
    _dialogRewardContents.GetComponent<UIPanel>().depth = DEPTH_REWARD_DIALOG_INNER;
    _dialogRewardContents.GetComponent<UIPanel>().sortingOrder = 2;

    _dialogRewardContents.SetCardDetailUI(_cardDetailDialog);

    for (int i = 0; i < _packOpenData.reward_list.Count; ++i)
    {
      _dialogRewardContents.AddReward(_packOpenData.reward_list[i]);
    }
    _dialogRewardContents.EndCreate();
  }

  /// <summary>
  /// Runs at most once, because it clears _isTutorial; it also marks the exchange first tips
  /// finished so they are not shown afterwards, and the back key is enabled again when the tips
  /// close.
  /// </summary>
  private void ShowTutorialFinishTips()
  {
    if (_isTutorial == true)
    {
      _isTutorial = false;
      UIManager.GetInstance().StartFirstTips(FirstTips.TipsType.ShopCardPack, () =>
      {
        GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
      });
      FirstTips.SaveFinishFirstTips(FirstTips.TipsType.GachaPointExchange);
    }
  }

  /// <summary>
  /// ガチャ画面のカードパックドラム生成
  /// </summary>
  /// <param name="index"> ドラムにセットするカードパックID </param>
  private void CreateCardPackTop(int index, bool fade = true)
  {
    IsDuringPackOpen = false;

    if (!_cardPackTopPanel.activeSelf)
    {
      _cardPackTopPanel.SetActive(true);
    }

    UpdateUserItemCount();
    List<PackConfig> packList = GetCurrentFormatPackList();
    List<ShopDrumrollScrollManager.DrumrollItem> ListItemParam = new List<ShopDrumrollScrollManager.DrumrollItem>();

    foreach (PackConfig packConfig in packList)
    {
      Texture drumrollTexture = Toolbox.ResourcesManager.LoadObject(packConfig.GetPackDrumrollLogoTexturePath(true)) as Texture;
      bool isPrerelease = false;
      bool isNew = false;
      // At tutorial step 41 no pack is flagged new or prerelease; otherwise new is shown only for
      // packs that are not prerelease.
      if(Data.Load.data._userTutorial.TutorialStep != 41)
      {
        isPrerelease = packConfig.IsPrerelease;
        isNew = packConfig.IsNew && !isPrerelease;
      }
      ListItemParam.Add(new ShopDrumrollScrollManager.DrumrollItem(drumrollTexture, isNew, isPrerelease));
    }

    //---ドラムロールボタン作成
    List<PackConfig> rotPacks = null;
    List<PackConfig> unlPacks = null;
    // The other format's list is built too, so both format buttons show a badge when the player
    // holds a ticket for any pack in that list.
    if(_isRotation)
    {
      rotPacks = packList;
      unlPacks = GetPackList(false);
    }
    else
    {
      rotPacks = GetPackList(true);
      unlPacks = packList;
    }

    _rotationBadge.SetActive(false);
    for(int i = 0; i < rotPacks.Count; ++i)
    {
      // The rotation badge skips prerelease packs, while the unlimited check below counts every
      // held ticket.
      if(PlayerStaticData.GetHaveUserGoods(UserGoods.Type.Item, rotPacks[i].GetTicketId()) > 0 && !rotPacks[i].IsPrerelease)
      {
        _rotationBadge.gameObject.SetActive(true);
        break;
      }
    }

    _unlimitedBadge.SetActive(false);
    for(int i = 0; i < unlPacks.Count; ++i)
    {
      if(PlayerStaticData.GetHaveUserGoods(UserGoods.Type.Item, unlPacks[i].GetTicketId()) > 0)
      {
        _unlimitedBadge.gameObject.SetActive(true);
        break;
      }
    }
    
    StartCoroutine(_drumrollManager.CreateDrumrollScroll_Coroutine(ListItemParam, index, ChangePackTop, () =>
    {

      // バッジ表示は別途、Createが終わってから行う
      SetEnableScroll(true);
      for (int i = 0; i < packList.Count; ++i)
      {
        PackConfig packConfig = packList[i];
        int ticketCnt = PlayerStaticData.GetHaveUserGoods(UserGoods.Type.Item, packConfig.GetTicketId());

        ShopDrumrollScrollItem _drumrollItem = _drumrollManager.ItemList[i].GetComponent<ShopDrumrollScrollItem>();
        // Example: 2 tickets held for a prerelease pack with TicketRupyCountRemain 0 gives no
        // badge; the same 2 tickets for a normal pack give one.
        bool enableBadge = ticketCnt > 0;
        if(packConfig.IsPrerelease && packConfig.PrereleasePurchaseInfo.TicketRupyCountRemain == 0)
        {
          enableBadge = false;
        }
        _drumrollItem.SetActiveBadge(enableBadge);

        // 特殊処理　ドラムアイテムの色変更、伝説２大枠のみ色をかえる
        if(Data.Load.data._userTutorial.TutorialStep == 41)
        {
          UIManager.SetObjectToGrey(_drumrollItem.gameObject, (packConfig.PackId != LEGEND_PACK_GACHA_ID), true);
        }
      }

      ChangePackTop(index);
      // Only the first build after loading passes fade true; format switches pass false so the
      // view-ready call and back-key change happen once.
      if (fade)
      {
        if (_isPackOpen)
        {
          GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
        }

        UIManager.GetInstance().OnReadyViewScene();
      }
      // 特殊処理　ガチャ画面回転のドラム停止時に色変更
      if (Data.Load.data._userTutorial.TutorialStep == 41)
      {
        SetTutorialMode(true);
      }
    }));


    Tutorial.NtTutorialMgr.Instance.OpenTutorialByPageId(Tutorial.NtTutorialPageId.GachaPage, this);
  }

  /// <summary>
  /// During the tutorial, greys and disables everything except the purchase path. On exit it ends
  /// MyPage tutorial mode and the checkmark alpha follows _isSkipOpen (1 shown, 0 hidden); during
  /// the tutorial the checkmark is hidden.
  /// </summary>
  private void SetTutorialMode(bool isTutorial)
  {
    UIManager.SetObjectToGrey(_unlimitedBtn.gameObject, isTutorial, true);
    UIManager.SetObjectToGrey(_topBar.BackButton.gameObject, isTutorial, true);
    UIManager.SetObjectToGrey(_skipToggleBtn.gameObject, isTutorial, true);

    _packAreaLayout.SetToGrayRateButton(isTutorial);

    UIManager.SetObjectToGrey(DetailCardBtn1, isTutorial, true);
    UIManager.SetObjectToGrey(DetailCardBtn2, isTutorial, true);

    _topBar.BuyCrystalButton.isEnabled = !isTutorial;
    _topBar.BuyRupyButton.isEnabled = !isTutorial;

    _drumrollManager._drumrollScrollManagaer.SetEnablePreNextBtn(!isTutorial);
    SetEnableScroll(!isTutorial);

    Footer footer = UIManager.GetInstance()._Footer;
    for (int i = 0; i < footer._underButtons.Length; i++)
    {
      footer.SetButtonEnableColorChange(i, !isTutorial);
    }
    footer.SetButtonEnable((int)Footer.Kind.Shop, !isTutorial);
    float alpa = 1.0f;
    if (!isTutorial)
    {
      MyPageMenu.Instance.FinishTutorialMode();

      alpa = _isSkipOpen ? 1.0f : 0.0f;
    }
    else
    {
      alpa = 0;
    }
    _skipToggleBtn.activeSprite.gameObject.GetComponent<UISprite>().alpha = alpa;
  }

  /// <summary>
  /// The collider blocks drumroll input while active, so enabling scroll turns it off.
  /// </summary>
  private void SetEnableScroll(bool enable)
  {
    if (_scrollStopCollider != null)
    {
      _scrollStopCollider.SetActive(!enable);
    }
  }

  /// <summary>
  /// The held-item label turns red only when is_daily_single is set and gacha crystals are below
  /// gacha_crystal_cost.
  /// </summary>
  public void UpdateUserItemCount()
  {
    _packAreaLayout.UpdateRupyCount(PlayerStaticData.UserRupyCount);
    _packAreaLayout.UpdateCrystalCount(PlayerStaticData.UserGachaCrystalCount);
    _packAreaLayout.SetHaveItemLabelColor(is_daily_single && PlayerStaticData.UserGachaCrystalCount < gacha_crystal_cost ? Color.red : Color.white );
  }


  /// <summary>
  /// Returns early when the toggle already matches the field, so a repeated notification plays no
  /// sound.
  /// </summary>
  private void OnChangeSkipBtn()
  {
    if (_skipToggleBtn.value == _isSkipOpen)
    {
      return;
    }

    if (_skipToggleBtn.value == true)
    {
      _isSkipOpen = true;
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
    }
    else
    {
      _isSkipOpen = false;
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_OFF);
    }
  }

  /// <summary>
  /// Blue button opens the exchange dialog for the given pack; the cancel button only closes the
  /// dialog.
  /// </summary>
  private void GhachaPointConfirmDialog(PackConfig openedPackConfig)
  {
    DialogBase _dialogGacha = UIManager.GetInstance().CreateDialogClose(false);
    _dialogGacha.SetTitleLabel(Data.SystemText.Get("Shop_0171"));
    _dialogGacha.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
    _dialogGacha.SetText(Data.SystemText.Get("Shop_0172"), false);
    _dialogGacha.SetLayer("MyPage");
    _dialogGacha.SetPanelSortingOrder(2);
    _dialogGacha.gameObject.transform.localPosition = Vector3.back;
    _dialogGacha.SetBackViewPosition(Vector3.back);
    _dialogGacha.SetPanelDepth(DEPTH_REWARD_DIALOG_PANEL);
    _dialogGacha.SetButtonText(Data.SystemText.Get("Shop_0154"), null, null, null);
    _dialogGacha.onPushButton1 = delegate ()
    {
      OnPushExchangeGachaPoint(openedPackConfig);
    };
  }

  private List<PackConfig> GetCurrentFormatPackList()
  {
    return GetPackList(_isRotation);
  }

  /// <summary>
  /// Rotation keeps each pack that is not unlimited, except that a pack with IsHideNotEnoughBuy is
  /// hidden only when it cannot be bought. Example: such a pack with id 10005 that is buyable
  /// appears here even if it is also in the unlimited list.
  /// </summary>
  private List<PackConfig> GetPackList(bool rotation)
  {
    if(rotation)
    {
      return Data.PackInfo.dataList.FindAll(packInfo =>
      {
        bool isHide = packInfo.IsHideNotEnoughBuy ? (!packInfo.EnableBuyPack()) : IsUnlimitedCardPackId(packInfo.PackId);
        if(isHide)
        {
          return false;
        }

        return true;
      });
    }
    else
    {
      return Data.PackInfo.dataList.FindAll(data => IsUnlimitedCardPackId(data.PackId));
    }
  }

  private bool ContainsRotationCardSet(int parentGachaId)
  {
    if (Data.Load.data.RotationCardSetList.Contains(parentGachaId) == true)
    {
      return true;
    }

    // プレリリース中にローテセットに含まれていた場合
    if (Prerelease.Status == Prerelease.eStatus.PRE_ROTATION && Prerelease.Instance.RotationCardSetList.Contains(parentGachaId) == true)
    {
      return true;
    }

    return false;
  }

  public const int BASIC_PACK_ID_START = 10000;
  private const int BASIC_PACK_ID_END = 14999;
  /// <summary>
  /// Lower bound exclusive, upper inclusive: 10000 gives false, 10001 and 14999 give true.
  /// </summary>
  private bool IsBasicPackId(int packId)
  {
    return BASIC_PACK_ID_START < packId && packId <= BASIC_PACK_ID_END;
  }

  public const int ADDITIONAL_PACK_ID_START = 15000;
  private const int ADDITIONAL_PACK_ID_END = 19999;
  /// <summary>
  /// Same bounds rule: 15000 gives false, 15001 through 19999 give true.
  /// </summary>
  public static bool IsAdditionalPackId(int packId)
  {
    return ADDITIONAL_PACK_ID_START < packId && packId <= ADDITIONAL_PACK_ID_END;
  }

  /// <summary>
  /// Returns the first pack whose BasePackId equals basePackId and whose own id is in the
  /// additional range, or null when there is none.
  /// </summary>
  private PackConfig GetAdditionalPackByBasePackId(int basePackId)
  {
    List<PackConfig> additinalPacks = Data.PackInfo.dataList.FindAll(p => p.BasePackId == basePackId);
    PackConfig retPackConfig = null;
    if (additinalPacks != null)
    {
      retPackConfig = additinalPacks.FirstOrDefault(p => IsAdditionalPackId(p.PackId) == true);
    }

    return retPackConfig;
  }

  /// <summary>
  /// Unlimited means a basic-range id that is in neither the rotation card set list nor, during
  /// PRE_ROTATION, the prerelease rotation list. Example: 10005 absent from both lists gives true;
  /// 15005 gives false.
  /// </summary>
  private bool IsUnlimitedCardPackId(int packId)
  {
    if(IsBasicPackId(packId) == false)
    {
      return false;
    }

    if(Data.Load.data.RotationCardSetList.Contains(packId))
    {
      return false;
    }

    if (Prerelease.Status == Prerelease.eStatus.PRE_ROTATION && Prerelease.Instance.RotationCardSetList.Contains(packId))
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Only updates the flag and button sprites; callers must rebuild the drumroll themselves.
  /// </summary>
  private void SetFormat(Format format)
  {
    _isRotation = (format == Format.Rotation);
    if(format == Format.Rotation)
    {
      _rotationBtn.normalSprite = FORMAT_BTN_ROTATION_ON;
      _unlimitedBtn.normalSprite = FORMAT_BTN_UNLIMITED_OFF;
    }
    else
    {
      _rotationBtn.normalSprite = FORMAT_BTN_ROTATION_OFF;
      _unlimitedBtn.normalSprite = FORMAT_BTN_UNLIMITED_ON;
    }
  }

  /// <summary>
  /// Runs once per purchase, because it clears the flag set by PurchasePack; a special pack takes
  /// its point data from the pack named by GachaPointPackId, other packs use their own.
  /// </summary>
  private void ShowGachaPointExchangeable()
  {
    // ガチャポイント交換対象のガチャを引いてない場合は処理終了
    if (_isCheckGachaPointConfirmDialog == false)
    {
      return;
    }

    _isCheckGachaPointConfirmDialog = false;

    PackConfig openedPackInfo = Data.PackInfo.dataList.FirstOrDefault(data => data.PackId == _openedPackId);

    // 開催中のガチャではない場合は処理終了
    if (openedPackInfo == null || openedPackInfo.GachaPointData == null)
    {
      return;
    }

    PackConfig exchangeableGachaPointPackInfo;
    if (openedPackInfo.IsSpecialCardPack == true)
    {
      exchangeableGachaPointPackInfo = Data.PackInfo.dataList.FirstOrDefault(data => data.PackId == openedPackInfo.GachaPointData.GachaPointPackId);
    }
    else
    {
      exchangeableGachaPointPackInfo = openedPackInfo;
    }

    // 報酬付き引き数に達していた場合はダイアログを表示する
    if (exchangeableGachaPointPackInfo.GachaPointData != null && exchangeableGachaPointPackInfo.GachaPointData.IsExchangeableGachaPoint == true)
    {
      GhachaPointConfirmDialog(exchangeableGachaPointPackInfo);
    }
  }

  /// <summary>
  /// Opens the exchange for the pack named by GachaPointPackId and passes GetPackInfoTask as the
  /// callback, so pack info is reloaded after an exchange.
  /// </summary>
  private void OnPushExchangeGachaPoint(PackConfig packConfig)
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

    _gachaPointExchangeDialog.CreateGachaPointExchangeDialog(packConfig.GachaPointData.GachaPointPackId,
                                                      packConfig.GachaPointData.ExchangeableGachaPoint,
                                                      packConfig.GachaPointData.IsExchangeableGachaPoint,
                                                      GetPackInfoTask);
  }

  private void ChangePackTop(int index)
  {
    // index is a position in the current format list, matching the drumroll built from that list;
    // m_CurrentPackConfig set here is read by the description, card list, banner and crystal
    // quick-buy paths.
    PackConfig packConfig = GetCurrentFormatPackList()[index];
    m_CurrentPackConfig = packConfig;

    // スペシャルバナー
    {
      // Cleared first so switching packs does not leave earlier packs' handlers on the button.
      btnSpecialPackInfo.onClick.Clear();

      if (packConfig.NtSpecialPurchaseInfo != null)
      {
        btnSpecialPackInfo.gameObject.SetActive(true);
        btnSpecialPackInfo.onClick.Add(new EventDelegate(() =>
        {
          GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

          DialogBase dialog = PurchaseRewardDialog.Create(
            packConfig.NtSpecialPurchaseInfo.RewardsList,
            _cardDetailDialog,
            true,
            PurchaseRewardDialog.Layout.NORMAL
          );
          // The title shows progress as CurrentCount/TotalCount, such as "3/10".
          dialog.SetTitleLeftLabel(Data.SystemText.Get("Nt_Shop_091", new string[]{packConfig.NtSpecialPurchaseInfo.CurrentCount + "/" + packConfig.NtSpecialPurchaseInfo.TotalCount}));
          dialog.SetLayer("MyPage");
          dialog.SetDepthAndSortingOrder(140, 2);
        }));
      }
      else
      {
        btnSpecialPackInfo.gameObject.SetActive(false);
      }
    }

    _packAreaLayout.ShowPackLayout(packConfig, _loadList);

    btnCheckSkinInside.gameObject.SetActive(IsCanOpenPackBannerDialogNt(packConfig));
  }

  /// <summary>
  /// Crystal types first pass the loot box check; special and free packs confirm a fixed 10, daily
  /// confirms 1, and multi types open the count selector, which later calls the confirm dialog.
  /// </summary>
  private void OnClickPurchaseButton(PackConfig packConfig, PackChildGachaInfo gachaInfo)
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
    switch (gachaInfo.PackType)
    {
      case CardPackType.CRYSTAL_SPECIAL:
        // ルートボックス規制チェック中ならここでダイヤログを作成
        if (CheckBuyPackWithCrystal(gachaInfo) == false)
        {
          return;
        }
        CreatePurchasePackConfirmDialog(packConfig, gachaInfo, 10);
        break;

      case CardPackType.DAILY:
        // ルートボックス規制チェック中ならここでダイヤログを作成
        if (CheckBuyPackWithCrystal(gachaInfo) == false)
        {
          return;
        }
        CreatePurchasePackConfirmDialog(packConfig, gachaInfo, 1);
        break;

      case CardPackType.CRYSTAL_SELECT_SKIN:
        // ルートボックス規制チェック中ならここでダイヤログを作成
        if (CheckBuyPackWithCrystal(gachaInfo) == false)
        {
          return;
        }
        PurchaseSelectSkinCard(packConfig, gachaInfo);
        break;

      case CardPackType.CRYSTAL_MULTI:
        // ルートボックス規制チェック中ならここでダイヤログを作成
        if (CheckBuyPackWithCrystal(gachaInfo) == false)
        {
          return;
        }
        CreateSelectBuyNumDialog(packConfig, gachaInfo);
        break;

      case CardPackType.TICKET_MULTI:
        CreateSelectBuyNumDialog(packConfig, gachaInfo);
        break;

      case CardPackType.RUPY_MULTI:
        CreateSelectBuyNumDialog(packConfig, gachaInfo);
        break;
      case CardPackType.FREE_10_PACKS:
        CreatePurchasePackConfirmDialog(packConfig, gachaInfo, 10);
        break;
    }
  }
  /// <summary>
  /// クリスタルを使用してガチャを引く場合、ルートボックス規制をチェックして結果によりダイヤログ作成
  /// </summary>
  /// <returns> ガチャを引くか？ </returns>
  private bool CheckBuyPackWithCrystal(PackChildGachaInfo gachaInfo)
  {
    if (PlayerStaticData.IsLootBoxRegulation(PlayerStaticData.LootBoxType.GACHA) == true)
    {
      LootBoxDialogUtility.CreateLootBoxRegulationDialog(PlayerStaticData.LootBoxType.GACHA);
      return false;
    }

    return true;
  }


  /// <summary>
  /// The limit is computed before the popup opens and does not change while it is shown; in the
  /// tutorial the dialog cannot be closed and the popup shows its guide.
  /// </summary>
  private void CreateSelectBuyNumDialog(PackConfig packConfig, PackChildGachaInfo info)
  {
    DialogBase _dialog = UIManager.GetInstance().CreateDialogClose(false);
    _dialog.SetSize(DialogBase.Size.M);
    _dialog.SetTitleLabel(Data.SystemText.Get("Dia_BuyCard_002_Title"));
    _dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);
    _dialog.SetReturnMsg(null, "", "", "", "", "");
    _dialog.SetPanelDepth(DEPTH_SELECT_BUY_NUM_DIALOG);

    int bugNum = GetAblePackNumByGachaInfo(packConfig, info);
    GachaSelectBuyNumPopup shopDialog = Object.Instantiate<GachaSelectBuyNumPopup>(_prefabDialogSelectBuyNumber);
    _dialog.SetObj((shopDialog.gameObject));
    shopDialog.Init(_dialog, packConfig, info, bugNum, CreatePurchasePackConfirmDialog);

    if (Data.Load.data._userTutorial.TutorialStep == 41)
    {
      _dialog.SetBackViewLayer(gameObject.layer);
      _dialog.SetDialogNoClose();
      shopDialog.SetTutorialGuide();
    }
  }

  /// <summary>
  /// Remembers the info and count for the crystal quick-buy path, then checks in order: affordable
  /// count, daily draw limit, gacha crystal shortfall, and finally opens the confirm dialog whose
  /// OK button calls PurchasePack.
  /// </summary>
  private void CreatePurchasePackConfirmDialog(PackConfig packConfig, PackChildGachaInfo gachaInfo, int buyPackNum)
  {
    m_PurchaseGachaInfo = gachaInfo;
    m_PurchaseGachaNum = buyPackNum;

    int bugNum = GetAblePackNumByGachaInfo(packConfig, gachaInfo);

    // Example: RUPY_MULTI costing 100 with 350 rupies allows 3, so a request for 5 opens the coin
    // jump tips; a limit of 0 fails even for a request of 0.
    if (buyPackNum > bugNum || bugNum <= 0)
    {
      switch (gachaInfo.PackType)
      {
        case CardPackType.CRYSTAL:
        case CardPackType.CRYSTAL_MULTI:
        case CardPackType.DAILY:
        case CardPackType.CRYSTAL_SPECIAL:
          NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj, NtJumpTipsMgr.JumpType.Crystal);
          return;
        case CardPackType.TICKET:
        case CardPackType.TICKET_MULTI:
          return;
        case CardPackType.RUPY:
        case CardPackType.RUPY_MULTI:
          NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj, NtJumpTipsMgr.JumpType.Coin);
          return;
      }
      return;
    }

    //  購入前にチェックしなければならい条件成立時

    // ★1回引けるかチェック
    if (CheckGachaLastCount(gachaInfo, buyPackNum) == false)
    {
      if (_dialogDialyGachaLimits == null)
      {
        _dialogDialyGachaLimits = ShopCommonUtility.CreateDailyGachaLimits();
      }
      return;
    }

    // ★クリスタルチケットチェック
    if (CheckNeedBuyGachaCrystal(gachaInfo, buyPackNum) == true)
    {
      if (_dialogQuickBuyGachaCrystal == null)
      {
        // Example: cost 300, 1 pack and 100 gacha crystals give a shortfall of 200.
        int needBuy = gachaInfo.Cost * buyPackNum - PlayerStaticData.UserGachaCrystalCount;

        NtGlowPurchaseDialog dialog = Instantiate<NtGlowPurchaseDialog>(glowDia);

        DialogBase dia = UIManager.GetInstance().CreateDialogClose(false);
        dia.SetTitleLabel(Data.SystemText.Get("Nt_Shop_015"));
        dia.SetObj(dialog.gameObject);

        string message = Data.SystemText.Get("Nt_Shop_016", new string[] { needBuy.ToString(), Data.SystemText.Get("Common_0201"), needBuy.ToString(), Data.SystemText.Get("Nt_Common_001") });
        // Shows the chip count after purchase: current chips plus packs times chips earned per
        // pack.
        int afterCount = Data.MyPage.data.userGlowChipNum + buyPackNum * Data.MyPage.data.gachaGlowChipNum;
        dialog.Init(message, Data.MyPage.data.userGlowChipNum, afterCount);

        dia.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dia.SetButtonText(Data.SystemText.Get("Nt_Shop_001"), null, null, null);
        dia.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
        dia.SetButtonDelegate(() =>
        {
          // ガチャクリスタル購入タスク作成
          QuickBuyGachaCrystalTask(needBuy);
          // The OK button is disabled after the first press, so the crystal purchase request is
          // sent only once from this dialog.
          dia.SetButtonDisable(true, false, false, false);
        }, null, null, null, null);
        dia.SetPanelDepth(100);
      }
      return;
    }

    SystemText systemText = Data.SystemText;
    DialogBase _dialog = ShopCommonUtility.CreateBasePopupPurchaseConfirm(new EventDelegate(() =>
    {
      PurchasePack(packConfig, gachaInfo, buyPackNum);
    }));

    _dialog.SetTitleLabel(Data.SystemText.Get("Dia_BuyCard_001_Title"));
    _dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;

    // チュートリアル中は購入ボタンのみ押せる
    if (Data.Load.data._userTutorial.TutorialStep == 41)
    {
      // In the tutorial only the purchase button works, the dialog cannot be closed, and a guide
      // arrow points at the button until closing starts.
      _dialog.SetButtonDisable(false, true, false, false);
      _dialog.SetDialogNoClose();
      _dialog.gameObject.SetLayer(gameObject.layer);
      _dialog.SetBackViewLayer(gameObject.layer);
      _dialog.SetPanelDepth(DEPTH_TUTORIAL_BUY_CONFIRM);
      MyPageMenu.Instance.SetGuideEffect(_dialog.Btn1GameObject.transform, new Vector3(-110, 0, 0), -90.0f);
      _dialog.OnCloseStart = () =>
      {
        MyPageMenu.Instance.ResetFirstGuide();
      };
    }

    PurchaseConfirm confirm = Object.Instantiate<PurchaseConfirm>(_prefabDialogPurchaseConfirm);
    _dialog.SetObj(confirm.gameObject);

    string confirmMessage = systemText.Get("Shop_0043", new string[] { packConfig.Title, buyPackNum.ToString() });

    int priceToPay = gachaInfo.Cost * buyPackNum;
    switch (gachaInfo.PackType)
    {
      case CardPackType.CRYSTAL_MULTI:
        confirm.SetGachaClystalConfirmDialog(priceToPay, confirmMessage, PlayerStaticData.UserGachaCrystalCount);
        break;
      case CardPackType.DAILY:
        confirm.SetGachaClystalConfirmDialog(priceToPay, confirmMessage, PlayerStaticData.UserGachaCrystalCount);
        _dialog.SetTitleLabel(Data.SystemText.Get("Dia_BuyCard_003_Title"));
        break;
      case CardPackType.TICKET_MULTI:
        Texture packIconTexture = Toolbox.ResourcesManager.LoadObject(packConfig.GetPackIconTexturePath(true)) as Texture;
        confirm.SetTicketConfirmDialog(priceToPay, confirmMessage, gachaInfo.CostGoodsCount, packIconTexture);
        break;
      case CardPackType.RUPY_MULTI:
        confirm.SetRupyConfirmDialog(priceToPay, confirmMessage, PlayerStaticData.UserRupyCount);
        break;
      case CardPackType.CRYSTAL_SPECIAL:
        string pname = systemText.Get("Shop_0101", new string[] { packConfig.Title }); ;
        confirm.SetGachaClystalConfirmDialog(priceToPay, pname, PlayerStaticData.UserGachaCrystalCount);
        _dialog.SetTitleLabel(packConfig.Title);
        break;
      case CardPackType.FREE_10_PACKS:
        confirm.SetFree10PacksConfirmDialog(confirmMessage, priceToPay, gachaInfo.AvailableCount);
        break;
    }

    if (packConfig.GachaPointData != null)
    {
      GachaPointData gachaPointData = packConfig.GachaPointData;
      // Special packs add their point increase once; others multiply it by the count, for example
      // 10 points times 3 packs is 30.
      int users_gacha_point = packConfig.IsSpecialCardPack ? gachaPointData.IncreaseGachaPoint : gachaPointData.IncreaseGachaPoint * buyPackNum;

      if (packConfig.IsPrerelease == true && (gachaInfo.PackType == CardPackType.CRYSTAL_MULTI || gachaInfo.PackType == CardPackType.CRYSTAL_SPECIAL))
      {
        int preReleaseGachaPoint = packConfig.PrereleasePurchaseInfo.PreReleasePointCurent;

        // Example: current prerelease points 80, adding 30 with a limit of 100 shows 100; the
        // reset text flag is set only when the current value already equals the limit.
        int viewGachaPoint = preReleaseGachaPoint + users_gacha_point;
        bool _pointResetTxt = preReleaseGachaPoint == packConfig.PrereleasePurchaseInfo.PreReleasePointLimit;
        if (viewGachaPoint > packConfig.PrereleasePurchaseInfo.PreReleasePointLimit)
        {
          viewGachaPoint = packConfig.PrereleasePurchaseInfo.PreReleasePointLimit;
        }
        StartCoroutine(confirm.SetCardPackPointWithPreRelease(gachaPointData.GachaPoint, gachaPointData.GachaPoint + users_gacha_point, preReleaseGachaPoint, viewGachaPoint, _pointResetTxt));
      }
      else
      {
        StartCoroutine(confirm.SetCardPackPoint(gachaPointData.GachaPoint, gachaPointData.GachaPoint + users_gacha_point));
      }
    }

    // 無料ガチャ特殊処理
    if (gachaInfo.PackType == CardPackType.FREE_10_PACKS)
    {
      confirm.SetFree10PacksLayout();
    }
  }

  /// <summary>
  /// Integer division rounds down, then the result is capped per type. Example: DAILY with 250
  /// combined crystals and cost 300 gives 0. Cost must be non-zero for each type that divides, and
  /// types without a case return 0.
  /// </summary>
  public int GetAblePackNumByGachaInfo(PackConfig packConfig, PackChildGachaInfo gachaInfo)
  {
    int bugNum = 0;
    switch (gachaInfo.PackType)
    {
      case CardPackType.RUPY_MULTI:
        bugNum = Mathf.Min(PlayerStaticData.UserRupyCount / gachaInfo.Cost, MAX_CARD_PACK_NAM);

        if (packConfig.IsPrerelease)
        {
          bugNum = Mathf.Min(bugNum, packConfig.PrereleasePurchaseInfo.TicketRupyCountRemain);
        }

        break;
      case CardPackType.DAILY:
        bugNum = Mathf.Min((PlayerStaticData.UserCrystalCount + PlayerStaticData.UserGachaCrystalCount) / gachaInfo.Cost, DAILY_BUY_PACK_NAM);
        break;
      case CardPackType.CRYSTAL_MULTI:
      case CardPackType.CRYSTAL_SPECIAL:
      case CardPackType.CRYSTAL_SELECT_SKIN:
        bugNum = Mathf.Min((PlayerStaticData.UserCrystalCount + PlayerStaticData.UserGachaCrystalCount) / gachaInfo.Cost, MAX_CARD_PACK_NAM);
        if (packConfig.IsPrerelease && packConfig.PrereleasePurchaseInfo.IsCountLimitedPrerelease)
        {
          bugNum = Mathf.Min(bugNum, packConfig.PrereleasePurchaseInfo.GetAbleBuyPackNum());
        }
        break;
      case CardPackType.TICKET_MULTI:
        bugNum = Mathf.Min(gachaInfo.CostGoodsCount / gachaInfo.Cost, MAX_CARD_PACK_NAM);

        if (packConfig.IsPrerelease)
        {
          bugNum = Mathf.Min(bugNum, packConfig.PrereleasePurchaseInfo.TicketRupyCountRemain);
        }

        break;
      case CardPackType.FREE_10_PACKS:
        // Free packs allow all 10 when AvailableCount covers at least one Cost, otherwise 0.
        bugNum = (gachaInfo.AvailableCount / gachaInfo.Cost) > 0 ? 10 : 0;
        break;
    }

    return bugNum;
  }

  private int GetMinimumPurchasePackNum(PackChildGachaInfo gachaInfo)
  {
    int pack_num = 0;
    switch (gachaInfo.PackType)
    {
      case CardPackType.CRYSTAL_MULTI:
      case CardPackType.DAILY:
      case CardPackType.TICKET_MULTI:
      case CardPackType.RUPY_MULTI:
        pack_num = 1;
        break;
      case CardPackType.CRYSTAL_SPECIAL:
      case CardPackType.CRYSTAL_SELECT_SKIN:
        pack_num = SPECIAL_CARD_PACK_NUM;
        break;
      case CardPackType.FREE_10_PACKS:
        pack_num = FREE_10_PACKS_NUM;
        break;
    }
    return pack_num;
  }

  /// <summary>
  /// Asks the server which select skins are already owned in each class; if any is owned the player
  /// is first asked whether to exclude them.
  /// </summary>
  private void PurchaseSelectSkinCard(PackConfig packConfig, PackChildGachaInfo gachaInfo)
  {
    GetSelectSkinOwnedStatusTask task = new GetSelectSkinOwnedStatusTask();
    task.SetParameter(packConfig.PackId);
    StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) =>
    {
      bool isAnySkinCard = false;
      // Expects a dictionary entry for every class from MIN up to, but not including, MAX; a
      // missing key makes the indexer throw.
      for (CardBasePrm.ClanType classType = CardBasePrm.ClanType.MIN; classType < CardBasePrm.ClanType.MAX; classType++)
      {
        List<SelectSkinCardInfo> _skinCardInClassList = task.SkinCardListInClassDic[classType];
        isAnySkinCard |= _skinCardInClassList.Any(x => x.HasSkin == true);
      }
      if (isAnySkinCard == true)
      {
        ConfirmExcludeHasSkinCard(packConfig, gachaInfo, task.SkinCardListInClassDic);
      }
      else
      {
        CreateSelectSkinCardDialog(packConfig, gachaInfo, task.SkinCardListInClassDic, false);
      }
    }));
  }

  /// <summary>
  /// Blue button opens the selection with owned skins excluded by default, gray button with nothing
  /// excluded.
  /// </summary>
  private void ConfirmExcludeHasSkinCard(PackConfig packConfig, PackChildGachaInfo gachaInfo, Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>> skinCardDict)
  {
    SystemText systemText = Data.SystemText;

    DialogBase _dialog = UIManager.GetInstance().CreateDialogClose(false);
    _dialog.SetSize(DialogBase.Size.S);
    _dialog.SetTitleLabel(systemText.Get("Shop_0207"));
    _dialog.SetText(systemText.Get("Shop_0208"), false);
    GameObject subtextObj = (GameObject)Instantiate(Resources.Load("UI/layoutParts/Dialog/DialogSubText"));
    _dialog.SetObj(subtextObj);
    DialogSubText subtext = subtextObj.GetComponent<DialogSubText>();
    UILabel subtextLabel = subtext.LabelSubText;
    subtextLabel.color = LabelDefine.TEXT_COLOR_CREAM;
    subtextLabel.fontSize = 18;
    UIUtil.AddPositionY(subtextLabel.transform, -16);
    subtext.SetSubText(systemText.Get("Shop_0209"));
    _dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
    _dialog.SetButtonText(systemText.Get("Shop_0210"), systemText.Get("Shop_0211"), null, null);
    _dialog.SetButtonDelegate(() =>
    {
      CreateSelectSkinCardDialog(packConfig, gachaInfo, skinCardDict, true);
    }, () =>
    {
      CreateSelectSkinCardDialog(packConfig, gachaInfo, skinCardDict, false);
    }, null, null, null);
  }

  private void CreateSelectSkinCardDialog(PackConfig packConfig, PackChildGachaInfo gachaInfo, Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>> skinCardDict, bool isDefaultExclude)
  {
    SelectSkinCardDialog.Create(skinCardDict, (Dictionary<int, bool> selectStateDict) =>
    {
      CreateSelectSkinConfirmDialog(packConfig, gachaInfo, selectStateDict);
    }, isDefaultExclude);
  }

  /// <summary>
  /// Cards marked true are the selection and cards marked false are excluded. Example: cost 300 for
  /// 10 packs needs 3000; with 1000 gacha and 2500 normal crystals it passes, buys 2000 gacha
  /// crystals, then purchases.
  /// </summary>
  private void CreateSelectSkinConfirmDialog(PackConfig packConfig, PackChildGachaInfo gachaInfo, Dictionary<int, bool> _selectCardStateDict)
  {
    List<int> selectCardList = _selectCardStateDict.Where(x => x.Value).Select(x => x.Key).ToList();
    int userTotalCount = PlayerStaticData.UserCrystalCount + PlayerStaticData.UserGachaCrystalCount;
    if (userTotalCount < gachaInfo.Cost * MAX_CARD_PACK_NAM)
    {
      NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj, NtJumpTipsMgr.JumpType.Crystal);
      return;
    }

    SelectCardPurchaseConfirmDialog.Create(packConfig, gachaInfo, MAX_CARD_PACK_NAM, selectCardList, () =>
    {
      int[] excludeCardList = _selectCardStateDict.Where(x => !x.Value).Select(x => x.Key).ToArray();

      // スキン認証必要枚数チェック
      if (userTotalCount >= gachaInfo.Cost * MAX_CARD_PACK_NAM && PlayerStaticData.UserGachaCrystalCount < gachaInfo.Cost * MAX_CARD_PACK_NAM)
      {
        // 購入数
        int buyGachaNum = gachaInfo.Cost * MAX_CARD_PACK_NAM - PlayerStaticData.UserGachaCrystalCount;

        GachaCrystalBuyTask task = new GachaCrystalBuyTask();
        task.SetParameter(buyGachaNum);
        StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) =>
        {
          PurchasePack(packConfig, gachaInfo, MAX_CARD_PACK_NAM, excludeCardList);
        }));
        return;
      }
      PurchasePack(packConfig, gachaInfo, MAX_CARD_PACK_NAM, excludeCardList);
    });
  }

  // カード購入リクエスト
  private void PurchasePack(PackConfig packConfig, PackChildGachaInfo gachaInfo, int packNum, int[] excludeCardIds = null)
  {
    // 購入オンラインフラグを制御
    if (_isBuyConnect == true)
    {
      return;
    }
    _isBuyConnect = true;
    if (excludeCardIds == null)
    {
      excludeCardIds = new int[0];
    }

    GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

    UIManager.GetInstance().CreatFadeClose(() =>
    {
      // 表示物をロード中にする
      UIManager.GetInstance().createInSceneLoading(false, false, true);

      PackOpenTask connector = new PackOpenTask((Data.Load.data._userTutorial.TutorialStep != 100), packConfig);

      connector.SetParameter(packConfig.PackId, gachaInfo.GachaId, packConfig.GachaType, packNum, excludeCardIds);
      _openedPackId = packConfig.PackId;

      // The exchange prompt is armed only when the exchange target was not yet exchangeable before
      // this purchase, so it appears only when this purchase could have crossed the threshold.
      _isCheckGachaPointConfirmDialog = false;
      if (packConfig.GachaPointData != null)
      {
        PackConfig exchangeableGachaPointPackInfo = Data.PackInfo.dataList.FirstOrDefault(data => data.PackId == packConfig.GachaPointData.GachaPointPackId);
        if (exchangeableGachaPointPackInfo.GachaPointData.IsExchangeableGachaPoint == false)
        {
          // ガチャポイントを交換できるかの確認処理を行う
          _isCheckGachaPointConfirmDialog = true;
        }
      }

      StartCoroutine(Toolbox.NetworkManager.Connect(connector, (code) =>
      {
        _isBuyConnect = false;

        _packOpenData = Data.PackOpen.data;
        SuccessPurchasePack(packConfig);
      }
      ,null, OnFailedErrorCodePackOpen));
    });
  }

  /// <summary>
  /// Clears the request guard and undoes the loading overlay and fade so the shop can be used
  /// again.
  /// </summary>
  private void OnFailedErrorCodePackOpen(int errorCode)
  {
    _isBuyConnect = false;

    UIManager.GetInstance().closeInSceneLoading(true);
    UIManager.GetInstance().CreatFadeOpen();
  }

  /// <summary>
  /// Old card objects are destroyed only after an earlier open; the last purchase id is saved, and
  /// also saved as the additional pack id when the base pack has one.
  /// </summary>
  private void SuccessPurchasePack(PackConfig packConfig)
  {
    List<UIBase_CardManager.CardObjData> cardList = UIManager.GetInstance().getCardList2DObjs();
    if (cardList.Count > 0 && _isPackOpen)
    {
      cardList.ForEach(g =>
      {
        Destroy(g.CardObj);
      });
    }

    // ガチャを引いたパックIDを保存する
    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID, packConfig.PackId);
    // ガチャを引いたパックが追加パックだったら、追加パックに指定（戻す）
    if (GetAdditionalPackByBasePackId(packConfig.BasePackId) != null)
    {
      PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_PURCHASE_PACK_ID_IN_EXIST_ADDITIONALPACK, packConfig.PackId);
    }
    // 表示物を作った後にセット
    _isPackOpen = true;
    IsDuringPackOpen = true;
    _cardPackManager.Init(_isSkipOpen, _cardDetailDialog, UIManager.ViewScene.Gacha, () =>
    {
      UnloadAssets();
      _cardPackTopBar.SetActive(false);
      _cardPackTopPanel.SetActive(false);
      UIManager.GetInstance().ShowFooterMenu(false);

      _cardPackManager.StartInstantiateCardPack(packConfig);
      SetDragEvent();
    }, this);
  }

  /// <summary>
  /// The skin and description button is shown only for packs that have banners and are not special
  /// packs, outside step 41, and while no banner dialog is already open.
  /// </summary>
  public bool IsCanOpenPackBannerDialogNt(PackConfig packConfig)
  {

    if (packConfig.ListPackBanner.Count <= 0)
    {
      return false;
    }

    if (Data.Load.data._userTutorial.TutorialStep == 41)
    {
      return false;
    }

    // ガチャ詳細ダイアログが開いている場合
    if (_packAreaLayout._dialogPackBanner != null)
    {
      return false;
    }

    if (packConfig.IsSpecialCardPack)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Uses the pack last selected through ChangePackTop.
  /// </summary>
  public void OnClickPackDescription(GameObject g)
  {
    _packAreaLayout.OpenPackBannerDialog(m_CurrentPackConfig);
  }

  /// <param name="packConfig"> 特殊ガチャは購入個数が違うので交換予定の情報ではなく引いた5個セットの商品を指定必要 </param>
  private void OnShowExchangeGachaPointDia(PackConfig packConfig)
  {
    // Unlike OnPushExchangeGachaPoint, the exchange here uses packConfig.PackId itself, as the
    // parameter note describes.
    DialogBase _parg = UIManager.GetInstance().CreateDialogClose(false);
    _parg.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
    _parg.SetTitleLabel(Data.SystemText.Get("Nt_Gacha_003"));
    _parg.SetText(Data.SystemText.Get("Nt_Gacha_001", new string[] { packConfig.Title }), false);
    _parg.SetLayer("MyPage");
    _parg.SetPanelSortingOrder(SORTING_ORDER_TUTORIAL_LEGEND_PACK_DETAIL_MESSAGE_DIALOG);
    _parg.SetPanelDepth(700);
    _parg.SetButtonText(Data.SystemText.Get("Nt_Gacha_002"),null,null,null);
    _parg.onPushButton1 = delegate ()
    {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

      _gachaPointExchangeDialog.CreateGachaPointExchangeDialog(packConfig.PackId,
                                                   packConfig.GachaPointData.ExchangeableGachaPoint,
                                                   packConfig.GachaPointData.IsExchangeableGachaPoint,
                                                   GetPackInfoTask);
    };
  }

  /// <summary>
  /// Returns the pack named by OverrideDrawEffectPackId only for special packs whose override id
  /// differs from their own and whose points can already be exchanged; otherwise null.
  /// </summary>
  private PackConfig GetSpecialExchangeGachaConfig(PackConfig packConfig)
  {
    PackConfig specialExchangeGachaConfig = null;
    int packID = packConfig.OverrideDrawEffectPackId;
    if (packConfig.IsSpecialCardPack == true && packID != packConfig.PackId)
    {
      specialExchangeGachaConfig = Data.PackInfo.dataList.Find(x => x.PackId == packID);
      if (specialExchangeGachaConfig.GachaPointData.IsExchangeableGachaPoint == false)
      {
        specialExchangeGachaConfig = null;
      }
    }
    return specialExchangeGachaConfig;
  }


  [SerializeField]
  private CardPackAllListUI CardPackAllListPrefab;
  private CardPackAllListUI CardPackAllList;

  /// <summary>
  /// Leaving is allowed at once when no all-cards list exists; otherwise the list decides and may
  /// keep backupExec for later.
  /// </summary>
  public override bool IsGetOutOfScene(System.Action backupExec)
  {
    if (CardPackAllList == null)
      return true;

    return CardPackAllList.IsGetOutOfScene(backupExec);
  }

  /// <summary>
  /// Passes when limits are off or daily_draw_max is 0. Example: max 3 with 2 drawn leaves 1, so
  /// buying 1 passes and buying 2 fails.
  /// </summary>
  bool CheckGachaLastCount(PackChildGachaInfo info, int buyNum)
  {
    if (IsLimitGachaTimes() == false)
    {
      return true;
    }

    if (info.daily_draw_max == 0)
    {
      return true;
    }
    int todaysAvailableCount = info.daily_draw_max - info.daily_draw;
    if (todaysAvailableCount >= buyNum)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// nowIndex is the detail card's index inside its page plus the page start. Example: start 5, 5
  /// cards per page, index 2 gives 7; previous shows element 6, and next is allowed while nowIndex
  /// is below 9.
  /// </summary>
  private void showPreCard(bool pre)
  {
    IList<GameObject> imgs = _cardPackManager.GetCardPackList();
    GameObject idxObj = _cardDetailDialog.CardBaseGameObject;
    if (idxObj != null)
    {
      int currentPageindex = _cardPackManager.GetCurrentPageIdx();
      int pageCardCount = _cardPackManager.GetPageCardCount();
      int nowIndex = idxObj.GetComponent<CharIdx>().GetTempIdx() + currentPageindex;
      if (pre)
      {
        if ((nowIndex) > currentPageindex)
        {
          _cardDetailDialog.CloseDefault();
          _cardDetailDialog.OnPushCardDetailOn(imgs[--nowIndex]);
        }
      }
      else
      {
        if ((nowIndex) < (currentPageindex + pageCardCount - 1))
        {
          _cardDetailDialog.CloseDefault();
          _cardDetailDialog.OnPushCardDetailOn(imgs[++nowIndex]);
        }
      }
    }
  }

  /// <summary>
  /// A horizontal drag of at least 70 shows the previous card and one of -70 or less shows the
  /// next; smaller drags are ignored.
  /// </summary>
  private void OnDragDetailCard(Vector2 dir)
  {
    if (dir.x >= FLICK_MARGIN)
    {
      showPreCard(true);
    }
    else if (dir.x <= -FLICK_MARGIN)
    {
      showPreCard(false);
    }
  }

  #region NT_WALL
  public NtGlowPurchaseDialog glowDia;
  #endregion

  #region purchase

  #region finish
  private Action<Vector2> oldDragAction;
  const float FLICK_MARGIN = 70;

  /// <summary>
  /// Written by CreatePurchasePackConfirmDialog and reused when a crystal quick-buy finishes, and
  /// as the count given to the skipped-result dialog.
  /// </summary>
  int m_PurchaseGachaNum;
  PackChildGachaInfo m_PurchaseGachaInfo;

  PackChildGachaInfo[] m_GachaInfos;
  int[] m_CachedSelectNum;
  PackConfig m_CurrentPackConfig;
  /// <summary>
  /// Default -1; no method here writes it.
  /// </summary>
  public int m_CardPackAllListIndex = -1;

  // 日替り表示用
  [SerializeField]
  GameObject m_GameObjectDailyTip;

  int m_AbleBuyNum;

  bool is_daily_single;
  int gacha_crystal_cost;

  [SerializeField]
  UIPanel m_PanelRupyArea;
  [SerializeField]
  UIPanel m_PanelCrystalArea;
  [SerializeField]
  UILabel m_LabelDailyBtn;
  [SerializeField]
  UILabel m_LabelDailyBtnCost;
  [SerializeField]
  UILabel m_LabelCrystalBtn;

  /// <summary>
  /// ガチャクリスタル購入リクエスト
  /// </summary>
  private void QuickBuyGachaCrystalTask(int buy_num)
  {
    GachaCrystalBuyTask connector = new GachaCrystalBuyTask();
    connector.SetParameter(buy_num);
    StartCoroutine(Toolbox.NetworkManager.Connect(connector, OnRequestSuccessBuyGachaCrystal));
  }

  /// <summary>
  /// The result code is not checked; purchase is retried with m_CurrentPackConfig and the
  /// remembered info only when a count from 1 to 10 was recorded.
  /// </summary>
  private void OnRequestSuccessBuyGachaCrystal(NetworkTask.ResultCode error)
  {
    if (m_PurchaseGachaInfo == null)
    {
      return;
    }

    if (m_PurchaseGachaNum < 1 || m_PurchaseGachaNum > MAX_CARD_PACK_NAM)
    {
      return;
    }

    PurchasePack(m_CurrentPackConfig, m_PurchaseGachaInfo, m_PurchaseGachaNum);
  }

  /// <summary>
  /// True only for crystal types where gacha crystals alone are short but gacha and normal crystals
  /// together are enough. Example: cost 300 with 100 gacha and 500 normal gives true; with 100
  /// normal it gives false.
  /// </summary>
  private bool CheckNeedBuyGachaCrystal(PackChildGachaInfo info, int pack_num)
  {
    CardPackType type = info.PackType;
    if (type == CardPackType.CRYSTAL
        || type == CardPackType.CRYSTAL_MULTI
        || type == CardPackType.DAILY
        || type == CardPackType.CRYSTAL_SPECIAL)
    {
      int needCrystals = info.Cost * pack_num;
      if (PlayerStaticData.UserGachaCrystalCount < needCrystals && PlayerStaticData.UserGachaCrystalCount + PlayerStaticData.UserCrystalCount >= needCrystals)
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Starts the fade-out and then the coroutine that waits WAIT_FADEOUT_FOR_DISPOSE seconds before
  /// swapping views.
  /// </summary>
  public void OnBtnShowGachaCardsDetail(GameObject go)
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
    UIManager.GetInstance().CreatFadeClose();
    StartCoroutine(GoToCardPackList());
  }

  IEnumerator GoToCardPackList()
  {
    // Waiting first lets the fade cover the screen before the list appears and the shop textures
    // are unloaded.
    yield return new WaitForSeconds(WAIT_FADEOUT_FOR_DISPOSE);
    CardPackAllList.ShowCardPackList();
    UnloadAssets();
    _backGroundObj.SetActive(false);
    _cardPackTopBar.SetActive(false);
    _cardPackTopPanel.SetActive(false);
  }

  public List<int> GetCurrentPackCardIds()
  {
    // Returns a new list, so callers can change it without touching the pack config's card_ids.
    return new List<int>(m_CurrentPackConfig.card_ids);
  }

  public string GetCurrentPackDescription()
  {
    // 特殊カードパックの場合はDescriptionを置換して返す
    if (m_CurrentPackConfig.IsSpecialCardPack)
    {
      return GachaPackAreaLayout.ReplaceDetailString(m_CurrentPackConfig);
    }
    else
    {
      return m_CurrentPackConfig.Description;
    }
  }

  public List<PackBannerData> GetCurrentPackBannerDataList()
  {
    return m_CurrentPackConfig.ListPackBanner;
  }

  public static bool IsLimitGachaTimes()
  {
    // Daily draw limits apply only when fake_limit is 0.
    return Data.PackInfo.fake_limit == 0;
  }

  public int GetCurrentPackDrawNum()
  {
    // Returns CostGoodsCount from the info recorded by the last confirm dialog; it is null until
    // that dialog has been opened.
    return m_PurchaseGachaInfo.CostGoodsCount;
  }

  #endregion

  #endregion
}
