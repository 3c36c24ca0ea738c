/*
 * Sends the battle abort-recovery request with empty parameters. On success, a non-empty "data"
 * object becomes a new BattleRecoveryInfo, and an empty one leaves the stored info untouched.
 */
using LitJson;

namespace Wizard
{
	public class AbortRecoveryTask : BaseTask
	{
		public AbortRecoveryTask()
		{
			type = ApiType.Type.BattleAbortRecovery;
		}

		public void SetParameter()
		{
			AbortRecoveryTaskParam param = new AbortRecoveryTaskParam();
			Params = param;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			if (result != 1)
			{
				return result;
			}

			JsonData data = ResponseData["data"];
			if( data.Count <= 0 )
				return result;

			Data.BattleRecoveryInfo = new BattleRecoveryInfo(data);

			return result;
		}

		public class AbortRecoveryTaskParam : BaseParam
		{
		}

	}
}
