/*
 * Sends a reward-claim request for one achievement level. When the base parser returns 1, it
 * rebuilds the cached mission info from the response data and refreshes the player's held goods
 * counts from reward_list.
 */
namespace Wizard
{
    using LitJson;

    public class AchievementReceiveRewardTask : BaseTask
    {
        public AchievementReceiveRewardTask()
        {
            type = ApiType.Type.AchievementReceiveReward;
        }

        public class AchievementReceiveRewardTaskParam : BaseParam
        {
            public int achievement_type;
            public int level;
        }

        public void SetParameter(int achievement_type, int level)
        {
            var param = new AchievementReceiveRewardTaskParam();
            param.achievement_type = achievement_type;
            param.level = level;

            Params = param;
        }

        protected override int Parse()
        {
            var ret = base.Parse();

            // Any result other than 1 is passed back untouched, so neither cache is replaced on a
            // failed response.
            if (ret != 1) { return ret; }

            //更新
            Data.MissionInfo.data = new MissionInfoDetail(ResponseData["data"]);

            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
            return ret;
        }
    }
}
