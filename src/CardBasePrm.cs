/*
 * Holds the card-kind enums and small tests on them. The tests compare CharaType values only, and
 * a type's display name comes from system text under a key built from the enum's number.
 */
using Wizard;

/// <summary>
/// The kinds a card is sorted by: its class (clan), its type and its tribes.
/// </summary>
public class CardBasePrm
{
	public enum ClanType
	{
		NONE = -1,
		NEUTRAL = 0,
		/// <summary>
		/// ALL shares 0 with NEUTRAL, and MIN shares 1 with ELF. MAX, NUM and CLAN_TYPE_MAX are all
		/// 9, so the eight classes run from MIN up to just below MAX.
		/// </summary>
		ALL = NEUTRAL,
		ELF = 1,
		MIN = ELF,
		ROYAL = 2,
		WITCH = 3,
		DRAGON = 4,
		NECRO = 5,
		VAMPIRE = 6,
		BISHOP = 7,
		NEMESIS = 8,
		MAX = 9,
		NUM = MAX,
		CLAN_TYPE_MAX = MAX,
		ALL_NOT_BASE = 11,
		SHADOW = 12,
	}

	public enum CharaType
	{
		NONE = 0,
		NORMAL = 1,
		FIELD = 2,
		CHANT_FIELD = 3,
		SPELL = 4,
		EVOLUTION = 5,
		CLASS = 6,
		MAX = 7,
	}

	public enum TribeType
	{
		NONE = 0,
		ALL = 1,
		LORD = 2,
		LEVIN = 3,
		LEGION = 4,
		MAX = 5,
	}

	public static bool IsFollowerCard(CharaType type)
	{
		// Evolved cards count as followers too.
		return type == CharaType.NORMAL || type == CharaType.EVOLUTION;
	}

	public static bool IsSpellCard(CharaType type)
	{
		return type == CharaType.SPELL;
	}

	public static bool IsAmuletCard(CharaType type)
	{
		return type == CharaType.FIELD || type == CharaType.CHANT_FIELD;
	}

	public static string GetCardTypeName(CharaType type)
	{
		// For example, SPELL (4) looks up "Card_Type_4".
		return Data.SystemText.Get("Card_Type_" + (int)type);
	}
}
