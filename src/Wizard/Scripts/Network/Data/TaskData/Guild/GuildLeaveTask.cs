/*
 * Leaves the current guild. No parameters are set, and Parse returns the base result and reads
 * nothing further.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildLeaveTask : BaseTask
    {
        public GuildLeaveTask()
        {
            type = Wizard.ApiType.Type.GuildLeave;
        }
                
        protected override int Parse()
        {
            int baseParseResult = base.Parse();

            return baseParseResult;
        }
    }
}
