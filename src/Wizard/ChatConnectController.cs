/*
 * Runs chat requests and the polling timer. Init stores a polling callback and an error callback
 * and starts the timer. Update adds frame time and calls the polling callback once the interval is
 * reached, unless the network is busy or an error dialog is open. StartConnectCommon sends a task
 * either as a silent polling request or as a normal request with a center loading indicator, and
 * delivers success only while the static _isOpenChat flag is set. A result error stops polling,
 * and an interval of 0, set by StopPolling or by a server reply, disables it.
 */
using System;
using Cute;
using static Cute.Toolbox;
using UnityEngine;
using Wizard.ErrorDialog;

namespace Wizard
{
	/// <summary>
	/// 通信周りを管理するコントローラー
	/// </summary>
	public class ChatConnectController : MonoBehaviour
	{
		/// <summary> 指定の間隔 </summary>
		public const int DEFAULT_POLLING_TIME = 3;

		/// <summary> リクエスト送信無効なポーリング時間 </summary>
		private const int INVALID_POLLING_TIME = 0;

        /// <summary> ポーリングを一時停止しているかどうか </summary>
		private bool _isPausePolling;

		/// <summary> ポーリング通信中かどうか </summary>
		private bool _isConnectPolling;

		/// <summary> ポーリングを行うまでにカウント </summary>
		private float _pollingIntervalCount;

		/// <summary> ポーリング通信で表示したローディングを表示しているかどうか </summary>
		private bool _isActiveCenterLoading;

		/// <summary> チャットを開いている状態にしたい場合はtrueに </summary>
		private static bool _isOpenChat;

		/// <summary> 指定の間隔で行われる、実行メソッド</summary>
		private Action _eventOnPolling = null;

		/// <summary> ポーリング間隔 </summary>
		/// <remarks> チャットが最初に取得したデータから取得し、表示中は履歴ページを見ると変化する </remarks>
		public int PollingInterval { get; private set; } = DEFAULT_POLLING_TIME;

        /// <summary>
        /// Called after a result error, whether or not the request was a poll, once polling has
        /// been stopped.
        /// </summary>
        private Action _onConnectResultError;

		public void Init(Action eventOnPolling, Action onConnectResultError)
		{
			// The flag is static, so every instance shares it. Close and OnDestroy clear it.
			_isOpenChat = true;

			_eventOnPolling = eventOnPolling;

		    _onConnectResultError = onConnectResultError;

			UpdatePollingInterval(DEFAULT_POLLING_TIME);
											
			// Updateによる通信を開始
			ResetPolling();
		}

		public void Close()
		{
			// ポーリング通信中の場合は、中央ローディングを表示する
			if (_isConnectPolling)
			{
				// If a polling request is still in flight, a non-forced loading indicator is
				// shown. The polling success or failure handler hides it when the reply arrives.
				SetActiveCenterLoading(true, false);
			}

			StopPolling();

			_isOpenChat = false;
		}


		/// <summary>
	    /// ポーリングを停止する
	    /// </summary>
		public void StopPolling()
		{
			// An interval of 0 equals INVALID_POLLING_TIME, which UpdatePolling treats as
			// disabled. ResetPolling does not restore it; only a later UpdatePollingInterval with
			// a non-zero value turns polling back on.
			PollingInterval 		= INVALID_POLLING_TIME;
			_pollingIntervalCount 	= 0;
		}

		/// <summary>
		/// ポーリングに必要な値を初期状態にする
		/// </summary>
		public void ResetPolling()
		{
			// Clears the pause as well as the count, so this also undoes PausePolling.
			ResumePolling();
			_pollingIntervalCount = 0;
		}

		/// <summary>
		/// ポーリングしない状態にする
		/// </summary>
		public void PausePolling()
		{
			_isPausePolling = true;
		}

		/// <summary>
		/// ポーリングしても良い状態にする
		/// </summary>
		public void ResumePolling()
		{
			_isPausePolling = false;
		}

		/// <summary>
		/// ポーリング間隔を更新する
		/// </summary>
		public void UpdatePollingInterval(int intervalTime)
		{
			// The value comes from the server's WaitInterval in each reply, so a reply of 0
			// disables polling the same way StopPolling does.
			PollingInterval  = intervalTime;
		}

		private void OnDestroy()
		{
			// Clears the shared flag even if Close was never called, so pending success callbacks
			// are dropped.
			_isOpenChat = false;
		}

		private void Update()
		{
			UpdatePolling();
		}
		
        private void UpdatePolling()
        {
            // ポーリング無効時に処理しない
            if (PollingInterval == INVALID_POLLING_TIME || _isPausePolling)
            {
                return;
            }
            
            // Example: with an interval of 3 and frames of about 0.016 seconds, the polling event
            // fires after about 188 frames.
            _pollingIntervalCount += UnityEngine.Time.deltaTime;

			// 指定の秒数間隔以上であれば、ポーリングを開始する
			if (PollingInterval <= _pollingIntervalCount)
			{
                // 通信中、またはネットワークのエラーダイアログ表示中は、ポーリングを行わずカウントをリセットする
                if (Toolbox.NetworkManager.isConnect
                    || NetworkUI.GetInstance().IsOpenErrorDialog())
                {
					// Instead of polling while another request runs or an error dialog is up, the
					// count restarts and waits a full interval again.
					ResetPolling();
                }
                else
                {
                    // ポーリングのみ呼ぶ
					_eventOnPolling.Call();
                }
			}
        }
		
