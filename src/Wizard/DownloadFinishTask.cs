/*
 * Sends the DownloadFinish request; only the API type is set, with no parameters or parsing.
 */
namespace Wizard
{
	public class DownloadFinishTask : BaseTask
	{
		public DownloadFinishTask()
		{
			this.type = global::Wizard.ApiType.Type.DownloadFinish;
		}
	}
}
