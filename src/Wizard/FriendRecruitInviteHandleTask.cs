/*
 * Posts the viewer id of a player to invite in the friend-recruit activity. The constructor passes
 * eight result codes to AddSkipCuteCheckResultCode. Parse only returns the base result, so callers
 * act on the code alone and no reply data is kept.
 */
using UnityEngine;
using Cute;

namespace Wizard
{
    public class FriendRecruitInviteHandleTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.FriendRecruitInviteHandle;

        public class FriendRecruitInviteHandleParams : PostParams
        {
            /// <summary>
            /// This field stays -1 only if the object is built somewhere other than SetParameter,
            /// which always overwrites it.
            /// </summary>
            public int target_viewer_id = -1;
        }

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
        }

        public FriendRecruitInviteHandleTask()
        {
            AddSkipCuteCheckResultCode(99722);
            AddSkipCuteCheckResultCode(99723);
            AddSkipCuteCheckResultCode(99724);
            AddSkipCuteCheckResultCode(99725);
            AddSkipCuteCheckResultCode(99726);
            AddSkipCuteCheckResultCode(99728);
            AddSkipCuteCheckResultCode(99727);
            AddSkipCuteCheckResultCode(99731);
        }

        public void SetParameter(int viewerId)
        {
            FriendRecruitInviteHandleParams param = new FriendRecruitInviteHandleParams();
            param.target_viewer_id = viewerId;
            Params = param;
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            return result_code;
        }
    }
}
