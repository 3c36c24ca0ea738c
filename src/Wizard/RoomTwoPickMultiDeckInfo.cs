/*
 * Holds the decks of a room's two-pick match. DeckList is filled from either a LitJson answer or a
 * dictionary message. Each reader builds a new array that replaces the old one, and Reset sets it
 * back to null. Missing fields become 0, false or an empty card list. A missing deck_list gives an
 * empty array, not null.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The decks a room's two-pick match was played with, one for each game, with the game's
	/// outcome. Null until the room's deck list has come.
	/// </summary>
	public class RoomTwoPickMultiDeckInfo
	{
		public class DeckResultInfo
		{
			public int _classId;
			public int _skinId;
			public int _opponentClassId;
			public bool _isWin;
			/// <summary>
			/// Created with each info, so a deck without card ids has an empty list rather than
			/// null.
			/// </summary>
			public List<int> _cardIds = new List<int>();
		}

		/// <summary>
		/// Null after Reset and before any SetDeckList; an empty array when the answer had no
		/// decks.
		/// </summary>
		public DeckResultInfo[] DeckList { get; private set; }

		public void Reset()
		{
			DeckList = null;
		}

		/// <summary>
		/// Reads deck_list from the room's answer.
		/// </summary>
		public void SetDeckList(JsonData data)
		{
			List<DeckResultInfo> list = new List<DeckResultInfo>();
			// If any of these checks fails the list stays empty, and DeckList becomes an empty
			// array.
			if (data != null && data.IsObject && data.Keys.Contains("deck_list") && data["deck_list"] != null && data["deck_list"].IsArray)
			{
				JsonData decks = data["deck_list"];
				for (int i = 0; i < decks.Count; i++)
				{
					JsonData deck = decks[i];
					DeckResultInfo info = new DeckResultInfo();
					info._classId = Has(deck, "class_id") ? deck["class_id"].ToInt() : 0;
					info._skinId = Has(deck, "leader_skin_id") ? deck["leader_skin_id"].ToInt() : 0;
					info._opponentClassId = Has(deck, "opponent_class_id") ? deck["opponent_class_id"].ToInt() : 0;
					info._isWin = Has(deck, "is_win") && deck["is_win"].ToBoolean();
					// A card_id_array that is not an array is skipped, and the deck keeps its
					// empty card list.
					if (Has(deck, "card_id_array") && deck["card_id_array"].IsArray)
					{
						for (int j = 0; j < deck["card_id_array"].Count; j++)
						{
							info._cardIds.Add(deck["card_id_array"][j].ToInt());
						}
					}
					list.Add(info);
				}
			}
			DeckList = list.ToArray();
		}

		/// <summary>
		/// Reads deck_list from a message of the room's real-time connection.
		/// </summary>
		public void SetDeckList(Dictionary<string, object> data)
		{
			List<DeckResultInfo> list = new List<DeckResultInfo>();
			object decks;
			if (data != null && data.TryGetValue("deck_list", out decks) && decks is List<object>)
			{
				foreach (object item in (List<object>)decks)
				{
					// Elements that are not dictionaries are skipped, so the array can be shorter
					// than deck_list.
					Dictionary<string, object> deck = item as Dictionary<string, object>;
					if (deck == null)
					{
						continue;
					}
					DeckResultInfo info = new DeckResultInfo();
					object value;
					if (deck.TryGetValue("class_id", out value)) { info._classId = ConvertValue.ToInt(value); }
					if (deck.TryGetValue("leader_skin_id", out value)) { info._skinId = ConvertValue.ToInt(value); }
					if (deck.TryGetValue("opponent_class_id", out value)) { info._opponentClassId = ConvertValue.ToInt(value); }
					// is_win may come as a bool or a number, and any nonzero number counts as a
					// win: 1 gives true, 0 gives false.
					if (deck.TryGetValue("is_win", out value)) { info._isWin = value is bool ? (bool)value : ConvertValue.ToInt(value) != 0; }
					// Card ids are read only from a List<object>; any other shape leaves the card
					// list empty.
					if (deck.TryGetValue("card_id_array", out value) && value is List<object>)
					{
						foreach (object id in (List<object>)value)
						{
							info._cardIds.Add(ConvertValue.ToInt(id));
						}
					}
					list.Add(info);
				}
			}
			DeckList = list.ToArray();
		}

		private static bool Has(JsonData data, string key)
		{
			return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null;
		}
	}
}
