/*
 * Request task that sends the chosen class id for a two-pick draft. On success it stores class
 * info, deck info and the candidate card list in the shared TwoPickInfo, in that order.
 */
using LitJson;
using Wizard.Scripts.Network.Task;

namespace Wizard.Scripts.Network.Task.Arena.TwoPick
{
	/// <summary>
	/// クラス（クラスキャラ）選択
	/// </summary>
	public class ClassCharaChooseTask : BaseTask
	{
		public class ArenaTwoPickClassCharaChooseTaskParam : BaseParam
		{
			/// <summary>
			/// 選択したクラスのID
			/// </summary>
			public int class_id;
		}

		public ClassCharaChooseTask()
		{
			// タスクの識別
			type = ApiType.Type.ArenaTwoPickClassCharaChoose;
		}

		public void SetParameter(int class_id)
		{
			// 初期化（リクエスト）パラメータの作成
			ArenaTwoPickClassCharaChooseTaskParam param = new ArenaTwoPickClassCharaChooseTaskParam();

			param.class_id = class_id;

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

			// All three setters act on the TwoPickInfo instance already held in Wizard.Data rather
			// than creating a new one.
			Wizard.Data.TwoPickInfo.SetClassInfo(data["class_info"]);
			Wizard.Data.TwoPickInfo.SetDeckInfo(data["deck_info"]);
			Wizard.Data.TwoPickInfo.SetCandidateCardList(data["candidate_card_list"]);

			return ret;
		}

	}
}
