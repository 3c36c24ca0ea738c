/*
 * Runs the Korean youth-protection age agreement step of the title flow. Start finishes at once
 * when the text language is not Korean or the stored agreement state is already Agreed. Otherwise
 * it opens the KOR_AUTHORITY web view with a two-button dialog, passing OnClickAgree and Cancel as
 * handlers. Agreeing sends an AcceptAgreementTask of type KorAuthority and finishes only if the
 * stored state reads Agreed after the response. Cancelling sets IsCanceled.
 */
using Cute;
using static Cute.Toolbox;
using UnityEngine;

namespace Wizard.Title
{
    /// <summary>
    /// 韓国青少年保護法に基づく全年齢年齢認証同意処理クラス。
    /// </summary>
    public class KorAuthorityAgreement : ITitleProc
    {
        /// <summary>
        /// 完了フラグ。
        /// </summary>
        public bool IsFinished { get; private set; }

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
        public KorAuthorityAgreement(MonoBehaviour coroutineObj)
        {
            _coroutineObj = coroutineObj;
        }

        /// <summary>
        /// 開始通知。
        /// </summary>
        public void Start()
        {
            // 韓国言語設定かどうかを判定
            if (CustomPreference.GetTextLanguage() != Global.LANG_TYPE.Kor.ToString())
            {
                IsFinished = true;
                return;
            }

            // 未確認の際のみ表示する
            if (PlayerStaticData.KorAuthorityAgreementState == PlayerStaticData.AgreementState.Agreed)
            {
                // 完了扱い
                IsFinished = true;
                return;
            }

            // WebViewを開く
            UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.KOR_AUTHORITY, (dialog) =>
            {
                // ガイドURLが開けない場合はここにメッセージを出すようにしてください。
                SystemText systemText = Data.SystemText;
                // The dialog gets a blue and a gray button, labelled with system texts Title_0022
                // and Title_0023.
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
            task.SetParameter(AcceptAgreementTask.Type.KorAuthority);
            // Connect is given only a result callback. If the response leaves the stored state
            // anything other than Agreed, neither flag changes and the step stays open.
            _coroutineObj.StartCoroutine(Toolbox.NetworkManager.Connect(
                task,
                (result) =>
                {
                    // 同意出来ている場合は完了にする
                    if (PlayerStaticData.KorAuthorityAgreementState == PlayerStaticData.AgreementState.Agreed)
                    {
                        // 完了
                        IsFinished = true;
                    }
                }));
        }

        /// <summary>
        /// 「Cancel」押下時の処理
        /// </summary>
        private void Cancel()
        {
            // 同意出来ていなければキャンセル扱い（確認ダイアログは後で出す）
            IsCanceled = true;
        }
    }
}
