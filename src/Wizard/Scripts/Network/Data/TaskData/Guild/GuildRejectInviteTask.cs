/*
 * Declines a guild invitation, identified by the invite ID that the invited-list task returns for
 * each entry. Parse returns the base result and reads nothing further.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildRejectInviteTask : BaseTask
    {
        public GuildRejectInviteTask()
        {
            type = Wizard.ApiType.Type.GuildRejectInvite;
        }

        public void SetParameter(int inviteId)
        {
            GuildRejectInviteTaskParam param = new GuildRejectInviteTaskParam();
            param.invite_id = inviteId;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();

            return baseParseResult;
        }

        public class GuildRejectInviteTaskParam : BaseParam
        {
            public int invite_id;
        }
    }
}
