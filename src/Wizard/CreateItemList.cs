/*
 * Runs a shop panel that sells crystals and collects the player's birth year and month. Start
 * registers the instance, subscribes PaymentSuccessed to the payment success event, fills the
 * labels, marks products whose purchase count has reached their limit, and builds one scroll-list
 * row per product. The birthday path goes from input, through a confirmation dialog and a network
 * task, to either the item list (with an under-age notice first when IsChildCheckDialog holds) or
 * the OnFinishUpdateBirthday callback. Buying goes from a row click, through a confirmation
 * dialog, to a real or dummy payment. After a purchase reaches its limit, the list is rebuilt.
 * Scroll requests placed in ScrollToProductId are polled and animated with iTween while an
 * input-blocking collider is shown.
 */
namespace Wizard{
    using Cute;
    using BrivoRix.Unity3d;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using UnityEngine;

    /// <summary>
    /// ParentDialogBase must be assigned before Start runs, because Start, ActivateItemList and the
    /// birthday handlers call into it directly.
    /// </summary>
    public class CreateItemList : MonoBehaviour
    {
        [SerializeField]
        private UILabel BirthAgeLabel;
        [SerializeField]
        private UILabel BirthLabel1;
        [SerializeField]
        private UILabel BirthLabel2;
        [SerializeField]
        private UILabel BirthLimitLabel;
        [SerializeField]
        private UILabel BirthPriceLabel;
        [SerializeField]
        private UnityEngine.GameObject BirthInputObj;
        [SerializeField]
        private UILabel BirthWarnLabel;
        [SerializeField]
        private TweenAlpha BirthWindowAlpha;
        [SerializeField]
        private UnityEngine.GameObject BtnFundSettlementObj;
        [SerializeField]
        private UnityEngine.GameObject BtnLegalObj;
        [SerializeField]
        private UnityEngine.GameObject ButtonBase;
        [SerializeField]
        private UILabel BtnInfo0Label;
        [SerializeField]
        private UILabel BtnInfo1Label;
        [SerializeField]
        private NguiObjs BuyButtons;
        [SerializeField]
        private UIScrollView CrystalScrollView;
        [SerializeField]
        private UnityEngine.GameObject _noInputCollider;
        [SerializeField]
        private UILabel InputExampleLabel;
        [SerializeField]
        private UnityEngine.GameObject ItemListObj;
        [SerializeField]
        private TweenAlpha ItemListWindowAlpha;
        /// <summary>
        /// Index into productList, read back from the clicked row button's name; it is only
        /// meaningful for the productList that built the rows.
        /// </summary>
        private int ProductIndex;
        [SerializeField]
        private UILabel m_buyWarningLabel;
        [SerializeField]
        private UILabel m_gachaCrystalButtonLabel;
        [SerializeField]
        private UILabel m_gachaCrystalDescriptionLabel;
        [SerializeField]
        private GachaCrystalSelectBuyNumPopup m_PrefabDialogSelectBuyNumber;
        [SerializeField]
        private UILabel m_myCrystalNameLabel;
        [SerializeField]
        private UILabel MyCrystalNumLabel;
        [SerializeField]
        private UIScrollBar ScrollBar;
        [SerializeField]
        private UILabel OneButtonLabel;
        [SerializeField]
        private UnityEngine.GameObject OneButtonBase;
        [SerializeField]
        private UIInput UIInputObject;
        /// <summary>
        /// Birthdays are six characters, read as a four-digit year followed by a two-digit month
        /// through Substring(0, 4) and Substring(4, 2). Update and BirthInputOnChange check the
        /// same length with a literal 6.
        /// </summary>
        private const int BIRTH_DAY_NUMBER_DIGITS = 6;
        /// <summary>
        /// IsChildCheckDialog uses the literal 20 for the same age boundary.
        /// </summary>
        private const int CHILD_YEAR = 20;
        private const int CRYSTAL_LIMIT_UNDER = 0x9c4;
        private const int CRYSTAL_LIMIT_TOP = 0x1388;
        private const int EN_LIMIT_UNDER = 0x1388;
        private const int EN_LIMIT_TOP = 0x2710;
        private const int ERROR_WINDOW_DEPTH = 50;
        /// <summary>
        /// IsBirthdayNotInput compares against the literal "0", which is this unset value.
        /// </summary>
        private const string DEFAULT_BIRTH_DAY = "0";
        /// <summary>
        /// Fills in year and month and fixes the day at 15 so that DateTime.TryParse receives a
        /// full date; for example, "199007" becomes "1990/07/15". With a mid-month day, a shift of
        /// a few hours between local time and UTC cannot change the displayed year or month.
        /// </summary>
        private const string FORMAT_CONVERT_DATE_BIRTH = "{0}/{1}/15";
        private const int NGUI_SEPARATOR = 0;
        private const int NGUI_ITEM_SPRITE = 0;
        /// <summary>
        /// Set in Start and returned by GetInstance; it stays null until an instance has started
        /// and then points to the most recent one.
        /// </summary>
        private static CreateItemList main;
        /// <summary>
        /// Server Unix time in seconds, paired with BirthDayUpdateRealTime, which is the
        /// realtimeSinceStartup value when that server time was recorded. IsChildCheckDialog adds
        /// the realtime elapsed since then to estimate the current server time. A value of 0 turns
        /// the age check off.
        /// </summary>
        public static int BirthDayUpdateServerTime;
        public static float BirthDayUpdateRealTime;
        private Cute.NetworkManager networkManager;
        private string productId = "";
        private DateTime NowTime;
        private string DateOfBirth = "";
        /// <summary>
        /// Product ids whose purchase count has reached their limit. It is rebuilt in Start,
        /// appended to without duplicates in PaymentSuccessed, and removed from the id list by
        /// GetIndexFromProductId.
        /// </summary>
        private List<string> _notDispItemList = new List<string>();
        /// <summary>
        /// Row objects in the same order as productList, so row i belongs to product i.
        /// PaymentSuccessed destroys them all before a rebuild.
        /// </summary>
        private List<NguiObjs> _itemObjectList;
        [UnityEngine.HideInInspector]
        public DialogBase ParentDialogBase;
        /// <summary>
        /// A pending scroll target set from outside. CheckScrollToItem consumes it once and then
        /// clears it to null, whether or not a scroll started.
        /// </summary>
        public string ScrollToProductId = null;
        /// <summary>
        /// The last value the tween reported. ScrollViewUpdate moves the view only by the
        /// difference from this value.
        /// </summary>
        private Vector3 _lastScrollPosition;
        private const float SCROLL_OFFSET = 10f;
        private const float SCROLL_DELAY = 0f;
        private const float SCROLL_DELAY_LONG = 0f;
        private const float SCROLL_TIME = 0f;
        /// <summary>
        /// Products sorted by the number in their names; each row button's name holds an index into
        /// this list.
        /// </summary>
        private List<NtProduct> productList;

