/*
 * Holds one class's counters, read once from JSON and then changed through plain setters and
 * incrementers, plus static helpers that turn a clan into text keys, sprite names and a label
 * colour. Every JSON read goes through Int, which gives 0 for a missing or null key and otherwise
 * parses the value's text as an int. The rank match counts do not come from the constructor's
 * data; SetRankMatch fills them from a separate object.
 */
using LitJson;
using UnityEngine;
using Wizard;

/// <summary>
/// The player's standing in one class (level, experience, leader skin, rank match), with the
/// kinds of a leader's emotions, motions and faces and the class's label look.
/// </summary>
public class ClassCharaPrm
{
	public enum EmotionType
	{
		NULL = 0,
		GREET,
		THANK,
		APOLOGY,
		PRAISE,
		SURPRISE,
		WORRY,
		CONFUSE,
		PROVOCATION,
		SELECT,
		LEADER_SELECT,
		BATTLESTART_SAME,
		BATTLESTART_DIFF,
		WIN,
		LOSE,
		STORY_LOSE,
		RETIRE,
		DAMAGE_S_1,
		DAMAGE_S_2,
		DAMAGE_S_3,
		DAMAGE_L_1,
		DAMAGE_L_2,
		EVOLUTION_1,
		EVOLUTION_2,
		EVOLUTION_3,
		INVALID_PRESS_CHARA_3_2,
	}

	public enum MotionType
	{
		idle,
		damage,
	}

	public enum FaceType
	{
		skin_01,
		skin_02,
	}

	public int class_id;
	public int class_chara_level;
	public int class_chara_experience;
	public int skin_id;
	public int rank_match_win;
	public int rank_match_lose;
	// Battles and wins with the class, and its longest run of wins
	public int class_chara_battle_count;
	public int class_chara_win;
	public int continue_win_number;

	/// <summary>
	/// rank_match_win and rank_match_lose are not read here and stay 0 until SetRankMatch is
	/// called.
	/// </summary>
	public ClassCharaPrm(JsonData data)
	{
		class_id = Int(data, "class_id");
		class_chara_level = Int(data, "level");
		class_chara_experience = Int(data, "exp");
		skin_id = Int(data, "leader_skin_id");
		class_chara_battle_count = Int(data, "battle_count");
		class_chara_win = Int(data, "win_count");
		continue_win_number = Int(data, "max_successive_win_number");
	}

	/// <summary>Makes the character (of the character master) the class's leader: its skin becomes the class's.</summary>
	public void SetCurrentCharaId(int charaId)
	{
		// Looks the character up in the master list; an unknown id leaves skin_id unchanged.
		ClassCharacterMasterData chara = Data.Master.ClassCharacterList.Find(c => c.chara_id == charaId);
		if (chara != null)
		{
			skin_id = chara.skin_id;
		}
	}

	public int GetClassCharaWin()
	{
		return class_chara_win;
	}

	public void AddClassCharaWin()
	{
		class_chara_win++;
	}

	public void AddClassCharaBattleCount()
	{
		class_chara_battle_count++;
	}

	public int GetContinueWinNumber()
	{
		return continue_win_number;
	}

	public void SetContinueWinNumber(int number)
	{
		continue_win_number = number;
	}

	public void SetRankMatch(JsonData data)
	{
		// These are the same key names as the constructor's win count, but read from a different
		// object; here they fill the rank match counts.
		rank_match_win = Int(data, "win_count");
		rank_match_lose = Int(data, "lose_count");
	}

	public int GetClassCharaLv()
	{
		return class_chara_level;
	}

	public int GetClassCharaExp()
	{
		return class_chara_experience;
	}

	public void SetClassCharaLv(int level)
	{
		class_chara_level = level;
	}

	public void SetClassCharaExp(int exp)
	{
		class_chara_experience = exp;
	}

	private static int Int(JsonData data, string key)
	{
		// If data is not an object, every field becomes 0.
		return data.IsObject && data.Keys.Contains(key) && data[key] != null ? int.Parse(data[key].ToString()) : 0;
	}

	public static string GetNameText(CardBasePrm.ClanType clan)
	{
		// For example, DRAGON (4) looks up "Class_Name_4".
		return Data.SystemText.Get("Class_Name_" + (int)clan);
	}

	public static string GetIconSpriteName(CardBasePrm.ClanType clan)
	{
		// The number is padded to two digits, so WITCH (3) gives "icon_class_03".
		return "icon_class_" + ((int)clan).ToString("00");
	}

	public static string GetNtIconSpriteName(CardBasePrm.ClanType clan)
	{
		return "nt_icon_class_" + ((int)clan).ToString("00");
	}

	/// <summary>
	/// Gives the label the class's colour.
	/// </summary>
	public static void SetClassLabelSetting(UILabel label, CardBasePrm.ClanType clan)
	{
		label.color = ClassColor(clan);
	}

	private static Color32 ClassColor(CardBasePrm.ClanType clan)
	{
		switch (clan)
		{
			case CardBasePrm.ClanType.ELF: return new Color32(120, 200, 90, 255);
			case CardBasePrm.ClanType.ROYAL: return new Color32(230, 200, 80, 255);
			case CardBasePrm.ClanType.WITCH: return new Color32(90, 130, 230, 255);
			case CardBasePrm.ClanType.DRAGON: return new Color32(230, 140, 60, 255);
			case CardBasePrm.ClanType.NECRO: return new Color32(170, 90, 200, 255);
			case CardBasePrm.ClanType.VAMPIRE: return new Color32(210, 60, 70, 255);
			case CardBasePrm.ClanType.BISHOP: return new Color32(240, 240, 210, 255);
			case CardBasePrm.ClanType.NEMESIS: return new Color32(80, 200, 220, 255);
			// Clans with no colour here, such as NEUTRAL and NONE, use the normal text colour.
			default: return LabelDefine.TEXT_COLOR_NORMAL;
		}
	}
}
