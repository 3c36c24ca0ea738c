/*
 * Runs the shop tab of the my-page menu. The tab shows a supply panel, a card pack panel and, when
 * the recharge open flag is on, a crystal panel. Tapping a panel slides it left, fades out the
 * others and slides in a submenu of purchase buttons from the right. Show returns the page to its
 * top level, lays out two or three panels to match the recharge flag, refreshes appeal badges and
 * new marks, and starts loading the supply panel texture. During the tutorial step every route
 * except the card pack one is greyed out, and the guide effect points at the card pack.
 */
using System.Collections.Generic;
using UnityEngine;


#pragma warning disable 618



public class MyPageItemShop : MyPageItem
{
  /// <summary>
  /// Asset paths loaded by LoadCardPanelCoroutine. OnDestroy passes this same list to
  /// RemoveAssetGroup and then empties it, so it records what this page has to release.
  /// </summary>
  private List<string> _shopCardPanelResource = new List<string>();
  /// <summary>
  /// Delay in seconds before a panel's appeal badge is hidden once its submenu opens.
  /// </summary>
  private const float SET_ACTIVE_APPEAL_OBJ_DELAY_TIME = 0.15f;

  /// <summary>
  /// Owns the loaded state of its default and special textures; LoadCardPanelCoroutine checks that
  /// state before loading anything.
  /// </summary>
  [SerializeField]
  private ShopSupplyCardPanel _supplyCardPanel;
  /// <summary>
  /// Panel-level badge that shows whichever of the sleeve and skin appeals PriorizeAppealInfo
  /// picks.
  /// </summary>
  [SerializeField]
  private Wizard.ShopPanelAppealItem _supplyAppealItem;
  /// <summary>   パック </summary>
  [SerializeField]
  private MyPageCardPanel _cardPackCardPanel;
  /// <summary>
  /// Panel-level badge that shows whichever of the pack and build deck appeals PriorizeAppealInfo
  /// picks.
  /// </summary>
  [SerializeField]
  private Wizard.ShopPanelAppealItem _cardPackAppealItem;
  [SerializeField]
  private MyPageCardPanel _crystalCardPanel;

  [SerializeField]
  private UIButton _supplyButton;
  [SerializeField]
  private UIButton _buyCardSleeveButton;
  [SerializeField]
  private Wizard.ShopPanelAppealItem _sleeveAppealItem;
  [SerializeField]
  private UIButton _buyLeaderSkinButton;
  [SerializeField]
  private Wizard.ShopPanelAppealItem _skinAppealItem;
  [SerializeField]
  private UIButton _buyItemButton;
  [SerializeField]
  private UIButton _buyTrade;
  [SerializeField]
  private Wizard.DialogItemPurchase _itemPurchaseDialog;
  [SerializeField]
  private Wizard.SpotCardExchangeDialog _dialogSpotCardExchange;
  [SerializeField]
  private GameObject _supplyMenuRoot;
  [SerializeField]
  private UIButton _cardButton;
  [SerializeField]
  private GameObject _cardMenuRoot;
  [SerializeField]
  private UIButton _buyCardPackButton;
  [SerializeField]
  private Wizard.ShopPanelAppealItem _packAppealItem;
  [SerializeField]
  private UIButton _buyDeckButton;
  [SerializeField]
  private Wizard.ShopPanelAppealItem _deckAppealItem;
  [SerializeField]
  private UIButton _exchangeSpotCardButton;
  [SerializeField]
  private GameObject  _cardPackMenuRoot;
  [SerializeField]
  private UIButton _crystalButton;
  [SerializeField]
  private UILabel _supplyMaintenanceBaseLabel;
  [SerializeField]
  private MyPageShopCrystalApeal _crystalAppeal;
  [SerializeField]
  private GameObject _cardBuyCampaignRoot;
  [SerializeField]
  private UILabel _cardBuyCampaignLabel;

  /// <summary>
  /// Plates returned by MyPageItem.SetMaintenanceVisible. Each one is passed back on the next call
  /// for the same button, so a submenu shown again works on the plate it got before. Each stays
  /// null until its submenu is first opened.
  /// </summary>
  private CardPanelMaintenancePlate _buyCardSleeveMaintenancePlate = null;
  private CardPanelMaintenancePlate _buyLeaderSkinMaintenancePlate = null;
  private CardPanelMaintenancePlate _buyItemMaintenancePlate = null;
  private CardPanelMaintenancePlate _buyCardPackMaintenancePlate = null;
  private CardPanelMaintenancePlate _buyBuildDeckMaintenancePlate = null;
  private CardPanelMaintenancePlate _exchangeSpotCardMaintenancePlate = null;

  /// <summary>
  /// SetSpriteSpecialBtn appends "_special" to these base names when the matching appeal is a
  /// collaboration panel, so "btn_supply_sleeve" becomes "btn_supply_sleeve_special".
  /// </summary>
  private const string SLEEVE_BTN_SPRITE_NAME_BASE = "btn_supply_sleeve";
  private const string SKIN_BTN_SPRITE_NAME_BASE = "btn_supply_skin";

  /// <summary>
  /// Read from the current my-page data on every access, so each ShowSupplyMenu call picks up the
  /// latest sleeve appeal.
  /// </summary>
  private bool IsSpecialSleeveMode
  {
    get { return Wizard.Data.MyPage.data.ShopNotification.AppealSleeve.IsCollaborationPanel; }
  }

