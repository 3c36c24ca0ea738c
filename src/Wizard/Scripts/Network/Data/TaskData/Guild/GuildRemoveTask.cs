/*
 * Removes a member from the guild by viewer ID. SetParameter must run first to set
 * remove_viewer_id, and Parse returns the base result and reads nothing further.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildRemoveTask : BaseTask
    {
        public GuildRemoveTask()
        {
            type = Wizard.ApiType.Type.GuildRemove;
        }

        public void SetParameter(int viewer_id)
        {
            GuildRemoveTaskParam param = new GuildRemoveTaskParam();
            param.remove_viewer_id = viewer_id;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();

            return baseParseResult;
        }

        public class GuildRemoveTaskParam : BaseParam
        {
            public int remove_viewer_id;
        }
    }
}
