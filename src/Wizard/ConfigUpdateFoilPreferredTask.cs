/*
 * Sends the player's foil preference as the ConfigUpdateFoilPreferred request, with no response
 * handling of its own.
 */
namespace Wizard
{
	public class ConfigUpdateFoilPreferredTask : BaseTask
	{
		public ConfigUpdateFoilPreferredTask()
		{
			this.type = global::Wizard.ApiType.Type.ConfigUpdateFoilPreferred;
		}
		public void SetParameter(bool isFoilPreferred)
		{
			ConfigUpdateFoilPreferredTask.ConfigUpdateFoilPreferredTaskParam param = new ConfigUpdateFoilPreferredTask.ConfigUpdateFoilPreferredTaskParam();
			// The bool goes out as an integer: true as 1 and false as 0.
			param.is_foil_preferred = ((!isFoilPreferred) ? 0 : 1);
			this.Params = param;
		}
		public class ConfigUpdateFoilPreferredTaskParam : BaseParam
		{
			public int is_foil_preferred;
		}
	}
}
