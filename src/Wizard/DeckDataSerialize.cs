/*
 * Saves a deck's id, class number, sleeve id, skin id and format to player preferences under keys
 * given to the constructor, and builds a new DeckData back from them. The card id list is stored
 * as JSON only when CardIdListKey has been set. Save and Load therefore read and write the same
 * set of values only if that key is set the same way before each call.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class DeckDataSerialize
	{
		private KeyValuePair<string, int> _deckIdKey;
		private KeyValuePair<string, int> _classNoKey;
        private KeyValuePair<string, string> _sleeveIdKey;
		private KeyValuePair<string, int> _skinIdKey;
		private KeyValuePair<string, int> _formatKey;
		/// <summary>
		/// Nullable so the card list stays optional; only the CardIdListKey setter assigns it.
		/// </summary>
		private KeyValuePair<string, string>? _cardIdListKey;

        public KeyValuePair<string, string> CardIdListKey
        {
            set
            {
                _cardIdListKey = value;
            }
        }

        public DeckDataSerialize
		(
			KeyValuePair<string, int> deckIdKey,
			KeyValuePair<string, int> classKey,
			KeyValuePair<string, string> sleeveKey,
            KeyValuePair<string, int> skinKey,
            KeyValuePair<string, int> formatKey
		)
		{
			_deckIdKey = deckIdKey;
			_classNoKey = classKey;
			_sleeveIdKey = sleeveKey;
			_skinIdKey = skinKey;
			_formatKey = formatKey;
		}

		public void Save(DeckData deck)
		{
			PlayerPrefsWrapper.SetValue(_deckIdKey, deck.GetDeckID());
			PlayerPrefsWrapper.SetValue(_classNoKey, deck.GetDeckClassID());
			// The sleeve id is stored as its decimal string, and Load turns it back with
			// long.Parse, so a stored value that is not a number throws there.
			PlayerPrefsWrapper.SetValue(_sleeveIdKey, deck.GetDeckSleeveID().ToString());
			PlayerPrefsWrapper.SetValue(_skinIdKey, deck.GetSkinId());
			PlayerPrefsWrapper.SetValue(_formatKey, (int)deck.Format);

			if (_cardIdListKey != null)
			{
				string json_card_list = LitJson.JsonMapper.ToJson(deck.GetCardIdList());
				PlayerPrefsWrapper.SetValue(_cardIdListKey.Value, json_card_list);
			}
		}

		public DeckData Load()
		{
			// The format is read first because the DeckData constructor needs it; the other values
			// are set on the new deck afterwards.
			DeckData deck = new DeckData((Format)PlayerPrefsWrapper.GetValue(_formatKey));
			deck.SetDeckID(PlayerPrefsWrapper.GetValue(_deckIdKey));
			deck.SetDeckClassID(PlayerPrefsWrapper.GetValue(_classNoKey));
			deck.SetDeckSleeveID(long.Parse(PlayerPrefsWrapper.GetValue(_sleeveIdKey)));
			deck.SetSkinId(PlayerPrefsWrapper.GetValue(_skinIdKey));

			if(_cardIdListKey != null)
			{
				var json_card_list = LitJson.JsonMapper.ToObject<List<int>>(PlayerPrefsWrapper.GetValue(_cardIdListKey.Value));
				deck.SetCardIdList(json_card_list, false);
			}

			return deck;
		}
	}
}
