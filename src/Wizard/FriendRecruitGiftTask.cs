/*
 * Requests the friend-recruit gift data for the role passed to SetParameter. On a successful base
 * parse, it stores that data in the shared Data.NtFriendRecruitActivityInfo. Any other result code
 * returns before the stored gift data is touched.
 */
using UnityEngine;
using Cute;

namespace Wizard
{
    public class FriendRecruitGiftTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.FriendRecruitGift;

        public class FriendRecruitGiftTaskParams : PostParams
        {
            public int player_type;
        }

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
        }

        /// <summary>
        /// 0:リクルーター　1:フォロワー
        /// </summary>
        public void SetParameter(int player_type)
        {
            FriendRecruitGiftTaskParams param = new FriendRecruitGiftTaskParams();
            param.player_type = player_type;
            Params = param;
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
                return result_code;

            // A fresh RecruitGiftData replaces the old one before parsing, so no values from an
            // earlier reply carry over into it.
            Data.NtFriendRecruitActivityInfo.recruitGiftData = new Wizard.NtFriendRecruitActivityInfo.RecruitGiftData();
            Data.NtFriendRecruitActivityInfo.recruitGiftData.ParseData(ResponseData["data"]);

            return result_code;
        }
    }
}
