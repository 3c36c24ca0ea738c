/*
 * Lets the player pick how many packs of one gacha to buy, shows the total cost in that pack's
 * currency, and passes the chosen count to a purchase callback. Init must run first. It stores the
 * per-pack cost and the purchasable count, then derives the selectable ceiling and the starting
 * count from the pack type. It also fills the currency-specific labels and wires the button
 * handlers. The plus and minus buttons step the count by one on a tap, and Update repeats the step
 * on a timer while one of them is held; PlusBuyNum and MinusBuyNum keep the count in bounds and
 * call UpdateBuyNumDisplays, which refreshes the labels and the steppers' enabled state. Pressing
 * purchase hands the count to the caller and closes the dialog.
 */
using UnityEngine;


namespace Wizard
{
    public class GachaSelectBuyNumPopup : UIBase
    {
        /// <summary>
        /// Lower bound for the count: the minus button is disabled at this value, and the Max
        /// button never sets the count below it.
        /// </summary>
        const int DEFAULT_BUY_NUM = 1;
        /// <summary>
        /// Ceiling for CRYSTAL_MULTI and RUPY_MULTI, used whatever the purchasable count is.
        /// </summary>
        const int DEFAULT_BUY_NUM_MAX = 10;
        /// <summary>
        /// Seconds a stepper must stay held before each repeated step; being serialized, the
        /// scene's value can replace the 0.4 default.
        /// </summary>
        [SerializeField]
        float PRESS_TIME_FOR_CHANGE_NUM = 0.4f;

        /// <summary>
        /// Normal and pressed sprite names for the purchase button, one pair per currency, chosen
        /// in InitBuyMeansDisplasys.
        /// </summary>
        const string BUY_BTN_OFF_CRYSTAL_SPRITE = "btn_input_02_03_off";
        const string BUY_BTN_ON_CRYSTAL_SPRITE = "btn_input_02_03_on";
        const string BUY_BTN_OFF_TICKET_SPRITE = "btn_input_02_04_off";
        const string BUY_BTN_ON_TICKET_SPRITE = "btn_input_02_04_on";
        const string BUY_BTN_OFF_RUPY_SPRITE = "btn_input_02_01_off";
        const string BUY_BTN_ON_RUPY_SPRITE = "btn_input_02_01_on";

        [SerializeField]
        private UITexture _PackLogo;
        [SerializeField]
        private UILabel _buyPackLabel;
        [SerializeField]
        private UITexture _iconTicket;
        [SerializeField]
        private UISprite _iconCrystal;
        [SerializeField]
        private UISprite _iconRupy;
        [SerializeField]
        private UIButton _buttonPlus;
        [SerializeField]
        private UIButton _buttonMinus;
        [SerializeField]
        private UIButton _buttonMax;
        [SerializeField]
        private UIButton _buttonPurchase;
        [SerializeField]
        private UILabel _labelHaveItemName;
        [SerializeField]
        private UILabel _labelHaveNumItems;
        [SerializeField]
        private UILabel _labelCostPerPack;
        [SerializeField]
        private UILabel _labelBuyNum;
        [SerializeField]
        private UILabel _labelBuyNumPurchaseBtn;
        [SerializeField]
        private UILabel _labelCostNamePurchaseBtn;
        [SerializeField]
        private UILabel _labelCostNumPurchaseBtn;
        [SerializeField]
        private UILabel _labelBtnMax;
        [SerializeField]
        private UISprite _iconGachaCrystal;
        [SerializeField]
        private UILabel _labelLastCount;

        // 開いたダイアログのインスタンスを保持
        private DialogBase _dialog;

        private int _gachaCostPerPack = 0;  // 1回分のガチャの金額
        /// <summary>
        /// Count the caller reports as purchasable; it is the TICKET_MULTI ceiling and starting
        /// count, and the target of the Max button.
        /// </summary>
        private int _ableBuyNum;
        /// <summary>
        /// Upper bound for the count, set by _GetAbleSelectNumMax; it is 0 for pack types with no
        /// case there, which keeps plus disabled and makes Max give 1.
        /// </summary>
        private int _ableSelectNum;
        /// <summary>
        /// Currently selected count; Init resets it through _InitBuyNum.
        /// </summary>
        private int _buyNum = 1;

