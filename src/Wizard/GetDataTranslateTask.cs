using LitJson;

namespace Wizard
{
	/// <summary>
	/// Asks whether the player's data has been moved (translated) to this service, for the
	/// banner that tells of the move. The answer goes to NtDataTranslateManager: is_translate,
	/// and the message to show when the account must be bound again.
	/// </summary>
	public class GetDataTranslateTask : BaseTask
	{
		public GetDataTranslateTask()
		{
			type = ApiType.Type.GetDataTranslate;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != RESULT_CODE_SUCCESS)
			{
				return result;
			}
			JsonData data;
			if (ResponseData.TryGetValue("data", out data) && data != null)
			{
				NtDataTranslateManager.GetInstance().SetData(data);
			}
			return result;
		}
	}
}
