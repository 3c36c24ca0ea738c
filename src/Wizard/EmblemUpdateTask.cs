/*
 * Sends one emblem ID, held as a long, in an update request; Parse returns only the base result
 * code and changes nothing locally.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class EmblemUpdateTask : BaseTask
    {
        //long emblem_id       エンブレムID

        public EmblemUpdateTask()
        {
            type = ApiType.Type.EmblemUpdate;
        }

        public void SetParameter(long emblem_id)
        {
            var p = new EmblemUpdateTaskParam();
            p.emblem_id = emblem_id;
            Params = p;
        }

        public class EmblemUpdateTaskParam : BaseParam
        {
            public long emblem_id;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            return ret;
        }
    }
}
