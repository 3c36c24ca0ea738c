/*
 * Claims a friend-recruit mission for a given mission type and level. It then refreshes shared
 * state from the reply: the mission data, the reward totals and the player's held goods. All three
 * updates run only after a successful base parse. Codes 99722 and 99729 are passed to
 * AddSkipCuteCheckResultCode.
 */
using UnityEngine;
using Cute;

namespace Wizard
{
    public class FriendRecruitMissionHandleTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.FriendRecruitMissionHandle;

        public class FriendRecruitMissionHandleParams : PostParams
        {
            public int mission_type = -1;
            public int level = -1;
        }

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
        }

        public FriendRecruitMissionHandleTask()
        {
            AddSkipCuteCheckResultCode(99722);
            AddSkipCuteCheckResultCode(99729);
        }

        public void SetParameter(int type, int level)
        {
            FriendRecruitMissionHandleParams param = new FriendRecruitMissionHandleParams();
            // The type argument is sent under the field name mission_type.
            param.mission_type = type;
            param.level = level;
            Params = param;
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
                return result_code;

            // Only the mission and total_receive_count_list sub-objects are passed on, so the
            // shared info's parsers see those parts rather than the whole response.
            var missionData = ResponseData["data"]["mission"];
            var rewardData  = ResponseData["data"]["total_receive_count_list"];

            Data.NtFriendRecruitActivityInfo.ParseMissionData(missionData);
            Data.NtFriendRecruitActivityInfo.ReadRewardList(rewardData);

            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
            return result_code;
        }
    }
}
