/*
 * Drives the phone-binding panel inside a dialog. The player types a number, asks the server for a
 * verification code, then submits the number and code to bind; an unbind request is also wired up.
 * Each button handler checks the input, builds a one- or two-element string parameter array for a
 * network task, and runs it as a coroutine on this component through
 * Cute.Toolbox.NetworkManager.Connect. Results arrive in the callbacks below. Most popups are kept
 * in m_curErrorDialog and closed through CloseLastDialog before the next one opens, while
 * NtPhoneBindingData holds the shared resend timer, bound number and error texts.
 */
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

namespace Zenvalor
{
    public class NtPhoneBindingDialog : MonoBehaviour
    {
        [SerializeField]
        private UIInput m_NumberInput;

        [SerializeField]
        private UIInput m_ValicodeInput;

        [SerializeField]
        private UIButton btnBinding;

        [SerializeField]
        private UIButton btnGetValiCode;

        [SerializeField]
        private UIButton btnUnBinding;

        [SerializeField]
        private UILabel txtGetValiCode;

        [SerializeField]
        private GameObject bindingObj;

        [SerializeField]
        private GameObject unBindingObj;

        /// <summary>
        /// Invoked through Cute.EventExtension.Call after a bind request ends, on both the success
        /// path and the result-code error path; the manager fills it from the caller's
        /// onUpdateCallBack.
        /// </summary>
        public Action monUpdateCallBack;

        /// <summary>
        /// Outer dialog wrapping this panel, assigned by NtPhoneBindingDialogMgr; OnClose closes it
        /// once a bind request reaches the success delegate.
        /// </summary>
        public DialogBase m_rootDialog;

        /// <summary>
        /// Most recent popup created here; CloseLastDialog closes and clears it so repeated clicks
        /// replace the message instead of stacking popups.
        /// </summary>
        private DialogBase m_curErrorDialog;

        /// <summary>
        /// Number captured when bind or unbind is clicked; OnBindingSucess stores this value, not
        /// whatever the input holds by the time the reply arrives.
        /// </summary>
        private string curPhoneNum = "";

        /// <summary>
        /// Kept after the request so OnBindingSucess and ShowRewardDialog can read the rewards the
        /// server returned in AchievedInfo.
        /// </summary>
        private NtPhoneValidBindingTask _curPhoneBindingTask;

        [SerializeField]
        private RewardBase _rewardBase = null;

        void Awake()
        {
            // EventDelegate.Set replaces the button's onClick list rather than appending to it, so
            // each button runs the one handler set here.
            EventDelegate.Set(this.btnBinding.onClick, new EventDelegate.Callback(this.OnBinding));
            EventDelegate.Set(this.btnGetValiCode.onClick, new EventDelegate.Callback(this.OnGetValidCode));
            EventDelegate.Set(this.btnUnBinding.onClick, new EventDelegate.Callback(this.OnUnBinding));
        }


        /// <summary>
        /// Closes the hosting dialog; does nothing when no root dialog was assigned.
        /// </summary>
        private void OnClose()
        {
            if (this.m_rootDialog != null)
            {
                this.m_rootDialog.Close();
            }
        }

