/*
 * Request task that exchanges a card, sending its card id and the parent gacha id. On a successful
 * response it updates the player's owned goods counts from the returned reward_list.
 */
using Wizard.Scripts.Network.Task;

namespace Wizard.Scripts.Network.Data.TaskData.SpotCardExchange
{
	/// <summary>
	/// スポットカード交換
	/// </summary>
	public class GachaPointExchangeTask : BaseTask
	{
		public class GachaPointExchangeTaskParam : BaseParam
		{
			/// <summary>
			/// スポットカードのid
			/// </summary>
			public int card_id;

			/// <summary>
			/// ガチャのマスタデータのid
			/// </summary>
			public int parent_gacha_id;
		}

		public GachaPointExchangeTask()
		{
			// タスクの識別
			type = ApiType.Type.GachaPointExchange;
		}

		public void SetParameter(int cardId, int parentGachaId)
		{
			// 初期化（リクエスト）パラメータの作成
			GachaPointExchangeTaskParam param = new GachaPointExchangeTaskParam();

			param.card_id = cardId;
			param.parent_gacha_id = parentGachaId;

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

			// Reached only after base.Parse reports success; a failed result is returned before
			// any goods count changes.
			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(this.ResponseData["data"]["reward_list"]);

			return ret;
		}
	}
}
