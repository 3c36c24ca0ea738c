/*
 * Fetches the decks usable in a gathering and, on a successful response, gathers them into one
 * DisplayDeckListParamData along with the gathering's deck format.
 */
namespace Wizard
{
	public class GatheringDeckListTask : BaseTask
	{
		public Format DeckFormat { get; private set; }

		public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }

		public GatheringDeckListTask()
		{
			type = ApiType.Type.GatheringDeckList;
		}

		protected override int Parse()
		{
			int result = base.Parse();
			// Only a base result of 1 lets parsing continue. Any other code is returned unchanged
			// and leaves both properties unset.
			if (result != 1)
			{
				return result;
			}
			LitJson.JsonData jsonData = base.ResponseData["data"];
			DeckFormat = Data.ParseApiFormat(jsonData["deck_format"].ToInt());
			DisplayDeckListParamData = new DisplayDeckListParamData();
			// Custom, trial and default decks are added in that order. Trial decks are always
			// parsed as Rotation, whatever DeckFormat the response gives.
			DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(jsonData["deck_list"], DeckFormat, DeckAttributeType.CustomDeck));
			DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(jsonData["trial_deck_list"], Format.Rotation, DeckAttributeType.TrialDeck));
			DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(jsonData["default_deck_list"], DeckFormat, DeckAttributeType.DefaultDeck));
			return result;
		}
	}
}
