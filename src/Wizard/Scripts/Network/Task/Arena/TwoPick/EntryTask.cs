/*
 * Two-pick entry task that sends the type of item consumed to join.
 */
using LitJson;
using Wizard.Scripts.Network.Task;
using Wizard.Scripts.Network.Task.Arena;

namespace Wizard.Scripts.Network.Task.Arena.TwoPick
{
	/// <summary>
	/// 参加
	/// </summary>
	public class EntryTask : ArenaEntryTaskBase
	{
		public class ArenaTwoPickPrepareTaskParam : BaseParam
		{
			/// <summary>
			/// 参加の際に消費するアイテム番号
			/// </summary>
			public int consume_item_type;
		}

		public EntryTask()
		{
			// タスクの識別
			type = ApiType.Type.ArenaTwoPickEntry;
		}

		public override void SetParameter(int consumeItemType)
		{
			// 初期化（リクエスト）パラメータの作成
			ArenaTwoPickPrepareTaskParam param = new ArenaTwoPickPrepareTaskParam();

			param.consume_item_type = consumeItemType;

			//　通信データに添付するパラメータを登録
			base.Params = param;
		}

		/// <summary>
		/// Called by ArenaEntryTaskBase.Parse after the goods update. Both the entry data and a
		/// fresh TwoPickInfo are built from the same data object, replacing any earlier values in
		/// Wizard.Data.
		/// </summary>
		protected override void SetResponseParams(JsonData data)
		{
			Wizard.Data.TwoPickEntry = new Scripts.Network.Data.TaskData.Arena.TwoPick.Entry(data);
			Wizard.Data.TwoPickInfo = new Scripts.Network.Data.TaskData.Arena.TwoPickInfo(data);
		}
	}
}
