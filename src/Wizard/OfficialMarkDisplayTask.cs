/*
 * Sends whether the official mark should be displayed; Parse returns only the base result code and
 * keeps no local copy of the setting.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class OfficialMarkDisplayTask : BaseTask
    {
        //int is_official_mark_displayed= 公式マークを表示するか

        public OfficialMarkDisplayTask()
        {
            type = ApiType.Type.OfficialMarkDisplay;
        }

        public void SetParameter(bool is_official_mark_displayed)
        {
            var p = new OfficialMarkDisplayTaskParam();
            // The flag goes over the wire as an integer, 1 for true and 0 for false, matching the
            // int field of the parameter class.
            p.is_official_mark_displayed = is_official_mark_displayed ? 1 : 0;
            Params = p;
        }

        public class OfficialMarkDisplayTaskParam : BaseParam
        {
            public int is_official_mark_displayed;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            return ret;
        }

    }
}
