/*
 * Requests the back-flow activity endpoint and, when the base parse reports success, loads the
 * reply into the static ActivityInfo. Any other result code is returned as it is and leaves
 * ActivityInfo unchanged.
 */
using UnityEngine;
using LitJson;
using Cute;

namespace Wizard
{
    public class BackFlowActivityTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.BackFlowActivity;
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// This is static and shared by every instance, so readers see the data from the latest
        /// successful reply.
        /// </summary>
        public static BackFlowActivityInfo ActivityInfo = new BackFlowActivityInfo();
        protected override int Parse()
        {
            var result = base.Parse();
            if (result != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
                return result;
            ActivityInfo.ParseData(ResponseData);
                
            return result;
        }
    }
}