        private void OnUnBinding()
        {
            this.curPhoneNum = this.m_NumberInput.value;
            // Only the length is checked here, so any 11-character input passes; shorter or longer
            // input gets a warning and no request is sent.
            if (this.curPhoneNum.Length != 11)
            {
                SystemText st = Data.SystemText;

                // This warning is not stored in m_curErrorDialog, so CloseLastDialog never closes
                // it.
                DialogBase ib1 = UIManager.GetInstance().CreateConfirmationDialog(st.Get("NtBinding_010"), "", null, "");

                int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

                // Placed one step above the base depth from ZenvalorDpethMgr so it draws over the
                // binding dialog.
                ib1.SetPanelDepth(depth1 + 1);

                return;
            }

            string[] parameter2 = new string[1];

            NtPhoneUnBindingTask pBindTask2 = new NtPhoneUnBindingTask();
            
            parameter2[0] = this.m_NumberInput.value;
            
            pBindTask2.SetParameter(parameter2);

            // Runs the unbind request as a coroutine on this component; the first delegate
            // receives the success result and the second the failure result.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(pBindTask2, delegate (Cute.NetworkTask.ResultCode resultCode)
            {
                OnUnBindingSucess(resultCode);
                return;
            }, delegate (Cute.NetworkTask.ResultCode resultCode)
            {
                OnUnBindingFail();
                return;
            }, null, true,false, true, true));
        }

        private void OnUnBindingSucess(Cute.NetworkTask.ResultCode resultCode)
        {            
        }

        void OnUnBindingFail()
        {
        }

        /// <summary>
        /// Empties both inputs and restores their placeholder texts from the system text table.
        /// </summary>
        void Clear()
        {
            m_NumberInput.value = "";
            m_NumberInput.defaultText = Wizard.Data.SystemText.Get("NtBinding_018");
            m_ValicodeInput.value = "";
            m_ValicodeInput.defaultText = Wizard.Data.SystemText.Get("NtBinding_019");
        }
        // Use this for initialization
        void Start()
        {
            // Starts with the binding controls visible and the unbinding controls hidden.
            bindingObj.SetActive(true);
            unBindingObj.SetActive(false);
            this.Clear();
        }

        /// <summary>
        /// Called right after a code is sent. If NtPhoneBindingData still blocks a resend, the
        /// button is disabled and CountDown runs at once and then every second. Otherwise the
        /// button is enabled with its normal label.
        /// </summary>
        void OnProcessCountDown()
        {
            if (!NtPhoneBindingData.GetInstance().isCanResendValidateCode())
            {
                btnGetValiCode.isEnabled = false;
                InvokeRepeating("CountDown", 0, 1f);
            }
            else
            {
                btnGetValiCode.isEnabled = true;
                txtGetValiCode.text = Wizard.Data.SystemText.Get("NtBinding_001");
            }
        }

        /// <summary>
        /// Re-reads the remaining seconds on each tick instead of counting locally, so the label
        /// follows the data held in NtPhoneBindingData. With 3 seconds left, the label shows the
        /// formatted text with "3". A value of 0 still shows the countdown; only the first negative
        /// value re-enables the button, restores the label and stops the repeat.
        /// </summary>
        void CountDown()
        {
            int leftTime = NtPhoneBindingData.GetInstance().LeftValiateCodeSeconds();
            if (leftTime >= 0)
            {
                string[] parameter = new string[1];
                parameter[0] = leftTime.ToString();                
                this.txtGetValiCode.text = Wizard.Data.SystemText.Get("NtBinding_013", parameter);

            }
            else
            {
                this.btnGetValiCode.isEnabled = true;                
                this.txtGetValiCode.text = Wizard.Data.SystemText.Get("NtBinding_001");
                CancelInvoke("CountDown");
            }
        }

        /// <summary>
        /// Returns true only when the input is exactly 11 characters long; both callers read false
        /// as an unusable number, e.g. a 10-digit entry gets the invalid-number popup.
        /// </summary>
        bool isInvalidPhoneNum()
        {
            string curPhoneNum = this.m_NumberInput.value;

            Regex pattern = new Regex("^13\\d{9}$|^14\\d{9}$|^15\\d{9}$|^16\\d{9}$|^17\\d{9}$|^18\\d{9}$|^19\\d{9}$");

            if (curPhoneNum.Length != 11)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Validates before any request. A wrong-length number and an empty code each close the
        /// previous popup and show their own message one step above base depth; only when both
        /// checks pass are the number and code sent.
        /// </summary>
        private void OnBinding()
        {
            this.curPhoneNum = this.m_NumberInput.value;

            if (!isInvalidPhoneNum())
            {
                SystemText st = Data.SystemText;

                CloseLastDialog();

                m_curErrorDialog = UIManager.GetInstance().CreateConfirmationDialog(st.Get("NtBinding_011"), "", null, "");

                m_curErrorDialog.SetTitleLabel(st.Get("NtBinding_020"));

                int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

                m_curErrorDialog.SetPanelDepth( depth1 + 1);

                return;
            }
            else if (this.m_ValicodeInput.value.Length <= 0)
            {
                SystemText st = Data.SystemText;

                CloseLastDialog();

                m_curErrorDialog = UIManager.GetInstance().CreateConfirmationDialog(st.Get("NtBinding_012"), "", null, "");

                m_curErrorDialog.SetTitleLabel(st.Get("NtBinding_020"));

                int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
                m_curErrorDialog.SetPanelDepth(depth1 + 1);

                return;
            }

            string[] parameter2 = new string[2];

            // Stored in the field rather than a local so the success handler can reach its reward
            // list later.
            _curPhoneBindingTask =  new NtPhoneValidBindingTask();

            parameter2[0] = this.m_NumberInput.value;

            parameter2[1] = this.m_ValicodeInput.value;

            _curPhoneBindingTask.SetParameter(parameter2);

            // No failure delegate is passed here; server result-code errors go to the int callback
            // and show the bind error text.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(_curPhoneBindingTask, delegate (Cute.NetworkTask.ResultCode resultCode)
            {
                OnBindingSucess(resultCode);
            }, null, delegate (int resultCode)
            {
                OnBindingResulCodeError(resultCode);
            }, true, false, true, true));
        }

        /// <summary>
        /// Stores the bound number only for a SUCCESS result, but closes the panel, picks the
        /// follow-up popup and fires the update callback for any result that reaches this delegate.
        /// </summary>
        private void OnBindingSucess(Cute.NetworkTask.ResultCode resultCode)
        {
            if (resultCode == Cute.NetworkTask.ResultCode.SUCCESS)
            {
                NtPhoneBindingData.GetInstance().SetBindingPhoneNum(this.curPhoneNum);
            }

            OnClose();

            CloseLastDialog();

            // An empty reward list shows a plain confirmation; any rewards open the reward dialog
            // instead.
            if (_curPhoneBindingTask.AchievedInfo._rewards.Count == 0)
            {
                SystemText st = Data.SystemText;

                m_curErrorDialog = UIManager.GetInstance().CreateConfirmationDialog(st.Get("NtBinding_003"), "", null, "");

                m_curErrorDialog.SetTitleLabel(st.Get("NtBinding_020"));

                int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
                // Two steps above base depth, like the other result popups in this class.
                m_curErrorDialog.SetPanelDepth(depth1 + 2);
            }
            else
            {
                ShowRewardDialog();
            }

            Cute.EventExtension.Call(this.monUpdateCallBack);
        }

        private void OnBindingResulCodeError(int resultCode)
        {
            SystemText st = Data.SystemText;

            CloseLastDialog();

            // The message comes from NtPhoneBindingData for the bind case; the int result code
            // itself is not shown.
            string errorMessage = NtPhoneBindingData.GetInstance().GetBindingErrorMsg(NtPhoneBindingData.BindingType.BindingPhone);

            m_curErrorDialog = UIManager.GetInstance().CreateConfirmationDialog(errorMessage, "", null, "");

            m_curErrorDialog.SetTitleLabel(st.Get("NtBinding_017"));

            int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

            m_curErrorDialog.SetPanelDepth(depth1 + 2);

            Cute.EventExtension.Call(this.monUpdateCallBack);
        }


        /// <summary>
        /// Sends a code request for the typed number after the same 11-character check used when
        /// binding; the error popup here sits two steps above base depth rather than one.
        /// </summary>
        private void OnGetValidCode()
        {
            string curPhoneNum = this.m_NumberInput.value;

            if (!isInvalidPhoneNum())
            {
                SystemText st = Data.SystemText;

                CloseLastDialog();

                m_curErrorDialog = UIManager.GetInstance().CreateConfirmationDialog(st.Get("NtBinding_011"), "", null, "");

                int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

                m_curErrorDialog.SetTitleLabel(st.Get("NtBinding_020"));

                m_curErrorDialog.SetPanelDepth( depth1 + 2);

                return;
            }

            string[] parameter = new string[1];

            NtPhoneValidCodeTask pValidCodeTask = new NtPhoneValidCodeTask();

            parameter[0] = this.m_NumberInput.value;

            pValidCodeTask.SetParameter(parameter);

            // Success goes to OnSendValidateCodeSuccess and server result-code errors to
            // OnSendValidateFail.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(pValidCodeTask, delegate (Cute.NetworkTask.ResultCode resultCode)
            {
                OnSendValidateCodeSuccess(resultCode);
            }, null, delegate (int resultCode)
            {
                OnSendValidateFail(resultCode);
            }, true, false, true, true));            
        }

        private void OnSendValidateCodeSuccess(Cute.NetworkTask.ResultCode resultCode)
        {
            // Any other result reaching this delegate does nothing, leaving the button and any
            // open popup as they were.
            if (resultCode == Cute.NetworkTask.ResultCode.SUCCESS)
            {
                SystemText st = Data.SystemText;

                CloseLastDialog();

                // Recorded before OnProcessCountDown runs, so its resend check reads the new send
                // time.
                NtPhoneBindingData.GetInstance().SetLastValidateCodeTime(DateTime.Now);
                OnProcessCountDown();

                m_curErrorDialog = UIManager.GetInstance().CreateConfirmationDialog(st.Get("NtBinding_014"), "", null, "");

                int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

                m_curErrorDialog.SetTitleLabel(st.Get("NtBinding_020"));

                m_curErrorDialog.SetPanelDepth( depth1 + 2);
            }
        }

        /// <summary>
        /// Closes and forgets the tracked popup; does nothing when none is tracked.
        /// </summary>
        void CloseLastDialog()
        {
            if (null != this.m_curErrorDialog)
            {
                m_curErrorDialog.Close();

                m_curErrorDialog = null;
            }
        }

        /// <summary>
        /// Shows the code-request error text from NtPhoneBindingData; the result code is not used.
        /// </summary>
        void OnSendValidateFail(int resultCode)
        {
            SystemText st = Data.SystemText;

            string errorMessage = NtPhoneBindingData.GetInstance().GetBindingErrorMsg(NtPhoneBindingData.BindingType.ValidateCode);

            CloseLastDialog();

            m_curErrorDialog = UIManager.GetInstance().CreateConfirmationDialog(errorMessage, "", null, "");

            m_curErrorDialog.SetTitleLabel(st.Get("NtBinding_017"));

            int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
            m_curErrorDialog.SetPanelDepth(depth1 + 2);
        }

        /// <summary>
        /// Builds a reward dialog holding a clone of _rewardBase filled from the bind task's
        /// rewards, then updates the player's held goods with the same rewards before EndCreate
        /// finishes the panel.
        /// </summary>
        void ShowRewardDialog()
        {
            SystemText st = Data.SystemText;

            DialogBase dlg = UIManager.GetInstance().CreateDialogClose(false);

            dlg.SetTitleLabel(st.Get("Story_0029"));

            dlg.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);

            dlg.SetSize(DialogBase.Size.M);

            int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

            dlg.SetPanelDepth(depth1 + 2);

            // NGUITools.AddChild instantiates the template under the dialog, so the clone lives
            // and dies with it.
            RewardBase rewardBase = NGUITools.AddChild(dlg.gameObject, this._rewardBase.gameObject).GetComponent<RewardBase>();

            UIPanel panel = rewardBase.gameObject.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.depth = depth1 + 4; // 让弹框在等待UI的上面
            }

            // Adds every returned reward to the panel in the order the server listed them.
            for (int i = 0; i < _curPhoneBindingTask.AchievedInfo._rewards.Count; i++)
            {
                rewardBase.AddReward(_curPhoneBindingTask.AchievedInfo._rewards[i]);
            }

            // 修改玩家身上的奖励物品，否则在打开奖励弹框前，用户胡乱点开一个物品详情，数据就不对了.
            for (int i = 0; i < _curPhoneBindingTask.AchievedInfo._rewards.Count; i++)
            {
                ReceivedReward reward = _curPhoneBindingTask.AchievedInfo._rewards[i];

                // The reward's integer item type is cast to UserGoods.Type for the update.
                PlayerStaticData.UpdateHaveUserGoodsNum((UserGoods.Type)reward.item_type, reward.rewardUserGoodsId, reward.reward_count);
            }

            rewardBase.EndCreate();

        }
    }
}
