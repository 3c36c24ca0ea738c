/*
 * Declares the solo-play abort-recovery request, with no parameters or parsing.
 */
using LitJson;

namespace Wizard
{
	public class AbortSoloPlayRecoveryTask : BaseTask
	{
		public AbortSoloPlayRecoveryTask()
		{
			type = ApiType.Type.AbortSoloPlayRecovery;
		}

	}
}
