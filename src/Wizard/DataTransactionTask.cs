/*
 * Posts a viewer id and a password to the data transaction endpoint. Parse only passes on the base
 * result, so the caller learns the outcome from the returned code alone. The constructor passes
 * five result codes to AddSkipCuteCheckResultCode.
 */
using UnityEngine;
using Cute;

namespace Wizard
{
    public class DataTransactionTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.DataTransaction;

        public class DataTransactionParams : PostParams
        {
            public string input_viewer_id;
            public string password;
        }

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
        }

        public DataTransactionTask()
        {
            AddSkipCuteCheckResultCode(98203);
            AddSkipCuteCheckResultCode(98204);
            AddSkipCuteCheckResultCode(98207);
            AddSkipCuteCheckResultCode(98206);
            AddSkipCuteCheckResultCode(98208);
        }

        /// <summary>
        /// Each call builds a new param object and replaces Params, so the last viewer id and
        /// password set are the ones sent.
        /// </summary>
        public void SetParameter(string viewer_id, string password)
        {
            DataTransactionParams param = new DataTransactionParams();
            param.input_viewer_id = viewer_id;
            param.password = password;
            Params = param;
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            return result_code;
        }
    }
}
