/*
 * Shows the terms of service in a web view and, when the user agrees, sends an AcceptAgreementTask
 * of type TOS. Completion is derived rather than stored: IsFinished is true exactly when the
 * stored terms agreement state is Agreed, so it can already be true before Start. Pressing cancel
 * only sets IsCanceled.
 */
using Cute;
using static Cute.Toolbox;
using UnityEngine;

namespace Wizard.Title
{
    /// <summary>
    /// 利用規約への同意を処理するクラスです。
    /// </summary>
    public class TOSAgreement : ITitleProc
    {
        /// <summary>
        /// 完了フラグ。
        /// </summary>
        public bool IsFinished { get { return PlayerStaticData._tosAgreementState == PlayerStaticData.AgreementState.Agreed; } }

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
        public TOSAgreement(MonoBehaviour coroutineObj)
        {
            _coroutineObj = coroutineObj;
        }

        /// <summary>
        /// 開始通知。
        /// </summary>
        public void Start()
        {
            // The web view opens on every Start call; the stored state is not checked first.
            UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.TOS, (dialog) =>
            {
                // 利用規約のURLが開けない場合はここにメッセージを出すようにしてください。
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
            // 利用規約を確認した事をサーバーに送信する
            var task = new AcceptAgreementTask();
            task.SetParameter(AcceptAgreementTask.Type.TOS);
            // The request is sent without callbacks. A response that does not change the stored
            // state therefore leaves IsFinished false.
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
