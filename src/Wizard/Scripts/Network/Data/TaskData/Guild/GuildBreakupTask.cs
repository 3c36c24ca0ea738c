/*
 * Request task for disbanding a guild; it sets its API type and passes base.Parse()'s result
 * through unchanged.
 */
using Wizard.Scripts.Network.Data.TaskData;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
	public class GuildBreakupTask : BaseTask
	{
        public GuildBreakupTask()
        {
            type = ApiType.Type.GuildBreakup;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            return result;
        }
	}
}
