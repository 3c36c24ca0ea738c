/*
 * Sends the chosen degree ID in an update request; Parse adds nothing to base parsing and hands
 * back its result code, so no local degree state changes here.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class DegreeUpdateTask : BaseTask
    {
        //int degree_id       学位ID

        public DegreeUpdateTask()
        {
            type = ApiType.Type.DegreeUpdate;
        }

        public void SetParameter(int degree_id)
        {
            var p = new DegreeUpdateTaskParam();
            p.degree_id = degree_id;
            Params = p;
        }

        public class DegreeUpdateTaskParam : BaseParam
        {
            public int degree_id;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            return ret;
        }
    }
}