        // リアルタイム変動チェック用
        private bool _isChangedNum = false;
        private bool _isPressingPlusBtn = false;
        private bool _isPressingMinusBtn = false;
        /// <summary>
        /// Seconds held since the last step; reset on every press change and after each repeated
        /// step.
        /// </summary>
        private float _timePressingPlusBtn = 0;
        private float _timePressingMinusBtn = 0;


        public void Init(DialogBase dialog, PackConfig packConfig, PackChildGachaInfo info, int ableBuyNum, System.Action<PackConfig, PackChildGachaInfo, int> OnClickPurchase)
        {
            // Kept so OnBtnPurchase can close this dialog.
            _dialog = dialog;

            _gachaCostPerPack = info.Cost;
            
            // _ableBuyNum must be set before the next two calls, because both read it;
            // UpdateBuyNumDisplays further down then needs _buyNum and _ableSelectNum to be in
            // place.
            _ableBuyNum = ableBuyNum;
            _ableSelectNum = _GetAbleSelectNumMax(packConfig, info);
            _InitBuyNum(info);
            InitBuyMeansDisplasys(packConfig, info);

            _PackLogo.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(packConfig.GetPackTitleLogoTexturePath(true), true, false) as Texture;

            // Count-limited prerelease packs add a current/limit line to the header.
            if (packConfig.IsPrerelease && packConfig.PrereleasePurchaseInfo.IsCountLimitedPrerelease)
            {
                int currentCount = packConfig.PrereleasePurchaseInfo.CurrentCount;
                int limitCount = packConfig.PrereleasePurchaseInfo.LimitCount;
                // Ticket and rupy pack types read their own counter pair instead of the general
                // one.
                if (info.PackType == GachaUI.CardPackType.TICKET_MULTI ||
                    info.PackType == GachaUI.CardPackType.TICKET ||
                    info.PackType == GachaUI.CardPackType.RUPY ||
                    info.PackType == GachaUI.CardPackType.RUPY_MULTI)
                {
                    currentCount = packConfig.PrereleasePurchaseInfo.TicketRupyCountCurrent;
                    limitCount = packConfig.PrereleasePurchaseInfo.TicketRupyCountLimit;
                }

                _buyPackLabel.text = Data.SystemText.Get("Shop_0047", new string[] { packConfig.Title }) + "\n" + Data.SystemText.Get("Shop_0202", new string[] { currentCount.ToString(), limitCount.ToString() });

            }
            else
            {
                _buyPackLabel.text = Data.SystemText.Get("Shop_0047", new string[] {packConfig.Title}) + "\n" + Data.SystemText.Get("Shop_0048");
            }

            // Sets the labels and the stepper enabled states for the starting count.
            UpdateBuyNumDisplays();

            // Plus and minus use onPress, so both the press and the release reach their handlers,
            // which the hold-to-repeat logic needs. The handlers are assigned rather than added,
            // so a repeat Init replaces them.
            UIEventListener.Get(_buttonPlus.gameObject).onPress = OnPressToPlusBtn;
            UIEventListener.Get(_buttonMinus.gameObject).onPress = OnPressToMinusBtn;
            UIEventListener.Get(_buttonMax.gameObject).onClick = (GameObject g) => { OnBtnMax(); };
            // The lambda captures the callback, config and info from this Init call.
            UIEventListener.Get(_buttonPurchase.gameObject).onClick = (GameObject g) => { OnBtnPurchase(OnClickPurchase, packConfig, info); };
        }

