/*
 * Builds the card-pack purchase area of the gacha shop for one PackConfig at a time.
 * ShowPackLayout first resets every shared widget, loads the pack textures and rebinds the rate
 * and banner handlers. It then hands off to exactly one of four layouts: prerelease, legend,
 * special or standard. The purchase and exchange callbacks, the timer manager and the card-detail
 * dialog are injected by the owner through the Set* methods before any layout is shown. The same
 * purchase-button instances are reused by every layout. Each layout therefore depends on
 * HidePackLayoutObject having cleared the previous pack's state, and on later steps overriding
 * earlier ones.
 */
using System.Runtime.CompilerServices;
namespace Wizard
{
    using Cute;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// MonoBehaviour that owns the serialized widgets of the pack area. It holds the per-pack state
    /// that the layout methods share: the active countdown timer, the open banner dialog and the
    /// last computed crystal cost.
    /// </summary>
    public class GachaPackAreaLayout : MonoBehaviour
    {
        [SerializeField]
        private UIButton _rateButton;
        [SerializeField]
        private UITexture _packPosterTexture;
        [SerializeField]
        private UITexture _packPosterLegendPack;
        [SerializeField]
        private UILabel _labelPackDescription;
        [SerializeField]
        private UILabel _labelSpecialPackDescription;
        [SerializeField]
        private GachaLayoutPurchaseButton _layoutPurchaseTicketButton;
        [SerializeField]
        private GachaLayoutPurchaseButton _layoutPurchaseRupyButton;
        [SerializeField]
        private GachaLayoutPurchaseButton _layoutPurchaseCrystalButton;
        [SerializeField]
        private GachaLayoutPurchaseButton _layoutPurchaseDailyButton;
        [SerializeField]
        private GachaLayoutPurchaseButton _layoutPurchaseFree10PacksButton;
        [SerializeField]
        private GachaLayoutEffect _free10PackEffect;
        [SerializeField]
        private CenteringUIWidget _free10PackCentering;
        [SerializeField]
        private UITexture _headLineTicketTexture;
        [SerializeField]
        private GameObject _objPrereleaseLayoutRoot;
        [SerializeField]
        private GameObject _noLimitPrereleaseRoot;
        [SerializeField]
        private UIButton _btnPrereleasePurchaseRewards;
        [SerializeField]
        private UILabel _labelPrereleaseRemainTime;
        [SerializeField]
        private UILabel _labelPrereleasePurchaseCount;
        [SerializeField]
        private GameObject _prereleaseRemainTimeRoot;
        [SerializeField]
        private GachaPackPointLayout _packPointLayout;
        [SerializeField]
        private UIButton _btnSpecialPackReward;
        [SerializeField]
        private BannerDialog _prefabDialogPackBanner;
        [SerializeField]
        private GameObject _objUnrestrictedPrereleaseLayoutRoot;
        [SerializeField]
        private UIButton _btnUnrestrictedPrereleasePurchaseRewards;
        [SerializeField]
        private UILabel _labelUnrestrictedPrereleaseRemainTime;
        [SerializeField]
        private UILabel _labelUnrestrictedPrereleasePurchaseCount;
        [SerializeField]
        private UITexture _bonusPosterTexture;
        [SerializeField]
        private GameObject _preReleasePointRoot;
        [SerializeField]
        private UIGauge _preReleasePointGauge;
        [SerializeField]
        private UILabel _preReleasePointLabel;
        /// <summary>
        /// Rotation passed to the tutorial guide effect drawn over the ticket purchase button.
        /// </summary>
        private const int TICKET_BUTTON_TUTORIAL_GUIDE_ROTATION = -0x2d;
        /// <summary>
        /// Placeholder token in pack descriptions that is replaced with a formatted remaining-time
        /// text by ReplaceDetailString and SetPrereleaseInfoText.
        /// </summary>
        private const string REPLACE_REMAIN = "{remaining_purchase_time}";
        private const int SECONDS_PER_DAY = 0x15180;
        private const int SECONDS_PER_HOUR = 0xe10;
        private const int SECONDS_PER_MINUTE = 60;
        /// <summary>
        /// Panel depth given to the banner dialog opened from the pack poster or description.
        /// </summary>
        private const int DEPTH_BANNER_DIALOG = 610;
        /// <summary>
        /// Ticket button position for standard packs. The legend layout moves the same button to
        /// LEGEND_PACK_TICKET_POSITION, so the standard layout has to set this position back each
        /// time.
        /// </summary>
        private readonly Vector3 DEFAULT_PACK_TICKET_POSITION = new Vector3(7f, 40.6f, 0f);
        private readonly Vector3 LEGEND_PACK_TICKET_POSITION = new Vector3(7f, -179.6f, 0f);
        /// <summary>
        /// Layer, depth and sorting order applied to the purchase-reward dialog in
        /// ShowPurchaseRewardDialog.
        /// </summary>
        public const string LAYER_DIALOG_PURCHASE_REWARD = "MyPage";
        public const int DEPTH_DIALOG_PURCHASE_REWARD = 140;
        public const int SORTODER_DIALOG_PURCHASE_REWARD = 2;
        /// <summary>
        /// Holds the banner dialog once created. OpenPackBannerDialog refuses to open another while
        /// this is non-null.
        /// </summary>
        public DialogBase _dialogPackBanner;
        private CardDetailUI _cardDetail;
        /// <summary>
        /// Injected through SetTimer and used by UpdateDetailString to schedule the per-minute
        /// refresh of the special pack description.
        /// </summary>
        private TimerMgr _timerManager;
        /// <summary>
        /// The refresh timer currently registered with _timerManager, kept so that it can be
        /// removed before a new one is added.
        /// </summary>
        private RepeatTimer _currentTimer;
        /// <summary>
        /// Invoked with the pack and the chosen child gacha when a purchase button is clicked. The
        /// click handlers call it without a null check, so it must be set before any layout is
        /// shown.
        /// </summary>
        private Action<PackConfig, PackChildGachaInfo> _onClickPurchaseButton;
        /// <summary>
        /// Invoked when the pack-point exchange button is pressed. It is bound only when the pack
        /// uses the pack-point layout.
        /// </summary>
        private Action<PackConfig> _onClickExchangePackPoint;
        /// <summary>
        /// Set when the standard or special layout finds a single daily crystal gacha. It selects
        /// the green daily-cost display in the crystal area.
        /// </summary>
        private bool is_daily_single = false;
        /// <summary>
        /// Crystal cost recorded by the last standard or special layout. It is zero when the pack
        /// has no crystal purchase.
        /// </summary>
        private int gacha_crystal_cost = 0;
        [SerializeField]
        private UIPanel m_PanelRupyArea;
        [SerializeField]
        private UIPanel m_PanelCrystalArea;
        [SerializeField]
        private UILabel m_LabelDailyBtn;
        [SerializeField]
        private UILabel m_LabelDailyBtnCost;
        [SerializeField]
        private UILabel m_LabelCrystalBtn;
        [SerializeField]
        private GameObject m_GameObjectDailyTip;

