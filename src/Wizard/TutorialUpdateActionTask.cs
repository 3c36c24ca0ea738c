/*
 * Reports a tutorial step and action number through the TutorialUpdateAction request, with no
 * response parsing.
 */
namespace Wizard
{
	public class TutorialUpdateActionTask : BaseTask
	{
		public TutorialUpdateActionTask()
		{
			this.type = global::Wizard.ApiType.Type.TutorialUpdateAction;
			// This is called at construction, so every instance starts with SkipAllNetworkChecks
			// already applied.
			this.SkipAllNetworkChecks();
		}

		public void SetParameter(int tutorial_step, int tutorial_action_number)
		{
			TutorialUpdateActionTask.TutorialUpdateActionTaskParam param = new TutorialUpdateActionTask.TutorialUpdateActionTaskParam();
			param.tutorial_step = tutorial_step;
			param.tutorial_action_number = tutorial_action_number;
			this.Params = param;
		}

		/// <summary>
		/// The class is private, so callers can only fill it through SetParameter.
		/// </summary>
		private class TutorialUpdateActionTaskParam : BaseParam
		{
			public int tutorial_step;

			public int tutorial_action_number;
		}
	}
}
