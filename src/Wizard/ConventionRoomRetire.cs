/*
 * Tournament room retire request. It adds no parsing beyond the base task.
 */
using LitJson;

namespace Wizard
{
    public class ConventionRoomRetire : BaseTask
    {
        public ConventionRoomRetire()
        {
            type = ApiType.Type.EventRoomRetire;
        }

        protected override int Parse()
        {
            int eResult = base.Parse();
            return eResult;
        }
    }
}
