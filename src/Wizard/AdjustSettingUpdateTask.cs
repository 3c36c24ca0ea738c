/*
 * Sends the AdjustSettingUpdate request with one on/off flag, encoded as an integer.
 */
namespace Wizard
{
	public class AdjustSettingUpdateTask : BaseTask
	{
		public AdjustSettingUpdateTask()
		{
			this.type = global::Wizard.ApiType.Type.AdjustSettingUpdate;
		}
		public void SetParameter(bool arrow)
		{
			AdjustSettingUpdateTask.TaskParam param = new AdjustSettingUpdateTask.TaskParam();
			// true is sent as 1 and false as 0, so arrow = true gives is_allow_send_adjust = 1.
			param.is_allow_send_adjust = ((!arrow) ? 0 : 1);
			this.Params = param;
		}

		public class TaskParam : BaseParam
		{
			public int is_allow_send_adjust;
		}
	}
}
