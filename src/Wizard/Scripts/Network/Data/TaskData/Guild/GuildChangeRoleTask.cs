/*
 * Request task that changes a guild member's role by sending the target viewer id and role id, and
 * that keeps the returned member list as raw JSON on a valid response.
 */
using LitJson;

using Wizard.Scripts.Network.Data.TaskData;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
	public class GuildChangeRoleTask : BaseTask 
	{
        public JsonData JsonMemberInfo { get; private set; }

        public GuildChangeRoleTask()
        {
            type = ApiType.Type.GuildChangeRole;
        }

        public void SetParameter(int viewer_id, int role_id)
        {
            var parameter = new GuildChangeRoleTaskParam();
            parameter.target_viewer_id = viewer_id;
            parameter.role_id = role_id;
            Params = parameter;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != Result.VALID)
                return result;

            // Only reached on Result.VALID; the data.members node is kept unparsed, so
            // JsonMemberInfo stays null until a valid response has been parsed.
            JsonMemberInfo = ResponseData["data"]["members"];

            return result;
        }

        public class GuildChangeRoleTaskParam : BaseParam
        {
            public int target_viewer_id;
            public int role_id;
        }
	}
}
