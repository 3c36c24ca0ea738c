/*
 * Stores maintenance card ids in the data manager, expanded to three ids per listed card.
 */
using LitJson;

namespace Wizard
{
	public class SealedGetMaintCardListTask : BaseTask
	{
		public SealedGetMaintCardListTask()
		{
			type = ApiType.Type.ArenaSealedGetMaintCardList;
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			JsonData data = ResponseData["data"]["maintenance_card_list"];
			int count = data.Count;

			int[] cardIds = null;
			if (count > 0)
			{
				// Each card yields its own id, ConvertToSealedCardId(id) and
				// ConvertToSealedCardId(id, true), so two cards fill six slots. An empty list
				// leaves the array null, and that null is passed on.
				cardIds = new int[count * 3];
			}

			int i = 0;
			for (int j = 0; j < count; ++j)
			{
				int cardId = data[j]["card_id"].ToInt();
				cardIds[i++] = cardId;
				cardIds[i++] = SealedData.ConvertToSealedCardId(cardId);
				cardIds[i++] = SealedData.ConvertToSealedCardId(cardId, true);
			}
			GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(cardIds);

			return ret;
		}
	}
}
