/*
 * Two-pick finish task that sends no parameters. On success it stores the entry rewards in the
 * existing TwoPickInfo and updates owned goods from reward_list.
 */
using LitJson;

namespace Wizard.Scripts.Network.Task.Arena.TwoPick
{
	/// <summary>
	/// 終了（2P専用）
	/// </summary>
	public class FinishTask : BaseTask
	{
		public class FinishTaskParam : BaseParam
		{
		}

		public FinishTask()
		{
			// タスクの識別
			type = ApiType.Type.ArenaTwoPickFinish;
		}

		public void SetParameter()
		{
			// 初期化（リクエスト）パラメータの作成
			FinishTaskParam param = new FinishTaskParam();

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

			// Acts on the TwoPickInfo already held in Wizard.Data, as set by TopTask or EntryTask.
			Wizard.Data.TwoPickInfo.SetEntryRewardList(data["rewards"]);

			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(this.ResponseData["data"]["reward_list"]);

			return ret;
		}
	}
}
