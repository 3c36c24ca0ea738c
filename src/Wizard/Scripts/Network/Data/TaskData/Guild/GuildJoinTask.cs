/*
 * Joins a guild by ID, with a flag for whether the join comes from an invitation, and reads back
 * the resulting guild status.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildJoinTask : BaseTask
    {
        public GuildInfo.eGUILD_STATUS GuildStatus { get; private set; }

        public GuildJoinTask()
        {
            type = Wizard.ApiType.Type.GuildJoin;
        }

        public void SetParameter(int guild_id, bool isInvite)
        {
            GuildJoinTaskParam param = new GuildJoinTaskParam();
            param.guild_id = guild_id;
            param.from_invite = isInvite;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            // The integer is cast straight to eGUILD_STATUS, and the cast does not check the
            // value, so a number with no named member is kept as that number. GuildStatus keeps
            // its default until a parse succeeds.
            this.GuildStatus = (GuildInfo.eGUILD_STATUS) this.ResponseData["data"]["guild_status"].ToInt();
            return baseParseResult;
        }

        public class GuildJoinTaskParam : BaseParam
        {
            public int guild_id;
            public bool from_invite;
        }
    }
}
