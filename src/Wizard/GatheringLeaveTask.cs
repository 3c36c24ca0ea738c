/*
 * Issues the GatheringLeave API call, with no parameters or response parsing of its own.
 */
namespace Wizard
{
	public class GatheringLeaveTask : BaseTask
	{
		public GatheringLeaveTask()
		{
			type = ApiType.Type.GatheringLeave;
		}
	}
}
