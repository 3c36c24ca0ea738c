/*
 * Runs a popup where the player picks how many units of one exchange product to buy with an
 * exchange currency, and then sends the purchase. Init must be called first: it stores the product
 * and series, computes the purchasable cap into _ableBuyNum, fills labels and textures, and wires
 * the button handlers. Plus, minus, max, the slider and held-button repeats in Update all change
 * _buyNum within 1.._ableBuyNum and then refresh the labels and slider. The purchase button sends
 * a network buy task and closes the dialog. On success, the callback writes the new owned amount
 * into shared load data, releases the loaded textures and reports the product through
 * OnProductBySuccess.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard;

// 交易机 选择购买数量 子界面
namespace Wizard
{
    using static Cute.Toolbox;
    /// <summary>
    /// Hold-to-repeat is driven by the press flags and timers below, which are set in the press
    /// handlers and advanced each frame in Update.
    /// </summary>
    public class TradeSelectBuyNumPopup : MonoBehaviour
    {
        #region member
        const int DEFAULT_BUY_NUM = 1;

        /// <summary>
        /// Set only by Init, and used afterwards for every price, limit and texture lookup. The
        /// success callback also writes this object's user_trigger_limit.
        /// </summary>
        public ExchangeInfoTask.ExchangeProduct ProductInfo { get; private set; }
        public ExchangeInfoTask.ExchangeSeries ExchangeInfo { get; private set; }

        #region UI
        //ExchangePopup
        [SerializeField]
        private UITexture _FromLogo;
        [SerializeField]
        private UITexture _ToLogo;
        [SerializeField]
        private UILabel _labelTradeName;
        [SerializeField]
        private UILabel _labelTradeProgress;
        [SerializeField]
        private UILabel _labelBuyDescription;
        [SerializeField]
        private UITexture _iconProductTex;

        //BuyNumPopup
        [SerializeField]
        private UIButton _buttonPlus;
        [SerializeField]
        private UIButton _buttonMinus;
        [SerializeField]
        private UIButton _buttonMax;
        [SerializeField]
        private UIButton _buttonPurchase;
        [SerializeField]
        private UILabel _labelTargetItemsNum;
        [SerializeField]
        private UILabel _labelSourceItemName;
        [SerializeField]
        private UILabel _labelSourceItemNum;
        [SerializeField]
        private UILabel _labelCostPer;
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

        /// <summary>
        /// Serialized but not read anywhere in this class.
        /// </summary>
        [SerializeField]
        private TradeBuyResult m_PrefabDialogBuyResult;
        [SerializeField]
        private UISlider m_SelectNumSlider;
        [SerializeField]
        private UITexture _currencyIconTex;

        /// <summary>
        /// The dialog hosting this popup; OnBtnPurchase closes it right after starting the request.
        /// </summary>
        private DialogBase _dialog;
        #endregion

        //連打
        [SerializeField]
        private float PRESS_TIME_FOR_CHANGE_NUM = 0.4f;
        /// <summary>
        /// The chosen count. It starts at 1 and every change path keeps it between 1 and
        /// _ableBuyNum.
        /// </summary>
        private int _buyNum = DEFAULT_BUY_NUM;
        /// <summary>
        /// The upper cap for _buyNum, set once by _CalculateAvaiableAmount during Init.
        /// </summary>
        private int _ableBuyNum;
        /// <summary>
        /// Becomes true once a held button has fired a repeat step, so that releasing it does not
        /// add one more single step.
        /// </summary>
        private bool _isChangedNum = false; //長押しを実行中かどうかを記録
        private bool _isPressingPlusBtn = false;
        private bool _isPressingMinusBtn = false;
        private float _timePressingPlusBtn = 0.0f;
        private float _timePressingMinusBtn = 0.0f;
        /// <summary>
        /// Shared by both buttons. It sets the size of the repeat step and is reset on every press,
        /// on every release and when a button is disabled.
        /// </summary>
        private float _totalTimePressed = 0.0f;

        private ZenvalorItemData _currencyInfo;
        /// <summary>
        /// Invoked with ProductInfo only after the server reports a successful purchase.
        /// </summary>
        public Action<ExchangeInfoTask.ExchangeProduct> OnProductBySuccess;

        /// <summary>
        /// Asset paths loaded for this popup. They are released as a group after a successful
        /// purchase.
        /// </summary>
        private List<string> resourcesList = new List<string>();
        #endregion

        #region method
        /// <summary>
        /// 购买组件画面の制御開始※一度のみ
        /// </summary>
        public void Init(DialogBase dialog, ExchangeInfoTask.ExchangeSeries exchangeInfo, ExchangeInfoTask.ExchangeProduct product)
        {
            //情報更新
            ExchangeInfo = exchangeInfo;
            // The cap must be computed before the display calls below, because they read
            // _ableBuyNum.
            ProductInfo = product;
            this._dialog = dialog;
            this._currencyInfo = ShopCommonUtility.GetItemDataByType(exchangeInfo.currency_type, exchangeInfo.currency_id);

            //min max計算
            _CalculateAvaiableAmount();
            _InitBuyMeansDisplasys();
            _UpdateBuyNumDisplays();
            _UpdateBuySliderDisplays();

            //events
            UIEventListener.Get(this._buttonPlus.gameObject).onPress = OnPressToPlusBtn;
            UIEventListener.Get(this._buttonMinus.gameObject).onPress = OnPressToMinusBtn;
            UIEventListener.Get(this._buttonPurchase.gameObject).onClick = OnBtnPurchase;
            UIEventListener.Get(this._buttonMax.gameObject).onClick = OnBtnMax;
        }

        /// <summary>
        /// 利用能量の計算
        /// </summary>
        void _CalculateAvaiableAmount()
        {
            // A positive discount_price overrides the regular price, for example discount 80 and
            // price 100 gives a cost of 80 per unit.
            int costPer = ProductInfo.discount_price > 0 ? ProductInfo.discount_price : ProductInfo.price;//1交換毎のコストを取得
            int exchangeTicketOwnNum = ShopCommonUtility.GetItemAmount(ExchangeInfo.currency_type, ExchangeInfo.currency_id); //交換チケットの総保有数
            int lotOwnedNum = 0;//この商品の保有数
            // For limit_type 0 the owned count comes from the reward amount held for this product
            // id; for any other type the product's user_trigger_limit is used instead.
            if (ProductInfo.limit_type == 0)
            {
                lotOwnedNum = ShopCommonUtility.GetRewardAmount(ProductInfo.product_id);
            }
            else
            {
                lotOwnedNum = ProductInfo.user_trigger_limit;
            }
            int productLimitInOnceExchange = ProductInfo.purchase_limit; //交換毎の購入制限
            // The cap is whatever GetMaxBuyAmount returns from the unit cost, currency held, owned
            // count and per-exchange limit.
            _ableBuyNum = ShopCommonUtility.GetMaxBuyAmount(costPer, exchangeTicketOwnNum, lotOwnedNum, productLimitInOnceExchange);
            // With a cap of exactly 1 there is nothing to choose, so the slider is switched off;
            // any other cap enables it.
            if (_ableBuyNum == 1)
            {
                m_SelectNumSlider.enabled = false;
            }
            else
            {
                m_SelectNumSlider.enabled = true;
            }
        }
        #endregion

        #region UI Events

        //plusボタン長押し処理
        void OnPressToPlusBtn(GameObject go, bool state)
        {
            // Recorded first so that Update and the minus handler see the current state of this
            // button.
            _isPressingPlusBtn = state;

            //リリース時
            if (!state)
            {
                //1のみで有った場合は増加処理
                if (!_isChangedNum && !_isPressingMinusBtn)
                {
                    PlusBuyNum();
                }
            }
            else//押下時
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);//SE再生
            }

            //加算値リセット
            _timePressingPlusBtn = 0.0f;
            _totalTimePressed = 0.0f;

            _isChangedNum = false;
        }

        //minusボタン長押し処理
        void OnPressToMinusBtn(GameObject go, bool state)
        {
            // Mirrors the plus handler: it records the state, steps down by one on a quick tap,
            // and resets the timers.
            _isPressingMinusBtn = state;

            //リリース時
            if (!state)
            {
                //1のみで有った場合は減少処理
                if (!_isChangedNum && !_isPressingPlusBtn)
                {
                    MinusBuyNum();
                }
            }
            else//押下時
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);//SE再生
            }

            //加算値リセット
            _timePressingMinusBtn = 0.0f;
            _totalTimePressed = 0.0f;
            _isChangedNum = false;
        }

        /// <summary>
        /// Each frame, advances the timer of whichever button is held. When the timer passes
        /// PRESS_TIME_FOR_CHANGE_NUM, it restarts and applies a step that grows with the total hold
        /// time. Plus takes precedence, and holding both buttons freezes both.
        /// </summary>
        void Update()
        {
            //plusボタン
            if (_isPressingPlusBtn)
            {
                if (_isPressingMinusBtn)//minusボタンが押下されている間はplusを硬直させる
                {
                    return;
                }

                _timePressingPlusBtn += Time.deltaTime;
                _totalTimePressed += Time.deltaTime;

                if (_timePressingPlusBtn >= PRESS_TIME_FOR_CHANGE_NUM)
                {
                    //時間リセット
                    _timePressingPlusBtn = 0.0f;
                    _isChangedNum = true;
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BAR_SLIDE);//SE再生
                    // The step is 10 times the whole seconds held rounded up, limited to 1..25.
                    // For example, 0.4s gives 10, 2.1s gives 30, and 30s gives 250.
                    PlusBuyNum(10 * Mathf.Clamp(Mathf.CeilToInt(_totalTimePressed), 1, 25));
                }
            }
            //minusボタン
            else if (_isPressingMinusBtn)
            {
                if (_isPressingPlusBtn)//plusボタンが押下されている間はminusを硬直させる
                {
                    return;
                }

                _timePressingMinusBtn += Time.deltaTime;
                _totalTimePressed += Time.deltaTime;

                if (_timePressingMinusBtn >= PRESS_TIME_FOR_CHANGE_NUM)
                {
                    //時間リセット
                    _timePressingMinusBtn = 0.0f;
                    _isChangedNum = true;
                    //SE再生
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BAR_SLIDE);
                    // Uses the same step formula as plus, but subtracts. MinusBuyNum stops the
                    // count at 1.
                    MinusBuyNum(10 * Mathf.Clamp(Mathf.CeilToInt(_totalTimePressed), 1, 25));
                }
            }
        }

        /// <summary>
        /// 购买数の増加
        /// </summary>
        void PlusBuyNum(int value = 1)
        {
            // Does nothing once at the cap. Otherwise it adds value but caps at _ableBuyNum, for
            // example 95 + 10 with a cap of 100 gives 100.
            if (_buyNum < _ableBuyNum)
            {
                _buyNum = _buyNum + value > _ableBuyNum ? _ableBuyNum : _buyNum + value;
                _UpdateBuyNumDisplays();
                _UpdateBuySliderDisplays();
            }
        }

        /// <summary>
        /// 购买数の減少
        /// </summary>
        void MinusBuyNum(int value = 1)
        {
            // Does nothing at 1. Otherwise it subtracts but never goes below 1, for example 7 - 10
            // gives 1.
            if (_buyNum > 1)
            {
                _buyNum = _buyNum - value < 1 ? 1 : _buyNum - value;
                _UpdateBuyNumDisplays();
                _UpdateBuySliderDisplays();
            }
        }


        /// <summary>
        /// Plusボタンの制御
        /// </summary>
        /// <param name="_isEnable"></param>
        void SetEnablePlusBtn(bool _isEnable)
        {
            // Disabling also clears the held state and timers. When the count hits the cap during
            // a hold, _UpdateBuyNumDisplays calls this, which ends the repeat.
            _buttonPlus.isEnabled = _isEnable;
            if (!_isEnable)
            {
                _isPressingPlusBtn = false;
                _timePressingPlusBtn = 0.0f;
                _totalTimePressed = 0.0f;
                _isChangedNum = false;
            }
        }

        /// <summary>
        /// Minusボタンの制御
        /// </summary>
        /// <param name="_isEnable"></param>
        void SetEnableMinusBtn(bool _isEnable)
        {
            // Works like SetEnablePlusBtn. Reaching 1 clears the minus hold state so that repeats
            // stop.
            _buttonMinus.isEnabled = _isEnable;
            if (!_isEnable)
            {
                _isPressingMinusBtn = false;
                _timePressingMinusBtn = 0.0f;
                _totalTimePressed = 0.0f;
                _isChangedNum = false;
            }
        }

        /// <summary>
        /// 购买
        /// </summary>
        public void OnBtnPurchase(GameObject go)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            //Server-Side 执行购买请求
            ExchangeBuyTask buyTask = new ExchangeBuyTask();
            // The server receives the product id and the currently selected count.
            buyTask.SetParameter(ProductInfo.product_id, _buyNum);
            // The request runs as a coroutine on this component. The error handler only acts for
            // the one code checked below and shows an error dialog for that code.
            StartCoroutine(NetworkManager.Connect(buyTask, OnBuyExchangeRewardSuc, null, (code) =>
            {
                if (code == 99910)
                {
                    Wizard.ErrorDialog.Dialog.Create(99910);
                }
            }, true, false, true, true));
            // The dialog is closed straight away, without waiting for the server's reply.
            _dialog.Close();
        }

        /// <summary>
        /// Server-side 交换购买结果
        /// </summary>
        /// <param name="resultCode"></param>
        void OnBuyExchangeRewardSuc(NetworkTask.ResultCode resultCode)
        {
            // Updates the shared owned-reward map with the post-purchase amount, inserting the
            // entry if this product id is not in it yet.
            var data = Data.Load.data;
            if (data._exchangeOwnReward.ContainsKey(ProductInfo.product_id))
                data._exchangeOwnReward[ProductInfo.product_id] = data._exchangeProductAmountAfterBuy;
            else
                data._exchangeOwnReward.Add(ProductInfo.product_id, data._exchangeProductAmountAfterBuy);
            // Copies the server's new trigger limit into ProductInfo. _ableBuyNum is not
            // recomputed here.
            ProductInfo.user_trigger_limit = data._userTriggerLimit;
            // Frees the textures loaded in _InitBuyMeansDisplasys, then empties the list so they
            // are not released twice.
            if (resourcesList.Count != 0)
            {
                ResourcesManager.RemoveAssetGroup(resourcesList);
            }
            resourcesList.Clear();
            if (null != OnProductBySuccess)
            {
                OnProductBySuccess(ProductInfo);
            }
        }

        /// <summary>
        /// Maxボタン
        /// </summary>
        public void OnBtnMax(GameObject go)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);//SE再生
            // Jumps straight to the cap. The display update then disables plus and max.
            _buyNum = _ableBuyNum;
            _UpdateBuyNumDisplays();
            _UpdateBuySliderDisplays();
        }

        /// <summary>
        /// Maps the slider's 0..1 value to a count and clamps it to 1.._ableBuyNum. For example,
        /// with a cap of 8, a value of 0.3 gives 2.4, which rounds to 2. The slider itself is not
        /// re-snapped.
        /// </summary>
        public void OnBtnSlider(float value)
        {
            int v = Mathf.RoundToInt(value * _ableBuyNum);
            if (v < 1)
            {
                _buyNum = 1;
            }
            else if (v > _ableBuyNum)
            {
                _buyNum = _ableBuyNum;
            }
            else
            {
                _buyNum = v;
            }
            _UpdateBuyNumDisplays();
        }

        #endregion

        #region Display

        /// <summary>
        /// 画面情報更新
        /// </summary>
        void _InitBuyMeansDisplasys()
        {
            // A missing currency entry is only logged; setup continues.
            if (this._currencyInfo == null)
            {
                Debug.LogError("_InitBuyMeansDisplasys Config Data Error:" + Time.realtimeSinceStartup);
            }

            // Emotion products hide the product icon and the parent object of the minus button, so
            // no quantity controls are shown for them. The target-count label is hidden in both
            // cases.
            if (ProductInfo.IsEmotionProduct())
            {
                //图表购买，没有数量显示
                MonoUtils.SetActive(_iconProductTex, false);
                MonoUtils.SetActive(_labelTargetItemsNum, false);
                _buttonMinus.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                MonoUtils.SetActive(_iconProductTex, true);
                MonoUtils.SetActive(_labelTargetItemsNum, false);
                _buttonMinus.transform.parent.gameObject.SetActive(true);
            }

            var systemText = Data.SystemText;
            if (ProductInfo.IsEmotionProduct())
            {
                // For emotion products, the description comes from the emotion master data of the
                // first reward. Other products use their own product_name text key.
                var info = Data.Master.ZenvalorEmotionData[ProductInfo.rewards[0].reward_detail_id];
                _labelBuyDescription.text = systemText.Get("Nt_Shop_002", Data.Master.ZenvalorEmotionConfigTextDic[info.stamp_description]);
            }
            else
            {
                _labelBuyDescription.text = systemText.Get("Nt_Shop_002", Data.SystemText.Get(ProductInfo.product_name));
            }

            _labelTradeName.text = systemText.Get("Nt_Shop_001");
            // The currency is looked up again here and dereferenced without a null check.
            var item_name = systemText.Get(ShopCommonUtility.GetItemDataByType(ExchangeInfo.currency_type, ExchangeInfo.currency_id).item_name);
            _labelSourceItemName.text = systemText.Get("Nt_Trade_007") + item_name;
            _labelSourceItemNum.text = ShopCommonUtility.GetItemAmount(ExchangeInfo.currency_type, ExchangeInfo.currency_id).ToString();
            _labelCostNamePurchaseBtn.text = systemText.Get("Nt_Trade_008") + item_name;

            string btnNormal = "btn_input_01_off";
            string btnPressed = "btn_input_01_on";
            string btnNormalDefault = "btn_input_02_03_off";
            string btnPessedDefault = "btn_input_02_03_on";

            // Discounted products use a different purchase-button sprite pair and label from
            // regular ones. The current sprite is set to the chosen normal sprite right away.
            _buttonPurchase.normalSprite = ProductInfo.discount_price > 0 ? btnNormal : btnNormalDefault;
            _buttonPurchase.pressedSprite = ProductInfo.discount_price > 0 ? btnPressed : btnPessedDefault;
            _buttonPurchase.GetComponent<UISprite>().spriteName = _buttonPurchase.normalSprite;
            _labelBuyNumPurchaseBtn.text = ProductInfo.discount_price > 0 ? Data.SystemText.Get("Nt_exchange_001") : systemText.Get("Nt_Trade_005");

            // A loading indicator is shown here and closed only in the async load callback below.
            UIManager.GetInstance().createInSceneCenterLoading();

            //Resource load
            resourcesList = new List<string>();
            string thumbnail = string.Empty;
            thumbnail = ShopCommonUtility.GetExchangeTexName(ExchangeInfo.currency_type, ExchangeInfo.currency_id, ShopCommonUtility.TexType.thumbnail).ToString();
            string fromPath = ResourcesManager.GetAssetTypePath(thumbnail, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem);
            // Each texture is first loaded synchronously from its path, and every path is recorded
            // in resourcesList for the group load and for the later release.
            _FromLogo.mainTexture = ResourcesManager.LoadObject(fromPath) as Texture2D;
            resourcesList.Add(fromPath);

            string toPath = string.Empty;
            thumbnail = ProductInfo.item_image;

            if (ProductInfo.IsEmotionProduct())
            {
                toPath = ResourcesManager.GetAssetTypePath(thumbnail, Cute.ResourcesManager.AssetLoadPathType.ExchangeEmotionItem);
            }
            else
            {
                toPath = ResourcesManager.GetAssetTypePath(thumbnail, Cute.ResourcesManager.AssetLoadPathType.ExchangeItem);
            }
            resourcesList.Add(toPath);
            _ToLogo.mainTexture = ResourcesManager.LoadObject(toPath) as Texture2D;

            string currencyPath = ShopCommonUtility.GetExchangeTexName(ExchangeInfo.currency_type, ExchangeInfo.currency_id, ShopCommonUtility.TexType.currency).ToString();
            string currencyDataPath = ResourcesManager.GetAssetTypePath(currencyPath, Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency);
            _currencyIconTex.mainTexture = ResourcesManager.LoadObject(currencyDataPath) as Texture2D;
            resourcesList.Add(currencyDataPath);

            if (!ProductInfo.IsEmotionProduct())
            {
                string icon = ProductInfo.item_icon;
                string iconPath = string.Empty;
                iconPath = ResourcesManager.GetAssetTypePath(icon, Cute.ResourcesManager.AssetLoadPathType.ExchangeIcon);
                _iconProductTex.mainTexture = ResourcesManager.LoadObject(iconPath) as Texture2D;
                resourcesList.Add(iconPath);
            }

            // After the group finishes loading, the callback resolves each path again with the
            // extra true argument, reassigns the same four textures, and then closes the loading
            // indicator.
            StartCoroutine(ResourcesManager.LoadAssetGroupAsync(resourcesList, () =>
            {
                thumbnail = ShopCommonUtility.GetExchangeTexName(ExchangeInfo.currency_type, ExchangeInfo.currency_id, ShopCommonUtility.TexType.thumbnail).ToString();
                fromPath = ResourcesManager.GetAssetTypePath(thumbnail, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem, true);
                _FromLogo.mainTexture = ResourcesManager.LoadObject(fromPath) as Texture2D;
                thumbnail = ProductInfo.item_image;

                if (ProductInfo.IsEmotionProduct())
                {
                    toPath = ResourcesManager.GetAssetTypePath(thumbnail, Cute.ResourcesManager.AssetLoadPathType.ExchangeEmotionItem, true);
                }
                else
                {
                    toPath = ResourcesManager.GetAssetTypePath(thumbnail, Cute.ResourcesManager.AssetLoadPathType.ExchangeItem, true);
                }
                _ToLogo.mainTexture = ResourcesManager.LoadObject(toPath) as Texture2D;

                if (!ProductInfo.IsEmotionProduct())
                {
                    string icon = ProductInfo.item_icon;
                    string iconPath = string.Empty;
                    iconPath = ResourcesManager.GetAssetTypePath(icon, Cute.ResourcesManager.AssetLoadPathType.ExchangeIcon, true);
                    _iconProductTex.mainTexture = ResourcesManager.LoadObject(iconPath) as Texture2D;
                }

                currencyDataPath = ResourcesManager.GetAssetTypePath(currencyPath, Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency, true);
                _currencyIconTex.mainTexture = ResourcesManager.LoadObject(currencyDataPath) as Texture2D;

                UIManager.GetInstance().closeInSceneCenterLoading();
            },
            true));
        }

        /// <summary>
        /// 画面表示情報更新
        /// </summary>
        void _UpdateBuyNumDisplays()
        {
            // For example, with a count of 3, no discount and a price of 200, the cost label shows
            // GetNumberForChs(600), which is "600", and progress shows "3/cap".
            int curr_buyNum = _buyNum;
            _labelBuyNum.text = _buyNum.ToString();
            _labelCostNumPurchaseBtn.text = ProductInfo.discount_price > 0 ?
                GetNumberForChs(curr_buyNum * ProductInfo.discount_price) : GetNumberForChs(curr_buyNum * ProductInfo.price);
            _labelTradeProgress.text = _buyNum + "/" + _ableBuyNum;

            //max按钮是否可用，只要max按钮可用，__buttonPlus一定可用
            if (_buyNum >= _ableBuyNum)
            {
                SetEnablePlusBtn(false);
                _buttonMax.isEnabled = false;
            }
            else
            {
                SetEnablePlusBtn(true);
                _buttonMax.isEnabled = true;
            }

            //最小数値
            if (_buyNum <= 1)
            {
                SetEnableMinusBtn(false);
            }
            else
            {
                SetEnableMinusBtn(true);
            }

            // Restyles the max button's label to match its new enabled state.
            ShopCommonUtility.SetButtonLabelStyle(_buttonMax, _labelBtnMax);
        }

        private void _UpdateBuySliderDisplays()
        {
            // The slider position is the count divided by the cap, for example 2 of 8 gives 0.25.
            m_SelectNumSlider.value = (float)_buyNum / _ableBuyNum;
        }
        #endregion

        #region utility

        /// <summary>
        /// 数字の書式化
        /// </summary>
        /// <param name="num">数値</param>
        /// <returns>整形済み数値</returns>
        string GetNumberForChs(int num)
        {
            // Splits num into three parts: whole multiples of v, each followed by one text; the
            // multiples of w left over, followed by another text; and a remainder zero-padded to
            // four digits whenever num is at least w. For example, 123456789 becomes "12" plus
            // text, then "345" plus text, then "6789". 50003 becomes "5" plus text, then "0003".
            // 42 stays "42", and 0 gives an empty string.
            int v = 10000000;
            int w = 10000;
            string s = "";
            if (num >= v)
            {
                s += num / v + Data.SystemText.Get("Nt_Shop_020");
            }
            if (num % v / w > 0)
            {
                s += num % v / w + Data.SystemText.Get("Nt_Shop_019");
            }
            if (num % w > 0 && num >= w)
            {
                s += (num % w).ToString("D4");
            }
            else if (num % w > 0)
            {
                s += num % w;
            }
            return s;
        }

        #endregion
    }
}
