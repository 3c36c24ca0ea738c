/*
 * Requests the double-chance lottery reward for one campaign and mission, and parses the returned
 * lottery_reward into a LotteryRewardData held in Result. SetParameter must be called before
 * sending so that Params holds both ids. Any base parse result other than 1 is returned without
 * reading data, leaving Result unset.
 */
namespace Wizard.Lottery
{
    public class LotteryReceiveDoubleChanceTask : BaseTask
    {
        public LotteryRewardData Result { get; private set; }

        public LotteryReceiveDoubleChanceTask()
        {
            type = ApiType.Type.LotteryReceiveDoubleChance;
        }

        public void SetParameter(int campaignId, int missionId)
        {
            LotteryReceiveDoubleChanceTaskParam param = new LotteryReceiveDoubleChanceTaskParam();
            param.campaign_id = campaignId;
            param.mission_id = missionId;

            Params = param;
        }

        protected override int Parse()
        {
            var parseResult = base.Parse();
            if (parseResult != 1)
            {
                return parseResult;
            }

            var data = ResponseData["data"];

            Result = new LotteryRewardData(data["lottery_reward"]);

            return parseResult;
        }

        public class LotteryReceiveDoubleChanceTaskParam : BaseParam
        {
            public int campaign_id;
            public int mission_id;
        }
    }
}
