/*
 * Runs a network task as a UnityWebRequest coroutine, but only when the task has a completion
 * callback. GET tasks call the URL directly; other tasks POST their params as JSON. Every request
 * carries the certification headers, waits frame by frame, and is dropped once the manager's
 * connect serial no longer matches the one it started with. On completion the connecting flag and
 * loading UI are cleared. A failure goes to Fail; a success hands the finished request to the
 * task's callback.
 */
using System.Collections;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using Cute.Network;

namespace Cute
{
    public partial class NetworkManager
    {
        /// <summary>
        /// The routine is replaced only for tasks that want the raw request; otherwise the caller's
        /// routine is left as passed.
        /// </summary>
        partial void SendWebRequest(ConnectRequest request, int serial, ref IEnumerator routine)
        {
            if (request.Task.CallbackOnUnityWebRequestDone != null)
            {
                routine = RunWebRequest(request, serial);
            }
        }

        private IEnumerator RunWebRequest(ConnectRequest request, int serial)
        {
            NetworkTask task = request.Task;
            UnityWebRequest www;
            if (task.IsUseGetMethod)
            {
                www = UnityWebRequest.Get(task.Url);
            }
            else
            {
                // Null Params still sends an empty JSON object, so the POST body is never empty.
                string body = task.Params != null ? JsonMapper.ToJson(task.Params) : "{}";
                www = new UnityWebRequest(task.Url, UnityWebRequest.kHttpVerbPOST);
                www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");
            }
            // Null certification values become empty strings, so each header is always set.
            www.SetRequestHeader(HttpConnection.HEADER_UDID, Cute.Certification.Udid ?? "");
            www.SetRequestHeader(HttpConnection.HEADER_SESSION_ID, Cute.Certification.SessionId ?? "");
            www.SetRequestHeader(HttpConnection.HEADER_VIEWER_ID, Cute.Certification.ViewerId.ToString());
            // Resource downloads get no timeout. Other requests use the manager's seconds rounded
            // up, e.g. 7.2 becomes 8.
            if (!request.IsResourceDownload)
            {
                www.timeout = Mathf.CeilToInt(_timeOutSeconds);
            }

            www.SendWebRequest();
            while (!www.isDone)
            {
                yield return null;
                // Checked after every frame. A changed serial means a newer connection took over,
                // so this request is aborted without touching the flags, the UI or the callback.
                if (serial != _connectSerial)
                {
                    www.Abort();
                    yield break;
                }
            }

            isConnect = false;
            if (request.IsLockNetworkState && NetworkUI != null)
            {
                NetworkUI.StopLoading();
            }
            if (www.result != UnityWebRequest.Result.Success)
            {
                isError = true;
                Debug.LogWarning("Web request failed: " + task.Url + " " + www.error);
                // The last argument asks for an error popup unless the task skips HTTP status
                // popups.
                Fail(request, NetworkTask.ResultCode.Error, !task.IsSkipHttpStatusErrorPopup);
                yield break;
            }
            task.CallbackOnUnityWebRequestDone(www);
        }
    }
}
