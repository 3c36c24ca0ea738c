namespace Wizard
{
    using LitJson;

    /// <summary>
    /// ミッションの報酬を受け取る: a cleared mission's reward goes to the present box and the
    /// answer brings the missions with the next in its place.
    /// </summary>
    public class MissionReceiveRewardTask : BaseTask
    {
        public MissionReceiveRewardTask()
        {
            type = ApiType.Type.MissionReceiveReward;
        }

        public class MissionReceiveRewardTaskParam : BaseParam
        {
            public int id;
        }

        public void SetParameter(int id)
        {
            var param = new MissionReceiveRewardTaskParam();
            param.id = id;
            Params = param;
        }

        protected override int Parse()
        {
            var ret = base.Parse();

            if (ret != 1) {
                return ret;
            }
            //更新
            Data.MissionInfo.data = new MissionInfoDetail(ResponseData["data"]);

            return ret;
        }
    }
}
