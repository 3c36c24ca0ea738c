/*
 * Base for arena top tasks; GetTaskInstance returns a TwoPick.TopTask for mode 1 and null
 * otherwise.
 */
namespace Wizard.Scripts.Network.Task.Arena
{
	public abstract class ArenaTopTaskBase : BaseTask
	{
		public abstract void SetParameter();

		public static ArenaTopTaskBase GetTaskInstance(int mode)
		{
			ArenaTopTaskBase instance = null;

			if (mode == 1)
			{
				instance = new TwoPick.TopTask();
			}

			return instance;
		}
	}
}
