/*
 * Runs a polling loop for a server login queue. CheckLoginQueueProc calls RequestTask on each
 * round, which sends either a first queue request or a poll carrying the stored token. The loop
 * then waits until a network callback sets IsTaskEnd and any pause clears, and pauses five seconds
 * before the next round. The success callback turns the server's ret code into a queue state and
 * fires OnReceiveWait or OnReceiveEnter; a failure or a malformed URL ends the queue as entered.
 * IsEnded stops the loop and IsFinished or IsCanceled records how it ended. Init must run first to
 * reset the state and the default actions.
 */
using System;
using System.Collections;
using Wizard;
using Cute;
using UnityEngine;

namespace Zenvalor
{
    public class LoginQueueManager
    {
        public LoginQueueResult m_QueueResult;
        public int m_Pos;
        public int m_WaitTime;
        public bool IsEnded;
        public bool IsPause;
        public bool IsFinished;
        public bool IsCanceled;
        public bool IsShowNetLogo = true;
        public Action OnReceiveWait;
        public Action OnReceiveEnter;
        public Action OnReceiveError;
        /// <summary>
        /// IsTaskEnd is the handshake between the loop and a request: the loop clears it before
        /// each request, and both callbacks and the early exits set it again.
        /// </summary>
        bool IsTaskEnd;
        // The queue being waited in, for the queue's popups.
        public static LoginQueueManager Current { get; private set; }
        /// <summary>
        /// Resets every flag and restores the default actions. -1 in m_Pos and m_WaitTime means no
        /// known position or wait time.
        /// </summary>
        public void Init()
        {
            Current = this;
            IsEnded = false;
            IsPause = false;
            IsFinished = false;
            IsCanceled = false;
            IsShowNetLogo = true;
            m_Pos = -1;
            m_WaitTime = -1;
            m_QueueResult = LoginQueueResult.None;
            OnReceiveWait = OpenWaitingPopup;
            OnReceiveEnter = EnterServer;
            OnReceiveError = null;
        }

        public void RequestTask()
        {
            // None sends the first request. Wating polls with the token from the last response.
            // Any other state, in practice Enter, ends the loop without a network call.
            if (m_QueueResult == LoginQueueResult.None)
            {
                RequestQueueData();
            }
            else if (m_QueueResult == LoginQueueResult.Wating)
            {
                PollingQueueData();
            }
            else
            {
                IsEnded = true;
                IsTaskEnd = true;
                IsPause = false;
            }
        }

