/*
 * Fetches the current battle pass season and unpacks it into read-only properties. Parse reads
 * three sections of the response data in turn: season_info, reward_info and gauge_info.
 * season_info gives the id, name, level cap, purchase flag and start and end times. reward_info
 * gives the normal and premium reward lists, and gauge_info gives the player's points and level.
 * An optional list of premium appeal levels is read last. Nothing is filled in when the base
 * result code is not success.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
    public class BattlePassInfoTask : BaseTask
    {
        public int SeasonId { get; private set; }
        public string SeasonName { get; private set; }
        public int MaxLevel { get; private set; }
        public System.DateTime StartDate { get; private set; }
        public System.DateTime EndDate { get; private set; }
        public bool CanPurchase { get; private set; }
        public BattlePassGaugeInfo BattlePassGaugeInfo { get; private set; }
        /// <summary>
        /// Holds exactly two entries after a successful parse, keyed Normal and Premium, each
        /// wrapping the reward list read from the matching reward_info section in response order.
        /// </summary>
        public Dictionary<BattlePassType, BattlePassRewardInfo> BattlePassRewardInfos { get; private set; }
        public List<int> PremiumPassAppealLevel { get; private set; }

        public BattlePassInfoTask()
            :base()
        {
            type = ApiType.Type.BattlePassInfo;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)NetworkDefine.ResultCode.SUCCESS)
            {
                return ret;
            }

            JsonData data = ResponseData["data"];
            
            JsonData season_info = data["season_info"];
            this.SeasonId = season_info["id"].ToInt();
            this.SeasonName = season_info["season_name"].ToString();
            this.MaxLevel = season_info["max_level"].ToInt();
            // The server sends these times as strings and CstToUtc converts them, so StartDate and
            // EndDate are compared and shown as UTC values by callers of this task.
            this.StartDate = Cute.TimeUtil.CstToUtc(season_info["start_date"].ToString());
            this.EndDate = Cute.TimeUtil.CstToUtc(season_info["end_date"].ToString());
            this.CanPurchase = season_info["can_purchase"].ToBoolean();

            JsonData reward_info = data["reward_info"];
            // ノーマルパス報酬情報
            List<BattlePassReward> normalPassRewardList = new List<BattlePassReward>();
            foreach (JsonData battlePassReward in reward_info["normal"]["reward"])
            {
                normalPassRewardList.Add(new BattlePassReward(battlePassReward));
            }
            // プレミアムパス報酬情報
            List<BattlePassReward> premiumPassRewardList = new List<BattlePassReward>();
            foreach (JsonData battlePassReward in reward_info["premium"]["reward"])
            {
                premiumPassRewardList.Add(new BattlePassReward(battlePassReward));
            }
            BattlePassRewardInfos = new Dictionary<BattlePassType, BattlePassRewardInfo>();
            BattlePassRewardInfos.Add(BattlePassType.Normal, new BattlePassRewardInfo(normalPassRewardList));
            BattlePassRewardInfos.Add(BattlePassType.Premium, new BattlePassRewardInfo(premiumPassRewardList));

            JsonData gauge_info = data["gauge_info"];
            BattlePassGaugeInfo = new BattlePassGaugeInfo(gauge_info);
     

            // Created empty before the key check, so callers get an empty list rather than null
            // when the response has no premium_appeal_level; entries are added in array order.
            PremiumPassAppealLevel = new List<int>();
            if (data.Keys.Contains("premium_appeal_level"))
            {
                JsonData premiumAppealList = data["premium_appeal_level"];
                for (int i = 0; i < premiumAppealList.Count; i++)
                {
                    PremiumPassAppealLevel.Add(premiumAppealList[i].ToInt());
                }

            }

            return ret;
        }
    }
}