        /// <summary>
        /// Must be called before a special pack is shown, because UpdateDetailString adds timers to
        /// this manager.
        /// </summary>
        public void SetTimer(TimerMgr timer)
        {
            _timerManager = timer;
        }
        public void SetCardDetailDialog(CardDetailUI cardDetail)
        {
            _cardDetail = cardDetail;
        }
        /// <summary>
        /// The handler is stored and later captured by every purchase-button delegate, together
        /// with the pack and the child gacha that was clicked.
        /// </summary>
        public void SetOnClickPurchaseButton(Action<PackConfig, PackChildGachaInfo> onClickPurchase)
        {
            _onClickPurchaseButton = onClickPurchase;
        }
        public void SetOnClickExchangePackPoint(Action<PackConfig> onClickExchange)
        {
            _onClickExchangePackPoint = onClickExchange;
        }
        /// <summary>
        /// Greys out or restores the rate button. The trailing true is passed through to
        /// UIManager.SetObjectToGrey.
        /// </summary>
        public void SetToGrayRateButton(bool isGary)
        {
            UIManager.SetObjectToGrey(_rateButton.gameObject, isGary, true);
        }
        /// <summary>
        /// Points the tutorial guide effect at the ticket purchase button, at zero offset and with
        /// the fixed rotation.
        /// </summary>
        public void SetTutorialTicketPurchasebutton()
        {
            MyPageMenu.Instance.SetGuideEffect(_layoutPurchaseTicketButton.PurchaseButtonTransform, UnityEngine.Vector3.zero, TICKET_BUTTON_TUTORIAL_GUIDE_ROTATION);
        }
        /// <summary>
        /// Only refreshes the owned-amount label. The purchase button state and its colours are
        /// left as the last layout set them.
        /// </summary>
        public void UpdateRupyCount(int rupyCount)
        {
            _layoutPurchaseRupyButton.SetHaveItemLabel(rupyCount);
        }
        public void UpdateCrystalCount(int crystalCount)
        {
            _layoutPurchaseCrystalButton.SetHaveItemLabel(crystalCount);
        }
        /// <summary>
        /// Only the crystal button's owned-amount label is recoloured.
        /// </summary>
        public void SetHaveItemLabelColor(Color color)
        {
            this._layoutPurchaseCrystalButton.SetHaveItemLabelColor(color);
        }
        /// <summary>
        /// Entry point for showing a pack. It resets the shared widgets, loads the textures and
        /// rebinds the rate and banner handlers, then picks one layout in a fixed priority. A pack
        /// flagged as both prerelease and legend gets the prerelease layout; legend also wins over
        /// special. resourceList is passed on only to the standard layout, for the free-10-packs
        /// effect.
        /// </summary>
        public void ShowPackLayout(PackConfig packConfig, List<string> resourceList)
        {
            // Puts the crystal button's purchased text back to the default. The prerelease path
            // changes it to another key later.
            _layoutPurchaseCrystalButton._purchasedRoot.GetComponent<UILabel>().text = Data.SystemText.Get("Shop_0100");
            // Must run before any layout, because every layout only switches on the widgets it
            // needs.
            HidePackLayoutObject(packConfig.IsUseLongPoster);
            SetPackLayoutTexture(packConfig);
            SetEventPackInfo(packConfig);
            if (packConfig.IsPrerelease)
            {
                ShowPrereleaseLayout(packConfig);
                return;
            }
            if (packConfig.IsLegendCardPack)
            {
                ShowLegendLayout(packConfig);
                return;
            }
            if (packConfig.IsSpecialCardPack)
            {
                ShowSpecialLayout(packConfig);
                return;
            }
            ShowStandardLayout(packConfig, resourceList);
        }

