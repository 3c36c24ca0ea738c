/*
 * Sends an initialize_flag integer in a region-code update request; Parse adds nothing beyond the
 * base result code, and nothing from the reply is stored.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class RegionCodeUpdateTask : BaseTask
    {
        public RegionCodeUpdateTask()
        {
            type = ApiType.Type.RegionCodeUpdate;
        }

        public void SetParameter(int initialize_flag)
        {
            var p = new RegionCodeUpdateTaskParam();
            p.initialize_flag = initialize_flag;
            Params = p;
        }

        public class RegionCodeUpdateTaskParam : BaseParam
        {
            public int initialize_flag;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            return ret;
        }

    }
}
