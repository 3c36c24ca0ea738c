/*
 * Cancels the player's pending guild join request. No parameters are set, and Parse returns the
 * base result and reads nothing further.
 */
using LitJson;


namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildJoinRequestCancelTask : BaseTask
    {
        public GuildJoinRequestCancelTask()
        {
            type = Wizard.ApiType.Type.GuildJoinRequestCancel;
        }
                
        protected override int Parse()
        {
            int baseParseResult = base.Parse();

            return baseParseResult;
        }
    }
}