	    /// <summary>
	    /// チャットの通信を開始する
	    /// </summary>
		/// <param name="task">実行するチャットの通信</param>
		/// <param name="callbackOnSuccess">成功時に呼ぶメソッド</param>
		/// <param name="isPolling">ポーリングを行うかどうか</param>
	    public void StartConnectCommon(NetworkTask task, Action<NetworkTask.ResultCode> callbackOnSuccess, bool isPolling = false)
	    {
            Action<NetworkTask.ResultCode> onConnectFailureError;
            Action<int> onConnectResultError;

            // ポーリング通信かどうか
            if (isPolling)
            {
                // ポーリング通信に必要なパラメータを設定
                task.SkipCuteTimeOutPopup();
                task.SkipCuteHttpStatusErrorPopup();
                task.SkipAllCuteResultCodeCheckErrorPopup();

                // Marks a poll as in flight, which Close checks. The polling handlers only reset
                // the timer on failure, and stop it after showing their own dialog on a result
                // error.
                _isConnectPolling = true;

                onConnectFailureError = OnConnectFailureErrorPolling;
                onConnectResultError = OnConnectResultErrorPolling;
            }
            else
            {
                SetActiveCenterLoading(true);

                onConnectFailureError = OnConnectFailureError;
                onConnectResultError = OnConnectResultError;
            }

            // The coroutine runs on the UIManager instance rather than on this component, so
            // destroying the chat does not stop it. The _isOpenChat check below then drops the
            // success callback.
            var parent = UIManager.GetInstance();
            parent.StartCoroutine(Toolbox.NetworkManager.Connect(
                                                        task,
                                                        code =>
                                                        {
                                                            // ポーリング通信だった場合は、通信中の状態を解除する
                                                            if (isPolling)
                                                            {
                                                                // The loading indicator is hidden either way:
                                                                // non-forced for polls, matching Close, and forced
                                                                // for normal requests.
                                                                _isConnectPolling = false;
                                                                SetActiveCenterLoading(false, false);
                                                            }
                                                            else
                                                            {
                                                                // ローディングダイアログを非表示にする
                                                                SetActiveCenterLoading(false);
                                                            }

                                                            if (_isOpenChat)
                                                            {
                                                                callbackOnSuccess.Call(code);
                                                            }
                                                        },
                                                        onConnectFailureError,
                                                        onConnectResultError,
                                                        true,
                                                        false,
                                                        !isPolling,     // ポーリング向けの通信ならば、通信中の表示はさせない
                                                        true
                                                            ));
        }

        /// <summary>
        /// ポーリング中に通信に失敗した際に呼ばれる
        /// </summary>
        private void OnConnectFailureErrorPolling(NetworkTask.ResultCode code)
        {
            // A failed poll only restarts the timer, so the next poll is a retry after one full
            // interval.
            _isConnectPolling = false;
            SetActiveCenterLoading(false, false);
		    ResetPolling();
        }

        /// <summary>
        /// ポーリング中に通信は成功したが、結果処理でエラーになった際に呼ばれるメソッド
        /// </summary>
        private void OnConnectResultErrorPolling(int error)
        {
            if (_isOpenChat)
            {
                // The error dialog appears only while the chat is open, but polling is stopped and
                // the owner is notified either way.
                ErrorDialog.Dialog.Create(error);
            }
            _isConnectPolling = false;
            SetActiveCenterLoading(false, false);
		    StopPolling();
            
            _onConnectResultError.Call();
		}
        
        /// <summary>
        /// 通信に失敗した際に呼ばれる
        /// </summary>
        private void OnConnectFailureError(NetworkTask.ResultCode code)
        {
            // タイムアウト等の失敗ダイアログはそのままで、ローディングを止める
            SetActiveCenterLoading(false);
        }

        /// <summary>
        /// 通信は成功したが、結果処理でエラーになった際に呼ばれるメソッド
        /// </summary>
        private void OnConnectResultError(int error)
        {
            // ローディングを止める
            SetActiveCenterLoading(false);
		    // A result error on a normal request also stops polling, as in the polling case.
		    StopPolling();

            _onConnectResultError.Call();
		}

        /// <summary>
        /// ローディング表示
        /// </summary>
        private void SetActiveCenterLoading(bool isActive, bool force = true)
        {
            // The flag keeps create and close calls paired: asking for the state already in place
            // does nothing.
            if (_isActiveCenterLoading == isActive)
            {
                return;
            }

            _isActiveCenterLoading = isActive;

            if (isActive)
            {
                UIManager.GetInstance().createInSceneCenterLoading(false, false, force, null);
            }
            else
            {
                // ローディングダイアログを非表示にする
                UIManager.GetInstance().closeInSceneCenterLoading(force, false);
            }
        }
	}
}
