/*
 * Sends the ClientCacheClear request; only the API type is set, with no parameters or parsing.
 */
namespace Wizard
{
	public class ClientCacheClearTask : BaseTask
	{
		public ClientCacheClearTask()
		{
			this.type = global::Wizard.ApiType.Type.ClientCacheClear;
		}
	}
}
