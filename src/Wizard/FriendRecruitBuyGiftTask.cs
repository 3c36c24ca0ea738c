/*
 * Buys a friend-recruit gift and applies the reply to shared player state. It updates the new
 * count of the spent currency, replaces the gift totals list and adds the rewards received to held
 * goods. A non-success code returns before any of this changes. Code 99730 is passed to
 * AddSkipCuteCheckResultCode.
 */
using UnityEngine;
using System;
using Cute;

namespace Wizard
{
    public class FriendRecruitBuyGiftTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.FriendRecruitBuyGift;

        public override string Url
        {
            get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]); }
        }

        public FriendRecruitBuyGiftTask()
        {
            AddSkipCuteCheckResultCode(99730);
        }

        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
                return result_code;

            // The old gift totals are cleared before the new list is read, so gift_rewards holds
            // only the entries from this reply.
            Data.NtFriendRecruitActivityInfo.gift_rewards.Clear();

            var currency_type = ResponseData["data"]["currency_type"].ToInt();
            var currency_id = ResponseData["data"]["currency_id"].ToInt();
            var after_currency_count = ResponseData["data"]["after_currency_count"].ToInt();
            // The held count is set to after_currency_count exactly as the server sent it, not by
            // subtracting a cost on the client.
            PlayerStaticData.UpdateHaveUserGoodsNum((UserGoods.Type)currency_type, currency_id, after_currency_count);

            var rewardData = ResponseData["data"]["total_receive_count_list"];
            for (int i = 0; i < rewardData.Count; ++i)
            {
                var data = new ReceivedReward(rewardData[i]);
                Data.NtFriendRecruitActivityInfo.gift_rewards.Add(data);
            }

            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);

            return result_code;
        }
    }
}
