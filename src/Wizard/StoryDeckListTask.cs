/*
 * Loads the decks usable on a story stage and builds a display list in which leader skins may be
 * replaced per class. The constructor picks the limited or normal stage API and keeps the
 * class-to-skin override map. SetParameter sets the story id and the allowed class list. Parse
 * keeps the unmodified rotation and unlimited custom decks for GetOriginalCustomDeckData, while
 * each deck shown is a clone with its skin resolved and random skin turned off.
 */
using LitJson;
using NetworkTask = Cute.NetworkTask;
using System.Linq;
using System.Collections.Generic;

namespace Wizard
{
	public class StoryDeckListTask : BaseTask {
		public class DeckInfoTaskParam : BaseParam {
			public int story_id;
		}
		public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }

		/// <summary>
		/// Null until a successful Parse, so GetOriginalCustomDeckData must be called only after
		/// one.
		/// </summary>
		private List<DeckData> _originalRotationDeckList;
		private List<DeckData> _originalUnlimitedDeckList;

		private Dictionary<int, int> _dictDeckSkinIdOverride;
		private List<int> _ableDeckClassIdList;

		public StoryDeckListTask (Dictionary<int, int> dictDeckSkinIdOverride, bool isLimited) {
			type = isLimited ? ApiType.Type.LimitedStageDeckInfo : ApiType.Type.StageDeckInfo;

			_dictDeckSkinIdOverride = dictDeckSkinIdOverride;
		}
		
		/// <summary>
		/// _ableDeckClassIdList must be set here before Parse runs, because the skin override step
		/// reads it for classes with no entry in the map.
		/// </summary>
		public void SetParameter(int storyId, List<int> ableDeckClassIdList) {
			var p = new DeckInfoTaskParam ();
			p.story_id = storyId;
			this.Params = p;
			_ableDeckClassIdList = ableDeckClassIdList;
		}

		/// <summary>
		/// Returns null for any format other than Rotation or Unlimited, and when no deck has that
		/// id.
		/// </summary>
		public DeckData GetOriginalCustomDeckData(Format deckFormat, int deckId) {
			DeckData targetDeck = null;

			if (deckFormat == Format.Rotation) {
				targetDeck = _originalRotationDeckList.FirstOrDefault(deck => deck.GetDeckID() == deckId);
			}
			else if (deckFormat == Format.Unlimited) {
				targetDeck = _originalUnlimitedDeckList.FirstOrDefault(deck => deck.GetDeckID() == deckId);
			}

			return targetDeck;
		}
		
		protected override int Parse() {
			int result = base.Parse();
			if(result != (int)NetworkTask.ResultCode.Success) {
				return result;
			}

			JsonData responseData = ResponseData ["data"];
			
			_originalRotationDeckList  = DeckListUtility.ParseDeckListJson(responseData ["user_deck_rotation"],    Format.Rotation,    DeckAttributeType.CustomDeck);
			_originalUnlimitedDeckList = DeckListUtility.ParseDeckListJson(responseData ["user_deck_unlimited"],   Format.Unlimited,   DeckAttributeType.CustomDeck);
			List<DeckData> trialDeckList   = DeckListUtility.ParseDeckListJson(responseData ["trial_deck_list"],       Format.Rotation,    DeckAttributeType.TrialDeck);
			List<DeckData> buildDeckList   = DeckListUtility.ParseDeckListJson(responseData ["build_deck_list"],       Format.Max,         DeckAttributeType.BuildDeck);
			List<DeckData> defaultDeckList = DeckListUtility.ParseDeckListJson(responseData["default_deck_list"],   Format.Max,           DeckAttributeType.DefaultDeck);

			DisplayDeckListParamData = new DisplayDeckListParamData ();
			DisplayDeckListParamData.AddDeckList(CopyAndReplaceDeckListSkinOverride(_originalRotationDeckList));
			DisplayDeckListParamData.AddDeckList(CopyAndReplaceDeckListSkinOverride(_originalUnlimitedDeckList));
			DisplayDeckListParamData.AddDeckList(CopyAndReplaceDeckListSkinOverride(trialDeckList));
			DisplayDeckListParamData.AddDeckList(CopyAndReplaceDeckListSkinOverride(buildDeckList));
			DisplayDeckListParamData.AddDeckList(CopyAndReplaceDeckListSkinOverride(defaultDeckList));
			
			GameMgr.GetIns ().GetDataMgr ().SetMaintenanceCardIds (ResponseData ["data"] ["maintenance_card_list"]);
			
			return result;
		}

		private List<DeckData> CopyAndReplaceDeckListSkinOverride(List<DeckData> deckList) {
			List<DeckData> returnList = new List<DeckData>();

			foreach (DeckData deck in deckList) {
				DeckData replacedDeck = CopyAndReplaceDeckSkinOverride(deck, _dictDeckSkinIdOverride);
				returnList.Add(replacedDeck);
			}

			return returnList;
		}

		/// <summary>
		/// A skin in the override map for the deck's class wins; otherwise a class in the allowed
		/// list gets GetSkinId(true); otherwise the clone keeps its skin. With map {3: 50} and
		/// allowed [1, 3], a class 3 deck gets skin 50, a class 1 deck gets GetSkinId(true), and a
		/// class 2 deck is unchanged. A deck with no cards returns as an unchanged clone with
		/// IsSkinRandom untouched.
		/// </summary>
		private DeckData CopyAndReplaceDeckSkinOverride(DeckData deck, Dictionary<int, int> dictDeckSkinIdOverride) {
			DeckData replacedDeck = deck.Clone();

			if (replacedDeck.IsNoCard()) {
				return replacedDeck;
			}

			int tempDeckClassId = replacedDeck.GetDeckClassID();
			int tempSkinId;
			if (dictDeckSkinIdOverride.TryGetValue(tempDeckClassId, out tempSkinId)) {
				replacedDeck.SetSkinId(tempSkinId);
			}
			else if (_ableDeckClassIdList.Contains(tempDeckClassId)) {
				replacedDeck.SetSkinId(replacedDeck.GetSkinId(true));
			}
			
			replacedDeck.IsSkinRandom = false;

			return replacedDeck;
		}
	}
}
