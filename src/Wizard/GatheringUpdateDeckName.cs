/*
 * Renames one gathering deck, sending the deck number and new name as parameters of the
 * GatheringUpdateDeckName call. No response is parsed here.
 */
namespace Wizard
{
	public class GatheringUpdateDeckName : BaseTask
	{
		public class GatheringUpdateDeckNameParam : BaseParam
		{
			public int deck_no;

			public string deck_name;
		}

		public GatheringUpdateDeckName()
		{
			type = ApiType.Type.GatheringUpdateDeckName;
		}

		public void SetParameter(int deckNo, string deckName)
		{
			GatheringUpdateDeckNameParam gatheringUpdateDeckNameParam = new GatheringUpdateDeckNameParam();
			gatheringUpdateDeckNameParam.deck_no = deckNo;
			gatheringUpdateDeckNameParam.deck_name = deckName;
			base.Params = gatheringUpdateDeckNameParam;
		}
	}
}