  private bool IsSpecialSkinMode
  {
    get { return Wizard.Data.MyPage.data.ShopNotification.AppealLeaderSkin.IsCollaborationPanel; }
  }

  public MyPageShopCrystalApeal CrystalAppeal
  {
    get { return _crystalAppeal; }
  }

  /// <summary>
  /// Tutorial mode for this page means exactly one tutorial step value. Each tutorial branch reads
  /// this property fresh instead of caching it.
  /// </summary>
  private bool IsTutorial
  {
    get { return Wizard.Data.Load.data._userTutorial.TutorialStep == 41; }
  }

  /// <summary>
  /// Indices passed to CardAnimation.OnClicked. They must match the array given to SetCardPanelList
  /// in Show: supply first, card pack second, and crystal third only when the recharge flag adds
  /// it.
  /// </summary>
  const int CARD_INDEX_SUPPLY  = 0;
  const int CARD_INDEX_CARD    = 1;
  const int CARD_INDEX_CRYSTAL = 2;

  /// <summary>
  /// One-time wiring before Show. The submenu purchase buttons get their handlers through
  /// onClick.Add here and are never cleared, so each further call adds another delegate. Show
  /// clears and rebinds the top-level buttons instead. The submenu roots' default positions are
  /// recorded here so Show can undo earlier slide-in animations.
  /// </summary>
  public override void Initialize(MyPageMenu parent)
  {
    base.Initialize(parent);

    _buyCardSleeveButton.onClick.Add(new EventDelegate(() => OnPushBuyCardSleeve()));
    _buyLeaderSkinButton.onClick.Add(new EventDelegate(() => OnPushBuyLeaderSkin()));
    _buyItemButton.onClick.Add(new EventDelegate(() => OnPushBuyItem()));
    _buyCardPackButton.onClick.Add(new EventDelegate(() => OnPusBuyCardPack()));
    _buyDeckButton.onClick.Add(new EventDelegate(() => OnPushBuyBuildDeck()));
    _exchangeSpotCardButton.onClick.Add(new EventDelegate(() => OnPushExchangeSpotCard()));

    // Assigning UIEventListener.onClick replaces any earlier handler rather than adding to it.
    UIEventListener.Get(_crystalBuyButton).onClick = onClickCrystalShop;
    UIEventListener.Get(_monthCardBuyButton).onClick = onClickMonthCardShop;
    SaveDefaultPosition(_cardPackMenuRoot);

    // Tags the crystal panel with the payment maintenance code. ShowCardPanelAppeal checks the
    // same code to hide the crystal appeal.
    _crystalCardPanel.MaintenanceType = Wizard.NetworkDefine.MAINTENANCE_TYPE.PAYMENT_MAINTENANCE_DMM;

    SaveDefaultPosition(_cardPackMenuRoot);
    SaveDefaultPosition(_supplyMenuRoot);
    SaveDefaultPosition(_crystalMenuRoot);
  }

  /// <summary>
  /// Returns the page to its top level on every show. It hides all submenus, restores panel
  /// positions and re-lays out the panels. The top-level panel buttons are cleared and rebound here
  /// because each submenu opener clears its own button's handler, which keeps it inert while that
  /// submenu is open.
  /// </summary>
  public override void Show(bool skipCardAnimation = false)
  {
    base.Show(skipCardAnimation);

    _supplyMenuRoot.SetActive(false);
    _cardPackMenuRoot.SetActive(false);
    _crystalMenuRoot.SetActive(false);

    RestoreCardPanelPosition();
    StartCardPanelAppearAnimation();

    // Clearing before Add leaves exactly one handler after repeated Show calls. It also restores
    // the handler that ShowSupplyMenu removed.
    _supplyButton.onClick.Clear();
    _supplyButton.onClick.Add(new EventDelegate(() => OnPushSupplyButton()));

    _cardButton.onClick.Clear();
    _cardButton.onClick.Add(new EventDelegate(() => OnPushCardButton()));

    _buyTrade.onClick.Clear();
    _buyTrade.onClick.Add(new EventDelegate(() =>
    {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.TradePage, null, null);
    }));

    _crystalButton.onClick.Clear();
    _crystalButton.onClick.Add(new EventDelegate(() => OnPushBuyCrystal()));

    // With recharge on, three panels sit at x -350, 3 and 371 and the crystal button is shown.
    // Otherwise two panels sit at -203 and 207. The list handed to CardAnimation has to follow the
    // same set, because the CARD_INDEX constants index into it.
    if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
    {
      MonoUtils.SetActive(_crystalButton, true);
      _crystalCardPanel.transform.localPosition = new Vector3(371.0f, 0, 0);
      _supplyCardPanel.transform.localPosition = new Vector3(-350.0f, 0.0f, 0.0f);
      _cardPackCardPanel.transform.localPosition = new Vector3(3.0f, 20.0f, 0.0f);

      GameObject[] targetCardPanel = new GameObject[3] { _supplyCardPanel.gameObject, _cardPackCardPanel.gameObject, _crystalCardPanel.gameObject };
      CardAnimation.SetCardPanelList(targetCardPanel);
    }
    else
    {
      MonoUtils.SetActive(_crystalButton, false);
      _supplyCardPanel.transform.localPosition = new Vector3(-203.0f, 0.0f, 0.0f);
      _cardPackCardPanel.transform.localPosition = new Vector3(207.0f, 0.0f, 0.0f);

      GameObject[] targetCardPanel = new GameObject[2] { _supplyCardPanel.gameObject, _cardPackCardPanel.gameObject };
      CardAnimation.SetCardPanelList(targetCardPanel);
    }