        /// <summary>
        /// Switches off every optional widget and puts the purchased labels back to the default
        /// text. isLongPoster chooses which of the two poster textures stays visible; for example,
        /// a long poster shows _packPosterLegendPack and hides _packPosterTexture.
        /// </summary>
        private void HidePackLayoutObject(bool isLongPoster)
        {
            _labelPackDescription.gameObject.SetActive(false);
            _labelSpecialPackDescription.gameObject.SetActive(false);
            _packPosterTexture.gameObject.SetActive(isLongPoster == false);
            _packPosterLegendPack.gameObject.SetActive(isLongPoster != false);

            _layoutPurchaseRupyButton.SetActiveLayout(false);
            _layoutPurchaseTicketButton.SetActiveLayout(false);
            // Only the daily button's purchase button is switched off here, not its whole layout.
            _layoutPurchaseDailyButton.SetActivePurchaseButton(false);
            _layoutPurchaseCrystalButton.SetActiveLayout(false);
            _layoutPurchaseFree10PacksButton.SetActiveLayout(false);
            _bonusPosterTexture.gameObject.SetActive(false);

            // Clears the purchased state left by a prerelease or special pack that was shown
            // before.
            _layoutPurchaseCrystalButton.SetPurchasedVisible(false);
            _layoutPurchaseRupyButton.SetPurchasedVisible(false);
            _layoutPurchaseTicketButton.SetPurchasedVisible(false);

            _layoutPurchaseCrystalButton.SetPurchasedLabel("Shop_0100");
            _layoutPurchaseRupyButton.SetPurchasedLabel("Shop_0100");
            _layoutPurchaseTicketButton.SetPurchasedLabel("Shop_0100");

            this._objPrereleaseLayoutRoot.SetActive(false);
            this._objUnrestrictedPrereleaseLayoutRoot.SetActive(false);

            this._preReleasePointRoot.SetActive(false);
            this._packPointLayout.SetActivePackPointLayout(false);

            _btnSpecialPackReward.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebinds the click handlers to the given pack. onClick.Clear on the rate button stops
        /// handlers from earlier packs from stacking up.
        /// </summary>
        private void SetEventPackInfo(PackConfig packConfig)
        {
            _rateButton.onClick.Clear();
            _rateButton.onClick.Add(new EventDelegate(delegate
            {
                OnBtnShowGachaRate(packConfig);
            }));

            // Tapping the special-pack description opens the banner dialog for this pack.
            UIEventListener.Get(_labelSpecialPackDescription.gameObject).onClick = delegate
            {
                OpenPackBannerDialog(packConfig);
            };
            // Removes the countdown left by a previous special pack so that it stops rewriting the
            // description.
            if (_currentTimer != null)
            {
                _timerManager.Remove(_currentTimer);
            }
            UIEventListener.Get(_packPosterLegendPack.gameObject).onClick = delegate
            {
                OpenPackBannerDialog(packConfig);
            };
            UIEventListener.Get(_packPosterTexture.gameObject).onClick = delegate
            {
                OpenPackBannerDialog(packConfig);
            };

            // UIEventListener.onClick is assigned with =, so this assignment decides what a poster
            // tap does: it opens the rate page.
            UIEventListener.Get(_packPosterLegendPack.gameObject).onClick = delegate
            {
                OnBtnShowGachaRate(packConfig);
            };

            UIEventListener.Get(_packPosterTexture.gameObject).onClick = delegate
            {
                OnBtnShowGachaRate(packConfig);
            };
        }

        /// <summary>
        /// Loads the poster textures through the shared ResourcesManager. Special-layout and
        /// prerelease packs either use the long poster alone, or the normal poster with a bonus
        /// poster shown beside it. All other packs load only the normal poster. The headline ticket
        /// icon is loaded for every pack except special card packs.
        /// </summary>
        private void SetPackLayoutTexture(PackConfig packConfig)
        {
            var resourceManager = Cute.Toolbox.ResourcesManager;
            if (packConfig.IsSpecialLayout || packConfig.IsPrerelease)
            {
                if (packConfig.IsUseLongPoster)
                {
                    _packPosterLegendPack.mainTexture = resourceManager.LoadObject(packConfig.GetPackPosterTexturePath(true)) as Texture;
                }
                else
                {
                    _packPosterTexture.mainTexture = resourceManager.LoadObject(packConfig.GetPackPosterTexturePath(true)) as Texture;
                    _bonusPosterTexture.mainTexture = resourceManager.LoadObject(packConfig.GetPackBounsPosterTexturePath(true)) as Texture;
                    // Turns the bonus poster back on after HidePackLayoutObject switched it off.
                    _bonusPosterTexture.gameObject.SetActive(true);
                }
            }
            else
            {
                _packPosterTexture.mainTexture = resourceManager.LoadObject(packConfig.GetPackPosterTexturePath(true)) as Texture;
            }
            if (!packConfig.IsSpecialCardPack)
            {
                _headLineTicketTexture.mainTexture = resourceManager.LoadObject(packConfig.GetPackIconTexturePath(true)) as Texture;
            }
        }

        /// <summary>
        /// Opens a dialog listing the pack's banners. It stops early when the pack has no banners,
        /// during the tutorial step checked below, while a banner dialog is already held, or for
        /// special card packs. The titles and the textures are filled in banner order, so index i
        /// of both lists describes the same banner when they are handed to BannerDialog.Init.
        /// </summary>
        public void OpenPackBannerDialog(PackConfig packConfig)
        {
            List<PackBannerData> packBannerList = packConfig.ListPackBanner;
            if (packBannerList.Count <= 0)
            {
                return;
            }

            // Banner dialogs are suppressed at this one tutorial step.
            if (Data.Load.data._userTutorial.TutorialStep == 0x29)
            {
                return;
            }

            // Allows only one banner dialog at a time.
            if (this._dialogPackBanner != null)
            {
                return;
            }

            if (packConfig.IsSpecialCardPack)
            {
                return;
            }

            List<string> packTitleList = new List<string>();
            foreach (var packBanner in packBannerList)
            {
                packTitleList.Add(packBanner.BannerTitle);
            }

            // The dialog frame is set up first (size, OK button, depth), then the instantiated
            // BannerDialog content is attached through SetObj.
            this._dialogPackBanner = UIManager.GetInstance().CreateDialogClose(false);
            this._dialogPackBanner.SetSize(DialogBase.Size.M);
            this._dialogPackBanner.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            this._dialogPackBanner.SetPanelDepth(DEPTH_BANNER_DIALOG);
            var bannerDialog = UnityEngine.Object.Instantiate<BannerDialog>(this._prefabDialogPackBanner);
            this._dialogPackBanner.SetObj(bannerDialog.gameObject);
            List<Texture> packBannerTextureList = new List<Texture>();

            for (int i = 0; i < packBannerList.Count; i++)
            {
                // Each banner file name is turned into a path under the ShopCardPack asset
                // location before it is loaded.
                packBannerTextureList.Add(Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(packBannerList[i].BannerFileName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack)) as Texture);
            }
            bannerDialog.Init(packBannerTextureList, packTitleList, this._dialogPackBanner);
        }

