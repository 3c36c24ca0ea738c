/*
 * Shows the privacy policy in a web view with a two-button dialog and, on agree, sends an
 * AcceptAgreementTask of type PrivacyPolicy. IsFinished is never set by this class: it reads the
 * stored privacy-policy agreement state and is true whenever that state is Agreed, even before
 * Start runs. Cancel sets IsCanceled.
 */
using Cute;
using static Cute.Toolbox;
using UnityEngine;

namespace Wizard.Title
{
    /// <summary>
    /// 個人情報保護方針への同意を処理するクラスです。
    /// </summary>
    public class PrivacyPolicyAgreement : ITitleProc
    {
        /// <summary>
        /// 完了フラグ。
        /// </summary>
        public bool IsFinished { get { return PlayerStaticData._privacyPolicyAgreementState == PlayerStaticData.AgreementState.Agreed; } }

        /// <summary>
        /// 中断フラグ。
        /// </summary>
        public bool IsCanceled { get; private set; }

        /// <summary>
        /// コルーチン呼び出し用コンポーネント。
        /// </summary>
        private readonly MonoBehaviour _coroutineObj;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="coroutineObj"></param>
        public PrivacyPolicyAgreement(MonoBehaviour coroutineObj)
        {
            _coroutineObj = coroutineObj;
        }

        /// <summary>
        /// 開始通知。
        /// </summary>
        public void Start()
        {
            // Start has no early exit; it opens the web view every time it is called, whatever the
            // stored state.
            UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.PRIVACY_POLICY, (dialog) =>
            {
                // 個人情報保護方針のURLが開けない場合はここにメッセージを出すようにしてください。
                SystemText systemText = Data.SystemText;
                dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
                dialog.SetButtonText(systemText.Get("Title_0022"), systemText.Get("Title_0023"), null, null);
            }, null, OnClickAgree, Cancel);
        }

        /// <summary>
        /// 「OK」押下時の処理
        /// </summary>
        private void OnClickAgree()
        {
            // 個人情報保護方針を確認した事をサーバーに送信する
            var task = new AcceptAgreementTask();
            task.SetParameter(AcceptAgreementTask.Type.PrivacyPolicy);
            // No callback is given, so nothing here reacts to the response. Completion shows up
            // only through the stored state that IsFinished reads.
            _coroutineObj.StartCoroutine(Toolbox.NetworkManager.Connect(task));
        }

        /// <summary>
        /// 「Cancel」押下時の処理
        /// </summary>
        private void Cancel()
        {
            IsCanceled = true;
        }
    }
}
