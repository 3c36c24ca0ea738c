/*
 * Requests practice info and, only when the base parse returns 1, builds a PracticeDataMgr from
 * the response's data node and stores it on the shared Data object.
 */
namespace Wizard
{
    public class PracticeInfoTask : BaseTask
    {
        public PracticeInfoTask()
            : base()
        {
            type = ApiType.Type.PracticeInfo;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != 1)
            {
                return result;
            }

            Data.PracticeDataMgr = new PracticeDataMgr(this.ResponseData["data"]);

            return result;
        }
    }
}