        /// <summary>
        /// Plays the button sound and opens the pack's info_url in a web view titled with the
        /// Shop_0004 text.
        /// </summary>
        private void OnBtnShowGachaRate(PackConfig packConfig)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(
                packConfig.info_url,
                Data.SystemText.Get("Shop_0004")
            );
        }

        /// <summary>
        /// Hides the flavor, voice and evolution buttons of the shared card-detail UI while the
        /// reward dialog is open. They are shown again when the dialog closes.
        /// </summary>
        private void ShowPurchaseRewardDialog(List<PurchaseRewardInfo> purchaseRewardList)
        {
            this._cardDetail.IsShowFlavorTextButton = false;
            this._cardDetail.IsShowVoiceButton = false;
            this._cardDetail.IsShowEvolutionButton = false;
            var dialog = PurchaseRewardDialog.Create(purchaseRewardList, this._cardDetail, true, PurchaseRewardDialog.Layout.NORMAL, null, null);
            // Delegate.Combine appends to OnClose, so any close handler set by
            // PurchaseRewardDialog.Create still runs.
            dialog.OnClose = (Action)Delegate.Combine(dialog.OnClose, new Action(
                        delegate()
                        {
                            this._cardDetail.IsShowFlavorTextButton = true;
                            this._cardDetail.IsShowVoiceButton = true;
                            this._cardDetail.IsShowEvolutionButton = true;
                        }
                        ));

            // Moves the dialog onto the MyPage layer at a fixed depth and sorting order.
            dialog.SetLayer(LAYER_DIALOG_PURCHASE_REWARD);
            dialog.SetDepthAndSortingOrder(DEPTH_DIALOG_PURCHASE_REWARD, SORTODER_DIALOG_PURCHASE_REWARD);
        }

