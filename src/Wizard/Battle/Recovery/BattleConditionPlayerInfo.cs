using System.Collections.Generic;
using LitJson;

namespace Wizard.Battle.Recovery
{
	/// <summary>
	/// One side of a recorded battle: its class, character, sleeve, emote and deck, as the record's
	/// "player" or "enemy" entry holds them.
	/// </summary>
	public class BattleConditionPlayerInfo
	{
		public int ClassId { get; private set; }
		public int CharaId { get; private set; }
		public int SleeveId { get; private set; }
		public string EmoteId { get; private set; }
		public List<DeckCardInfo> DeckCardInfos { get; private set; }
		/// <summary>Cards on the field at the start take their printed values unless the entry says otherwise.</summary>
		public bool UseDefaultInPlayCardValue { get; private set; }

		public BattleConditionPlayerInfo(JsonData jsonData, bool useDefaultInPlayCardValue)
		{
			UseDefaultInPlayCardValue = useDefaultInPlayCardValue;
			ClassId = (int)RecordJson.GetLong(jsonData, "clan_type", 0);
			CharaId = (int)RecordJson.GetLong(jsonData, "chara_id", 0);
			SleeveId = (int)RecordJson.GetLong(jsonData, "sleeve_id", 0);
			EmoteId = RecordJson.GetString(jsonData, "emote_id", "");
			DeckCardInfos = new List<DeckCardInfo>();
			JsonData deck = RecordJson.Get(jsonData, "deck");
			if (deck != null && deck.IsArray)
			{
				for (int i = 0; i < deck.Count; i++)
				{
					DeckCardInfos.Add(new DeckCardInfo(deck[i]));
				}
			}
		}
	}

	/// <summary>The enemy side of a recorded battle; a computer enemy also keeps its AI settings.</summary>
	public class BattleConditionEnemyInfo : BattleConditionPlayerInfo
	{
		public int? AIDifficulty { get; private set; }
		public int? AILevel { get; private set; }
		public int? AIMaxLife { get; private set; }
		public int? AIDeckId { get; private set; }
		public int? AIStyleId { get; private set; }
		public int? AIEmoteId { get; private set; }
		public bool AIUseInnerEmote { get; private set; }

		public BattleConditionEnemyInfo(JsonData jsonData, bool useDefaultInPlayCardValue)
			: base(jsonData, useDefaultInPlayCardValue)
		{
			AIDifficulty = RecordJson.GetNullableInt(jsonData, "ai_difficulty");
			AILevel = RecordJson.GetNullableInt(jsonData, "ai_logic_level");
			AIMaxLife = RecordJson.GetNullableInt(jsonData, "ai_max_life");
			AIDeckId = RecordJson.GetNullableInt(jsonData, "ai_deck_id");
			AIStyleId = RecordJson.GetNullableInt(jsonData, "ai_style_id");
			AIEmoteId = RecordJson.GetNullableInt(jsonData, "ai_emote_id");
			AIUseInnerEmote = RecordJson.GetBool(jsonData, "ai_use_inner_emote", false);
		}
	}

	/// <summary>A card of a recorded deck: its index name, id and name.</summary>
	public class DeckCardInfo
	{
		public string Index { get; private set; }
		public int? CardId { get; private set; }
		public string Name { get; private set; }

		public DeckCardInfo(JsonData jsonData)
		{
			Index = RecordJson.GetString(jsonData, "index", "");
			CardId = RecordJson.GetNullableInt(jsonData, "id");
			Name = RecordJson.GetString(jsonData, "name", "");
		}
	}

	/// <summary>Reads of a record's values that may be missing.</summary>
	internal static class RecordJson
	{
		public static JsonData Get(JsonData data, string key)
		{
			if (data == null || !data.IsObject || !data.Keys.Contains(key))
			{
				return null;
			}
			return data[key];
		}

		public static long GetLong(JsonData data, string key, long defaultValue)
		{
			JsonData value = Get(data, key);
			return value == null ? defaultValue : value.ToLong();
		}

		public static int? GetNullableInt(JsonData data, string key)
		{
			JsonData value = Get(data, key);
			return value == null ? (int?)null : value.ToInt();
		}

		public static bool GetBool(JsonData data, string key, bool defaultValue)
		{
			JsonData value = Get(data, key);
			if (value == null)
			{
				return defaultValue;
			}
			return value.IsBoolean ? (bool)value : value.ToLong() != 0;
		}

		public static string GetString(JsonData data, string key, string defaultValue)
		{
			JsonData value = Get(data, key);
			if (value == null)
			{
				return defaultValue;
			}
			return value.IsString ? (string)value : value.ToJson();
		}
	}
}
