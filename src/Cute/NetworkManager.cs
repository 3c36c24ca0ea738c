using System;
using System.Collections;
using LitJson;
using UnityEngine;
using Cute.Network;

namespace Cute
{
    /// <summary>
    /// Sends the tasks to the servers. Connect is a coroutine: it posts the task's parameters with
    /// the client's certification, waits for the answer, lets the task parse it and calls the
    /// callback its outcome calls for. Failures open the error dialogs of NetworkUI unless the
    /// caller or the task turns them off; a failure with its dialog shown waits for the dialog's
    /// retry (Retry) instead of calling the failure callback.
    /// </summary>
    public partial class NetworkManager : MonoBehaviour
    {
        /// <summary>Seconds a request may take before it counts as timed out.</summary>
        public float _timeOutSeconds = 30f;

        /// <summary>How long retryAllErrorFor1Min goes on retrying, and the wait between tries.</summary>
        public float _retryAllErrorSeconds = 60f;
        public float _retryIntervalSeconds = 1f;

        /// <summary>Dialogs and loading of the game; without one, failures go to the callbacks alone.</summary>
        public INetworkUI NetworkUI { get; set; }

        public Certification _certification = new Certification();

        /// <summary>A connection is running.</summary>
        public bool isConnect { get; private set; }

        /// <summary>The last connection failed with an HTTP error, or timed out.</summary>
        public bool isError { get; private set; }
        public bool isTimeOut { get; private set; }

        /// <summary>Everything a connection was started with, so that Retry can send it again.</summary>
        private class ConnectRequest
        {
            public NetworkTask Task;
            public Action<NetworkTask.ResultCode> OnSuccess;
            public Action<NetworkTask.ResultCode> OnFailed;
            public Action<int> OnErrorCode;
            public bool IsLockNetworkState;
            public bool IsResourceDownload;
            public bool IsFrashErrorWindow;
            public bool ContentValidation;
            public bool RetryAllErrorFor1Min;
        }

        private ConnectRequest _lastRequest;

        // Each connection takes a number; StopConnectCoroutine moves it on, which ends the running one.
        private int _connectSerial;

        /// <summary>Reads the device's certification from the save data.</summary>
        public void Certification()
        {
            _certification.Initialize();
        }

        /// <summary>
        /// Sends the task and handles its answer.
        /// isLockNetworkState: shows the loading of NetworkUI while the request runs.
        /// isResourceDownload: the request fetches resources, so no time-out applies to it.
        /// isFrashErrorWindow: failures open the error dialogs.
        /// contentValidation: the answer must carry a success result code; without it, any answer
        /// goes to onSuccess, as Success or Error by its result code.
        /// retryAllErrorFor1Min: HTTP errors and time-outs are retried for a minute first.
        /// </summary>
        public IEnumerator Connect(NetworkTask task, Action<NetworkTask.ResultCode> onSuccess = null, Action<NetworkTask.ResultCode> onFailed = null, Action<int> cuteErrFunc = null, bool isLockNetworkState = true, bool isResourceDownload = false, bool isFrashErrorWindow = true, bool contentValidation = true, bool retryAllErrorFor1Min = false)
        {
            ConnectRequest request = new ConnectRequest();
            request.Task = task;
            request.OnSuccess = onSuccess;
            request.OnFailed = onFailed;
            request.OnErrorCode = cuteErrFunc;
            request.IsLockNetworkState = isLockNetworkState;
            request.IsResourceDownload = isResourceDownload;
            request.IsFrashErrorWindow = isFrashErrorWindow;
            request.ContentValidation = contentValidation;
            request.RetryAllErrorFor1Min = retryAllErrorFor1Min;
            return Run(request);
        }

        /// <summary>Sends the last request again (the retry button of the error dialogs).</summary>
        public IEnumerator Retry()
        {
            if (_lastRequest == null)
            {
                yield break;
            }
            yield return Run(_lastRequest);
        }

        /// <summary>Ends the running connection: none of its callbacks will run.</summary>
        public void StopConnectCoroutine()
        {
            _connectSerial++;
            if (isConnect)
            {
                isConnect = false;
                if (_lastRequest != null && _lastRequest.IsLockNetworkState && NetworkUI != null)
                {
                    NetworkUI.StopLoading();
                }
            }
        }

