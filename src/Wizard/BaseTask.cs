using Cute;
using LitJson;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 通信タスク基底: a request to one of the game's APIs, whose path is named by its type.
    /// </summary>
    public class BaseTask : NetworkTask
    {
        /// <summary>The API of this task (its path is ApiType.ApiList[type]).</summary>
        public ApiType.Type type;

        /// <summary>Result codes as the tasks compare them with a parse result.</summary>
        public static class Result
        {
            public const int OK = (int)CuteNetworkDefine.ApiResultCode.OK;
            public const int SUCCESS = OK;
            public const int VALID = OK;
        }

        /// <summary>Outcome of a room request (data.room_result).</summary>
        public enum ResultType
        {
            NG = 0,
            OK = 1,
        }

        public class Error
        {
            public const int SUCCESS = (int)CuteNetworkDefine.ApiResultCode.OK;
        }

        public const int SUCCESS = (int)CuteNetworkDefine.ApiResultCode.OK;
        public const int RESULT_SUCCEEDED = (int)CuteNetworkDefine.ApiResultCode.OK;

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), ApiType.ApiList[type]); }
        }

        /// <summary>Whether the task's answer came back with the success code.</summary>
        public bool IsResultSuccess
        {
            get { return isServerResultCodeOK(); }
        }

        /// <summary>Whether a parse result is an error that ends the reading of the answer.</summary>
        protected bool IsEffectiveErrorCode(int code)
        {
            return code != SUCCESS;
        }

        /// <summary>Whether the answer carries data to read.</summary>
        protected bool IsResponseDataExist(JsonData responseData)
        {
            if (responseData == null || !responseData.IsObject || !responseData.Keys.Contains("data"))
            {
                return false;
            }
            JsonData data = responseData["data"];
            return data != null && (data.IsObject || data.IsArray) && data.Count > 0;
        }

        /// <summary>Success callback for a request whose answer the task itself keeps.</summary>
        public static void OnRequestFinishedEmpty(ResultCode result)
        {
        }

        /// <summary>Failure callback of requests whose failure needs nothing beyond the network layer's dialogs.</summary>
        public static void OnRequestFailed(ResultCode result)
        {
            Debug.LogWarning("Request failed: " + result);
        }

        /// <summary>Error code callback of requests whose error needs nothing beyond the network layer's dialogs.</summary>
        public static void OnFailedErrorCode(int code)
        {
            Debug.LogWarning("Request error code: " + code);
        }
    }
}
