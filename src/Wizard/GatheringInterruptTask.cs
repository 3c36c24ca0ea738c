/*
 * Issues the GatheringInterrupt API call, with no parameters or response parsing of its own.
 */
namespace Wizard
{
	public class GatheringInterruptTask : BaseTask
	{
		public GatheringInterruptTask()
		{
			type = ApiType.Type.GatheringInterrupt;
		}
	}
}
