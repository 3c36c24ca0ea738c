/*
 * Request task that withdraws a guild invitation: SetParameter wraps the invite id in a parameter
 * object assigned to Params, and Parse returns the base result as is.
 */
using Wizard.Scripts.Network.Data.TaskData;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
	public class GuildCancelInviteTask : BaseTask 
	{
        public GuildCancelInviteTask()
        {
            type = ApiType.Type.GuildCancelInvite;
        }

        public void SetParameter(int invite_id)
        {
            var parameter = new GuildCancelInviteTaskParam();
            parameter.invite_id = invite_id;
            Params = parameter;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            return result;
        }

        public class GuildCancelInviteTaskParam : BaseParam
        {
            public int invite_id;
        }
	}
}
