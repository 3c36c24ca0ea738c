/*
 * Sends the tutorial step and skip flag through the TutorialUpdate request and, on success,
 * rebuilds the local tutorial state from the response.
 */
namespace Wizard
{
	public class TutorialUpdateTask : BaseTask
	{
		public TutorialUpdateTask()
		{
			this.type = global::Wizard.ApiType.Type.TutorialUpdate;
		}
		public void SetParameter(int tutorial_step, bool isSkip)
		{
			TutorialUpdateTask.TutorialUpdateTaskParam param = new TutorialUpdateTask.TutorialUpdateTaskParam();
			param.tutorial_step = tutorial_step;
			// isSkip goes out as 1 for true and 0 for false.
			param.is_skip = ((!isSkip) ? 0 : 1);
			this.Params = param;
		}

		protected override int Parse()
		{
			int result = base.Parse();

			if (result != 1)
			{
				return result;
			}
			// This step is skipped when the base result is not 1; otherwise a new UserTutorial is
			// assigned before the loaded tutorial data is updated from the data node.
			Data.UserTutorial = new UserTutorial();
			Data.Load.data._userTutorial.Update(this.ResponseData["data"]);
			return result;
		}

		public class TutorialUpdateTaskParam : BaseParam
		{
			public int tutorial_step;
			public int is_skip;
		}
	}
}
