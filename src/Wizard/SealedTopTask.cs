/*
 * Loads the sealed top screen into SealedData: entry, class, card info (passing true),
 * deck-completed and battle-result info, in that order.
 */
using LitJson;

namespace Wizard
{
	public class SealedTopTask : BaseTask
	{
		public SealedTopTask()
		{
			type = ApiType.Type.ArenaSealedTop;
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			JsonData data = ResponseData["data"];
			var sealedData = Data.ArenaData.SealedData;
			sealedData.SetEntryInfo(data);
			sealedData.SetClassInfo(data);
			sealedData.SetSealedCardInfo(data, true);
			sealedData.SetDeckCompleted(data);
			sealedData.SetBattleResultInfo(data);
			return ret;
		}
	}

}
