/*
 * Refreshes SealedData's card info, passing false as the second argument, and its deck-completed
 * state from the response. Any other result is returned unchanged.
 */
using LitJson;

namespace Wizard
{
	/// <summary>
	/// シールドバトル 獲得カード情報取得タスク
	/// </summary>
	public class SealedGetCardInfoTask : BaseTask
	{
		public SealedGetCardInfoTask()
		{
			type = ApiType.Type.ArenaSealedGetCardInfo;
		}

		protected override int Parse()
		{
			var ret = base.Parse();
			if (ret != 1)
			{//异常数据直接返回
				return ret;
			}

			JsonData data = ResponseData["data"];
			var sealedData = Data.ArenaData.SealedData;
			sealedData.SetSealedCardInfo(data, false);
			sealedData.SetDeckCompleted(data);

			return ret;
		}

	}

}
