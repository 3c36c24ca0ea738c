/*
 * Fetches another guild's details by guild ID. SetParameter must run first. When the base result
 * is 1, Parse builds GuildInfo from data.guild.detail; on any other result GuildInfo keeps its
 * previous value, which is null on a new task.
 */
namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildOthersInfoTask : BaseTask
    {
        public GuildDetailInfo GuildInfo;

        public GuildOthersInfoTask()
        {
            type = Wizard.ApiType.Type.GuildOthersInfo;
        }

        public void SetParameter(int guild_id)
        {
            GuildOthersInfoTaskParam param = new GuildOthersInfoTaskParam();
            param.guild_id = guild_id;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            this.GuildInfo = new GuildDetailInfo(ResponseData["data"]["guild"]["detail"]);

            return baseParseResult;
        }

        public class GuildOthersInfoTaskParam : BaseParam
        {
            public int guild_id;
        }
    }
}