        /// <summary>
        /// Walks the pack's child gachas and sets up one purchase button per kind. It then settles
        /// the rupy and crystal areas from what it found. Entries are applied in list order and
        /// later ones can undo earlier ones. For example, a FREE_10_PACKS entry after a DAILY entry
        /// switches the crystal layout back off. The prerelease path also calls this method, with a
        /// null resourceList.
        /// </summary>
        private void ShowStandardLayout(PackConfig packConfig, List<string> resourceList)
        {
            // Both fields are reset because they keep their values from the previous pack.
            is_daily_single = false;
            gacha_crystal_cost = 0;

            PackChildGachaInfo dailyGachaCrystal = null;
            PackChildGachaInfo crystalGacha = null;
            bool is_buy_rupy = false;
            bool is_buy_crystal = false;

            SetStanderdInfoText(packConfig.Description);

            for (int i = 0; i < packConfig.ChildGachaInfoList.Count; i++)
            {
                PackChildGachaInfo gachaInfo = packConfig.ChildGachaInfoList[i];

                // A daily entry always goes through the crystal area. If it is not a single daily,
                // the crystal purchase button is shown instead of the daily button. If it is a
                // single daily, the daily button gets the cost and the click handler, and it is
                // remembered for the green cost display below.
                if (gachaInfo.PackType == GachaUI.CardPackType.DAILY)
                {
                    _layoutPurchaseCrystalButton.SetActiveLayout(true);

                    if (gachaInfo.IsDailySingle == false)
                    {
                        _layoutPurchaseDailyButton.SetActivePurchaseButton(false);
                        _layoutPurchaseCrystalButton.SetActivePurchaseButton(true);
                        ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseCrystalButton._purchaseButton, m_LabelCrystalBtn);
                    }
                    else
                    {
                        _layoutPurchaseDailyButton.SetBuyCostLabel(gachaInfo.Cost);
                        _layoutPurchaseDailyButton.SetActivePurchaseButton(true);
                        _layoutPurchaseDailyButton.SetToGrayPurchaseButton(false);
                        ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, m_LabelDailyBtn);
                        ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, m_LabelDailyBtnCost);
                        ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, _layoutPurchaseDailyButton._buyCostLabel);
                        // The delegate captures the loop's gachaInfo, which is declared inside the
                        // loop, so each button sends its own entry.
                        _layoutPurchaseDailyButton.SetOnClickPurchaseButton(delegate ()
                        {
                            _onClickPurchaseButton(packConfig, gachaInfo);
                        }
                        );
                        _layoutPurchaseCrystalButton.SetActivePurchaseButton(false);
                        is_daily_single = true;
                        dailyGachaCrystal = gachaInfo;
                    }
                    is_buy_crystal = true;
                }
                else if (gachaInfo.PackType == GachaUI.CardPackType.CRYSTAL_MULTI)
                {
                    _layoutPurchaseCrystalButton.SetActiveLayout(true);
                    crystalGacha = gachaInfo;
                    is_buy_crystal = true;
                    _layoutPurchaseCrystalButton.SetToGrayPurchaseButton(false);
                    _layoutPurchaseCrystalButton.SetOnClickPurchaseButton(delegate ()
                    {
                        _onClickPurchaseButton(packConfig, gachaInfo);
                    }
                    );
                    continue;
                }
                else if (gachaInfo.PackType == GachaUI.CardPackType.TICKET_MULTI)
                {
                    _layoutPurchaseTicketButton.SetActiveLayout(true);
                    _layoutPurchaseTicketButton.SetActivePurchaseButton(true);
                    // Sets the position back because the legend layout may have moved this shared
                    // button.
                    _layoutPurchaseTicketButton.LayoutLocalPosition = DEFAULT_PACK_TICKET_POSITION;
                    _layoutPurchaseTicketButton.SetHaveItemLabel(gachaInfo.CostGoodsCount);
                    _layoutPurchaseTicketButton.SetBuyCostLabel(gachaInfo.Cost, "Shop_0057");
                    if (gachaInfo.CostGoodsCount >= gachaInfo.Cost)
                    {
                        _layoutPurchaseTicketButton.SetToGrayPurchaseButton(false);
                        _layoutPurchaseTicketButton.SetOnClickPurchaseButton(delegate ()
                        {
                            _onClickPurchaseButton(packConfig, gachaInfo);
                        }
                        );
                    }
                    else
                    {
                        _layoutPurchaseTicketButton.SetToGrayPurchaseButton(true);
                    }
                }
                else if (gachaInfo.PackType == GachaUI.CardPackType.RUPY_MULTI)
                {
                    _layoutPurchaseRupyButton.SetActiveLayout(true);
                    _layoutPurchaseRupyButton.SetActivePurchaseButton(true);
                    _layoutPurchaseRupyButton.SetBuyCostLabel(gachaInfo.Cost, "Shop_0059");
                    _layoutPurchaseRupyButton.SetToGrayPurchaseButton(false);
                    _layoutPurchaseRupyButton.SetOnClickPurchaseButton(delegate ()
                    {
                        _onClickPurchaseButton(packConfig, gachaInfo);
                    }
                    );
                    is_buy_rupy = true;
                }
                else if (gachaInfo.PackType == GachaUI.CardPackType.FREE_10_PACKS)
                {
                    _layoutPurchaseCrystalButton.SetActiveLayout(false);

                    _layoutPurchaseDailyButton.SetActivePurchaseButton(false);
                    _layoutPurchaseFree10PacksButton.SetActiveLayout(true);
                    _layoutPurchaseFree10PacksButton.SetActivePurchaseButton(true);
                    _layoutPurchaseFree10PacksButton.SetToGrayPurchaseButton(false);
                    _layoutPurchaseFree10PacksButton.SetOnClickPurchaseButton(delegate ()
                    {
                        _onClickPurchaseButton(packConfig, gachaInfo);
                    }
                    );
                    _layoutPurchaseFree10PacksButton.SetHaveItemLabel(gachaInfo.AvailableCount / 10);
                    _free10PackCentering.Reposition();
                    _free10PackEffect.Setup("cmn_frame_glow_1", 0x0, resourceList);
                }
            }
            // A pack without a rupy entry keeps the rupy area visible but greyed, with no cost
            // label and the panel at 0.65 alpha.
            if (is_buy_rupy)
            {
                MonoUtils.SetActive(_layoutPurchaseRupyButton._buyCostLabel, true);
                _layoutPurchaseRupyButton._purchaseButton.isEnabled = true;
                m_PanelRupyArea.alpha = 1f;
            }
            else
            {
                MonoUtils.SetActive(_layoutPurchaseRupyButton._buyCostLabel, false);
                UIManager.SetObjectToGrey(_layoutPurchaseRupyButton._purchaseButton.gameObject, true, true);
                m_PanelRupyArea.alpha = 0.65f;
            }
            // Without any crystal or daily entry, both the daily and crystal buttons are disabled
            // and restyled, only the crystal button stays active, and the crystal panel is dimmed
            // to 0.65 alpha.
            if (is_buy_crystal == false)
            {
                MonoUtils.SetActive(_layoutPurchaseCrystalButton._buyCostLabel, false);
                m_GameObjectDailyTip.SetActive(false);
                _layoutPurchaseDailyButton._purchaseButton.isEnabled = false;
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, m_LabelDailyBtn);
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, m_LabelDailyBtnCost);
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, _layoutPurchaseDailyButton._buyCostLabel);
                _layoutPurchaseCrystalButton._purchaseButton.isEnabled = false;
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseCrystalButton._purchaseButton, m_LabelCrystalBtn);
                MonoUtils.SetActive(_layoutPurchaseDailyButton._purchaseButton, false);
                MonoUtils.SetActive(_layoutPurchaseCrystalButton._purchaseButton, true);
                m_PanelCrystalArea.alpha = 0.65f;
            }
            else
            {
                // Single daily: shows the daily cost in green, and turns the owned-crystal label
                // red when the player holds fewer crystals than that cost. For example, 80
                // crystals against a cost of 100 turns it red.
                if (is_daily_single)
                {
                    MonoUtils.SetActive(_layoutPurchaseCrystalButton._buyCostLabel, true);
                    // Nt_Shop_023 formats the cost number into the crystal cost label.
                    _layoutPurchaseCrystalButton._buyCostLabel.text = Data.SystemText.Get("Nt_Shop_023", dailyGachaCrystal.Cost.ToString());
                    _layoutPurchaseCrystalButton._buyCostLabel.color = Color.green;
                    _layoutPurchaseCrystalButton._haveItemLabel.color = PlayerStaticData.UserGachaCrystalCount >= dailyGachaCrystal.Cost ? Color.white : Color.red;
                    m_GameObjectDailyTip.SetActive(true);
                    gacha_crystal_cost = dailyGachaCrystal.Cost;
                    m_PanelCrystalArea.alpha = 1f;
                }
                else
                {
                    MonoUtils.SetActive(_layoutPurchaseCrystalButton._buyCostLabel, true);
                    _layoutPurchaseCrystalButton._buyCostLabel.text = Data.SystemText.Get("Nt_Shop_023", crystalGacha.Cost.ToString());
                    _layoutPurchaseCrystalButton._buyCostLabel.color = Color.white;
                    m_GameObjectDailyTip.SetActive(false);
                    gacha_crystal_cost = crystalGacha.Cost;
                    m_PanelCrystalArea.alpha = 1f;
                }
            }
            // The pack-point exchange layout is filled only for packs that use it. Its button
            // forwards the pack to _onClickExchangePackPoint.
            if (packConfig.IsUsePackPointLayout)
            {
                _packPointLayout.SetPackPointLayout(packConfig, delegate ()
                {
                    _onClickExchangePackPoint(packConfig);
                }
                );
            }
        }

        /// <summary>
        /// Shows the normal description label with the given text. The special-pack countdown also
        /// writes through here.
        /// </summary>
        private void SetStanderdInfoText(string packDescription)
        {
            _labelPackDescription.gameObject.SetActive(true);
            _labelPackDescription.text = packDescription;
        }

        /// <summary>
        /// Fills the prerelease point gauge and its label, then shows the count-limited or the
        /// unrestricted variant. After that it sets up the purchase button, the rewards button and
        /// the description. It reads ChildGachaInfoList[0], so the list needs at least one entry.
        /// </summary>
        private void ShowPrereleaseLayout(PackConfig packConfig)
        {
            var purchaseInfo = packConfig.PrereleasePurchaseInfo;
            this._preReleasePointRoot.SetActive(true);

            var pointData = packConfig.GachaPointData;

            // Gauge fill is current points over the limit; for example, 30 of 120 gives 0.25 and
            // the label text "30/120".
            float remainingTensileRateOfGauge = (float)purchaseInfo.PreReleasePointCurent / (float)purchaseInfo.PreReleasePointLimit;
            this._preReleasePointGauge.Value = remainingTensileRateOfGauge;
            this._preReleasePointLabel.text = purchaseInfo.PreReleasePointCurent + "/" + purchaseInfo.PreReleasePointLimit;

            // The no-limit root is shown exactly when the prerelease is not count-limited.
            this._noLimitPrereleaseRoot.SetActive(!purchaseInfo.IsCountLimitedPrerelease);
            if (purchaseInfo.IsCountLimitedPrerelease)
            {
                this._objPrereleaseLayoutRoot.SetActive(true);
            }
            else
            {
                this._objUnrestrictedPrereleaseLayoutRoot.SetActive(true);
                // Only the unrestricted variant offers pack-point exchange here.
                if (packConfig.IsUsePackPointLayout)
                {
                    this._packPointLayout.SetPackPointLayout(packConfig, delegate ()
                    {
                        _onClickExchangePackPoint(packConfig);
                    });
                }
            }
            SetPrereleasePurchaseButton(packConfig, purchaseInfo, packConfig.ChildGachaInfoList[0]);
            SetPrereleasePurchaseRewards(purchaseInfo);
            SetPrereleaseInfoText(purchaseInfo, packConfig.Description);
        }

        /// <summary>
        /// Runs the full standard layout first. It then overrides the purchased labels and the
        /// purchased mode for prerelease rules, so these lines must stay after the
        /// ShowStandardLayout call or they would be overwritten.
        /// </summary>
        private void SetPrereleasePurchaseButton(PackConfig packConfig, PrereleasePurchaseInfo purchaseInfo, PackChildGachaInfo gachaInfo)
        {
            _layoutPurchaseCrystalButton.SetActiveLayout(true);
            _layoutPurchaseCrystalButton.SetBuyCostLabel(gachaInfo.Cost, "Shop_0058");
            ShowStandardLayout(packConfig, null);
            _layoutPurchaseCrystalButton.SetPurchasedLabel("Shop_0206");
            _layoutPurchaseRupyButton.SetPurchasedLabel("Shop_0206");
            _layoutPurchaseTicketButton.SetPurchasedLabel("Shop_0206");

            // When no ticket or rupy purchases remain, both of those buttons switch to purchased
            // mode.
            bool isBuyNoLimitedTicket = (purchaseInfo.TicketRupyCountRemain == 0);
            if (isBuyNoLimitedTicket)
            {
                _layoutPurchaseRupyButton.SetPurchasedMode(true);
                _layoutPurchaseTicketButton.SetPurchasedMode(true);
            }
            else
            {
                _layoutPurchaseRupyButton.SetPurchasedMode(false);
                _layoutPurchaseTicketButton.SetPurchasedMode(false);
            }

            // Crystal purchases stay open when the prerelease is not count-limited, or when
            // GetAbleBuyPackNum still allows at least one pack. Otherwise the crystal button shows
            // the purchased state.
            bool isBuyNoLimitedCrystal = (purchaseInfo.IsCountLimitedPrerelease == false || purchaseInfo.GetAbleBuyPackNum() > 0);
            if (isBuyNoLimitedCrystal)
            {
                _layoutPurchaseCrystalButton.SetPurchasedMode(false);
                _layoutPurchaseCrystalButton.SetToGrayPurchaseButton(false);
                // Rebinds the crystal button to the first child gacha, replacing whatever the
                // standard layout bound.
                _layoutPurchaseCrystalButton.SetOnClickPurchaseButton(delegate ()
                {
                    _onClickPurchaseButton(packConfig, gachaInfo);
                });
            }
            else
            {
                _layoutPurchaseCrystalButton.SetPurchasedMode(true);
            }
        }

        /// <summary>
        /// Works on the rewards button of the active variant. An empty reward list hides that
        /// button. Otherwise its click handlers are replaced with one that plays the button sound
        /// and opens the reward dialog.
        /// </summary>
        private void SetPrereleasePurchaseRewards(PrereleasePurchaseInfo purchaseInfo)
        {
            var rewardsButton = purchaseInfo.IsCountLimitedPrerelease ? _btnPrereleasePurchaseRewards : _btnUnrestrictedPrereleasePurchaseRewards;
            if (purchaseInfo.RewardsList.Count == 0)
            {
                rewardsButton.gameObject.SetActive(false);
                return;
            }
            rewardsButton.onClick.Clear();
            rewardsButton.onClick.Add(new EventDelegate(delegate
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                this.ShowPurchaseRewardDialog(purchaseInfo.RewardsList);
            }
            ));
        }

        /// <summary>
        /// Writes the remaining time into both the description, in place of the placeholder, and
        /// the remaining-time label of the active variant. GetShowText receives three text keys to
        /// format that time.
        /// </summary>
        private void SetPrereleaseInfoText(PrereleasePurchaseInfo purchaseInfo, string packDescription)
        {
            var remainTimeLabel = purchaseInfo.IsCountLimitedPrerelease ? _labelPrereleaseRemainTime : _labelUnrestrictedPrereleaseRemainTime;
            var purchaseCountLabel = purchaseInfo.IsCountLimitedPrerelease ? _labelPrereleasePurchaseCount : _labelUnrestrictedPrereleasePurchaseCount;
            var remainTimeText = purchaseInfo.RemainTime.GetShowText("Shop_0179", "Shop_0178", "Shop_0177");

            // This overwrites the description that ShowStandardLayout set earlier in the
            // prerelease path.
            _labelPackDescription.gameObject.SetActive(true);
            _labelPackDescription.text = packDescription.Replace(REPLACE_REMAIN, remainTimeText);
            remainTimeLabel.text = purchaseInfo.RemainTime.GetShowText("Shop_0179", "Shop_0178", "Shop_0177");

            if (purchaseInfo.IsCountLimitedPrerelease)
            {
                // Count-limited packs show the current and the limit count through Shop_0181 and
                // hide the separate remaining-time root. Unrestricted packs show only the current
                // count.
                purchaseCountLabel.text = Data.SystemText.Get("Shop_0181", purchaseInfo.CurrentCount.ToString(), purchaseInfo.LimitCount.ToString());
                this._prereleaseRemainTimeRoot.SetActive(false);
            }
            else
            {
                purchaseCountLabel.text = Data.SystemText.Get("Shop_0046", purchaseInfo.CurrentCount.ToString());
            }
        }

        /// <summary>
        /// Starts the self-renewing description countdown and then sets up the single crystal
        /// purchase button. The pack can still be bought while OpenCount is below OpenCountLimit;
        /// at 50 of 50 it shows the purchased state.
        /// </summary>
        private void ShowSpecialLayout(PackConfig packConfig)
        {
            UpdateDetailString(packConfig);
            SetSpecialPurchaseButton(packConfig, packConfig.ChildGachaInfoList[0], packConfig.OpenCountLimit > packConfig.OpenCount);
            SetSpecialPurchaseRewards(packConfig);
        }

        /// <summary>
        /// Returns the description unchanged for packs that are not special card packs. Otherwise
        /// it subtracts a fixed 28800 seconds from the remaining seconds and fills the placeholder
        /// with minutes, hours or days. It then formats {0} with the remaining opens in tens. For
        /// example, 32500 s becomes 3700 s, which is 1 hour. With OpenCountLimit 50 and OpenCount
        /// 20, {0} becomes 3.
        /// </summary>
        public static string ReplaceDetailString(PackConfig packConfig)
        {
            string description = packConfig.Description;
            if (!packConfig.IsSpecialCardPack)
            {
                return description;
            }
            int decreaseSecond = packConfig.RemainTime.Second;
            decreaseSecond -= 28800;
            string replaceText;
            // Under an hour the minutes are rounded up, so 200 s shows 4 minutes. A result of zero
            // or below shows 0.
            if (decreaseSecond < SECONDS_PER_HOUR)
            {
                int remainMinute = (decreaseSecond > 0) ? (decreaseSecond / SECONDS_PER_MINUTE + 1) : 0;
                replaceText = Data.SystemText.Get("Shop_0147", remainMinute.ToString());
            }
            else if (decreaseSecond < SECONDS_PER_DAY)
            {
                // Integer division rounds down, so 7199 s shows 1 hour and 172799 s shows 1 day.
                int remainHour = decreaseSecond / SECONDS_PER_HOUR;
                replaceText = Data.SystemText.Get("Shop_0146", remainHour.ToString());
            }
            else
            {
                int remainDay = decreaseSecond / SECONDS_PER_DAY;
                replaceText = Data.SystemText.Get("Shop_0145", remainDay.ToString());
            }

            description = description.Replace(REPLACE_REMAIN, replaceText);
            var pointLimitCount = (packConfig.OpenCountLimit - packConfig.OpenCount) / 10;
            return string.Format(description, pointLimitCount);
        }

        /// <summary>
        /// Removes the previous timer, schedules the next refresh and redraws the description
        /// straight away. Each timer callback calls this method again, so a single timer chain
        /// keeps the text current.
        /// </summary>
        private void UpdateDetailString(PackConfig packConfig)
        {
            if (this._currentTimer != null)
            {
                this._timerManager.Remove(this._currentTimer);
            }
            // The first delay runs to the next whole minute of NowUnixTime; for example, 45
            // seconds past the minute gives a 15-second delay.
            var timer = new RepeatTimer((float)((double)SECONDS_PER_MINUTE - (packConfig.RemainTime.NowUnixTime % (double)SECONDS_PER_MINUTE)), delegate ()
            {
                this.UpdateDetailString(packConfig);
            });
            this._timerManager.Add(timer);
            this._currentTimer = timer;
            this.SetStanderdInfoText(ReplaceDetailString(packConfig));
        }

        /// <summary>
        /// Sets up the single crystal purchase for a special pack. A purchasable pack gets an
        /// active, ungreyed button bound to the first child gacha. A pack that cannot be bought
        /// shows the purchased state in place of the button. The rupy area is always dimmed here,
        /// and the crystal area is always shown at full alpha.
        /// </summary>
        private void SetSpecialPurchaseButton(PackConfig packConfig, PackChildGachaInfo gachaInfo, bool isPurchasable)
        {
            is_daily_single = false;
            gacha_crystal_cost = 0;

            PackChildGachaInfo dailyGachaCrystal = null;
            PackChildGachaInfo crystalGacha = null;
            bool is_buy_rupy = false;
            bool is_buy_crystal = false;

            _layoutPurchaseCrystalButton.SetActiveLayout(true);
            if (isPurchasable)
            {
                _layoutPurchaseCrystalButton.SetActivePurchaseButton(true);
                _layoutPurchaseCrystalButton.SetToGrayPurchaseButton(false);
                _layoutPurchaseCrystalButton.SetOnClickPurchaseButton(delegate ()
                {
                    _onClickPurchaseButton(packConfig, gachaInfo);
                }
                );
                UIManager.SetObjectToGrey(_layoutPurchaseCrystalButton._purchaseButton.gameObject, false, true);
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseCrystalButton._purchaseButton, m_LabelCrystalBtn);
            }
            else
            {
                _layoutPurchaseCrystalButton.SetPurchasedVisible(true);
                _layoutPurchaseCrystalButton.SetActivePurchaseButton(false);
            }
            // The displayed cost is ten times the child gacha cost; for example, a Cost of 30 is
            // shown as 300 through the Shop_0112 key.
            int specialPackCost = gachaInfo.Cost * 10;
            _layoutPurchaseCrystalButton.SetBuyCostLabel(specialPackCost, "Shop_0112");
            is_buy_crystal = true;
            crystalGacha = gachaInfo;
            if (is_buy_rupy)
            {
                MonoUtils.SetActive(_layoutPurchaseRupyButton._buyCostLabel, true);
                _layoutPurchaseRupyButton._purchaseButton.isEnabled = true;
                m_PanelRupyArea.alpha = 1f;
            }
            else
            {
                MonoUtils.SetActive(_layoutPurchaseRupyButton._buyCostLabel, false);
                UIManager.SetObjectToGrey(_layoutPurchaseRupyButton._purchaseButton.gameObject, true, true);
                m_PanelRupyArea.alpha = 0.65f;
            }
            if (is_buy_crystal == false)
            {
                MonoUtils.SetActive(_layoutPurchaseCrystalButton._buyCostLabel, false);
                m_GameObjectDailyTip.SetActive(false);
                _layoutPurchaseDailyButton._purchaseButton.isEnabled = false;
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, m_LabelDailyBtn);
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, m_LabelDailyBtnCost);
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseDailyButton._purchaseButton, _layoutPurchaseDailyButton._buyCostLabel);
                _layoutPurchaseCrystalButton._purchaseButton.isEnabled = false;
                ShopCommonUtility.SetButtonLabelStyle(_layoutPurchaseCrystalButton._purchaseButton, m_LabelCrystalBtn);
                MonoUtils.SetActive(_layoutPurchaseDailyButton._purchaseButton, false);
                MonoUtils.SetActive(_layoutPurchaseCrystalButton._purchaseButton, true);
                m_PanelCrystalArea.alpha = 0.65f;
                return;
            }
            if (is_daily_single)
            {
                MonoUtils.SetActive(_layoutPurchaseCrystalButton._buyCostLabel, true);
                _layoutPurchaseCrystalButton._buyCostLabel.text = Data.SystemText.Get("Nt_Shop_023", dailyGachaCrystal.Cost.ToString());
                _layoutPurchaseCrystalButton._buyCostLabel.color = Color.green;
                _layoutPurchaseCrystalButton._haveItemLabel.color = PlayerStaticData.UserGachaCrystalCount < dailyGachaCrystal.Cost ? Color.red : Color.white;
                m_GameObjectDailyTip.SetActive(true);
                gacha_crystal_cost = dailyGachaCrystal.Cost;
                m_PanelCrystalArea.alpha = 1f;
                return;
            }
            // The cost label is shown with the multiplied text from SetBuyCostLabel, in white.
            MonoUtils.SetActive(_layoutPurchaseCrystalButton._buyCostLabel, true);
            if (is_buy_crystal == false)
            {
                _layoutPurchaseCrystalButton._buyCostLabel.text = Data.SystemText.Get("Nt_Shop_023", crystalGacha.Cost.ToString());
            }
            _layoutPurchaseCrystalButton._buyCostLabel.color = Color.white;
            m_GameObjectDailyTip.SetActive(false);
            // Records the unmultiplied child gacha cost, not the ×10 amount shown on the label.
            gacha_crystal_cost = crystalGacha.Cost;
            m_PanelCrystalArea.alpha = 1f;
        }

        /// <summary>
        /// Shows the special reward button only when the pack has special purchase rewards and the
        /// reward list is not empty. The button's handlers are replaced so that each tap opens the
        /// reward dialog once.
        /// </summary>
        private void SetSpecialPurchaseRewards(PackConfig packConfig)
        {
            if (!packConfig.IsExistSpecialPackPurchaseRewards)
            {
                return;
            }
            if (packConfig.SpecialPackRewardsList.Count == 0)
            {
                return;
            }
            this._btnSpecialPackReward.gameObject.SetActive(true);
            this._btnSpecialPackReward.onClick.Clear();
            this._btnSpecialPackReward.onClick.Add(new EventDelegate(delegate
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                ShowPurchaseRewardDialog(packConfig.SpecialPackRewardsList);
            }
            ));
        }
        /// <summary>
        /// Legend packs show the normal description and a single ticket purchase from the first
        /// child gacha.
        /// </summary>
        private void ShowLegendLayout(PackConfig packConfig)
        {
            SetStanderdInfoText(packConfig.Description);
            SetLegendPurchaseButton(packConfig, packConfig.ChildGachaInfoList[0]);
        }

        /// <summary>
        /// Clears the purchased mode and moves the shared ticket button to the legend position. The
        /// button is enabled only when the tickets owned cover the cost; otherwise it is greyed and
        /// gets no click handler.
        /// </summary>
        private void SetLegendPurchaseButton(PackConfig packConfig, PackChildGachaInfo gachaInfo)
        {
            this._layoutPurchaseTicketButton.SetActiveLayout(true);
            this._layoutPurchaseTicketButton.SetPurchasedMode(false);
            this._layoutPurchaseTicketButton.LayoutLocalPosition = LEGEND_PACK_TICKET_POSITION;
            this._layoutPurchaseTicketButton.SetHaveItemLabel(gachaInfo.CostGoodsCount);
            this._layoutPurchaseTicketButton.SetBuyCostLabel(gachaInfo.Cost, "Shop_0057");
            if (gachaInfo.CostGoodsCount >= gachaInfo.Cost)
            {
                this._layoutPurchaseTicketButton.SetToGrayPurchaseButton(false);
                this._layoutPurchaseTicketButton.SetOnClickPurchaseButton(delegate ()
                {
                    this._onClickPurchaseButton(packConfig, gachaInfo);
                });
            }
            else
            {
                this._layoutPurchaseTicketButton.SetToGrayPurchaseButton(true);
            }
        }

        /// <summary>
        /// Shows the special description label with the given text.
        /// </summary>
        private void SetLegendInfoText(string packDescription)
        {
            this._labelSpecialPackDescription.gameObject.SetActive(true);
            this._labelSpecialPackDescription.text = packDescription;
        }
    }
}
