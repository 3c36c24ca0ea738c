/*
 * Posts the viewer id of a friend-recruit request in order to accept it. Three result codes are
 * passed to AddSkipCuteCheckResultCode. Parse returns the base result and stores nothing from the
 * reply.
 */
using UnityEngine;
using Cute;

namespace Wizard
{
    public class FriendRecruitAcceptHandleTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.FriendRecruitAcceptHandle;

        public class FriendRecruitAcceptHandleParams : PostParams
        {
            /// <summary>
            /// The -1 default is always overwritten by SetParameter, which is the only place this
            /// object is created.
            /// </summary>
            public int target_viewer_id = -1;
        }

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
        }

        public FriendRecruitAcceptHandleTask()
        {
            AddSkipCuteCheckResultCode(99722);
            AddSkipCuteCheckResultCode(99723);
            AddSkipCuteCheckResultCode(99727);
        }

        public void SetParameter(int viewerId)
        {
            FriendRecruitAcceptHandleParams param = new FriendRecruitAcceptHandleParams();
            param.target_viewer_id = viewerId;
            Params = param;
        }

        protected override int Parse()
        {
            var data = ResponseData["data"];

            int result_code = base.Parse();
            return result_code;
        }
    }
}
