/*
 * Requests the deck list with format All and assembles DisplayDeckListParamData from custom
 * rotation and unlimited decks, optional pre-rotation decks, default decks and trial decks. The
 * parameter is set in the constructor, so no SetParameter call is needed before sending. After
 * parsing, it hands maintenance_card_list to the data manager and makes the assembled list the
 * data manager's CurrentDeckListParamData.
 */
using Cute;
using LitJson;
using NetworkTask = Cute.NetworkTask;

namespace Wizard
{
	public class PracticeDeckInfoTask : BaseTask {
		public class PracticeDeckInfoTaskParam : BaseParam
		{
			public int deck_format;
		}
		public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }
		
		public PracticeDeckInfoTask () {
			type = ApiType.Type.DeckInfo;
			var sendCardIndex = new PracticeDeckInfoTaskParam ();
			sendCardIndex.deck_format = Data.FormatConvertApi (Format.All);
			this.Params = sendCardIndex;
		}
		
		protected override int Parse () {
			int result = base.Parse ();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}

			JsonData responseData = ResponseData ["data"];
			DisplayDeckListParamData = new DisplayDeckListParamData ();
			DisplayDeckListParamData.AddDeckList (DeckListUtility.ParseDeckListJson (responseData ["user_deck_rotation"],    Format.Rotation,    DeckAttributeType.CustomDeck));
			DisplayDeckListParamData.AddDeckList (DeckListUtility.ParseDeckListJson (responseData ["user_deck_unlimited"],   Format.Unlimited,   DeckAttributeType.CustomDeck));
			// Pre-rotation decks are added only when the reply has the key and Prerelease status
			// is PRE_ROTATION. They are parsed as PreRotation but added under Format.Max through
			// AddDeckListWithFormat.
			if (ResponseData ["data"].Keys.Contains ("user_deck_pre_rotation") && Prerelease.Status == Prerelease.eStatus.PRE_ROTATION) {
				DisplayDeckListParamData.AddDeckListWithFormat (DeckListUtility.ParseDeckListJson (responseData ["user_deck_pre_rotation"], Format.PreRotation, DeckAttributeType.CustomDeck), Format.Max);
			}
			// Default decks are parsed under Format.Max, and trial decks under Rotation.
			DisplayDeckListParamData.AddDeckList (DeckListUtility.ParseDeckListJson (responseData ["default_deck_list"],   Format.Max,   DeckAttributeType.DefaultDeck));
			DisplayDeckListParamData.AddDeckList (DeckListUtility.ParseDeckListJson (responseData ["trial_deck_list"],       Format.Rotation,    DeckAttributeType.TrialDeck));
			GameMgr.GetIns ().GetDataMgr ().SetMaintenanceCardIds (ResponseData ["data"] ["maintenance_card_list"]);
            GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData = DisplayDeckListParamData;

            return result;
		}
	}
}
