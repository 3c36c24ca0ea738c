/*
 * Sends the DownloadStart request; only the API type is set, with no parameters or parsing.
 */
namespace Wizard
{
	public class DownloadStartTask : BaseTask
	{
		public DownloadStartTask()
		{
			this.type = global::Wizard.ApiType.Type.DownloadStart;
		}
	}
}
