/*
 * Two-pick top task, created by ArenaTopTaskBase.GetTaskInstance for mode 1.
 */
using LitJson;
using Wizard.Scripts.Network.Task;

namespace Wizard.Scripts.Network.Task.Arena.TwoPick
{
	/// <summary>
	/// トップ
	/// </summary>
	public class TopTask : ArenaTopTaskBase
	{
		public class ArenaTwoPickTopTaskParam : BaseParam
		{
			/// <summary>
			/// 常設モード:0 　仮登場モード:1 指定しない:-1
			/// </summary>
			public int mode ;
		}

		public TopTask()
		{
			// タスクの識別
			type = ApiType.Type.ArenaTwoPickTop;
		}

		public override void SetParameter()
		{
			// 初期化（リクエスト）パラメータの作成
			ArenaTwoPickTopTaskParam param = new ArenaTwoPickTopTaskParam();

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

			// A successful response replaces the whole TwoPickInfo in Wizard.Data, so later tasks
			// such as ClassCharaChooseTask and FinishTask update this new instance.
			Wizard.Data.TwoPickInfo = new Scripts.Network.Data.TaskData.Arena.TwoPickInfo(this.ResponseData["data"]);

			return ret;
		}
	}
}
