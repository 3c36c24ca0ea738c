/*
 * Rejects one player's request to join the guild, identified by viewer ID. SetParameter must run
 * first so that request_viewer_id is sent. Parse returns the base result and reads nothing
 * further.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildJoinRequestRejectTask : BaseTask
    {
        public GuildJoinRequestRejectTask()
        {
            type = Wizard.ApiType.Type.GuildJoinRequestReject;
        }

        public void SetParameter(int viewer_id)
        {
            GuildJoinRequestRejectTaskParam param = new GuildJoinRequestRejectTaskParam();
            param.request_viewer_id = viewer_id;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();

            return baseParseResult;
        }

        public class GuildJoinRequestRejectTaskParam : BaseParam
        {
            public int request_viewer_id;
        }
    }
}
