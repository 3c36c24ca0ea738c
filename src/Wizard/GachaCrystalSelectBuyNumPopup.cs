/*
 * Lets the player choose how many crystals to exchange one-for-one for roulette coins, then sends
 * the exchange. Init caps the count at the crystal total, fills the labels and hooks press
 * handlers on the plus and minus buttons. A tap changes the count by one on release, and holding a
 * button repeats larger steps from Update. The Max button and the slider set _buyNum directly.
 * Each change goes through _UpdateBuyNumDisplays, which refreshes labels and button states, and
 * usually through _UpdateBuySliderDisplays, which moves the slider with its callback muted.
 * OnBtnPurchase starts the network task and closes the dialog; on completion OnBuyGachaCrystal
 * shows a result dialog whose close invokes successCallback.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 交換数量セットポップアップ(ルーレットコイン)
    /// </summary>
    public class GachaCrystalSelectBuyNumPopup : MonoBehaviour
    {
        const int DEFAULT_BUY_NUM = 1;

        /// <summary>
        /// Seconds between repeated steps while a button is held. Because the field is serialized,
        /// a value set in the inspector replaces 0.4.
        /// </summary>
        [SerializeField]
        private float PRESS_TIME_FOR_CHANGE_NUM = 0.4f;

        [SerializeField] UISprite _FromLogo;
        [SerializeField] UISprite _ToLogo;
        [SerializeField] UILabel _labelTradeName;
        [SerializeField] UILabel _labelTradeProgress;
        [SerializeField] UILabel _labelBuyDescription;
        [SerializeField] UIButton _buttonPlus;
        [SerializeField] UIButton _buttonMinus;
        [SerializeField] UIButton _buttonMax;
        [SerializeField] UIButton _buttonPurchase;
        [SerializeField] UILabel _labelTargetItemsNum;
        [SerializeField] UILabel _labelSourceItemName;
        [SerializeField] UILabel _labelSourceItemNum;
        [SerializeField] UILabel _labelCostPer;
        [SerializeField] UILabel _labelBuyNum;
        [SerializeField] UILabel _labelBuyNumPurchaseBtn;
        [SerializeField] UILabel _labelCostNamePurchaseBtn;
        [SerializeField] UILabel _labelCostNumPurchaseBtn;
        [SerializeField] UILabel _labelBtnMax;
        [SerializeField] GachaCrystalBuyResult m_PrefabDialogBuyResult;
        [SerializeField] UISlider m_SelectNumSlider;

        DialogBase _dialog;
        int _buyNum = DEFAULT_BUY_NUM;
        int _ableBuyNum;
        /// <summary>
        /// Set once a hold has produced a repeat step, so that releasing the button does not add
        /// one more single step.
        /// </summary>
        bool _isChangedNum = false;
        bool _isPressingPlusBtn = false;
        bool _isPressingMinusBtn = false;
        float _timePressingPlusBtn = 0.0f;
        float _timePressingMinusBtn = 0.0f;
        /// <summary>
        /// Hold time shared by both buttons that sets the repeat step size. It is cleared on every
        /// press and release.
        /// </summary>
        float _totalTimePressed = 0.0f;
        bool _isRespondSliderEvent = true;  // スライダー動かしたときのBuyNum変更が自動増減時に妨げにならないようにするため

        public System.Action successCallback;
        public System.Action loadingCallback;

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Init(DialogBase dialog)
        {
            _dialog = dialog;
            // The cap is read only here, so later changes to the crystal count are not reflected
            // until Init runs again. _buyNum starts at 1 even if this cap is 0.
            _ableBuyNum = PlayerStaticData.UserCrystalCount;

            // 画面内文章
            _InitBuyMeansDisplasys();
            _UpdateBuyNumDisplays();
            _UpdateBuySliderDisplays();

            // +-ボタンを押し続けた時の挙動設定
            UIEventListener.Get(_buttonPlus.gameObject).onPress = this.OnPressToPlusBtn;
            UIEventListener.Get(_buttonMinus.gameObject).onPress = this.OnPressToMinusBtn;
        }

        /// <summary>
        /// 購入数プラスボタン押下時の挙動設定
        /// </summary>
        void OnPressToPlusBtn(GameObject go, bool state)
        {
            _isPressingPlusBtn = state;

            // On release, a single step is applied only if no hold repeat fired and the other
            // button is not held. A 0.2 s tap adds 1, while a hold that already stepped adds
            // nothing more.
            if (state == false)
            {
                if (_isChangedNum == false && _isPressingMinusBtn == false)
                {
                    PlusBuyNum();
                }
            }
            else
            {
                // Press-down only plays a sound; the count changes later, on release or from
                // Update.
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            }

            // Timers and the repeat flag are reset on both press and release, so each hold starts
            // counting from zero.
            _timePressingPlusBtn = 0.0f;
            _totalTimePressed = 0.0f;
            _isChangedNum = false;
        }

        /// <summary>
        /// 購入数マイナスボタン押下時の挙動設定
        /// </summary>
        void OnPressToMinusBtn(GameObject go, bool state)
        {
            // Same logic as OnPressToPlusBtn, with the plus and minus roles swapped.
            _isPressingMinusBtn = state;

            if (state == false)
            {
                if (_isChangedNum == false && _isPressingPlusBtn == false)
                {
                    MinusBuyNum();
                }
            }
            else
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            }

            _timePressingMinusBtn = 0.0f;
            _totalTimePressed = 0.0f;
            _isChangedNum = false;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        void Update()
        {
            if (_isPressingPlusBtn == true)
            {
                // While both buttons are held, neither repeats.
                if (_isPressingMinusBtn == true) return;
                _timePressingPlusBtn += Time.deltaTime;
                _totalTimePressed += Time.deltaTime;
                if (_timePressingPlusBtn >= PRESS_TIME_FOR_CHANGE_NUM)
                {
                    _timePressingPlusBtn = 0.0f;
                    _isChangedNum = true;
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BAR_SLIDE);
                    // Step = 10 × ceil(total held seconds), clamped to 1..25. The first repeats,
                    // at 0.4 s and 0.8 s, add 10 each; the one at 1.2 s adds 20; after 24 s each
                    // step adds 250. PlusBuyNum keeps the result at or below the cap.
                    PlusBuyNum(10 * Mathf.Clamp(Mathf.CeilToInt(_totalTimePressed), 1, 25));

                }
            }
            else if (_isPressingMinusBtn == true)
            {
                if (_isPressingPlusBtn == true) return;
                _timePressingMinusBtn += Time.deltaTime;
                _totalTimePressed += Time.deltaTime;
                if (_timePressingMinusBtn >= PRESS_TIME_FOR_CHANGE_NUM)
                {
                    _timePressingMinusBtn = 0.0f;
                    _isChangedNum = true;
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BAR_SLIDE);
                    MinusBuyNum(10 * Mathf.Clamp(Mathf.CeilToInt(_totalTimePressed), 1, 25));
                }
            }
        }

        /// <summary>
        /// 購入数プラス
        /// </summary>
        void PlusBuyNum(int value = 1)
        {
            // Does nothing at or above the cap; otherwise adds and clamps. With 95, a cap of 100
            // and a step of 10, the count becomes 100.
            if (_buyNum < _ableBuyNum)
            {
                _buyNum = _buyNum + value > _ableBuyNum ? _ableBuyNum : _buyNum + value;
                _UpdateBuyNumDisplays();
                _UpdateBuySliderDisplays();
            }
        }

        /// <summary>
        /// 購入数マイナス
        /// </summary>
        void MinusBuyNum(int value = 1)
        {
            // The floor is 1. Subtracting 10 from 5 gives 1.
            if (_buyNum > 1)
            {
                _buyNum = _buyNum - value < 1 ? 1 : _buyNum - value;
                _UpdateBuyNumDisplays();
                _UpdateBuySliderDisplays();
            }
        }

        /// <summary>
        /// 購入数プラスの有効化
        /// </summary>
        void SetEnablePlusBtn(bool _isEnable)
        {
            _buttonPlus.isEnabled = _isEnable;

            // Disabling also cancels a hold in progress, so Update stops repeating once the cap is
            // reached. Enabling leaves the press state alone.
            if (_isEnable == false)
            {
                _isPressingPlusBtn = false;
                _timePressingPlusBtn = 0.0f;
                _totalTimePressed = 0.0f;
                _isChangedNum = false;
            }
        }

        /// <summary>
        /// 購入数マイナスの有効化
        /// </summary>
        void SetEnableMinusBtn(bool _isEnable)
        {
            _buttonMinus.isEnabled = _isEnable;

            // Same as the plus case: reaching 1 stops a held minus from repeating.
            if (_isEnable == false)
            {
                _isPressingMinusBtn = false;
                _timePressingMinusBtn = 0.0f;
                _totalTimePressed = 0.0f;
                _isChangedNum = false;
            }
        }

        /// <summary>
        /// 交換押下
        /// </summary>
        public void OnBtnPurchase()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // 有償カガリビ(ルーレットコイン)交換用タスクを投げる
            var task = new GachaCrystalBuyTask();
            // The request carries only the chosen count.
            task.SetParameter(_buyNum);
            // OnBuyGachaCrystal receives the result code once the request finishes.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, this.OnBuyGachaCrystal));

            // OnClose is set before Close so that loadingCallback runs as this dialog closes,
            // while the request may still be in flight.
            _dialog.OnClose = () =>
            {
                Cute.EventExtension.Call(loadingCallback);
            };

            _dialog.Close();
        }

        /// <summary>
        /// 有償カガリビ(ルーレットコイン)購入後
        /// </summary>
        void OnBuyGachaCrystal(Cute.NetworkTask.ResultCode resultCode)
        {
            //交換完了ダイアログ
            var dlgBuyResult = UIManager.GetInstance().CreateDialogClose(false);
            // The completion dialog is built without reading resultCode.
            dlgBuyResult.SetTitleLabel(Data.SystemText.Get("Nt_Shop_003"));  // 交換しました！
            dlgBuyResult.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dlgBuyResult.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE;
            dlgBuyResult.SetPanelDepth(3200);
            dlgBuyResult.OnClose = () =>
            {
                Cute.EventExtension.Call(successCallback);
            };
            var DialogBuyResult = GameObject.Instantiate(m_PrefabDialogBuyResult);
            dlgBuyResult.SetObj(DialogBuyResult.gameObject);
            // _buyNum is passed as both the bought count and the cost because the exchange is
            // one-for-one. The crystal count read at this moment is treated by the result panel as
            // the post-exchange holding, and the panel adds the cost back to get the before count.
            DialogBuyResult.SetGachaCrystalBuyResult(_buyNum, _buyNum, PlayerStaticData.UserCrystalCount);
        }

        /// <summary>
        /// 購入可能上限
        /// </summary>
        public void OnBtnMax()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

            // Jumps straight to the cap; the display refresh then disables plus and Max.
            _buyNum = _ableBuyNum;
            _UpdateBuyNumDisplays();
            _UpdateBuySliderDisplays();
        }

        /// <summary>
        /// スライダー操作
        /// </summary>
        public void OnBtnSlider(float value)
        {
            // Muted while _UpdateBuySliderDisplays sets the value, so a callback from that
            // assignment cannot re-round and overwrite _buyNum.
            if (_isRespondSliderEvent == false) return;

            // Maps the slider fraction to a count. With a cap of 7, a value of 0.5 gives
            // RoundToInt(3.5) = 4, since Unity rounds halves to even. Results below 1 are raised
            // to 1. The slider itself is not snapped to the chosen count.
            int count = Mathf.RoundToInt(value * _ableBuyNum);

            if (count < 1)
            {
                _buyNum = 1;
            }
            else if (count > _ableBuyNum)
            {
                _buyNum = _ableBuyNum;
            }
            else
            {
                _buyNum = count;
            }

            _UpdateBuyNumDisplays();
        }

        /// <summary>
        /// 交換説明初期化
        /// </summary>
        private void _InitBuyMeansDisplasys()
        {
            SystemText st = Data.SystemText;
            _labelBuyDescription.text = st.Get("Nt_Shop_002", new string[] { st.Get("Nt_Common_001") });
            _labelTradeName.text = st.Get("Nt_Shop_001");
            _labelSourceItemName.text = st.Get("Shop_0064");
            // Both holding counts are shown as read at Init and are not refreshed afterwards.
            _labelSourceItemNum.text = PlayerStaticData.UserCrystalCount.ToString();
            _labelTargetItemsNum.text = PlayerStaticData.UserGachaCrystalCount.ToString();
            _labelCostNamePurchaseBtn.text = st.Get("Shop_0061");
            _labelBuyNumPurchaseBtn.text = st.Get("Nt_Shop_001");
        }

        /// <summary>
        /// 数量を反映
        /// </summary>
        private void _UpdateBuyNumDisplays()
        {
            // The cost equals the count because the exchange is one-for-one.
            int costNum = _buyNum;

            _labelBuyNum.text = _buyNum.ToString();
            _labelCostNumPurchaseBtn.text = GetNumberForChs(costNum);
            _labelTradeProgress.text = _buyNum + "/" + _ableBuyNum;

            // Button states are derived from _buyNum on every refresh: plus and Max are off at the
            // cap, and minus is off at 1.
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

            if (_buyNum <= 1)
            {
                SetEnableMinusBtn(false);
            }
            else
            {
                SetEnableMinusBtn(true);
            }

            ShopCommonUtility.SetButtonLabelStyle(_buttonMax, _labelBtnMax);
        }

        /// <summary>
        /// 数量からスライダーバーの値を更新する
        /// </summary>
        void _UpdateBuySliderDisplays()
        {
            _isRespondSliderEvent = false;
            // Position as a fraction of the cap, for example 25 of 100 gives 0.25.
            m_SelectNumSlider.value = (float)(_buyNum) / (float)(_ableBuyNum);
            _isRespondSliderEvent = true;
        }

        /// <summary>
        /// 数値フォーマット
        /// </summary>
        private string GetNumberForChs(int num)
        {
            // Splits the number into units of 10,000,000 and 10,000, each followed by its
            // localized suffix text. The remainder is zero-padded to four digits only when a
            // 10,000 unit precedes it. For example, 12,345 gives 1, the Nt_Shop_019 text, then
            // 2345; 25,000,000 gives 2, the Nt_Shop_020 text, 500, the Nt_Shop_019 text. 0 yields
            // no digits.
            int unit_kioku = 10000000;
            int unit_man = 10000;
            string unit_str = "";
            if (num >= unit_kioku)
            {
                unit_str = unit_str + (num / unit_kioku).ToString() + Data.SystemText.Get("Nt_Shop_020");
            }
            if ((num % unit_kioku) / unit_man > 0)
            {
                unit_str = unit_str + ((num % unit_kioku) / unit_man).ToString() + Data.SystemText.Get("Nt_Shop_019");
            }

            if ((num % unit_man) > 0 && (num >= unit_man))
            {
                unit_str += (num % unit_man).ToString("D4");
            }
            else if ((num % unit_man) > 0)
            {
                unit_str = unit_str + (num % unit_man);
            }
            return unit_str;
        }
    }
}
