/*
 * Base for arena entry tasks. GetTaskInstance returns a TwoPick.EntryTask for mode 1 and null for
 * any other mode. On success, Parse updates owned goods from reward_list and then passes the data
 * object to the subclass's SetResponseParams.
 */
using LitJson;

namespace Wizard.Scripts.Network.Task.Arena
{
	public abstract class ArenaEntryTaskBase : BaseTask
	{
		public abstract void SetParameter(int consumeItemType);

		public static ArenaEntryTaskBase GetTaskInstance(int mode)
		{
			ArenaEntryTaskBase instance = null;

			if (mode == 1)
			{
				instance = new TwoPick.EntryTask();
			}

			return instance;
		}

		/// <summary>
		/// レスポンス処理
		/// </summary>
		protected override int Parse()
		{
			// 親の処理を呼び出してレスポンスデータを作成
			int ret = base.Parse();

			// 以下はレスポンスデータのパースです
			if (ret != Result.SUCCESS)
			{
				return ret;
			}

			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(this.ResponseData["data"]["reward_list"]);
			SetResponseParams(ResponseData["data"]);

			return ret;
		}

		protected abstract void SetResponseParams(JsonData data);
	}
}
