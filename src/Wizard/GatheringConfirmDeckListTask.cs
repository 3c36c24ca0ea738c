/*
 * Reads one format's deck list from the reply. Data.ParseApiFormat converts deck_format, and that
 * format is both exposed as DeckFormat and used to parse deck_list as custom decks into
 * DisplayDeckListParamData.
 */
using LitJson;

namespace Wizard
{
	public class GatheringConfirmDeckListTask : BaseTask {
		public Format DeckFormat { get; private set; }
		public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }
		
		public GatheringConfirmDeckListTask () {
			type = ApiType.Type.GatheringConfirmDeckList;
		}
		
		protected override int Parse () {
			int result = base.Parse ();
			if(result != (int)Cute.NetworkTask.ResultCode.Success) {
				return result;
			}

			JsonData data = ResponseData ["data"];
			DeckFormat = Data.ParseApiFormat(data ["deck_format"].ToInt());

			DisplayDeckListParamData = new DisplayDeckListParamData ();
			DisplayDeckListParamData.AddDeckList (DeckListUtility.ParseDeckListJson (data ["deck_list" ], DeckFormat, DeckAttributeType.CustomDeck));
			
		    return result;
		}
	}
}
