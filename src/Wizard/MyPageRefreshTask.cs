/*
 * Sends a parameterless my-page refresh. On success, it updates only the friend battle invite
 * count, the shop notification and the gathering matching flag. It writes into Data.MyPage.data
 * and its GatheringMyPageInfo, so both must already exist; MyPageTask's Parse assigns both.
 */
using UnityEngine;
using LitJson;
using Zenvalor;
using Cute;

namespace Wizard
{
    public class MyPageRefreshTask : BaseTask
    {
        public MyPageRefreshTask()
        {
            this.type = ApiType.Type.MypageRefresh;
        }

        /* ------------------------------------------------------------
         * 名前 : SetParameter()
         * 用途 : 送信に必要なパラメータをセットする
         * 引数 : なし
         * 戻値 : なし
         * ------------------------------------------------------------ */
        public void SetParameter()
        {
            MyPageRefreshTaskParam tmpParams = new MyPageRefreshTaskParam();
            this.Params = tmpParams;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != Const.FUNCTION_RESULT_TRUE)
            {
                return result;
            }
            // Same Data.Load.data field that MyPageTask fills from its own response.
            Data.Load.data._receiveInviteCount = this.ResponseData["data"]["friend_battle_invite_count"].ToInt();
            Data.MyPage.data.ShopNotification.SetShopNotification(ResponseData);
            string matchingNotification = ResponseData["data"]["gathering_notification"]["matching_established_message"].ToString();
            // The flag is true only when the matching-established message is neither null nor
            // empty.
            Data.MyPage.data.GatheringMyPageInfo.IsMatchingNotification = !string.IsNullOrEmpty(matchingNotification);
            return result;
        }

        public class MyPageRefreshTaskParam : BaseParam
        {
            public MyPageRefreshTaskParam()
			{

			}
        }
    }
}
