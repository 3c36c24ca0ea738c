using System;
using System.Collections.Generic;
using LitJson;

namespace Cute
{
    /// <summary>
    /// One request to a server. A task names its address (Url) and its parameters (Params);
    /// NetworkManager.Connect sends it, keeps the answer in ResponseData and lets the task read it
    /// in Parse, whose result code decides which callback runs.
    /// </summary>
    public partial class NetworkTask
    {
        /// <summary>Outcome of a connection, as handed to the success and failure callbacks.</summary>
        public enum ResultCode
        {
            None,
            Success,
            SUCCESS = Success,
            Error,
            TimeOut,
        }

        /// <summary>result_code of a successful answer.</summary>
        public const int RESULT_CODE_SUCCESS = (int)CuteNetworkDefine.ApiResultCode.OK;

        /// <summary>Parameters sent as the body of the request.</summary>
        public PostParams Params { get; set; }

        /// <summary>The server's answer: data_headers and data.</summary>
        public JsonData ResponseData { get; set; }

        /// <summary>Result code of the last answer (data_headers.result_code), 0 before one.</summary>
        protected int resultCode;

        /// <summary>Sent with GET and no body instead of POST.</summary>
        public bool IsUseGetMethod { get; set; }

        /// <summary>The callbacks of the running connection, for tasks that finish on their own.</summary>
        public Action<ResultCode> CallbackOnSuccess { get; set; }
        public Action<ResultCode> CallbackOnFailure { get; set; }

        private SkipCuteCheckResultCodes _skipCuteCheckResultCodes = new SkipCuteCheckResultCodes();
        private bool _skipHttpStatusErrorPopup;
        private bool _skipTimeOutPopup;

        /// <summary>Address of the request.</summary>
        public virtual string Url
        {
            get { return ""; }
        }

        /// <summary>
        /// Reads the answer. The base reads the result code of data_headers and returns it;
        /// tasks read their data after it when it is a success (1).
        /// </summary>
        protected virtual int Parse()
        {
            resultCode = 0;
            if (ResponseData != null && ResponseData.IsObject && ResponseData.Keys.Contains("data_headers"))
            {
                JsonData headers = ResponseData["data_headers"];
                if (headers.IsObject && headers.Keys.Contains("result_code"))
                {
                    resultCode = JsonInt(headers["result_code"]);
                }
            }
            return resultCode;
        }

        /// <summary>Lets the network manager run the task's own Parse.</summary>
        internal int RunParse()
        {
            return Parse();
        }

        public int GetResultCode()
        {
            return resultCode;
        }

        /// <summary>Whether the last answer carried the success code.</summary>
        public bool isServerResultCodeOK()
        {
            return resultCode == (int)CuteNetworkDefine.ApiResultCode.OK;
        }

        /// <summary>Whether the task has had its successful answer (callers wait on it).</summary>
        public bool IsResultSuccess
        {
            get { return isServerResultCodeOK(); }
        }

        /// <summary>Error dialogs are left out for this result code; only the error callback runs.</summary>
        public void AddSkipCuteCheckResultCode(int code)
        {
            _skipCuteCheckResultCodes.Add(code);
        }

        /// <summary>Error dialogs are left out for every result code.</summary>
        public void SkipAllCuteResultCodeCheckErrorPopup()
        {
            _skipCuteCheckResultCodes.setSkipAll(true);
        }

        /// <summary>A failed HTTP status goes to the failure callback without a dialog.</summary>
        public void SkipCuteHttpStatusErrorPopup()
        {
            _skipHttpStatusErrorPopup = true;
        }

        /// <summary>A time-out goes to the failure callback without a dialog.</summary>
        public void SkipCuteTimeOutPopup()
        {
            _skipTimeOutPopup = true;
        }

        /// <summary>No dialog of the network layer at all: every failure goes to the callbacks.</summary>
        public void SkipAllNetworkChecks()
        {
            SkipAllCuteResultCodeCheckErrorPopup();
            SkipCuteHttpStatusErrorPopup();
            SkipCuteTimeOutPopup();
        }

        internal bool IsSkipResultCodePopup(int code)
        {
            return _skipCuteCheckResultCodes.isSkipAll() || _skipCuteCheckResultCodes.Contains(code);
        }

        internal bool IsSkipHttpStatusErrorPopup
        {
            get { return _skipHttpStatusErrorPopup; }
        }

        internal bool IsSkipTimeOutPopup
        {
            get { return _skipTimeOutPopup; }
        }

        protected void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        private static int JsonInt(JsonData value)
        {
            if (value.IsInt)
            {
                return (int)value;
            }
            if (value.IsLong)
            {
                return (int)(long)value;
            }
            if (value.IsString)
            {
                int parsed;
                return int.TryParse((string)value, out parsed) ? parsed : 0;
            }
            return 0;
        }
    }
}