        /// <summary>Answer of the error dialogs' title button.</summary>
        public void ReturnToTitle()
        {
            if (NetworkUI != null)
            {
                NetworkUI.SoftwareRest();
            }
        }

        /// <summary>Answer of the error dialogs' home button.</summary>
        public void GoToMypage()
        {
            if (NetworkUI != null)
            {
                NetworkUI.GoToMypage();
            }
        }

        /// <summary>Opens the page where the new version of the app is had.</summary>
        public void GoToStore()
        {
            Application.OpenURL(CustomPreference.GetInformationUrl());
        }

        private IEnumerator Run(ConnectRequest request)
        {
            NetworkTask task = request.Task;
            // a request made while another runs does not end it: only StopConnectCoroutine does
            int serial = _connectSerial;
            _lastRequest = request;
            isConnect = true;
            isError = false;
            isTimeOut = false;
            task.CallbackOnSuccess = request.OnSuccess;
            task.CallbackOnFailure = request.OnFailed;

            if (request.IsLockNetworkState && NetworkUI != null)
            {
                NetworkUI.StartLoading(false);
            }

            IEnumerator webRequest = null;
            SendWebRequest(request, serial, ref webRequest);
            if (webRequest != null)
            {
                yield return webRequest;
                yield break;
            }

            float firstTry = Time.realtimeSinceStartup;
            HttpConnection.Response response;
            while (true)
            {
                float timeOut = request.IsResourceDownload ? 0f : _timeOutSeconds;
                System.Threading.Tasks.Task<HttpConnection.Response> sending = HttpConnection.Send(task, timeOut);
                // the answer is taken in a later frame, as the engine's web requests give it, even when it came at once
                do
                {
                    yield return null;
                    if (serial != _connectSerial)
                    {
                        yield break;
                    }
                }
                while (!sending.IsCompleted);
                response = sending.Result;
                if (response.Status == HttpConnection.Status.Ok || !request.RetryAllErrorFor1Min
                    || Time.realtimeSinceStartup - firstTry >= _retryAllErrorSeconds)
                {
                    break;
                }
                float retryAt = Time.realtimeSinceStartup + _retryIntervalSeconds;
                while (Time.realtimeSinceStartup < retryAt)
                {
                    yield return null;
                    if (serial != _connectSerial)
                    {
                        yield break;
                    }
                }
            }

            isConnect = false;
            if (request.IsLockNetworkState && NetworkUI != null)
            {
                NetworkUI.StopLoading();
            }

            if (response.Status == HttpConnection.Status.TimeOut)
            {
                isTimeOut = true;
                Debug.LogWarning("Time-out: " + task.Url);
                Fail(request, NetworkTask.ResultCode.TimeOut, !task.IsSkipTimeOutPopup);
                yield break;
            }

            JsonData json = null;
            if (response.Status == HttpConnection.Status.Ok)
            {
                json = ReadAnswer(response.Text);
            }
            if (response.Status != HttpConnection.Status.Ok || (json == null && request.ContentValidation))
            {
                isError = true;
                Debug.LogWarning("HTTP error " + response.HttpStatus + ": " + task.Url + " " + response.Error);
                Fail(request, NetworkTask.ResultCode.Error, !task.IsSkipHttpStatusErrorPopup);
                yield break;
            }

            task.ResponseData = json;
            int code;
            try
            {
                code = task.RunParse();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                isError = true;
                Fail(request, NetworkTask.ResultCode.Error, !task.IsSkipHttpStatusErrorPopup);
                yield break;
            }

            bool isOk = code == (int)CuteNetworkDefine.ApiResultCode.OK;
            if (!request.ContentValidation)
            {
                request.OnSuccess.Call(isOk ? NetworkTask.ResultCode.Success : NetworkTask.ResultCode.Error);
                yield break;
            }
            if (isOk)
            {
                request.OnSuccess.Call(NetworkTask.ResultCode.Success);
                yield break;
            }

            Debug.LogWarning("Result code " + code + ": " + task.Url);
            if (request.IsFrashErrorWindow && !task.IsSkipResultCodePopup(code) && NetworkUI != null)
            {
                OpenResultCodeErrorPopUp(code, json);
            }
            request.OnErrorCode.Call(code);
        }

        /// <summary>
        /// Tasks that read the raw answer themselves (CallbackOnUnityWebRequestDone) are sent as an
        /// engine web request instead; routine is left null for the others.
        /// </summary>
        partial void SendWebRequest(ConnectRequest request, int serial, ref IEnumerator routine);

