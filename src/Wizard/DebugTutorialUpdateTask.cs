/*
 * Sets the tutorial step through the DebugTutorialUpdate request and, on success, rebuilds the
 * local tutorial state from the response.
 */
namespace Wizard
{
	public class DebugTutorialUpdateTask : BaseTask
	{
		public DebugTutorialUpdateTask()
		{
			this.type = global::Wizard.ApiType.Type.DebugTutorialUpdate;
		}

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
			// A fresh UserTutorial is assigned before the loaded tutorial data is updated from the
			// response's data node; neither step runs when the base result is not 1.
			Data.UserTutorial = new UserTutorial();
			Data.Load.data._userTutorial.Update(this.ResponseData["data"]);
			return result;
		}
		public class DebugTutorialUpdateTaskParam : BaseParam
		{
			public int tutorial_step;
		}
	}
}
