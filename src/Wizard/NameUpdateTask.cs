/*
 * Sends an edited player name in an update request; Parse returns the base result code and stores
 * nothing locally.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class NameUpdateTask : BaseTask
    {
        //string name       編集したプレイヤー名

        public NameUpdateTask()
        {
            type = ApiType.Type.NameUpdate;
        }

        /// <summary>
        /// Each call builds a new parameter object, so only the latest name is sent.
        /// </summary>
        public void SetParameter(string name)
        {
            var p = new NameUpdateTaskParam();
            p.name = name;
            Params = p;
        }

        public class NameUpdateTaskParam : BaseParam
        {
            public string name;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            return ret;
        }
    }
}