    // Runs after SetCardPanelList, so the animation covers the panel set that was just chosen.
    StartCardPanelAppearAnimation();

    // Puts the submenu roots back at the positions saved in Initialize, since an earlier
    // AppearAnimationFromRight may have moved them.
    RestoreDefaultPosition(_cardPackMenuRoot);
    RestoreDefaultPosition(_supplyMenuRoot);
    RestoreDefaultPosition(_crystalMenuRoot);

    // SetTutorial enables footer button 5 only while this page is inactive in the hierarchy. The
    // line after it forces that button off regardless.
    if (IsTutorial)
    {
      SetTutorial();
      UIManager.GetInstance()._Footer.SetButtonEnableColorChange(5, false);
    }

    // Badges and new marks are refreshed on every Show, so they follow the latest shop
    // notification, maintenance list and sign data.
    ShowCardPanelAppeal();
    updateNewMark();
    // The coroutine runs on the UIManager instance rather than on this component, so its host is
    // the UIManager object, not this page.
    UIManager.GetInstance().StartCoroutine(LoadCardPanelCoroutine());
  }

  /// <summary>
  /// Picks the variant the supply panel needs: special if either the sleeve or the skin appeal is a
  /// collaboration panel, default otherwise. It loads only when that variant is not loaded yet. The
  /// path is recorded in _shopCardPanelResource, the coroutine waits for the group load, and only
  /// then attaches the texture.
  /// </summary>
  private System.Collections.IEnumerator LoadCardPanelCoroutine()
  {
    Wizard.ShopNotification shopNotification = Wizard.Data.MyPage.data.ShopNotification;
    bool special = shopNotification.AppealSleeve.IsCollaborationPanel || shopNotification.AppealLeaderSkin.IsCollaborationPanel;
    if ((special && !_supplyCardPanel.IsLoadedSpecialCardPanelResource)
      || (!special && !_supplyCardPanel.IsLoadedDefaultCardPanelResource))
    {
      _shopCardPanelResource.Add(_supplyCardPanel.GetResourcePath(false));
      yield return Cute.Toolbox.ResourcesManager.LoadAssetGroupSync(_shopCardPanelResource, null, true);
      _supplyCardPanel.AttachCardPanelTexture();
    }
  }

  /// <summary>
  /// Releases the asset group built by LoadCardPanelCoroutine. Clearing the list afterwards stops a
  /// second release of the same entries.
  /// </summary>
  private void OnDestroy()
  {
      Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_shopCardPanelResource);
      _shopCardPanelResource.Clear();
  }

  /// <summary>
  /// Applies the tutorial lock again after the base handler runs, so new my-page data still leaves
  /// the page locked during the tutorial step.
  /// </summary>
  public override void OnMyPageInfoReceive()
  {
    base.OnMyPageInfoReceive();

    if (IsTutorial)
    {
      SetTutorial();
    }
  }

  /// <summary>
  /// Greys the supply panel and the crystal button, which leaves the card pack panel as the only
  /// live route.
  /// </summary>
  private void SetCardPanelTutorialMode()
  {
    UIManager.SetObjectToGrey(_supplyCardPanel.gameObject, true, true);
    UIManager.SetObjectToGrey(_crystalButton.gameObject, true, true);
  }

  /// <summary>
  /// Locks the page for the tutorial. It greys the top bar back button, disables the crystal and
  /// rupy buttons, disables every footer button except the one special-cased below, and points the
  /// guide at the card pack panel. The guide is set only while this page is active in the
  /// hierarchy.
  /// </summary>
  private void SetTutorial()
  {
    SetCardPanelTutorialMode();

    UIManager.SetObjectToGrey(TopBar.BackButton.gameObject, true, true);
    TopBar.BuyCrystalButton.isEnabled = false;
    TopBar.BuyRupyButton.isEnabled = false;

    Wizard.Footer footer = UIManager.GetInstance()._Footer;
    for (int i = 0; i < footer._underButtons.Length; i++)
    {
      // チュートリアル中はGachaから動かないので固定
      if (i == 5)
      {
        footer.SetButtonEnableColorChange(i, !gameObject.activeInHierarchy);
      }
      else
      {
        footer.SetButtonEnableColorChange(i, false);
      }
    }

    if (gameObject.activeInHierarchy)
    {
      // Guide offset 40 units left of the card pack panel and rotated by -45.
      Parent.SetGuideEffect(_cardPackCardPanel.transform, new Vector3(-40.0f, 0.0f, 0.0f), -45.0f);
    }
  }

  /// <summary>
  /// Opens the card pack submenu and is the only panel route allowed during the tutorial. In that
  /// case it moves the pack button's object to the "MyPage" layer and retargets the guide effect at
  /// it. Taps are ignored while a card animation is running.
  /// </summary>
  private void OnPushCardButton()
  {
    if (IsCardMoving) { return; }
    Parent.SetDefaultBackButtonHandler();
    CardAnimation.OnClicked(CARD_INDEX_CARD, true);
    ShowCardMenu();

    if (IsTutorial)
    {
      _buyCardPackButton.gameObject.SetLayer(LayerMask.NameToLayer("MyPage"), true);
      Parent.SetGuideEffect(_buyCardPackButton.transform, Vector3.zero, -45.0f);
    }

    if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
    {
      MonoUtils.SetActive(_crystalButton, true);
    }
    else
    {
      MonoUtils.SetActive(_crystalButton, false);
    }
  }

