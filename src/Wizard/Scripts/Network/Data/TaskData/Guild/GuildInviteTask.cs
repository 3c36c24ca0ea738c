/*
 * Sends a guild invitation to one player, identified by viewer ID. SetParameter always sends an
 * empty invite_message, so no custom text goes with the invitation. Parse returns the base result
 * and reads nothing further.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildInviteTask : BaseTask
    {
        public GuildInviteTask()
        {
            type = Wizard.ApiType.Type.GuildInvite;
        }

        public void SetParameter(int viewer_id)
        {
            GuildInviteTaskParam param = new GuildInviteTaskParam();
            param.invited_viewer_id = viewer_id;
            param.invite_message = string.Empty;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();

            return baseParseResult;
        }

        public class GuildInviteTaskParam : BaseParam
        {
            public int invited_viewer_id;
            public string invite_message;
        }
    }
}