        /// <summary>
        /// When true, a finished birthday update calls OnFinishUpdateBirthday instead of opening
        /// the item list.
        /// </summary>
        public bool IsOnlyInputBirthday{ get; set; }

        /// <summary>
        /// 誕生日入力後の処理.
        /// </summary>
        public System.Action OnFinishUpdateBirthday{ get; set; }

        public static CreateItemList GetInstance()
        {
            return main;
        }

        private void Start()
        {
            main = this;
            // Keeps a network manager that was already assigned and falls back to
            // Toolbox.NetworkManager only when the field is null.
            if (networkManager == null)
            {
                networkManager = Toolbox.NetworkManager;
            }
            SystemText systemText = Data.SystemText;
            PaymentPC paymentPC = PaymentPC.GetInstance();
            // A completed purchase reaches PaymentSuccessed through this event, and that method
            // may rebuild the list.
            paymentPC.ConsumePurchaseSucceeded += PaymentSuccessed;
            BirthLabel2.text = systemText.Get("Shop_0030");
            BirthLabel1.text =systemText.Get("Shop_0029");
            this.BirthAgeLabel.text = systemText.Get("Shop_0035") + "\n" + systemText.Get("Shop_0036") + "\n" + systemText.Get("Shop_0037");
            this.BirthLimitLabel.text = systemText.Get("Shop_0038") + "\n" + systemText.Get("Shop_0038") + "\n" + systemText.Get("Shop_0040");
            Dictionary<string, string> purchaseLimitList = paymentPC.ProductPurchaseLimitList;
            Dictionary<string, string> purchaseNumberList = paymentPC.ProductPurchaseNumberList;
            Dictionary<string, string> csvIdList = paymentPC.ProductCsvIdList;
            this._notDispItemList.Clear();
            // Each value in the csv id map is used as a key into the purchase count map and the
            // purchase limit map. A product is hidden when its count is at or above its limit; for
            // example, limit "1" with count "1" hides it. int.Parse throws if the limit entry is
            // missing or not numeric.
            if (purchaseNumberList.Count != 0)
            {
                foreach (KeyValuePair<string, string> pair in csvIdList)
                {
                    if (purchaseNumberList.ContainsKey(pair.Value) && (int.Parse(purchaseLimitList[pair.Value]) <= int.Parse(purchaseNumberList[pair.Value])))
                    {
                        this._notDispItemList.Add(pair.Value);
                    }
                }
            }
            this.InitScrollView(this._notDispItemList);
            this.UpdateCrystalCount();
            UpdateGachaCrystalLabel();
            this.ItemListObj.SetActive(true);
            this.ItemListWindowAlpha.PlayForward();
            this.ParentDialogBase.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
            // Puts the freshly built list at its top position.
            this.CrystalScrollView.ResetPosition();
            this.ScrollBar.value = 0f;
        }