        /// <summary>
        /// A tap steps on release: if no repeat step happened during this press and minus is not
        /// held, the count goes up by one. Example: a 0.2s tap adds 1, while a 1.0s hold adds 2
        /// through Update (at 0.4s and 0.8s) and nothing on release.
        /// </summary>
        private void OnPressToPlusBtn(GameObject go, bool state)
        {
            _isPressingPlusBtn = state;
            if (state == false)
            {
                if (_isChangedNum == false)
                {
                    if (_isPressingMinusBtn == false)
                    {
                        PlusBuyNum();
                    }
                }
            }
            else
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            }
            // Both press and release restart the hold timer and clear the repeat flag for the next
            // press.
            _timePressingPlusBtn = 0;
            _isChangedNum = false;
        }
        /// <summary>
        /// Mirror of OnPressToPlusBtn, stepping the count down.
        /// </summary>
        private void OnPressToMinusBtn(GameObject go, bool state)
        {
            _isPressingMinusBtn = state;
            if (state == false)
            {
                if (_isChangedNum == false)
                {
                    if (_isPressingPlusBtn == false)
                    {
                        MinusBuyNum();
                    }
                }
            }
            else
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            }
            _timePressingMinusBtn = 0;
            _isChangedNum = false;
        }

        /// <summary>
        /// While exactly one stepper is held, adds frame time and steps once per
        /// PRESS_TIME_FOR_CHANGE_NUM, restarting the timer each time; holding both buttons stops
        /// the repeat.
        /// </summary>
        private void Update()
        {
            if (_isPressingPlusBtn)
            {
                if (_isPressingMinusBtn == true)
                {
                    return;
                }
                _timePressingPlusBtn += Time.deltaTime;
                if (_timePressingPlusBtn >= PRESS_TIME_FOR_CHANGE_NUM)
                {
                    _timePressingPlusBtn = 0;
                    // Marks this press so its release does not add a further tap step.
                    _isChangedNum = true;
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BAR_SLIDE);
                    PlusBuyNum();
                }

            }
            else if (_isPressingMinusBtn)
            {
                if (_isPressingPlusBtn == true)
                {
                    return;
                }
                _timePressingMinusBtn += Time.deltaTime;
                if (_timePressingMinusBtn >= PRESS_TIME_FOR_CHANGE_NUM)
                {
                    _timePressingMinusBtn = 0;
                    _isChangedNum = true;
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BAR_SLIDE);
                    MinusBuyNum();
                }
            }
        }

        /// <summary>
        /// Guarded by _ableSelectNum, so a call at the ceiling, such as a release after a hold has
        /// reached it, changes nothing.
        /// </summary>
        private void PlusBuyNum()
        {
            if (_buyNum < _ableSelectNum)
            {
                _buyNum++;
                UpdateBuyNumDisplays();
            }
        }

        // 最小値は1
        private void MinusBuyNum()
        {
            if (_buyNum > DEFAULT_BUY_NUM)
            {
                _buyNum--;
                UpdateBuyNumDisplays();
            }
        }

        /// <summary>
        /// Disabling also clears the hold state, which stops Update's repeat once the count reaches
        /// a bound.
        /// </summary>
        private void SetEnablePlusBtn(bool _isEnable)
        {
            _buttonPlus.isEnabled = _isEnable;
            if (!_isEnable)
            {
                _isPressingPlusBtn = false;
                _timePressingPlusBtn = 0;
                _isChangedNum = false;
            }
        }
        private void SetEnableMinusBtn(bool _isEnable)
        {
            _buttonMinus.isEnabled = _isEnable;
            if (!_isEnable)
            {
                _isPressingMinusBtn = false;
                _timePressingMinusBtn = 0;
                _isChangedNum = false;
            }
        }

        /// <summary>
        /// The callback runs before the dialog closes, with the count selected at the time of the
        /// click.
        /// </summary>
        private void OnBtnPurchase(System.Action<PackConfig, PackChildGachaInfo, int> OnClickPurchase, PackConfig packConfig, PackChildGachaInfo gachaInfo)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            OnClickPurchase(packConfig, gachaInfo, _buyNum);
            _dialog.CloseWithoutSelect();
        }

        private void OnBtnMax()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            // Max jumps to _ableBuyNum, clamped to _ableSelectNum, with a floor of 1.
            // For CRYSTAL_MULTI and RUPY_MULTI this never goes past the 10 that plus allows.
            _buyNum = Mathf.Max(Mathf.Min(_ableBuyNum, _ableSelectNum), DEFAULT_BUY_NUM);
            UpdateBuyNumDisplays();
        }

        /// <summary>
        /// Every icon and the remaining-count label are hidden first, so only the branch's own icon
        /// shows; DAILY, TICKET, RUPY and unlisted types leave them hidden and the labels
        /// unchanged.
        /// </summary>
        private void InitBuyMeansDisplasys(PackConfig packConfig, PackChildGachaInfo gachaInfo)
        {
            _iconTicket.gameObject.SetActive(false);
            _iconRupy.gameObject.SetActive(false);
            _iconCrystal.gameObject.SetActive(false);
            _iconGachaCrystal.gameObject.SetActive(false);

            _labelLastCount.gameObject.SetActive(false);

            SystemText systemText = Data.SystemText;
            switch (gachaInfo.PackType)
            {
                case GachaUI.CardPackType.TICKET_MULTI:
                    _buttonPurchase.normalSprite = BUY_BTN_OFF_TICKET_SPRITE;
                    _buttonPurchase.pressedSprite = BUY_BTN_ON_TICKET_SPRITE;

                    _labelCostNamePurchaseBtn.text = systemText.Get("Shop_0060");
                    _labelHaveItemName.text = systemText.Get("Shop_0063");
                    _labelHaveNumItems.text = gachaInfo.CostGoodsCount.ToString();
                    _labelCostPerPack.text = systemText.Get("Shop_0057", new string[] { gachaInfo.Cost.ToString() });

                    _iconTicket.gameObject.SetActive(true);
                    _iconTicket.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(packConfig.GetPackIconTexturePath(true), true, false) as Texture;
                    break;

                case GachaUI.CardPackType.RUPY_MULTI:
                    _buttonPurchase.normalSprite = BUY_BTN_OFF_RUPY_SPRITE;
                    _buttonPurchase.pressedSprite = BUY_BTN_ON_RUPY_SPRITE;

                    _labelCostNamePurchaseBtn.text = systemText.Get("Shop_0062");
                    _labelHaveItemName.text = systemText.Get("Shop_0065");
                    _labelHaveNumItems.text = PlayerStaticData.UserRupyCount.ToString();
                    _labelCostPerPack.text = systemText.Get("Shop_0059", new string[] { gachaInfo.Cost.ToString() });

                    _iconRupy.gameObject.SetActive(true);
                    break;

                case GachaUI.CardPackType.CRYSTAL_MULTI:
                    _buttonPurchase.normalSprite = BUY_BTN_OFF_CRYSTAL_SPRITE;
                    _buttonPurchase.pressedSprite = BUY_BTN_ON_CRYSTAL_SPRITE;

                    _labelCostNamePurchaseBtn.text = systemText.Get("Nt_Shop_012");
                    _labelHaveItemName.text = systemText.Get("Nt_Shop_011");
                    _labelHaveNumItems.text = PlayerStaticData.UserGachaCrystalCount.ToString();
                    _labelCostPerPack.text = systemText.Get("Shop_0057", new string[] { gachaInfo.Cost.ToString() });

                    _iconGachaCrystal.gameObject.SetActive(true);

                    // 制限ガチャの場合は購入可能回数表記を出す
                    if (gachaInfo.daily_draw_max > 0)
                    {
                        // Draws left in the current daily cycle.
                        int lastNum = gachaInfo.daily_draw_max - gachaInfo.daily_draw;
                        if (lastNum <= 0)
                        {
                            // When limits apply, a used-up or overdrawn allowance shows as 0.
                            if (GachaUI.IsLimitGachaTimes())
                            {
                                lastNum = 0;
                            }
                            else
                            {
                                // Otherwise the count wraps into the next cycle; % binds before -,
                                // so with max 3 and draw 4 the result is 3 - 4 % 3 = 2, and draw 3
                                // gives 3.
                                lastNum = gachaInfo.daily_draw_max - gachaInfo.daily_draw % gachaInfo.daily_draw_max;
                            }
                        }
                        _labelLastCount.text = systemText.Get("Nt_Shop_009", new string[] { lastNum.ToString() });
                        _labelLastCount.gameObject.SetActive(true);
                    }
                    break;
                case GachaUI.CardPackType.CRYSTAL_SPECIAL:
                    _buttonPurchase.normalSprite = BUY_BTN_OFF_CRYSTAL_SPRITE;
                    _buttonPurchase.pressedSprite = BUY_BTN_ON_CRYSTAL_SPRITE;

                    _labelCostNamePurchaseBtn.text = systemText.Get("Shop_0061");
                    _labelHaveItemName.text = systemText.Get("Shop_0064");
                    _labelHaveNumItems.text = PlayerStaticData.UserCrystalCount.ToString();
                    _labelCostPerPack.text = systemText.Get("Shop_0112", new string[] { gachaInfo.Cost.ToString() });

                    _iconCrystal.gameObject.SetActive(true);
                    break;
                case GachaUI.CardPackType.DAILY:
                case GachaUI.CardPackType.TICKET:
                case GachaUI.CardPackType.RUPY:
                default:
                    break;
            }
        }

        /// <summary>
        /// Total cost is count × per-pack cost, e.g. 3 × 300 = 900. Plus turns off at or above the
        /// ceiling and minus at or below 1, so both are off when the ceiling is 1 or less.
        /// </summary>
        private void UpdateBuyNumDisplays()
        {
            int costNum = _buyNum * _gachaCostPerPack;
            _labelBuyNum.text = _buyNum.ToString();
            _labelBuyNumPurchaseBtn.text = Data.SystemText.Get("Shop_0046", new string[] { _buyNum.ToString() });
            _labelCostNumPurchaseBtn.text = costNum.ToString();

            if (_buyNum >= _ableSelectNum)
            {
                this.SetEnablePlusBtn(false);
            }
            else
            {
                this.SetEnablePlusBtn(true);
            }

            if (_buyNum <= DEFAULT_BUY_NUM)
            {
                this.SetEnableMinusBtn(false);
            }
            else
            {
                this.SetEnableMinusBtn(true);
            }
            // Restyles the Max button label through the shared shop helper on each refresh.
            ShopCommonUtility.SetButtonLabelStyle(_buttonMax, _labelBtnMax);
        }

        /// <summary>
        /// Points the tutorial guide effect at the purchase button with a fixed offset and angle.
        /// </summary>
        public void SetTutorialGuide()
        {
            MyPageMenu.Instance.SetGuideEffect(_buttonPurchase.transform, new Vector3(-80, 0, 0), -90f);
        }

        // 購入個数と選択可能個数を設定する
        private void _InitBuyNum(PackChildGachaInfo info)
        {
            // TICKET_MULTI opens with the full purchasable count preselected; every other type
            // starts at 1.
            switch (info.PackType)
            {
                case GachaUI.CardPackType.TICKET_MULTI:
                    _buyNum = _ableBuyNum;
                    break;
                default:
                    _buyNum = DEFAULT_BUY_NUM;
                    break;
            }
        }

        // 購入（選択）可能な個数の最高値を取得する
        private int _GetAbleSelectNumMax(PackConfig packConfig, PackChildGachaInfo gachaInfo)
        {
            // Starts at 0, so pack types with no case here return 0.
            int ableSelectNumMax = 0;
            int ableBuyNum = _ableBuyNum;

            switch (gachaInfo.PackType)
            {
                case GachaUI.CardPackType.CRYSTAL_MULTI:
                case GachaUI.CardPackType.RUPY_MULTI:
                    ableSelectNumMax = DEFAULT_BUY_NUM_MAX;
                    break;

                case GachaUI.CardPackType.TICKET_MULTI:
                    ableSelectNumMax = ableBuyNum;
                    break;
            }
            return ableSelectNumMax;
        }
    }
}
