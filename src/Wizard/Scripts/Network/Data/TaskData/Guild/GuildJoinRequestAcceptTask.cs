/*
 * Accepts one player's request to join the guild, identified by viewer ID. SetParameter must run
 * first so that request_viewer_id is sent. Parse returns the base result and reads nothing
 * further.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildJoinRequestAcceptTask : BaseTask
    {
        public GuildJoinRequestAcceptTask()
        {
            type = Wizard.ApiType.Type.GuildJoinRequestAccept;
        }

        public void SetParameter(int viewer_id)
        {
            GuildJoinRequestAcceptTaskParam param = new GuildJoinRequestAcceptTaskParam();
            param.request_viewer_id = viewer_id;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();

            return baseParseResult;
        }

        public class GuildJoinRequestAcceptTaskParam : BaseParam
        {
            public int request_viewer_id;
        }
    }
}