        /// <summary>
        /// 通过API获取队列数据
        /// </summary>
        public void RequestQueueData()
        {
            var task = new LoginQueueTask();
            task.SkipAllNetworkChecks();

            // 如果发生错误，就不排队了。
            if (!System.Uri.IsWellFormedUriString(task.Url, UriKind.Absolute))
            {
                IsTaskEnd = true;
                EnterServer();
                return;
            }

            // Only this first request passes IsShowNetLogo, which Init sets to true; both
            // callbacks clear it, and polls always pass false.
            UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, OnNetworkSuccess, OnNetworkFailure, null, isResourceDownload: false, isFrashErrorWindow: false, isLockNetworkState: IsShowNetLogo));
        }

        /// <summary>
        /// 通过API提交数据并获取队列数据
        /// </summary>
        public void PollingQueueData()
        {
            var task = new LoginQueueTask();
            task.SkipAllNetworkChecks();
            // Sends back the token and seg_id that Data.LoginQueue kept from the previous
            // response.
            task.SetParameter(Data.LoginQueue.token, Data.LoginQueue.seg_id);

            // 如果发生错误，就不排队了。
            if (!System.Uri.IsWellFormedUriString(task.Url, UriKind.Absolute))
            {
                IsTaskEnd = true;
                EnterServer();
                return;
            }

            UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, OnNetworkSuccess, OnNetworkFailure, null, isResourceDownload: false, isFrashErrorWindow: false, isLockNetworkState: false));
        }

        public void OnNetworkSuccess(NetworkTask.ResultCode result)
        {
            // 如果排队已结束，则不要执行此处理。
            if (IsEnded)
            {
                IsTaskEnd = true;
                return;
            }

            IsShowNetLogo = false;
            // Clearing IsPause lets the loop's WaitWhile(IsPause) go on once this response has
            // been handled.
            IsPause = false;
            switch (Data.LoginQueue.ret)
            {
                // 排队等待中
                case 1:
                    m_QueueResult = LoginQueueResult.Wating;
                    m_Pos = Data.LoginQueue.pos;
                    m_WaitTime = Data.LoginQueue.wait_time;
                    OnReceiveWait.Call();
                    break;

                // 接受参数错误，ret:-2的情况；
                case -2:
                    // m_QueueResult is left as it is. The next round therefore polls again if the
                    // state was Wating, or sends a fresh request if it was None.
                    m_Pos = -1;
                    m_WaitTime = -1;
                    OnReceiveWait.Call();
                    break;

                // 可以进入
                case -1:
                case 0:
                    m_QueueResult = LoginQueueResult.Enter;
                    IsEnded = true;
                    OnReceiveEnter.Call();
                    break;

                // 呼叫结束
                case -3:
                    // Returning to None makes the next round send a new request without a token
                    // instead of a poll.
                    m_QueueResult = LoginQueueResult.None;
                    m_Pos = -1;
                    m_WaitTime = -1;
                    OnReceiveWait.Call();
                    break;

                // An unknown ret code changes no state, so the next round repeats the same request
                // after the delay.
                default:
                    break;

            }
            IsTaskEnd = true;
        }

        public void OnNetworkFailure(NetworkTask.ResultCode result)
        {
            // 如果排队已结束，则不要执行此处理。
            if (IsEnded)
            {
                IsTaskEnd = true;
                return;
            }

            IsShowNetLogo = false;
            IsPause = false;
            // 如果发生错误，就不排队了
            m_QueueResult = LoginQueueResult.Enter;
            IsEnded = true;
            OnReceiveEnter.Call();
            IsTaskEnd = true;
        }

        /// <summary>
        /// Coroutine that the caller starts. It returns once IsEnded is set, by a callback,
        /// EnterServer or CancelQueue. If CancelQueue runs while a request is in flight, the
        /// callback's IsEnded check only sets IsTaskEnd, which lets the loop exit.
        /// </summary>
        public IEnumerator CheckLoginQueueProc()
        {
            while (!IsEnded)
            {
                IsTaskEnd = false;
                RequestTask();
                yield return new WaitWhile(() => !IsTaskEnd);
                // This class only ever clears IsPause. Code outside that sets it holds the loop
                // after a response until it is cleared again.
                yield return new WaitWhile(() => IsPause);
                if (!IsEnded)
                    yield return new WaitForSeconds(5f);
            }
        }

        /// <summary>
        /// Requires the current scene's UI to be a TitleUI, because the as-cast yields null for any
        /// other UI.
        /// </summary>
        public void OpenWaitingPopup()
        {
            (UIManager.GetInstance().GetUiBaseOfCurrentScene() as TitleUI).CreateLoginQueuePop();
        }

        public void OpenEnterPopup()
        {
            (UIManager.GetInstance().GetUiBaseOfCurrentScene() as TitleUI).CreateLoginQueueEnterPop();
        }

        public void OpenCancelPopup()
        {
            (UIManager.GetInstance().GetUiBaseOfCurrentScene() as TitleUI).CreateLoginQueueCancelPop();
        }

        /// <summary>
        /// 开启WebView的弹框
        /// </summary>
        /// <param name="url"></param>
        /// <param name="title"></param>
        public void OpenWebviewPopup(string url, string title)
        {
            // While the web view is open the actions are swapped: a wait shows no popup, and an
            // entry closes the web view and opens the enter popup. Closing the web view with both
            // OnReceiveError and OnReceiveEnter still set means no entry happened, so the defaults
            // are restored and the waiting popup reopens.
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url, title, null, () =>
            {
                if (OnReceiveError != null && OnReceiveEnter != null)
                {
                    OnReceiveError();
                    OpenWaitingPopup();
                }
            });
            OnReceiveWait = null;
            OnReceiveEnter = () =>
            {
                // Clearing OnReceiveEnter first makes this run only once. It also makes the web
                // view's close handler skip its restore, because that handler checks
                // OnReceiveEnter.
                if (OnReceiveEnter != null)
                {
                    // 关闭WebView弹框，改为打开进入弹框。
                    OnReceiveEnter = null;
                    UIManager.GetInstance().WebViewHelper.CloseWebViewDialog(false);
                    OpenEnterPopup();
                }

            };
            // Restores the popup defaults, with OpenEnterPopup instead of EnterServer. The action
            // clears itself, so the restore happens at most once.
            OnReceiveError = () =>
            {
                OnReceiveWait = OpenWaitingPopup;
                OnReceiveEnter = OpenEnterPopup;
                OnReceiveError = null;
            };
        }



        /// <summary>
        /// 排队完成，进入服务器。
        /// </summary>
        public void EnterServer()
        {
            // Setting IsEnded stops CheckLoginQueueProc and IsFinished marks a successful entry.
            // Init installs this method as the default OnReceiveEnter.
            IsPause = false;
            IsEnded = true;
            IsFinished = true;
        }


        /// <summary>
        /// 取消排队。
        /// </summary>
        public void CancelQueue()
        {
            // Ends the loop in the same way as EnterServer but marks IsCanceled instead of
            // IsFinished.
            IsPause = false;
            IsEnded = true;
            IsCanceled = true;
        }
    }
}
