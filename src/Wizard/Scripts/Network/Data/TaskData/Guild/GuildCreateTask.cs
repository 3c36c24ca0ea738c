/*
 * Request task for founding a guild: SetParameter packs the name, activity and join condition into
 * Params as guild_name, activity and join_condition, and with no Parse override the response is
 * handled only by BaseTask.
 */
using Wizard.Scripts.Network.Data.TaskData;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildCreateTask : BaseTask
    {
        public GuildCreateTask()
        {
            type = ApiType.Type.GuildCreate;
        }

        public void SetParameter(string name,
                                 int activity,
                                 int condition)
        {
            var parameter = new GuildCreateTaskParam();
            parameter.guild_name = name;
            parameter.activity = activity;
            parameter.join_condition = condition;
            Params = parameter;
        }

        public class GuildCreateTaskParam : BaseParam
        {
            public string guild_name;
            public int activity;
            public int join_condition;
        }
    }
}
