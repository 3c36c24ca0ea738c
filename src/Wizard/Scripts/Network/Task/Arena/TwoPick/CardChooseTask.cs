/*
 * Request task that sends the id of the card picked in a two-pick draft. On success it updates the
 * shared TwoPickInfo with the new deck info and, while the draft is not complete, with the next
 * candidate cards.
 */
using LitJson;
using Wizard.Scripts.Network.Task;

namespace Wizard.Scripts.Network.Task.Arena.TwoPick
{
	/// <summary>
	/// カードを選択
	/// </summary>
	public class CardChooseTask : BaseTask
	{
		public class ArenaTwoPickCardChooseTaskParam : BaseParam
		{
			/// <summary>
			/// 選択したカードのID
			/// </summary>
			public int selected_id;
		}

		public CardChooseTask()
		{
			// タスクの識別
			type = ApiType.Type.ArenaTwoPickCardChoose;
		}

		public void SetParameter(int selected_id)
		{
			// 初期化（リクエスト）パラメータの作成
			ArenaTwoPickCardChooseTaskParam param = new ArenaTwoPickCardChooseTaskParam();

			param.selected_id = selected_id;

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

			// Deck info must be stored first, because the completion check below reads it from
			// TwoPickInfo.
			Wizard.Data.TwoPickInfo.SetDeckInfo(data["deck_info"]);

			// 選択完了後はcandidate_card_listが null なのでここで処理を終了
			if (Wizard.Data.TwoPickInfo.deckInfo.isSelectCompleted)
			{
				return ret;
			}

			Wizard.Data.TwoPickInfo.SetCandidateCardList(data["candidate_card_list"]);

			return ret;
		}

	}
}