        /// <summary>
        /// An HTTP error or time-out: its dialog (with the retry button) when one is to be shown,
        /// else the failure callback.
        /// </summary>
        private void Fail(ConnectRequest request, NetworkTask.ResultCode result, bool taskAllowsPopUp)
        {
            if (request.IsFrashErrorWindow && taskAllowsPopUp && NetworkUI != null)
            {
                if (request.RetryAllErrorFor1Min)
                {
                    NetworkUI.OpenRetryFailErrorPopup();
                }
                else if (result == NetworkTask.ResultCode.TimeOut)
                {
                    NetworkUI.OpenTimeOutErrorPopUp();
                }
                else
                {
                    NetworkUI.OpenHttpStatusErrorPopUp();
                }
                return;
            }
            request.OnFailed.Call(result);
        }

        /// <summary>
        /// Reads an answer: a JSON object with data_headers. The headers' session id and server
        /// time are taken at once, whatever the task does with the rest.
        /// </summary>
        private static JsonData ReadAnswer(string text)
        {
            JsonData json;
            try
            {
                json = JsonMapper.ToObject(text);
            }
            catch (Exception)
            {
                return null;
            }
            if (json == null || !json.IsObject || !json.Keys.Contains("data_headers") || !json["data_headers"].IsObject)
            {
                return null;
            }
            JsonData headers = json["data_headers"];
            if (headers.Keys.Contains("sid") && headers["sid"].IsString)
            {
                Cute.Certification.SessionId = (string)headers["sid"];
            }
            if (headers.Keys.Contains("servertime"))
            {
                JsonData time = headers["servertime"];
                if (time.IsInt)
                {
                    TimeUtil.SetServerTime((int)time);
                }
                else if (time.IsLong)
                {
                    TimeUtil.SetServerTime((long)time);
                }
            }
            if (!json.Keys.Contains("data"))
            {
                json["data"] = new JsonData();
                json["data"].SetJsonType(JsonType.Object);
            }
            return json;
        }

        /// <summary>The dialog of a result code the task did not ask to handle alone.</summary>
        private void OpenResultCodeErrorPopUp(int code, JsonData json)
        {
            JsonData data = json["data"];
            switch (code)
            {
                case (int)CuteNetworkDefine.ApiResultCode.SESSION_ERROR:
                    NetworkUI.OpenSessionErrorPopUp();
                    break;
                case (int)CuteNetworkDefine.ApiResultCode.APP_VERSION_UP:
                    NetworkUI.OpenGotoStoreErrorPopup();
                    break;
                case (int)CuteNetworkDefine.ApiResultCode.RESOURCE_VERSION_UP:
                    NetworkUI.OpenResourceVersionUpPopUp();
                    break;
                case (int)CuteNetworkDefine.ApiResultCode.ALL_MAINTENANCE:
                    NetworkUI.OpenAllMaintenancePopUp(code, DataText(data, "maintenance_end_time"));
                    break;
                case (int)CuteNetworkDefine.ApiResultCode.EACH_FUNCTION_MAINTENANCE:
                    NetworkUI.OpenEachFunctionMaintenancePopUp(code);
                    break;
                case (int)CuteNetworkDefine.ApiResultCode.ACCOUNT_BLOCK:
                    NetworkUI.OpenAccountBlockErrorPopUp(code, DataText(data, "message"));
                    break;
                case (int)CuteNetworkDefine.ApiResultCode.OVERSEAS_IP_BLOCK:
                    NetworkUI.OpenOverseasIpBlockErrorPopUp();
                    break;
                case (int)CuteNetworkDefine.ApiResultCode.CHANGE_BANSHU_SESSION:
                    NetworkUI.OpenChangeBanshuSessionErrorPopUp();
                    break;
                default:
                    if (NetworkUI.isCloseDialogGroupError(code))
                    {
                        NetworkUI.OpenCloseOnlyErrorPopUp(code);
                    }
                    else if (NetworkUtil.IsSystemError(code))
                    {
                        NetworkUI.OpenStrictServerErrorPopUp(code);
                    }
                    else
                    {
                        NetworkUI.OpenOtherServerErrorPopUp(code);
                    }
                    break;
            }
        }

        private static string DataText(JsonData data, string key)
        {
            if (data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null)
            {
                return data[key].ToString();
            }
            return "";
        }
    }
}
