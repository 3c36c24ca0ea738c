/*
 * Two-pick retire task, created by ArenaRetireTaskBase.GetTaskInstance for mode 1. It sends no
 * parameters and parses the response like FinishTask, storing the entry rewards and updating owned
 * goods.
 */
using LitJson;
using Wizard.Scripts.Network.Task;

namespace Wizard.Scripts.Network.Task.Arena.TwoPick
{
	/// <summary>
	/// リタイア
	/// </summary>
	public class RetireTask : ArenaRetireTaskBase
	{
		public class RetireTaskParam : BaseParam
		{
		}

		public RetireTask()
		{
			// タスクの識別
			type = ApiType.Type.ArenaTwoPickRetire;
		}

		public override void SetParameter()
		{
			// 初期化（リクエスト）パラメータの作成
			RetireTaskParam param = new RetireTaskParam();

			//　通信データに添付するパラメータを登録
			base.Params = param;
		}

		protected override int Parse()
		{
			// 親の処理を呼び出してレスポンスデータを作成
			int ret = base.Parse();

			// 以下はレスポンスデータのパースです
			if (ret != Result.SUCCESS)
			{
				return ret;
			}

			JsonData data = this.ResponseData["data"];

			// The rewards go into the TwoPickInfo already held in Wizard.Data.
			Wizard.Data.TwoPickInfo.SetEntryRewardList(data["rewards"]);

			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(this.ResponseData["data"]["reward_list"]);

			return ret;
		}
	}
}
