/*
 * Refuses a friend-recruit request from the viewer passed to SetParameter. Once the base parse
 * succeeds, it removes a player from the shared activity info. Code 99722 is passed to
 * AddSkipCuteCheckResultCode.
 */
using UnityEngine;
using Cute;

namespace Wizard
{
    public class FriendRecruitRefuseHandleTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.FriendRecruitRefuseHandle;

        public class FriendRecruitRefuseHandleParams : PostParams
        {
            public int target_viewer_id = -1;
        }

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
        }

        public FriendRecruitRefuseHandleTask()
        {
            AddSkipCuteCheckResultCode(99722);
        }

        public void SetParameter(int viewerId)
        {
            FriendRecruitRefuseHandleParams param = new FriendRecruitRefuseHandleParams();
            param.target_viewer_id = viewerId;
            Params = param;
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
                return result_code;

            // The id removed comes from the reply's target_viewer_id, not from the id that was
            // sent, so the server's answer decides which player leaves the list.
            int targetViewerId = ResponseData["data"]["target_viewer_id"].ToInt();
            Data.NtFriendRecruitActivityInfo.RemovePlayer(targetViewerId);

            return result_code;
        }
    }
}
