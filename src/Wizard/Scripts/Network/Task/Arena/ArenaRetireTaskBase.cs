/*
 * Base for arena retire tasks; GetTaskInstance returns a TwoPick.RetireTask for mode 1 and null
 * otherwise.
 */
namespace Wizard.Scripts.Network.Task.Arena
{
	public abstract class ArenaRetireTaskBase : BaseTask
	{
		public abstract void SetParameter();

		public static ArenaRetireTaskBase GetTaskInstance(int mode)
		{
			ArenaRetireTaskBase instance = null;

			if (mode == 1)
			{
				instance = new TwoPick.RetireTask();
			}

			return instance;
		}
	}
}
