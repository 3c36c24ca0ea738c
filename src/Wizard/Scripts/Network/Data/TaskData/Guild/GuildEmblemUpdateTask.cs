/*
 * Changes the guild's emblem and returns the updated guild details. SetParameter must run first to
 * set emblem_id. When the base result is 1, Parse builds DetailInfo from data.guild.detail; on any
 * other result DetailInfo is left null.
 */
namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildEmblemUpdateTask : BaseTask
    {
        public GuildDetailInfo DetailInfo { get; private set; }

        public GuildEmblemUpdateTask()
        {
            type = Wizard.ApiType.Type.GuildEmblemUpdate;
        }

        public void SetParameter(long emblem_id)
        {
            GuildEmblemUpdateTaskParam param = new GuildEmblemUpdateTaskParam();
            param.emblem_id = emblem_id;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            this.DetailInfo = new GuildDetailInfo(ResponseData["data"]["guild"]["detail"]);

            return baseParseResult;
        }

        public class GuildEmblemUpdateTaskParam : BaseParam
        {
            public long emblem_id;
        }
    }
}
