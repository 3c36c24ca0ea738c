/*
 * Request task with no parameters that fetches the item acquisition history. On success it
 * replaces Wizard.Data.ItemAcquireHistoryInfo with a new object built from the data's histories
 * array.
 */
using LitJson;
using UnityEngine;
using Wizard.Scripts.Network.Data;

namespace Wizard.Scripts.Network.Task.ItemAcquireHistory
{
	/// <summary>
	/// 獲得アイテム情報取得API
	/// </summary>
	public class ItemAcquireHistoryInfoTask : BaseTask
	{
		public class ItemAcquireHistoryInfoTaskParam : BaseParam
		{
		}

		public ItemAcquireHistoryInfoTask()
		{
			// タスクの識別
			this.type = ApiType.Type.ItemAcquireHistoryInfo;
		}

		public void SetParameter()
		{
			// 初期化（リクエスト）パラメータの作成
			ItemAcquireHistoryInfoTaskParam param = new ItemAcquireHistoryInfoTaskParam();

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

			// On a failed result the previously stored history is left in place.
			Wizard.Data.ItemAcquireHistoryInfo = new Scripts.Network.Data.TaskData.ItemAcquireHistoryInfo(ResponseData["data"]["histories"]);

			return ret;
		}
	}
}