        /// <summary>
        /// A stored birthday of "0" means the player has not entered one.
        /// </summary>
        public static bool IsBirthdayNotInput()
        {
            return (Wizard.PlayerStaticData.UserBirthDay == "0");
        }

        /// <summary>
        /// Runs every frame. The scroll check does nothing unless ScrollToProductId is set and the
        /// scroll view is active. Until the stored birthday has six characters, the example label
        /// is hidden while the input has focus and shown again when the input is unfocused and
        /// empty.
        /// </summary>
        private void Update()
        {
            this.CheckScrollToItem(0f);
            string userBirthDay = Wizard.PlayerStaticData.UserBirthDay;
            if (userBirthDay.Length != 6)
            {
                if (this.UIInputObject.isSelected)
                {
                    this.InputExampleLabel.gameObject.SetActive(false);
                    return;
                }
                if (this.UIInputObject.value.Length == 0)
                {
                    this.InputExampleLabel.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Rebuilds all rows from NtOrderInfo.GetAllProduct(). Each row is placed below the
        /// previous one, its button is named with its index, and the quantity parsed from the
        /// product name is recorded per product id.
        /// </summary>
        protected void InitScrollView(List<string> inDeleteIdList = null)
        {
            this.productList = NtOrderInfo.GetAllProduct();
            // Compares products by the digits in their names with all non-digits removed. For
            // example, "60 crystals" against "300 crystals" compares 60 with 300, so 60 sorts
            // first. A name with no digits, or with digits that overflow int, fails TryParse and
            // counts as 0.
            this.productList.Sort((x, y) =>
            {
                
                var lhsNumerString = Regex.Replace(x.name, @"[^0-9]+", "");
                var rhsNumerString = Regex.Replace(y.name, @"[^0-9]+", "");
                
                int lhsInt;
                int.TryParse(lhsNumerString, out lhsInt);
                int rhsInt;
                int.TryParse(rhsNumerString, out rhsInt);
                
                if (lhsInt < rhsInt) return -1;
                if (lhsInt == rhsInt) return 0;
                return 1;
            });
            SystemText systemText = Data.SystemText;
            float localPosY = 0f;
            float itemHeight = 0f;
            int itemIndex = 0;
            _itemObjectList = new List<NguiObjs>(productList.Count);
            for (int i = 0; i < this.productList.Count; i++)
            {
                NtProduct product = productList[i];
                string itemId = product.id;

                int itemQuantity = 0;
                int.TryParse(Regex.Replace(product.name, @"[^0-9]+", ""), out itemQuantity);
                // Overwrites an existing entry and adds a missing one, so a rebuild keeps one
                // entry per product id and never throws on Add.
                if (PaymentImpl.GetInstance().ProductCrystalNumberList.ContainsKey(itemId))
                {
                    PaymentImpl.GetInstance().ProductCrystalNumberList[itemId] = itemQuantity;
                }
                else
                {
                    PaymentImpl.GetInstance().ProductCrystalNumberList.Add(itemId, itemQuantity);
                }
                NguiObjs nguiObjs = NGUITools.AddChild(this.CrystalScrollView.gameObject, this.BuyButtons.gameObject).GetComponent<NguiObjs>();
                _itemObjectList.Add(nguiObjs);
                nguiObjs.gameObject.SetActive(true);
                nguiObjs.labels[0].text = product.name;
                nguiObjs.labels[1].text = systemText.Get("Shop_0083") + product.price + "元";
                nguiObjs.labels[2].text = systemText.Get("Shop_0041");
                // BuyCrystalButtonClickCallBack parses this name back into ProductIndex, so the
                // name must stay the plain index.
                nguiObjs.buttons[0].gameObject.name = i.ToString();
                UIEventListener.Get(nguiObjs.buttons[0].gameObject).onClick += BuyCrystalButtonClickCallBack;
                itemHeight = nguiObjs.GetComponent<UISprite>().height;
                // Rows stack downward by their sprite height; with a height of 120, the rows sit
                // at y 0, -120 and -240.
                localPosY = itemIndex * itemHeight;
                nguiObjs.transform.localPosition = new Vector3(0f, -localPosY, 0f);
                // Only the last row hides the first entry of objs.
                if (i == this.productList.Count - 1)
                {
                    nguiObjs.objs[0].SetActive(false);
                }
                else
                {
                    nguiObjs.objs[0].SetActive(true);
                }
                itemIndex++;
            }
            this.OneButtonBase.SetActive(false);
            this.ButtonBase.SetActive(false);
            this.ButtonBase.SetActive(false);
            this.CrystalScrollView.ResetPosition();
            this.ScrollBar.value = 0f;
        }

        private void _PaymentListErrorDialog()
        {
            // While a battle manager instance exists, no error dialog is shown.
            if (BattleManagerBase.GetIns() != null)
            {
                return;
            }
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Shop_0094"));
            dialog.SetText(Data.SystemText.Get("Shop_0093"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(100);
        }

        /// <summary>
        /// 誕生日入力処理.
        /// </summary>
        public void BirthUpdateButtonClickCallBack()
        {
            // Stores the input so that BirthUpdateTask sends the same value the player confirmed.
            DateOfBirth = UIInputObject.value;

            DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
            // Confirming the dialog is linked to BirthUpdateTask by its method name, so that name
            // must not change.
            dialogBase.SetReturnMsg(gameObject, "BirthUpdateTask");
            dialogBase.SetTitleLabel(Data.SystemText.Get("Shop_0070"));

            DateTime dateOfBirth = DateTime.Now;
            // Substring throws when the input has fewer than six characters; BirthInputOnChange
            // enables the confirm button only at exactly six. If parsing fails, for example
            // because the month is "13", the raw input is shown instead of a formatted date.
            if (DateTime.TryParse(string.Format(FORMAT_CONVERT_DATE_BIRTH, DateOfBirth.Substring(0, 4), DateOfBirth.Substring(4, 2)), out dateOfBirth))
            {
                // The parsed date is treated as local time and converted to UTC, then formatted
                // back to local time as year and month for the message.
                dateOfBirth = TimeZoneInfo.ConvertTimeToUtc(dateOfBirth);
                string dateText = ConvertTime.ToLocal(dateOfBirth, ConvertTime.FORMAT.YEAR_MONTH);
                dialogBase.SetText(Data.SystemText.Get("Shop_0071", dateText), false);
            }
            else
            {
                dialogBase.SetText(Data.SystemText.Get("Shop_0071", DateOfBirth), false);
            }
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialogBase.SetButtonText(Data.SystemText.Get("Dia_BuyCrystal_002_Button"));
            dialogBase.SetPanelDepth(100);
        }


        /// <summary>
        /// 誕生日更新タスク.
        /// </summary>
        private void BirthUpdateTask()
        {
            // Sends the confirmed DateOfBirth; the result goes to OnUpdateBirthFinished.
            Cute.UpdateBirthTask task = new Cute.UpdateBirthTask();
            task.SetParameter(DateOfBirth);

            StartCoroutine(networkManager.Connect(task, new Action<NetworkTask.ResultCode>(OnUpdateBirthFinished), null, null, true, false, true, true));
        }

        /// <summary>
        /// 誕生日更新完了処理.
        /// </summary>
        private void OnUpdateBirthFinished(NetworkTask.ResultCode code)
        {
            // The birthday is taken from the input field and stored for whatever result code
            // arrives. IsChildCheckDialog later parses this stored value.
            Wizard.PlayerStaticData.UserBirthDay = UIInputObject.value;
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Dia_BuyCrystal_003_Title"));
            dialog.SetText(Data.SystemText.Get("Shop_0069"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(100);
            // Picks what happens when the completion dialog closes: the normal shop flow opens the
            // list, and the birthday-only flow hands control back through the callback.
            if (!this.IsOnlyInputBirthday)
            {
                dialog.OnClose = BirthCloseAndItemOpen;
            }
            else
            {
                dialog.OnClose = () => EventExtension.Call(OnFinishUpdateBirthday);
            }
        }

        /// <summary>
        /// Fades the birthday window out, then shows either the under-age notice or the item list.
        /// IsChildCheckDialog expects a six-digit stored birthday here.
        /// </summary>
        protected void BirthCloseAndItemOpen()
        {
            BirthWindowAlpha.PlayReverse();
            if (IsChildCheckDialog())
            {
                ChildWarningDialog();
            }
            else
            {
                ActivateItemList();
            }
        }

        /// <summary>
        /// Also runs any pending scroll request now that the list is visible.
        /// </summary>
        private void ActivateItemList()
        {
            this.ItemListObj.SetActive(true);
            this.ParentDialogBase.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
            this.ItemListWindowAlpha.PlayForward();
            this.CheckScrollToItem(0f);
        }

        public void BirthCancelButtonClickCallBack()
        {
            ParentDialogBase.CloseWithoutSelect();
        }

        public void BirthInputOnChange()
        {
            // The first argument disables the first dialog button, so it becomes usable only when
            // the input has exactly six characters.
            if (UIInputObject.value.Length == 6)
            {
                this.ParentDialogBase.SetButtonDisable(false, false, false, false);
            }
            else
            {
                this.ParentDialogBase.SetButtonDisable(true, false, false, false);
            }
        }

        private void ChildWarningDialog()
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Shop_0078"));
            dialog.SetText(Data.SystemText.Get("Shop_0079"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(100);
            // Opens the list the same way ActivateItemList does, without the scroll check; a
            // pending scroll is then picked up by the next Update once the scroll view is active.
            dialog.OnClose =  delegate {
                this.ItemListObj.SetActive(true);
                this.ItemListWindowAlpha.PlayForward();
                this.ParentDialogBase.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
            };
        }

        private void BuyCrystalButtonClickCallBack(UnityEngine.GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Recovers the product index from the button name set in InitScrollView.
            this.ProductIndex = int.Parse(g.name);
            StartPaymentDialog();
        }

        /// <summary>
        /// 購入確認ダイアログ表示.
        /// </summary>
        private void StartPaymentDialog()
        {
            // productId is kept in a field so that StartPayment and PaymentDummySuccessed use the
            // product confirmed here.
            NtProduct product = this.productList[this.ProductIndex];
            productId = product.id;
            DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
            dialogBase.SetTitleLabel(Data.SystemText.Get("Dia_BuyCrystal_004_Title"));
            dialogBase.SetText(Data.SystemText.Get("Shop_0017", product.name), false);
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialogBase.SetButtonText(Data.SystemText.Get("Dia_BuyCrystal_004_Button"));
            // Confirm and cancel are linked by method name to StartPayment and CancelPayment on
            // this object.
            dialogBase.SetReturnMsg(base.gameObject, "StartPayment", "CancelPayment", "", "", "");
            dialogBase.SetPanelDepth(100);
        }

        private void CancelPayment()
        {
            UIManager.GetInstance().WebViewHelper.DestroyWebView();
        }


        /// <summary>
        /// 支払い開始.
        /// </summary>
        private void StartPayment()
        {
            // Pays through the SDK when IsRealPay is set. Otherwise it logs and runs a dummy
            // payment task, whose result goes to PaymentDummySuccessed.
            if (UnisdkMgr.GetInstance().IsRealPay)
            {
                UnisdkMgr.GetInstance().Pay(productId);
            }
            else
            {
                UnisdkMgr.GetInstance().Log("发起假支付...");
                PaymentDummyTask task = new PaymentDummyTask();
                int length = 0;
                // TryGetValue leaves the count at 0 when the product id has no entry, so the dummy
                // task then receives 0.
                PaymentPC.GetInstance().ProductCrystalNumberList.TryGetValue(productId, out length);
                task.SetParameter(length);
                StartCoroutine(Toolbox.NetworkManager.Connect(task, new Action<NetworkTask.ResultCode>(PaymentDummySuccessed), null, null, true, false, true, true));
            }
        }

        /// <summary>
        /// 支払い成功時の一連の処理.
        /// </summary>
        private void PaymentSuccessed()
        {
            // Reads the last payment's product id and bought count from the loaded data. If the
            // count has reached that product's limit, the product is added to the hidden list
            // once, every row is destroyed, and the list is rebuilt. Any exception, such as a
            // product id with no limit entry, is logged and swallowed.
            try
            {
                // 購入制限に達している場合、あるいは達した場合は、在庫リストの表示を更新する.
                Dictionary<string, string> productPurchaseLimitList = PaymentPC.GetInstance().ProductPurchaseLimitList;
                String productID = Wizard.Data.Load.data._userCrystalCount._lastPaymentId;
                int productNum = Wizard.Data.Load.data._userCrystalCount._lastPaymentItemBuyNumber;
                // For example, with a limit of "3" and a bought count of 3, the list is refreshed;
                // a null id skips the check.
                if (productID != null && int.Parse(productPurchaseLimitList[productID]) <= productNum)
                {
                    if (!_notDispItemList.Contains(productID))
                    {
                        _notDispItemList.Add(productID);
                    }

                    // 一覧表示を更新する
                    for (int index = 0; index < _itemObjectList.Count; index++)
                    {
                        Destroy(_itemObjectList[index].gameObject);
                    }
                    // The list is emptied after the objects are destroyed so that InitScrollView
                    // starts from a new list that holds no destroyed rows.
                    _itemObjectList.Clear();

                    InitScrollView(this._notDispItemList);
                }
            }
            catch (Exception e)
            {
                Wizard.LocalLog.AccumulateTraceLog("Payment suceeded but exception is captured :" + e);
            }
        }

        public void UpdateCrystalCount()
        {
            // The count is shown in red when it is zero or less.
            MyCrystalNumLabel.text = Wizard.PlayerStaticData.UserCrystalCount.ToString();
            MyCrystalNumLabel.color = (Wizard.PlayerStaticData.UserCrystalCount > 0) ? Wizard.LabelDefine.TEXT_COLOR_NORMAL : Wizard.LabelDefine.TEXT_COLOR_RED;
            m_myCrystalNameLabel.text = Data.SystemText.Get("Shop_0064");
        }

        public void FundSettlementButtonClickCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Opens the web view of the given type; LegalButtonClickCallBack does the same with
            // the legal text type.
            UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.FUND_SETTLEMENT);
        }

        public void LegalButtonClickCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.LEGALTEXT);
        }

        public void OneButtonClickCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        }

        public bool IsChildCheckDialog()
        {
            // With no server time recorded, the player is never treated as under age. Otherwise,
            // the time elapsed since the birth month's first day is added to 0001-01-01, and year
            // minus one and month minus one give the age. For example, birth "200005" with a
            // server time of 2020-05-10 gives 0021-01-10, so ageYears is 20 and ageMonths is 0,
            // and the result is true; a month later ageMonths is 1, and the result is false.
            if (BirthDayUpdateServerTime != 0)
            {
                // Substring throws when the stored birthday is shorter than six characters, such
                // as the unset "0".
                int year = int.Parse(Wizard.PlayerStaticData.UserBirthDay.Substring(0, 4));
                int month = int.Parse(Wizard.PlayerStaticData.UserBirthDay.Substring(4, 2));
                DateTime time = new DateTime(year, month, 1);
                var serverNow = UnixTimeToDateTime(CreateItemList.BirthDayUpdateServerTime + (int)(UnityEngine.Time.realtimeSinceStartup - CreateItemList.BirthDayUpdateRealTime));
                DateTime baseTime = new DateTime(1, 1, 1);
                TimeSpan span = serverNow - time;
                int ageYears = (baseTime + span).Year - 1;
                int ageMonths = (baseTime + span).Month - 1;
                return (((ageYears < 20) || ((ageYears == 20) && (ageMonths == 0))) ? true : false);
            }
            return false;
        }

        protected DateTime UnixTimeToDateTime(int unixTime)
        {
            // 0x7b2 is 1970, so this is the Unix epoch in UTC; for example, 86400 seconds gives
            // 1970-01-02 00:00 UTC.
            DateTime time = new DateTime(0x7b2, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            time = time.AddSeconds((double)unixTime);
            return time;
        }

        private void StartScrollToIndex(int index, float delay)
        {
            Vector3 localPosition = this.CrystalScrollView.transform.localPosition;
            // The target moves the view by the row's offset plus 10 upward. For example, with the
            // view at y 0 and the row at y -240, the target y is 250.
            Vector3 v = localPosition - this._itemObjectList[index].transform.localPosition;
            v.y += 10f;
            this._lastScrollPosition = localPosition;
            // Blocks input until the tween's oncomplete calls DeactivateCollider.
            this._noInputCollider.SetActive(true);
            iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
            {
                "from",
                localPosition,
                "to",
                v,
                "delay",
                delay,
                "time",
                0f,
                "easetype",
                iTween.EaseType.easeInOutQuad,
                "onupdate",
                "ScrollViewUpdate",
                "oncomplete",
                "DeactivateCollider"
            }));
        }

        private void ScrollViewUpdate(Vector3 v)
        {
            // Moves the view only by the step since the last update. RestrictWithinBounds pulls it
            // back within the content bounds, so a target past the end of the list stops at the
            // edge.
            this.CrystalScrollView.MoveRelative(v - this._lastScrollPosition);
            this.CrystalScrollView.RestrictWithinBounds(true);
            this._lastScrollPosition = v;
        }

        private void DeactivateCollider()
        {
            this._noInputCollider.SetActive(false);
        }

        private int GetIndexFromProductId(string id)
        {
            // Removes hidden product ids from the list returned by IdList, then finds the
            // requested id's position in what remains. The result is -1 when the id is absent.
            List<string> idList = PaymentPC.GetInstance().IdList;
            if (this._notDispItemList != null)
            {
                for (int i = 0; i < this._notDispItemList.Count; i++)
                {
                    idList.Remove(this._notDispItemList[i]);
                }
            }
            return idList.FindIndex(x => x == id);
        }

        private void CheckScrollToItem(float delay)
        {
            if (this.CrystalScrollView.isActiveAndEnabled)
            {
                if (!System.String.IsNullOrEmpty(this.ScrollToProductId))
                {
                    int itemIndex = this.GetIndexFromProductId(this.ScrollToProductId);
                    // Only a positive index starts a scroll; an index of 0 or -1 does not move the
                    // view, and the request is cleared either way.
                    if (itemIndex > 0)
                    {
                        this.StartScrollToIndex(itemIndex, delay);
                    }
                    this.ScrollToProductId = null;
                }
            }
        }

        private void UpdateGachaCrystalLabel()
        {
            m_buyWarningLabel.text = Data.SystemText.Get("Nt_Shop_006");
            // The description text is filled with "1", "1" and a shared common text.
            m_gachaCrystalDescriptionLabel.text = Data.SystemText.Get("Nt_Shop_007", "1", "1", Data.SystemText.Get("Nt_Common_001"));
            m_gachaCrystalButtonLabel.text = Data.SystemText.Get("Nt_Shop_001");
        }

        /// <summary>
        /// ガチャ専用魔法石購入ボタン押下
        /// </summary>
        public void BuyGachaCrystalButtonClickCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // With crystals available, the buy-number popup is created inside a new medium-size
            // dialog, given that dialog through Init, and the parent shop dialog is closed.
            // Otherwise, only a notice dialog is shown.
            if (Wizard.PlayerStaticData.UserCrystalCount > 0)
            {
                GachaCrystalSelectBuyNumPopup dialogSelectBuyNumber = UnityEngine.Object.Instantiate(m_PrefabDialogSelectBuyNumber);
                DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
                dialogBase.SetSize(DialogBase.Size.M);
                dialogBase.SetTitleLabel(Data.SystemText.Get("Nt_Shop_015"));
                dialogBase.SetObj(dialogSelectBuyNumber.gameObject);
                dialogSelectBuyNumber.Init(dialogBase);
                dialogBase.SetButtonLayout(DialogBase.ButtonLayout.NONE);
                ParentDialogBase.Close();
            }
            else
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetTitleLabel(Data.SystemText.Get("Shop_0092"));
                dialog.SetText(Data.SystemText.Get("Nt_Shop_008"), false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetPanelDepth(100);
            }
        }

        public void PaymentDummySuccessed(NetworkTask.ResultCode code)
        {
            // Shown for any result code; the product is looked up by the productId stored in
            // StartPaymentDialog, and its name fills both text parameters.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Dia_BuyCrystal_004_Button"));
            //商品名取得
            NtProduct productProperty = NtOrderInfo.getProduct(this.productId);
            string text = Wizard.Data.SystemText.Get("Nt_Shop_018", productProperty.name, productProperty.name);

            dialog.SetText(text, false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(100);
        }
    }
}
