/*
 * Retires the mission with the given id. When the base result is 1, Parse replaces
 * Data.MissionInfo.data with a MissionInfoDetail built from the response data; other results leave
 * that cache unchanged.
 */
namespace Wizard
{
    using LitJson;

    /// <summary>
    /// ミッション破棄
    /// </summary>
    public class MissionRetireTask : BaseTask
    {
        public MissionRetireTask()
        {
            type = ApiType.Type.MissionRetire;
        }

        public class MissionRetireTaskParam : BaseParam
        {
            public int id;
        }

        public void SetParameter(int id)
        {
            var param = new MissionRetireTaskParam();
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
