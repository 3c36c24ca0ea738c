namespace Wizard
{
	public class DebugTutorialUpdateTask : BaseTask
	{
		public DebugTutorialUpdateTask()
		{
			this.type = global::Wizard.ApiType.Type.DebugTutorialUpdate;
		}

		/// <summary>
		/// The step number is sent as given.
		/// </summary>
		public void SetParameter(int tutorial_step)
		{
			DebugTutorialUpdateTask.DebugTutorialUpdateTaskParam param = new DebugTutorialUpdateTask.DebugTutorialUpdateTaskParam();
			param.tutorial_step = tutorial_step;
			this.Params = param;
		}
		protected override int Parse()
		{
			int result = base.Parse();

			if (result != 1)
			{
				return result;
			}
			// On success, Data.UserTutorial is replaced with a new instance, and the reply data is
			// not read.
			Data.UserTutorial = new UserTutorial();
			return result;
		}
		public class DebugTutorialUpdateTaskParam : BaseParam
		{
			public int tutorial_step;
		}
	}
}
