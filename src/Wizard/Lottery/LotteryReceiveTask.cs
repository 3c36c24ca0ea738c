/*
 * Requests the lottery reward for one mission id and parses the returned lottery_reward into
 * Result, sending only mission_id. SetParameter must run first, and Result stays unset when the
 * base parse does not return 1.
 */
namespace Wizard.Lottery
{
    public class LotteryReceiveTask : BaseTask
    {
        public LotteryRewardData Result { get; private set; }

        public LotteryReceiveTask()
        {
            type = ApiType.Type.LotteryReceive;
        }

        public void SetParameter(int mission_id)
        {
            LotteryReceiveTaskParam param = new LotteryReceiveTaskParam();
            param.mission_id = mission_id;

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

        public class LotteryReceiveTaskParam : BaseParam
        {
            public int mission_id;
        }
    }
}
