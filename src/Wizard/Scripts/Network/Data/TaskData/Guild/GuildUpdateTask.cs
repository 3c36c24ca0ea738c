/*
 * Updates the guild's name, activity and join condition, then reads back the guild details. When
 * the base result is 1, Parse builds DetailInfo from data.guild itself, not from data.guild.detail
 * as the emblem update and other-guild tasks do. On any other result DetailInfo stays null on a
 * new task.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildUpdateTask : BaseTask
    {
        public GuildDetailInfo DetailInfo { get; private set; }

        public GuildUpdateTask()
        {
            type = Wizard.ApiType.Type.GuildUpdate;
        }

        public void SetParameter(string name, int activity, int condition)
        {
            GuildUpdateTaskParam param = new GuildUpdateTaskParam();
            param.guild_name = name;
            param.activity = activity;
            param.join_condition = condition;
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            this.DetailInfo = new GuildDetailInfo(ResponseData["data"]["guild"]);

            return baseParseResult;
        }

        public class GuildUpdateTaskParam : BaseParam
        {
            public string guild_name;
            public int activity;
            public int join_condition;
        }
    }
}
