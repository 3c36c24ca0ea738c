/*
 * Fetches the friend-recruit activity state. On a successful base parse, it hands the whole
 * response to the shared Data.NtFriendRecruitActivityInfo. Code 99722 is passed to
 * AddSkipCuteCheckResultCode, and any non-success code returns before the shared data is touched.
 */
using UnityEngine;
using Cute;


namespace Wizard
{
    public class FriendRecruitActivityTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.FriendRecruitActivity;

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
        }

        public FriendRecruitActivityTask()
        {
            AddSkipCuteCheckResultCode(99722);
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
                return result_code;

            Data.NtFriendRecruitActivityInfo.ParseData(ResponseData);
            return result_code;
        }
    }
}
