/*
 * Sends a battle pass purchase for one season and product id, then reads the reply. SetParameter
 * must run before the request so Params carries both ids. Parse stops at any result code other
 * than success. Otherwise it builds RewardList from any level rewards that the purchase reached,
 * then applies the response's reward_list to the player's owned goods counts.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard
{
    public class BattlePassBuyTask : BaseTask
    {
        public class BattlePassBuyTaskParam : BaseParam
        {
            public int season_id { get; set; }
            public int id { get; set; }
        }

        /// <summary>
        /// Set only when the response reports achieved battle pass rewards; otherwise it keeps its
        /// previous value, which is null on a new task.
        /// </summary>
        public List<ReceivedReward> RewardList { get; private set; }

        public BattlePassBuyTask()
            :base()
        {
            type = ApiType.Type.BattlePassBuy;
        }

        public void SetParameter(int seasonId, int id) 
        {
            BattlePassBuyTaskParam paramData = new BattlePassBuyTaskParam();
            paramData.season_id = seasonId;
            paramData.id = id;

            Params = paramData;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)NetworkDefine.ResultCode.SUCCESS)
            {
                return ret;
            }
            
            // 達成している場合
            var achieved_info = ResponseData["data"]["achieved_info"];
            // An empty achieved_info, or one without battle_pass_reward_list, is skipped rather
            // than indexed, so RewardList is not rebuilt.
            if (achieved_info.Count > 0 && achieved_info.Keys.Contains("battle_pass_reward_list"))
            {
                var rewardListJson = achieved_info["battle_pass_reward_list"];
                RewardList = new List<ReceivedReward>();
                for (int i = 0; i < rewardListJson.Count; i++)
                {
                    var reward = rewardListJson[i];
                    var rewardType = reward["reward_type"].ToInt();
                    var rewardDetailId = reward["reward_detail_id"].ToLong();
                    var rewardNumber = reward["reward_number"].ToInt();
                    RewardList.Add(new ReceivedReward(rewardType, rewardDetailId, rewardNumber));
                }
            }

            // Runs on every successful response, whether or not any rewards were achieved.
            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);

            return ret;
        }
    }
}
