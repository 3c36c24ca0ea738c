/*
 * Handles the sealed battle-finish response. The constructor clears Data.ArenaBattleFinish. Parse
 * then publishes a new Finish object unless IsEffectiveErrorCode flags the result, and fills it
 * through BattleFinishResponsProcessing only when response data exists.
 */
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard
{
	public class SealedBattleFinishTask : FinishTaskBase
	{
		public SealedBattleFinishTask()
		{
			type = ApiType.Type.ArenaSealedBattleFinish;
			Data.ArenaBattleFinish = null;		//初期化
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if (IsEffectiveErrorCode(ret) == true)
			{
				return ret;
			}

			var arenabattleFinish = new Wizard.Scripts.Network.Data.TaskData.Arena.Finish();
			Data.ArenaBattleFinish = arenabattleFinish;

			Wizard.Scripts.Network.Data.TaskData.Arena.Finish finishData = arenabattleFinish;

			if( IsResponseDataExist(ResponseData) == true )
			{
				new BattleFinishResponsProcessing().Processing( ResponseData, finishData.data );
			}

			return ret;
		}
	}
}