#pragma warning disable 0114

  /// <summary>
  /// Ignored during the tutorial and while a card animation runs. Here the submenu opens before the
  /// click animation starts, the reverse of the order in OnPushCardButton.
  /// </summary>
  private void OnPushSupplyButton()
  {
    if (IsTutorial) { return; }
    if (IsCardMoving) { return; }
    Parent.SetDefaultBackButtonHandler();
    ShowSupplyMenu();
    CardAnimation.OnClicked(CARD_INDEX_SUPPLY, true);

    if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
    {
      MonoUtils.SetActive(_crystalButton, true);
    }
    else
    {
      MonoUtils.SetActive(_crystalButton, false);
    }
	}

  /// <summary>
  /// Builds the supply submenu. It enables the footer's current-menu state, clears the supply
  /// button handler so further taps do nothing until Show rebinds it, and sets the title and
  /// special sprites. It then slides the supply panel left while the others fade. Finally it
  /// updates the maintenance plates and stacks the visible buttons.
  /// </summary>
  private void ShowSupplyMenu()
  {
    IsEnableFooterCurrentMenu = true;
    Parent.SetBackButtonEnable();

    _supplyButton.onClick.Clear();

    TopBar.SetTitleLabel(Wizard.Data.SystemText.Get("MyPage_0017"));

    SetSpriteSpecialBtn(_buyCardSleeveButton, SLEEVE_BTN_SPRITE_NAME_BASE, IsSpecialSleeveMode);
    SetSpriteSpecialBtn(_buyLeaderSkinButton, SKIN_BTN_SPRITE_NAME_BASE, IsSpecialSkinMode);

    _supplyAppealItem.DelaySetActiveAppealObj(false, SET_ACTIVE_APPEAL_OBJ_DELAY_TIME);
    MoveCardPanelLeftPosition(_supplyCardPanel.gameObject);
    FadeOutCardPanelAndNonActive(_cardPackCardPanel);
    // The crystal panel is only in the layout while recharge is on, so it is only faded then.
    if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
    {
      FadeOutCardPanelAndNonActive(_crystalCardPanel);
    }

    _supplyMenuRoot.SetActive(true);
    AppearAnimationFromRight(_supplyMenuRoot);

    // Maintenance
    var bSleeveMaintenance = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_SLEEVE_MAINTENANCE);
    var bSkinMaintenance = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_SKIN_MAINTENANCE);
    var bItemMaintenance = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_ITEM_MAINTENANCE);
    // Each button gets a plate when its shop code is in the maintenance list. The returned plate
    // is kept for the next visit.
    _buyCardSleeveMaintenancePlate = MyPageItem.SetMaintenanceVisible(bSleeveMaintenance, _buyCardSleeveButton, _buyCardSleeveMaintenancePlate, _supplyMaintenanceBaseLabel.depth);
    _buyLeaderSkinMaintenancePlate = MyPageItem.SetMaintenanceVisible(bSkinMaintenance, _buyLeaderSkinButton, _buyLeaderSkinMaintenancePlate, _supplyMaintenanceBaseLabel.depth);
    _buyItemMaintenancePlate = MyPageItem.SetMaintenanceVisible(bItemMaintenance, _buyItemButton, _buyItemMaintenancePlate, _supplyMaintenanceBaseLabel.depth);

    // フラグを反映させる。
    MonoUtils.SetActive(_buyTrade, Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.EXCHANGE_FLAG));//通貨取引外し対応
    MonoUtils.SetActive(_buyLeaderSkinButton, true);

    // 表示されているボタンがボタンの場所を詰める。
    UIButton lastButton = null;
    // Chains the visible buttons in this order. The first active one gets a null anchor target,
    // and each later one anchors to the previous active button with offsets of -150. With trade
    // hidden, for example, sleeve takes the first slot, skin anchors under sleeve and item under
    // skin. Hidden buttons are skipped and never anchored.
    UIButton[] buyButtonArray = new UIButton[4] { _buyTrade, _buyCardSleeveButton, _buyLeaderSkinButton, _buyItemButton };
    foreach (UIButton targetButton in buyButtonArray)
    {
      if(targetButton.gameObject.activeSelf )
      {
        targetButton.GetComponent<UISprite>().SetAnchor(lastButton != null ? lastButton.gameObject : null, 0, -150, 0, -150);
        lastButton = targetButton;
      }
    }
  }

  private void SetSpriteSpecialBtn(UIButton button, string buttonSpriteNameBase, bool isSpecial)
  {
    // Only the normal-state sprite changes. For example, isSpecial true with the skin base gives
    // "btn_supply_skin_special".
    button.normalSprite = isSpecial ? buttonSpriteNameBase + "_special" : buttonSpriteNameBase;
  }

  /// <summary>
  /// Public entry that opens a submenu directly. It skips the panel click animation and the
  /// IsCardMoving check of the push handlers.
  /// </summary>
  public void GoToShopSupply()
  {
    ShowSupplyMenu();
  }

  public void GoToShopCard()
  {
    ShowCardMenu();
  }

  private void OnPushBuyCardSleeve()
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.CardSleevePurchasePage, null, null);
  }

  private void OnPushBuyLeaderSkin()
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.ClassSkinPurchasePage, null, null);
  }

  private void OnPushBuyItem()
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

    // Opens the item purchase dialog in place; the view scene does not change.
    _itemPurchaseDialog.CreateItemPurcahseDialog();
  }

  /// <summary>
  /// Builds the card submenu. Unlike the supply menu, the footer current-menu state stays off
  /// during the tutorial. Panel positions are restored before the pack panel moves left. When
  /// recharge is off, the crystal button is hidden instead of the crystal panel being faded.
  /// </summary>
  private void ShowCardMenu()
  {
    if (!IsTutorial)
    {
      IsEnableFooterCurrentMenu = true;
    }
    Parent.SetBackButtonEnable();
    _cardButton.onClick.Clear();

    TopBar.SetTitleLabel(Wizard.Data.SystemText.Get("MyPage_0016"));

    _cardPackAppealItem.DelaySetActiveAppealObj(false, SET_ACTIVE_APPEAL_OBJ_DELAY_TIME);

    RestoreCardPanelPosition();
    MoveCardPanelLeftPosition(_cardPackCardPanel.gameObject);
    FadeOutCardPanelAndNonActive(_supplyCardPanel);
    if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
    {
      FadeOutCardPanelAndNonActive(_crystalCardPanel);
    }
    else
    {
      MonoUtils.SetActive(_crystalButton, false);
    }

    _cardPackMenuRoot.SetActive(true);
    AppearAnimationFromRight(_cardPackMenuRoot);

    // Maintenance
    var bBtnCardPackSale = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_CARDPACK_MAINTENANCE);
    var bBtnBuildDeckSale = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_BUILDDECK_MAINTENANCE);
    var bBtnSpotCardExchange = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SPOTCARD_EXCHANGE);
    _buyCardPackMaintenancePlate = MyPageItem.SetMaintenanceVisible(bBtnCardPackSale, _buyCardPackButton, _buyCardPackMaintenancePlate, _supplyMaintenanceBaseLabel.depth);
    _buyBuildDeckMaintenancePlate = MyPageItem.SetMaintenanceVisible(bBtnBuildDeckSale, _buyDeckButton, _buyBuildDeckMaintenancePlate, _supplyMaintenanceBaseLabel.depth);
    _exchangeSpotCardMaintenancePlate = MyPageItem.SetMaintenanceVisible(bBtnSpotCardExchange, _exchangeSpotCardButton, _exchangeSpotCardMaintenancePlate, _supplyMaintenanceBaseLabel.depth);

    // During the tutorial the deck and exchange buttons are greyed as well, so the pack button is
    // the only live one.
    if (IsTutorial == true)
    {
      UIManager.SetObjectToGrey(_buyDeckButton.gameObject, true, true);
      UIManager.SetObjectToGrey(_exchangeSpotCardButton.gameObject, true, true);
      SetCardPanelTutorialMode();
    }
    // Both buttons are shown whatever the maintenance state; the plates set above carry that
    // state.
    MonoUtils.SetActive(_buyCardPackButton, true);

    MonoUtils.SetActive(_buyDeckButton, true);
  }

  private void OnPusBuyCardPack()
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

    // Opens the Gacha view with a new GachaUIParam. During the tutorial the guide effect is then
    // moved to the parent with no offset or rotation, and the first guide effect is hidden.
    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Gacha, null, new Wizard.GachaUIParam());

    if (IsTutorial)
    {
      Parent.SetGuideEffect(Parent.transform, Vector3.zero, 0.0f);
      Parent.FirstGuidEffect.gameObject.SetActive(false);
    }
  }

  private void OnPushBuyBuildDeck()
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.BuildDeckPurchasePage, null, null);
  }

  private void OnPushExchangeSpotCard()
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

    _dialogSpotCardExchange.CreateSpotCardExchangeDialog();
  }

  private void OnPushBuyCrystal()
  {
    // Ignored while a card animation runs and during the tutorial.
    if (IsCardMoving || IsTutorial) { return; }
    Parent.SetDefaultBackButtonHandler();
    ShowCrystalMenu();
    CardAnimation.OnClicked(CARD_INDEX_CRYSTAL, true);
  }

  /// <summary>
  /// Sets every appeal badge from the shop notification. The tutorial hides all badges, the crystal
  /// appeal and the campaign banner, then returns. Otherwise a panel badge is hidden if either of
  /// its two items is under maintenance, and an item badge only for its own maintenance.
  /// </summary>
  private void ShowCardPanelAppeal()
  {
    if(IsTutorial)
    {
      _supplyAppealItem.SetActiveAppealObj(false);
      _cardPackAppealItem.SetActiveAppealObj(false);

      _sleeveAppealItem.SetActiveAppealObj(false);
      _skinAppealItem.SetActiveAppealObj(false);
      _packAppealItem.SetActiveAppealObj(false);
      _deckAppealItem.SetActiveAppealObj(false);
      _crystalAppeal.gameObject.SetActive(false);
      _cardBuyCampaignRoot.SetActive(false);
      return;
    }

    // Maintenance
    var bMaintenanceSupplySleeve = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_SLEEVE_MAINTENANCE);
    var bMaintenanceSupplySkin = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_SKIN_MAINTENANCE);
    var bMaintenanceCardPack = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_CARDPACK_MAINTENANCE);
    var bMaintenanceBuildDeck = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.SHOP_BUILDDECK_MAINTENANCE);

    // Appealの優先度を設定する。
    Wizard.ShopNotification shopNotification = Wizard.Data.MyPage.data.ShopNotification;

    // Each panel badge shows a single appeal picked from its two items.
    Wizard.ShopNotification.ShopAppealInfo supplyAppealInfo = PriorizeAppealInfo(new List<Wizard.ShopNotification.ShopAppealInfo>() { shopNotification.AppealSleeve, shopNotification.AppealLeaderSkin });
    _supplyAppealItem.SetAppeal(supplyAppealInfo);

    Wizard.ShopNotification.ShopAppealInfo cardAppealInfo = PriorizeAppealInfo(new List<Wizard.ShopNotification.ShopAppealInfo>() { shopNotification.AppealCardPack, shopNotification.AppealBuildDeck });
    _cardPackAppealItem.SetAppeal(cardAppealInfo);

    // 各種設定を反映させる。
    _sleeveAppealItem.SetAppeal(shopNotification.AppealSleeve);
    _skinAppealItem.SetAppeal(shopNotification.AppealLeaderSkin);
    _packAppealItem.SetAppeal(shopNotification.AppealCardPack);
    _deckAppealItem.SetAppeal(shopNotification.AppealBuildDeck);

    _supplyAppealItem.SetActiveAppealObj(!bMaintenanceSupplySleeve && !bMaintenanceSupplySkin);
    _cardPackAppealItem.SetActiveAppealObj(!bMaintenanceCardPack && !bMaintenanceBuildDeck);

    _sleeveAppealItem.SetActiveAppealObj(!bMaintenanceSupplySleeve);
    _skinAppealItem.SetActiveAppealObj(!bMaintenanceSupplySkin);
    _packAppealItem.SetActiveAppealObj(!bMaintenanceCardPack);
    _deckAppealItem.SetActiveAppealObj(!bMaintenanceBuildDeck);

    // 新弾カードの購入が可能な場合
    if (!bMaintenanceCardPack && Wizard.Prerelease.Status == Wizard.Prerelease.eStatus.PRE_ROTATION)
    {
      _cardBuyCampaignRoot.SetActive(true);
      _cardBuyCampaignLabel.text = Wizard.Data.SystemText.Get("MyPage_0048", new string[] { Wizard.ConvertTime.ToLocal(Wizard.Prerelease.Instance.EndTime, Wizard.ConvertTime.FORMAT.TIME_DATE_LONG) });
      _cardPackAppealItem.SetActiveAppealObj(false);
    }
    else
    {
      _cardBuyCampaignRoot.SetActive(false);
    }

    var maintenanceCode = Wizard.NetworkDefine.MAINTENANCE_TYPE.PAYMENT_MAINTENANCE_DMM;
    // The crystal appeal is hidden while the payment maintenance code is listed. Nothing in this
    // method sets it active.
    if (Wizard.Data.MaintenanceCodeList.Contains(maintenanceCode))
    {
      _crystalAppeal.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Picks one appeal to show. The first candidate needing campaign display wins. Otherwise the
  /// timed candidate with the least RemainTime.Second wins. Otherwise the first IsNew candidate
  /// wins. If none match, a new empty ShopAppealInfo is returned, so SetAppeal never receives null.
  /// Example: sleeve with a 3600-second timer and a skin marked new without a timer gives the
  /// sleeve. List order breaks ties for campaign and new.
  /// </summary>
  Wizard.ShopNotification.ShopAppealInfo PriorizeAppealInfo(List<Wizard.ShopNotification.ShopAppealInfo> appealInfoList)
  {
    // カードブースターキャンペーン実施中であれば、無条件に表示する。
    List<Wizard.ShopNotification.ShopAppealInfo> campaignTargetInfoList = appealInfoList.FindAll(info => info.NeedsCampaignDisplay);
    if (0 < campaignTargetInfoList.Count)
    {
      return campaignTargetInfoList[0];
    }

    // 期間でソートする。
    List<Wizard.ShopNotification.ShopAppealInfo> timerTargetInfoList = appealInfoList.FindAll(info => info.RemainTime != null);
    if (0 < timerTargetInfoList.Count)
    {
      return timerTargetInfoList.FindMin(info => info.RemainTime.Second);
    }

    // NEWを探す。
    Wizard.ShopNotification.ShopAppealInfo newInfo = appealInfoList.Find(info => info.IsNew);
    if (newInfo == null) return new Wizard.ShopNotification.ShopAppealInfo();
    return newInfo;
  }

  /// <summary>
  /// With recharge on, this opens the crystal submenu like the other panels and refreshes the month
  /// card text. Otherwise it opens the crystal purchase popup and leaves the panels where they are.
  /// </summary>
  private void ShowCrystalMenu()
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    if (Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.RECHARGE_FLAG))
    {
      IsEnableFooterCurrentMenu = true;
      Parent.SetBackButtonEnable();
      _crystalButton.onClick.Clear();

      TopBar.SetTitleLabel(Wizard.Data.SystemText.Get("MyPage_0018"));

      MoveCardPanelLeftPosition(_crystalCardPanel.gameObject);
      FadeOutCardPanelAndNonActive(_cardPackCardPanel);
      FadeOutCardPanelAndNonActive(_supplyCardPanel);

      _crystalMenuRoot.SetActive(true);
      AppearAnimationFromRight(_crystalMenuRoot);

      UpdateMonthCardTab();
    }
    else
    {
      UIManager.GetInstance().CreateCystalBuy(true, null);
    }
  }

  /// <summary>
  /// Handlers for the crystal and month card buttons inside the crystal submenu, bound once in
  /// Initialize.
  /// </summary>
  void onClickCrystalShop(GameObject btn)
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    UIManager.GetInstance().CreateCystalBuy(true, null);
  }
  void onClickMonthCardShop(GameObject btn)
  {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    UIManager.GetInstance().CreateShopMonthCard();
  }

  /// <summary>
  /// Refreshes new marks on the three panel roots and their purchase buttons from
  /// SignAppearManager.
  /// </summary>
  private void updateNewMark()
  {
    updateSleeveNewMark();
    updateCardPackNewMark();
    updateCrystalNewMark();
  }

  /// <summary>
  /// For each sign key, an available sign is bound to its mark object, registered, and shown with
  /// the sign's sprite at pixel-perfect size. A missing sign hides the mark. For root-level marks,
  /// the scale is multiplied by 1.25 after MakePixelPerfect has sized the sprite.
  /// </summary>
  private void updateSleeveNewMark()
  {
    // 対象の情報
    SignAppearInfo targetSign = SignAppearManager.GetInstance().GetShowSign("10002_Avatar");
    if (targetSign != null)
    {
      targetSign.SignObj = this._supplyRootNewMark;
      SignAppearManager.GetInstance().RegisterSign(targetSign);

      this._supplyRootNewMark.SetActive(true);
      var component = this._supplyRootNewMark.GetComponent<UISprite>();
      component.spriteName = targetSign.SignName;
      component.MakePixelPerfect();
      component.transform.localScale *= 1.25f;
    }
    else
    {
      this._supplyRootNewMark.SetActive(false);
    }

    // Sleeve
    SignAppearInfo sleeveSignInfo = SignAppearManager.GetInstance().GetShowSign("1000201_CardSet");
    if (sleeveSignInfo != null) 
    {
			sleeveSignInfo.SignObj = this._buyCardSleeveNewMark;
      SignAppearManager.GetInstance().RegisterSign(sleeveSignInfo);

			this._buyCardSleeveNewMark.SetActive (true);
			UISprite discountSprite = this._buyCardSleeveNewMark.GetComponent<UISprite> ();
			discountSprite.spriteName = sleeveSignInfo.SignName;
			discountSprite.MakePixelPerfect ();
		} 
		else 
    {
			this._buyCardSleeveNewMark.SetActive (false);
		}

		// Skin
    SignAppearInfo skinSignInfo = SignAppearManager.GetInstance().GetShowSign("1000201_Skin");
    if (skinSignInfo != null)
    {
			skinSignInfo.SignObj = this._buyLeaderSkinNewMark;
      SignAppearManager.GetInstance().RegisterSign(skinSignInfo);

			this._buyLeaderSkinNewMark.SetActive (true);
			UISprite discountSprite = this._buyLeaderSkinNewMark.GetComponent<UISprite> ();
			discountSprite.spriteName = skinSignInfo.SignName;
			discountSprite.MakePixelPerfect ();
		} 
		else 
    {
			this._buyLeaderSkinNewMark.SetActive (false);
		}
	}

	/// <summary>
	/// Same pattern as updateSleeveNewMark, applied to the card pack root, pack button and deck
	/// button marks.
	/// </summary>
	private void updateCardPackNewMark()
	{
		SignAppearInfo targetSign = SignAppearManager.GetInstance().GetShowSign("10002_Card");
		if (targetSign != null)
		{
			targetSign.SignObj = this._cardPackRootNewMark;
      SignAppearManager.GetInstance().RegisterSign(targetSign);

			this._cardPackRootNewMark.SetActive(true);
		  var component = this._cardPackRootNewMark.GetComponent<UISprite>();
		   component.spriteName = targetSign.SignName;
		   component.MakePixelPerfect();
		   component.transform.localScale *= 1.25f;
		}
		else
		{
			this._cardPackRootNewMark.SetActive (false);
		}

		// パック
    SignAppearInfo cardSignInfo = SignAppearManager.GetInstance().GetShowSign("1000202_CardPackage");
    if (cardSignInfo != null)
    {
			cardSignInfo.SignObj = this._buyCardPackNewMark;
      SignAppearManager.GetInstance().RegisterSign(cardSignInfo);

			this._buyCardPackNewMark.SetActive (true);
			UISprite discountSprite = this._buyCardPackNewMark.GetComponent<UISprite> ();
			discountSprite.spriteName = cardSignInfo.SignName;
			discountSprite.MakePixelPerfect ();
		} 
		else 
    {
			this._buyCardPackNewMark.SetActive (false);
		}

		// デッキ
    SignAppearInfo deckSignInfo = SignAppearManager.GetInstance().GetShowSign("1000202_PreCardSet");
    if (deckSignInfo != null)
    {
			deckSignInfo.SignObj = this._buyDeckNewMark;
      SignAppearManager.GetInstance().RegisterSign(deckSignInfo);

			this._buyDeckNewMark.SetActive (true);
			UISprite discountSprite = this._buyDeckNewMark.GetComponent<UISprite> ();
			discountSprite.spriteName = deckSignInfo.SignName;
			discountSprite.MakePixelPerfect ();
		} 
		else 
    {
			this._buyDeckNewMark.SetActive (false);
		}
	}

	/// <summary>
	/// The crystal root mark is only toggled. Unlike the other roots, its sign is not registered
	/// and its sprite is left unchanged.
	/// </summary>
	private void updateCrystalNewMark()
	{
		// 対象の情報
		SignAppearInfo targetSign = SignAppearManager.GetInstance().GetShowSign("10002_Crystal");
		if (targetSign != null) 
		{
			this._crystalRootNewMark.SetActive (true);
		}
		else
		{
			this._crystalRootNewMark.SetActive (false);
		}

		// 購入

    SignAppearInfo buyInfo = SignAppearManager.GetInstance().GetShowSign("1000203_Crystal");
    if (buyInfo != null)
    {
			buyInfo.SignObj = this._crystalBuyNewMark;
      SignAppearManager.GetInstance().RegisterSign(buyInfo);

			this._crystalBuyNewMark.SetActive (true);
			UISprite buyCrystalSignSprite = this._crystalBuyNewMark.GetComponent<UISprite> ();
			buyCrystalSignSprite.spriteName = buyInfo.SignName;
			buyCrystalSignSprite.MakePixelPerfect ();
		} 
		else 
    {
			this._crystalBuyNewMark.SetActive (false);
		}

		// 月額
    SignAppearInfo monthInfo = SignAppearManager.GetInstance().GetShowSign("1000203_Month");
    if (monthInfo != null)
    {
			monthInfo.SignObj = this._monthCardNewMark;
      SignAppearManager.GetInstance().RegisterSign(monthInfo);

			this._monthCardNewMark.SetActive (true);
			UISprite monthSignSprite = this._monthCardNewMark.GetComponent<UISprite> ();
			monthSignSprite.spriteName = monthInfo.SignName;
			monthSignSprite.MakePixelPerfect ();
		} 
		else 
    {
			this._monthCardNewMark.SetActive (false);
		}
	}

  /// <summary>
  /// Fills the month card tip. A null info gives empty text. left_days of 0 or more shows the
  /// days-left message, so 0 still counts as active. A negative value builds an offer instead: an
  /// intro, gift crystal, gift ether followed by a full-width comma, reward days, then per-day
  /// gold, a comma only if ether follows, per-day ether and glow chips. Zero amounts are skipped.
  /// Example: crystal 300, reward days 30 and gold 100 give the intro, "300" with its unit, the
  /// reward-days text for 30, then "100" with its unit.
  /// </summary>
  public void UpdateMonthCardTab()
  {
    UILabel monthCardTip = this._txtMonthCardTip;

    if (Wizard.MonthCardInfoTask.monthCardInfo != null)
    {
      Wizard.MonthCardInfoTask.MonthCardInfo monthCardInfo = Wizard.MonthCardInfoTask.monthCardInfo;
      int left_days = monthCardInfo.left_days;
      if (left_days >= 0)
      {
        monthCardTip.text = Wizard.Data.SystemText.Get("Nt_Shop_034", new string[] { left_days.ToString() });
      }
      else
      {
        int gift_crystal = monthCardInfo.gift_crystal;
        int gift_ether = monthCardInfo.gift_ether;
        int reward_days = monthCardInfo.reward_days;
        int gold_per_day = monthCardInfo.gold_per_day; 
        int ether_per_day = monthCardInfo.ether_per_day;

        string str = Wizard.Data.SystemText.Get("Nt_Shop_035");

        if (gift_crystal > 0)
        {
          str += gift_crystal + Wizard.Data.SystemText.Get("Common_0201");
        }
        if (gift_ether > 0)
        {
          str += gift_ether + Wizard.Data.SystemText.Get("Common_0205") + "，";
        }

        str += Wizard.Data.SystemText.Get("Nt_Shop_038", new string[] { reward_days.ToString() });

        if (gold_per_day > 0)
        {
          str += gold_per_day + Wizard.Data.SystemText.Get("Common_0115");
          if (ether_per_day > 0)
          {
            str += "，";
          }
        }
        if (ether_per_day > 0)
        {
          str += ether_per_day + Wizard.Data.SystemText.Get("Common_0205");
        }
        if (monthCardInfo.glow_chip_per_day > 0)
        {
            str += monthCardInfo.glow_chip_per_day + Wizard.Data.SystemText.Get("Nt_Item_101");
        }

        monthCardTip.text = str;
      }
    }
    else
    {
      monthCardTip.text = "";
    }
  }

  /// <summary>   クリスタル </summary>
  [SerializeField]
  private GameObject _crystalMenuRoot;
  /// <summary>
  /// Bound in Initialize to open the crystal purchase popup.
  /// </summary>
  [SerializeField]
  private GameObject _crystalBuyButton;
  [SerializeField]
  private GameObject _monthCardBuyButton;
  /// <summary>
  /// New mark objects that updateNewMark shows or hides depending on whether SignAppearManager
  /// returns a sign for their key.
  /// </summary>
  [SerializeField]
  private GameObject _crystalBuyNewMark;
  [SerializeField]
  private GameObject _monthCardNewMark;
  [SerializeField]
  private GameObject _crystalRootNewMark;
  [SerializeField]
  private GameObject _buyCardSleeveNewMark;
  [SerializeField]
  private GameObject _buyLeaderSkinNewMark;
  [SerializeField]
  private GameObject _buyItemNewMark;
  [SerializeField]
  private GameObject _supplyRootNewMark;
  [SerializeField]
  private GameObject _buyCardPackNewMark;
  [SerializeField]
  private GameObject _buyDeckNewMark;
  [SerializeField]
  private GameObject _cardPackRootNewMark;
  /// <summary>
  /// Set by UpdateMonthCardTab each time the crystal submenu opens.
  /// </summary>
  [SerializeField]
  private UILabel _txtMonthCardTip;
}
