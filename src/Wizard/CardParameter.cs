/*
 * Turns one card master JSON row into a read-only record of the card: ids, kind, stats, skill
 * strings, texts, crafting values, format rules, and the effects and sounds of summoning, attack,
 * evolution, skills and destruction. The constructor reads every key through small helpers that
 * fall back to 0, false, an empty string, an empty array or a given vector when the key is missing
 * or null, so a partial row still builds. CopyAs derives a copy under a new id. IsAvailableFormat
 * and GetSameKindNumMaxInFormat answer each format's deck rules from the stored values.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// One card of the card master: its ids, kind, stats, skills, texts, crafting values and the
	/// effects and voices the battle plays for it. Built from one row of the card master JSON; a key
	/// the row leaves out keeps its default.
	/// </summary>
	public class CardParameter
	{
		// アンリミテッドで同名カードの採用枚数に制限がない
		public const int SAME_KIND_NUM_MAX_UNLIMITED_NONE = 0;

		/// <summary>
		/// The attack effect of a follower, before and after evolution.
		/// </summary>
		public class AttackEffectParameter
		{
			/// <summary>
			/// Every array holds two slots, index 0 for the unevolved follower and 1 for the
			/// evolved one, which the getters pick with isEvolution.
			/// </summary>
			private readonly string[] _effectPath = new string[2];
			private readonly string[] _se = new string[2];
			private readonly float[] _time = new float[2];
			private readonly EffectMgr.EngineType[] _engineType = new EffectMgr.EngineType[2];
			private readonly EffectMgr.MoveType[] _moveType = new EffectMgr.MoveType[2];

			public AttackEffectParameter(JsonData row)
			{
				// The prefix forms the keys: atk_effect and atk_se fill slot 0, and evo_atk_effect
				// and evo_atk_se fill slot 1.
				Set(0, row, "atk_");
				Set(1, row, "evo_atk_");
			}

			private void Set(int index, JsonData row, string prefix)
			{
				_effectPath[index] = Str(row, prefix + "effect");
				_se[index] = Str(row, prefix + "se");
				_time[index] = Float(row, prefix + "time");
				// Casts the raw int, so a missing key gives each enum's 0 value and an unlisted
				// number passes through unchecked.
				_engineType[index] = (EffectMgr.EngineType)Int(row, prefix + "engine_type");
				_moveType[index] = (EffectMgr.MoveType)Int(row, prefix + "move_type");
			}

			public string GetEffectPath(bool isEvolution) { return _effectPath[isEvolution ? 1 : 0]; }
			public string GetSe(bool isEvolution) { return _se[isEvolution ? 1 : 0]; }
			public float GetTime(bool isEvolution) { return _time[isEvolution ? 1 : 0]; }
			public EffectMgr.EngineType GetEffectEnginType(bool isEvolution) { return _engineType[isEvolution ? 1 : 0]; }
			public EffectMgr.MoveType GetMoveType(bool isEvolution) { return _moveType[isEvolution ? 1 : 0]; }
		}

		// ID
		public int CardId { get; private set; }
		public int BaseCardId { get; private set; }
		public int NormalCardId { get; private set; }
		public int ResourceCardId { get; private set; }
		public int FoilCardId { get; private set; }
		public bool IsFoil { get; private set; }
		public int CardSetId { get; private set; }

		// 種別・ステータス
		public string CardName { get; private set; }
		public CardBasePrm.ClanType Clan { get; private set; }
		public CardBasePrm.CharaType CharType { get; private set; }
		public string TribeName { get; private set; }
		public int Cost { get; private set; }
		public int Atk { get; private set; }
		public int Life { get; private set; }
		public int EvoAtk { get; private set; }
		public int EvoLife { get; private set; }
		public int Rarity { get; private set; }

		// スキル
		public string Skill { get; private set; }
		public string SkillCondition { get; private set; }
		public string SkillTarget { get; private set; }
		public string SkillOption { get; private set; }
		public string SkillPreprocess { get; private set; }
		public string SkillDescription { get; private set; }
		public string EvoSkillDescription { get; private set; }
		public string ConvertedSkillDescription { get; private set; }
		public string ConvertedEvoSkillDescription { get; private set; }

		// フレーバー・ボイス
		public string Description { get; private set; }
		public string EvoDescription { get; private set; }
		public string CardVoice { get; private set; }
		public string PlayVoice { get; private set; }
		public string EvoVoice { get; private set; }
		public string AtkVoice { get; private set; }
		public string DestroyVoice { get; private set; }
		public string SkillVoice { get; private set; }

		// 生成・分解
		public int UseRedEther { get; private set; }
		public int GetRedEther { get; private set; }
		public bool IsEnableFavorite { get; private set; }
		public bool IsNotCraftDestruct { get; private set; }

		// 種類
		public bool IsBasicCard { get; private set; }
		public bool IsPreReleaseCard { get; private set; }
		public bool IsPrizeCard { get; private set; }
		public bool IsPhantomCard { get; private set; }
		public bool IsMutationCard { get; private set; }

		// フォーマット
		public int SameKindNumMaxInUnlimited { get; private set; }
		public bool IsUnlimitedBanned { get; private set; }

		// 演出
		public AttackEffectParameter AtkEffectParameter { get; private set; }
		public string SummonEffectPath { get; private set; }
		public EffectMgr.EngineType SummonEffectType { get; private set; }
		public EffectMgr.MoveType SummonMoveType { get; private set; }
		public string SummonSePath { get; private set; }
		public float SummonTime { get; private set; }
		public string[] EvolEffectPath { get; private set; }
		public EffectMgr.EngineType EvoEffectType { get; private set; }
		public string[] EvolSePath { get; private set; }
		public float EvolTime { get; private set; }
		public Vector2 EvolTilling { get; private set; }
		public Vector2 EvolOffset { get; private set; }
		public string[] SkillEffectPath { get; private set; }
		public string[] SkillSe { get; private set; }
		public string[] EvoSkillEffectPath { get; private set; }
		public string[] EvoSkillSe { get; private set; }
		public string DestroyEffectPath { get; private set; }

		public CardParameter(JsonData row)
		{
			CardId = Int(row, "card_id");
			// Missing base and normal ids fall back to the card's own id.
			BaseCardId = Has(row, "base_card_id") ? Int(row, "base_card_id") : CardId;
			NormalCardId = Has(row, "normal_card_id") ? Int(row, "normal_card_id") : CardId;
			// Falls back to NormalCardId, not CardId: a row with card_id 100 and normal_card_id 50
			// but no resource_card_id gets ResourceCardId 50.
			ResourceCardId = Has(row, "resource_card_id") ? Int(row, "resource_card_id") : NormalCardId;
			// No fallback here, so a row without the key gives 0.
			FoilCardId = Int(row, "foil_card_id");
			IsFoil = Bool(row, "is_foil");
			CardSetId = Int(row, "card_set_id");

			CardName = Str(row, "card_name");
			Clan = (CardBasePrm.ClanType)Int(row, "clan");
			CharType = (CardBasePrm.CharaType)Int(row, "char_type");
			TribeName = Str(row, "tribe_name");
			Cost = Int(row, "cost");
			Atk = Int(row, "atk");
			Life = Int(row, "life");
			EvoAtk = Int(row, "evo_atk");
			EvoLife = Int(row, "evo_life");
			Rarity = Int(row, "rarity");

			Skill = Str(row, "skill");
			SkillCondition = Str(row, "skill_condition");
			SkillTarget = Str(row, "skill_target");
			SkillOption = Str(row, "skill_option");
			SkillPreprocess = Str(row, "skill_preprocess");
			SkillDescription = Str(row, "skill_disc");
			EvoSkillDescription = Str(row, "evo_skill_disc");
			// Converted from the values just read, so order matters: run before those reads,
			// Replace would be called on null and throw.
			ConvertedSkillDescription = ConvertDescription(SkillDescription);
			ConvertedEvoSkillDescription = ConvertDescription(EvoSkillDescription);

			Description = Str(row, "description");
			EvoDescription = Str(row, "evo_description");
			CardVoice = Str(row, "cv");
			PlayVoice = Str(row, "play_voice");
			EvoVoice = Str(row, "evo_voice");
			AtkVoice = Str(row, "atk_voice");
			DestroyVoice = Str(row, "destroy_voice");
			SkillVoice = Str(row, "skill_voice");

			UseRedEther = Int(row, "use_red_ether");
			GetRedEther = Int(row, "get_red_ether");
			// The only flag that defaults to true: a row without the key allows favoriting, and
			// only an explicit false turns it off.
			IsEnableFavorite = !Has(row, "is_enable_favorite") || Bool(row, "is_enable_favorite");
			IsNotCraftDestruct = Bool(row, "is_not_craft_destruct");

			IsBasicCard = Bool(row, "is_basic");
			IsPreReleaseCard = Bool(row, "is_pre_release");
			IsPrizeCard = Bool(row, "is_prize");
			IsPhantomCard = Bool(row, "is_phantom");
			IsMutationCard = Bool(row, "is_mutation");

			// A value of 0, which a missing key also gives, equals
			// SAME_KIND_NUM_MAX_UNLIMITED_NONE and adds no limit in unlimited.
			SameKindNumMaxInUnlimited = Int(row, "restricted_count");
			IsUnlimitedBanned = Bool(row, "is_unlimited_banned");

			// Reads the atk_ and evo_atk_ keys from this same row.
			AtkEffectParameter = new AttackEffectParameter(row);
			SummonEffectPath = Str(row, "summon_effect");
			SummonEffectType = (EffectMgr.EngineType)Int(row, "summon_engine_type");
			SummonMoveType = (EffectMgr.MoveType)Int(row, "summon_move_type");
			SummonSePath = Str(row, "summon_se");
			SummonTime = Float(row, "summon_time");
			// These lists may come as a JSON array or as a comma-separated string; Strs accepts
			// both.
			EvolEffectPath = Strs(row, "evo_effect");
			EvoEffectType = (EffectMgr.EngineType)Int(row, "evo_engine_type");
			EvolSePath = Strs(row, "evo_se");
			EvolTime = Float(row, "evo_time");
			// Tiling defaults to (1, 1) and offset to (0, 0), which leaves the texture mapping
			// unchanged when the row gives neither.
			EvolTilling = Vector(row, "evo_tilling", Vector2.one);
			EvolOffset = Vector(row, "evo_offset", Vector2.zero);
			SkillEffectPath = Strs(row, "skill_effect");
			SkillSe = Strs(row, "skill_se");
			EvoSkillEffectPath = Strs(row, "evo_skill_effect");
			EvoSkillSe = Strs(row, "evo_skill_se");
			DestroyEffectPath = Str(row, "destroy_effect");
		}

		/// <summary>
		/// The card under an id of its own (a sealed card's): a kind of its own, shown as the card
		/// it copies, phantom or not.
		/// </summary>
		public CardParameter CopyAs(int cardId, bool isPhantom)
		{
			// MemberwiseClone is shallow, so the copy shares the string arrays and the
			// AttackEffectParameter with the original, and changing an array's contents shows in
			// both.
			CardParameter copy = (CardParameter)MemberwiseClone();
			// ResourceCardId, FoilCardId and every other value are kept, so the copy keeps the
			// original's resource id under its new id.
			copy.CardId = cardId;
			copy.BaseCardId = cardId;
			copy.NormalCardId = cardId;
			copy.IsPhantomCard = isPhantom;
			return copy;
		}

		/// <summary>
		/// Whether a deck of the format may hold the card: rotation takes the basic cards and the
		/// card sets now in rotation, unlimited every card not banned from it, other formats any.
		/// </summary>
		public bool IsAvailableFormat(Format format)
		{
			switch (format)
			{
			case Format.Rotation:
			case Format.PreRotation:
				// Without load data, only basic cards count as available in rotation.
				return IsBasicCard || (Data.Load != null && Data.Load.data != null && Data.Load.data.RotationCardSetList.Contains(CardSetId));
			case Format.Unlimited:
				// Any format not listed falls to default and allows the card.
				return !IsUnlimitedBanned;
			default:
				return true;
			}
		}

		/// <summary>
		/// The copies of the card a deck of the format may hold: the format's own limit, lowered in
		/// unlimited for a restricted card.
		/// </summary>
		public int GetSameKindNumMaxInFormat(Format format, IFormatBehavior formatBehavior)
		{
			int max = formatBehavior.DeckSameKindCardNumMax;
			// With a format limit of 3, restricted_count 1 gives 1, 0 gives 3, and 5 still gives 3
			// because of Mathf.Min; outside unlimited the count is ignored.
			if (format == Format.Unlimited && SameKindNumMaxInUnlimited != SAME_KIND_NUM_MAX_UNLIMITED_NONE)
			{
				return Mathf.Min(max, SameKindNumMaxInUnlimited);
			}
			return max;
		}

		// 改行タグを改行に
		private static string ConvertDescription(string text)
		{
			// Only the exact tag <br> is replaced; the constructor passes only Str results here.
			return text.Replace("<br>", "\n");
		}

		private static bool Has(JsonData row, string key)
		{
			// False for a null row, a row that isn't an object, a missing key or a null value, so
			// each reader below indexes row[key] only once this holds.
			return row != null && row.IsObject && row.Keys.Contains(key) && row[key] != null;
		}

		private static int Int(JsonData row, string key)
		{
			// Missing keys read as 0, which the enum casts above turn into each enum's 0 value.
			return Has(row, key) ? row[key].ToInt() : 0;
		}

		private static float Float(JsonData row, string key)
		{
			return Has(row, key) ? (float)row[key].ToDouble() : 0f;
		}

		private static bool Bool(JsonData row, string key)
		{
			// Missing keys read as false.
			return Has(row, key) && row[key].ToBoolean();
		}

		private static string Str(JsonData row, string key)
		{
			return Has(row, key) ? row[key].ToString() : "";
		}

		// 配列またはカンマ区切りの文字列
		private static string[] Strs(JsonData row, string key)
		{
			// A missing key gives an empty array rather than null, so callers can loop without a
			// null check.
			if (!Has(row, key))
			{
				return new string[0];
			}
			JsonData value = row[key];
			List<string> list = new List<string>();
			// Array elements are taken as they are, empty ones included.
			if (value.IsArray)
			{
				for (int i = 0; i < value.Count; i++)
				{
					list.Add(value[i].ToString());
				}
			}
			else
			{
				// Empty pieces are dropped and none are trimmed: "a,,b" gives a and b, while "a,
				// b" keeps the leading space in " b".
				foreach (string item in value.ToString().Split(','))
				{
					if (item.Length > 0)
					{
						list.Add(item);
					}
				}
			}
			return list.ToArray();
		}

		private static Vector2 Vector(JsonData row, string key, Vector2 defaultValue)
		{
			// Needs an array of at least two numbers; extra entries are ignored, and anything else
			// gives the default.
			if (!Has(row, key) || !row[key].IsArray || row[key].Count < 2)
			{
				return defaultValue;
			}
			return new Vector2((float)row[key][0].ToDouble(), (float)row[key][1].ToDouble());
		}
	}
}
