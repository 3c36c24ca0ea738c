/*
 * Holds settings shared across the game as static state, plus small helpers that use them. A
 * language table maps Unity system languages to language keys, display names and font folders.
 * Every language query searches that table through FindProp, and a lookup that misses falls back
 * to Chs or to the table's first entry. Layout vectors and colours are read-only, while the load
 * flag and game font can be changed. The other helpers write numbers in Chinese numerals, report
 * memory in megabytes and prepare text for NGUI labels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Values shared across the game: load state, fonts, languages, layers, card layout and colours,
/// and text helpers for labels.
/// </summary>
public static class Global
{
	/// <summary>
	/// Enum names double as language keys: LanguageProp stores the value's ToString(), so the keys
	/// are "Chs", "Cht", "Kor" and "Eng".
	/// </summary>
	public enum LANG_TYPE
	{
		Chs,
		Cht,
		Kor,
		Eng
	}

	/// <summary>A language the player can pick: its key and the name shown for it.</summary>
	public class LanguageProp
	{
		public string LangType;
		public string DisplayName;
		public SystemLanguage[] SystemLanguages;
		public string FontLangType;

		/// <summary>
		/// systemLanguages is params, so one entry can claim several Unity languages; Chs lists
		/// both ChineseSimplified and Chinese.
		/// </summary>
		public LanguageProp(LANG_TYPE langType, string displayName, string fontLangType, params SystemLanguage[] systemLanguages)
		{
			LangType = langType.ToString();
			DisplayName = displayName;
			FontLangType = fontLangType;
			SystemLanguages = systemLanguages;
		}
	}

	public enum Layer
	{
		/// <summary>
		/// Values are Unity layer indices, not masks; a culling or raycast mask needs 1 &lt;&lt;
		/// value, e.g. 256 for BATTLE_FIELD_OBJECT.
		/// </summary>
		DEFAULT = 0,
		BATTLE_FIELD_OBJECT = 8,
		LOW_PRIORITY_EFFECT = 9
	}

	public static class EffectName
	{
		public const string CMN_UI_COST_1 = "cmn_ui_cost_1";
		public const string CMN_CARD_CLASSCHANGE_1 = "cmn_card_classchange_1";
	}

	public static class SE
	{
		/// <summary>
		/// The sound key is the matching effect key with an se_ prefix.
		/// </summary>
		public const string CMN_CARD_CLASSCHANGE_1 = "se_cmn_card_classchange_1";
	}

	/// <summary>Set once the game's data and assets have finished loading.</summary>
	public static bool IS_LOAD_ALLDONE = false;

	public static Font GAME_FONT = null;
	public static string GAME_FONT_NAME = "W7";

	/// <summary>
	/// Order matters because GetFontLangType falls back to the first entry. Eng has no entry, so
	/// "Eng" is not a supported key here and its font folder resolves to the first entry's.
	/// </summary>
	public static readonly List<LanguageProp> LanguagePropList = new List<LanguageProp>
	{
		new LanguageProp(LANG_TYPE.Chs, "简体中文", "Chs", SystemLanguage.ChineseSimplified, SystemLanguage.Chinese),
		new LanguageProp(LANG_TYPE.Cht, "繁體中文", "Cht", SystemLanguage.ChineseTraditional),
		new LanguageProp(LANG_TYPE.Kor, "한국어", "Kor", SystemLanguage.Korean)
	};

	/// <summary>Background image of each class, by class id - 1.</summary>
	public static readonly string[] ClassBgImageNames =
	{
		"bg_class_1", "bg_class_2", "bg_class_3", "bg_class_4",
		"bg_class_5", "bg_class_6", "bg_class_7", "bg_class_8"
	};

	// Card layout.
	public static readonly Vector3 CARD_BASE_POS = new Vector3(0f, 0f, 0f);
	public static readonly Vector3 CARD_BASE_ROT = new Vector3(0f, 0f, 0f);
	public static readonly Vector3 CARD_BATTLE_SCALE = new Vector3(1f, 1f, 1f);
	public static readonly Vector3 CARD_BATTLE_ROTATION = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// Offsets on a card face: cost at top left, name along the top, attack at bottom left and life
	/// at bottom right.
	/// </summary>
	public static readonly Vector3 POSITION_COST_ICON = new Vector3(-0.52f, 0.78f, 0f);
	public static readonly Vector3 POSITION_NAME_TEXT = new Vector3(0.08f, 0.8f, 0f);
	public static readonly Vector3 POSITION_ATK_ICON = new Vector3(-0.52f, -0.8f, 0f);
	public static readonly Vector3 POSITION_LIFE_ICON = new Vector3(0.52f, -0.8f, 0f);
	public static readonly Vector3 SCALE_CARD_ICON = new Vector3(1f, 1f, 1f);
	public static readonly Vector3 SCALE_NAME_TEXT = new Vector3(1f, 1f, 1f);
	public static readonly Vector3 EP_PANEL_POSITION_PLAYER = new Vector3(3.3f, -1.6f, 0f);
	/// <summary>
	/// Player and enemy class positions mirror each other across y = 0.
	/// </summary>
	public static readonly Vector3 CLASS_BATTLE_POSITION_PLAYER = new Vector3(0f, -2.75f, 0f);
	public static readonly Vector3 CLASS_BATTLE_POSITION_ENEMY = new Vector3(0f, 2.75f, 0f);
	public static readonly Vector3 CLASS_BATTLE_SCALE = new Vector3(1f, 1f, 1f);

	// Card label colours.
	public static readonly Color CARD_DEFAULT_COLOR = Color.white;
	/// <summary>
	/// Passive and power-down colours hold the same value but are separate fields, so changing one
	/// leaves the other as it is.
	/// </summary>
	public static readonly Color CARD_PASSIVE_COLOR = new Color(1f, 0.35f, 0.35f, 1f);
	public static readonly Color CARD_BLESS_EFFECT_COLOR = new Color(0.4f, 1f, 0.4f, 1f);
	public static readonly Color CARD_POWERDOWN_EFFECT_COLOR = new Color(1f, 0.35f, 0.35f, 1f);
	public static readonly Color CARD_LABEL_FRAME_TEXT_RED_COLOR = new Color(1f, 0.2f, 0.2f, 1f);
	public static readonly Color CARD_LABEL_FRAME_TEXT_COLOR_3D_NT = Color.white;
	public static readonly Color CARD_LABEL_FRAME_COST_COLOR_3D_NT = new Color(0.1f, 0.25f, 0.45f, 1f);
	public static readonly Color CARD_LABEL_FRAME_ATTACK_COLOR = new Color(0.35f, 0.25f, 0.05f, 1f);
	public static readonly Color CARD_LABEL_FRAME_HEALTH_COLOR = new Color(0.45f, 0.05f, 0.05f, 1f);
	/// <summary>
	/// These two share a value too, but each can be changed on its own.
	/// </summary>
	public static readonly Color CARD_LABEL_FRAME_LESS_THAN_MAX_COLOR = new Color(0.5f, 0f, 0f, 1f);
	public static readonly Color CARD_LABEL_FRAME_LESS_THAN_BASE_COLOR = new Color(0.5f, 0f, 0f, 1f);
	public static readonly Color FORMAT_COLOR_ROTATION_NT = new Color(0.3f, 0.6f, 1f, 1f);
	public static readonly Color FORMAT_COLOR_UNLIMITED_NT = new Color(0.85f, 0.45f, 1f, 1f);

	// Card frame and effect colours.
	public static readonly Color FRAME_COLOR_CAN_ACT = new Color(0.3f, 1f, 0.3f, 1f);
	// A follower that may act but not attack the leader (on the turn it came into play).
	public static readonly Color FRAME_COLOR_CAN_ACT_RESTRICTED = new Color(1f, 1f, 0.3f, 1f);
	public static readonly Color FRAME_COLOR_SKILL_YELLOW = new Color(1f, 0.9f, 0.2f, 1f);
	public static readonly Color FRAME_COLOR_SKILL_LIGHT_BLUE = new Color(0.4f, 0.85f, 1f, 1f);
	public static readonly Color FRAME_COLOR_SELECTABLE = new Color(1f, 0.6f, 0.1f, 1f);
	public static readonly Color PROTECTION_COLOR_DAMAGE_CUT = new Color(0.4f, 0.7f, 1f, 1f);
	public static readonly Color PROTECTION_COLOR_INDESTRUCTIBLE = new Color(1f, 0.85f, 0.3f, 1f);
	public static readonly Color PROTECTION_COLOR_MULTI_INVALID = new Color(0.7f, 0.4f, 1f, 1f);
	public static readonly Color PROTECTION_COLOR_DAMAGE_REFLECTION = new Color(1f, 0.4f, 0.4f, 1f);
	public static readonly Color EVOLVE_TRAIL_COLOR_NORMAL = new Color(1f, 0.85f, 0.3f, 1f);
	public static readonly Color EVOLVE_TRAIL_COLOR_SKILL = new Color(0.4f, 0.85f, 1f, 1f);

	// Effect colour of each class's field.
	public static readonly Color EFFECT_COLOR_ELF = new Color(0.4f, 1f, 0.4f, 1f);
	public static readonly Color EFFECT_COLOR_ROYAL = new Color(1f, 0.85f, 0.3f, 1f);
	public static readonly Color EFFECT_COLOR_WITCH_2 = new Color(0.4f, 0.5f, 1f, 1f);
	public static readonly Color EFFECT_COLOR_DRAGON = new Color(1f, 0.55f, 0.2f, 1f);
	public static readonly Color EFFECT_COLOR_NECROMANCER = new Color(0.7f, 0.4f, 1f, 1f);
	public static readonly Color EFFECT_COLOR_VANPIRE = new Color(1f, 0.2f, 0.3f, 1f);
	public static readonly Color EFFECT_COLOR_BISHOP = new Color(1f, 1f, 0.8f, 1f);
	public static readonly Color EFFECT_COLOR_NEMESIS = new Color(0.4f, 0.9f, 1f, 1f);

	public static SystemLanguage GetSystemLanguage()
	{
		return Application.systemLanguage;
	}

	public static bool IsSupportedSystemLanguage(SystemLanguage language)
	{
		// Array.IndexOf returns -1 when the language is absent, so >= 0 means some entry lists it.
		return FindProp(p => Array.IndexOf(p.SystemLanguages, language) >= 0) != null;
	}

	/// <summary>The language key for a system language; the default language when it has none.</summary>
	public static string GetLanguageType(SystemLanguage language)
	{
		LanguageProp prop = FindProp(p => Array.IndexOf(p.SystemLanguages, language) >= 0);
		// A Unity language that no entry lists, English for example, yields the Chs key rather
		// than null.
		return prop != null ? prop.LangType : LANG_TYPE.Chs.ToString();
	}

	public static bool IsSupportedLanguageType(string langType)
	{
		return FindProp(p => p.LangType == langType) != null;
	}

	public static string GetDisplayLanguage(string langType)
	{
		LanguageProp prop = FindProp(p => p.LangType == langType);
		// An unknown key gives an empty name, not null.
		return prop != null ? prop.DisplayName : string.Empty;
	}

	/// <summary>The font folder of a language key; the default language's for an unknown key.</summary>
	public static string GetFontLangType(string langType)
	{
		LanguageProp prop = FindProp(p => p.LangType == langType);
		return prop != null ? prop.FontLangType : LanguagePropList[0].FontLangType;
	}

	private static LanguageProp FindProp(Predicate<LanguageProp> match)
	{
		// List.Find returns the first match in table order, or null when nothing matches.
		return LanguagePropList.Find(match);
	}

	/// <summary>True when the text language writes words with spaces between them.</summary>
	public static bool IsAlphabetLanguage()
	{
		return Cute.CustomPreference.GetTextLanguage() == LANG_TYPE.Eng.ToString();
	}

	/// <summary>A number written in Chinese numerals (0 to 99999).</summary>
	public static string GetNumberForChinese(int number)
	{
		const string digits = "零一二三四五六七八九";
		string[] units = { "", "十", "百", "千", "万" };
		// Zero, negative numbers and numbers above 99999 come back as plain Arabic digits, since
		// the units stop at 万.
		if (number <= 0 || number > 99999)
		{
			return number.ToString();
		}
		// Each digit's unit is its power of ten counted from the right. A run of zeros writes one
		// 零 only when a nonzero digit follows, so trailing zeros vanish: 105 gives 一百零五 and 100
		// gives 一百.
		string text = number.ToString();
		StringBuilder result = new StringBuilder();
		bool zero = false;
		for (int i = 0; i < text.Length; i++)
		{
			int digit = text[i] - '0';
			int unit = text.Length - 1 - i;
			if (digit == 0)
			{
				zero = true;
				continue;
			}
			if (zero)
			{
				result.Append(digits[0]);
				zero = false;
			}
			// A leading one in the tens place drops its 一, so 12 gives 十二, while 112 keeps it as
			// 一百一十二.
			if (!(digit == 1 && unit == 1 && result.Length == 0))
			{
				result.Append(digits[digit]);
			}
			result.Append(units[unit]);
		}
		return result.ToString();
	}

	/// <summary>Megabytes of memory the game has allocated.</summary>
	public static float getUsedMemory()
	{
		// GetTotalAllocatedMemory reports bytes, and dividing by 1024 * 1024 gives megabytes;
		// 52428800 bytes gives 50.
		return UnityEngine.Profiling.Profiler.GetTotalAllocatedMemory() / (1024f * 1024f);
	}

	/// <summary>Megabytes of memory of the device.</summary>
	public static int getSystemMemorySize()
	{
		return SystemInfo.systemMemorySize;
	}

	/// <summary>The text without NGUI's [..] markup.</summary>
	public static string ConvertToWithoutBBCode(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		StringBuilder result = new StringBuilder(text.Length);
		int index = 0;
		while (index < text.Length)
		{
			// When ParseSymbol recognises a markup tag, it moves index past the tag and returns
			// true, so the tag is skipped. A '[' it does not recognise is copied as text, so
			// "[ff0000]Hi[-]" becomes "Hi".
			if (text[index] == '[' && NGUIText.ParseSymbol(text, ref index))
			{
				continue;
			}
			result.Append(text[index]);
			index++;
		}
		return result.ToString();
	}

	public static int GetTextLineCount(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}
		// Counts the '\n' separators plus one, so a trailing newline adds an empty line: "a\nb\n"
		// counts 3.
		return text.Split('\n').Length;
	}

	/// <summary>The text wrapped to the label's width and line settings.</summary>
	public static string GetConvertWrapText(UILabel label, string text)
	{
		if (label == null || string.IsNullOrEmpty(text))
		{
			return text;
		}
		string wrapped;
		// Wrap works from the label's current font, size and dimensions, so those must be set
		// before this is called.
		label.Wrap(text, out wrapped);
		return wrapped;
	}

	/// <summary>Sets a card's name on its label, shrinking the label's width to fit long names.</summary>
	public static void SetRepositionNameLabel(UILabel label, string name)
	{
		if (label == null)
		{
			return;
		}
		label.text = name;
		// ShrinkContent lets NGUI scale the text down when it is larger than the label's
		// dimensions, instead of letting it overflow.
		label.overflowMethod = UILabel.Overflow.ShrinkContent;
	}
}
