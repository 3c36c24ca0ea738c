/*
 * Plays sound effects through Toolbox.AudioManager, either by a registered TYPE or by raw cue and
 * sheet strings. Load records one cue string per TYPE, and Play and PlayLoop choose a cue sheet
 * from the TYPE's integer value and play that stored cue on it. String plays of cues containing
 * "btl" or "smn" pass through a short duplicate filter backed by one shared record of the last
 * such cue and its time. The constructor creates two CriAtomSource components and applies the
 * saved SE volume and mute to the "SE" category.
 */
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

public class Se
{
	/// <summary>
	/// Last throttled cue name and the time it was accepted. It starts as "NONE", which contains
	/// neither "btl" nor "smn", so the first throttled cue always passes.
	/// </summary>
	public class BtlSmnSEPlayTimeAndSeName
	{
		public DateTime PlayTime { get; private set; }

		public string SeName { get; private set; }

		public BtlSmnSEPlayTimeAndSeName()
		{
			PlayTime = DateTime.Now;
			SeName = "NONE";
		}

		public void SetValue(DateTime playTime, string seName)
		{
			PlayTime = playTime;
			SeName = seName;
		}
	}

	/// <summary>
	/// Each member's integer value drives cue sheet selection in AddSeCueSheetPlay, so inserting or
	/// reordering members changes which sheet a type plays from.
	/// </summary>
	public enum TYPE
	{
		NONE,
		MAX,
		BREAKCARD,
		SYS_CARD_SCROLL,
		SYS_COMMON_BUTTON,
		SYS_COMMON_CANCEL,
		SYS_COMMON_DECIDE,
		SYS_TITLE_START,
		SYS_BTN_DECIDE,
		SYS_BTN_DECIDE_TRANS,
		SYS_BTN_CANCEL,
		SYS_BTN_ON,
		SYS_BTN_OFF,
		SYS_SCENARIO_UI_VISI,
		SYS_SCENARIO_UI_INVISI,
		SYS_SCENARIO_VOICE_ON,
		SYS_SCENARIO_VOICE_OFF,
		SYS_BTN_CANCEL_TRANS,
		SYS_SWITCH_MENU,
		SYS_MENU_CARD,
		SYS_SWITCH_MENU_CARD,
		SYS_TOGGLE_ON,
		SYS_TOGGLE_OFF,
		SYS_SLIDE_BTN,
		SYS_CARD_INFO,
		SYS_MYPAGE_EVOLVE,
		SYS_DRAG_CARD,
		SYS_DECK_CARD_MOVE_IN,
		SYS_DECK_CARD_MOVE_OUT,
		SYS_USE_RED_ETHER,
		SYS_GET_RED_ETHER,
		SYS_CARDLIST_REVERSE,
		SYS_DECK_IN,
		SYS_DECK_OUT,
		SYS_GIFT_ALL,
		SYS_DIALOG_OPEN,
		SYS_DL_CARD_APPEAR,
		SYS_CARD_INFO_SMALL,
		SYS_CARD_INFO_CANCEL,
		SYS_FEED_TEXT,
		SYS_SCROLL,
		SYS_BAR_SLIDE,
		SYS_CARD_TOUCH,
		SYS_CARD_MOVE_SINGLE_1,
		SYS_CARD_MOVE_SINGLE_2,
		SYS_CARD_MOVE_SINGLE_3,
		SYS_2PICK_SELECT,
		SYS_2PICK_BOX_OPEN,
		SYS_WINDOW_MOVE,
		SYS_ROOM_IN,
		SYS_ROOM_OUT,
		SYS_LOTTERY_BOX_TOUCH,
		SE_BATTLE_MIN,
		BATTLE_START_VS,
		DRAW,
		DRAW_CARD_OPEN_LG,
		DRAW_CARD_OPEN,
		MULLIGAN_SELECT_REPLACE_CARD,
		MULLIGAN_CANCEL_REPLACE_CARD,
		MULLIGAN_DECIDE,
		MULLIGAN_CARD_RETURN,
		SET_CARD_TO_HAND,
		SYS_BREAK_CHARACTER,
		SYS_TURN_END,
		SYS_TURN_END_CONFIRM,
		SYS_BATTLE_EVOLVE,
		SYS_BATTLE_EVOLVE_DRAG,
		SYS_BATTLE_EVOLVE_CUTIN,
		SYS_BATTLE_EVOLVE_SKILL,
		SYS_SPELL_CAST,
		SYS_SUMMON_FALL,
		SYS_SUMMON_CARD_DROP,
		SYS_CAMERA_ZOOM_OUT,
		SYS_ACTUVATE_TURNEND_BUTTON,
		SYS_YOURTURN,
		SYS_SUMMON_LANDING,
		SYS_ENEMY_CARD_OPEN,
		SYS_ENEMY_SET_CARD_TO_HAND,
		SYS_ARROW_DRAG,
		SYS_ARROW_SELECT,
		SYS_DRAG_SLIDE,
		SYS_RESULT_GAUGEUP,
		SYS_RESULT_LEVELUP,
		SYS_RESULT_RANKUP,
		SYS_RESULT_WINDOW_APPER,
		SYS_RESULT_YOUWIN,
		SYS_RESULT_YOULOSE,
		SYS_RESULT_PUZZLE_RESET,
		SYS_RANK_UP_MACH_BEGIN,
		SYS_RANK_UP_MACH_WINDOW_MOVE,
		SYS_RANK_UP_MACH_WIN,
		SYS_RANK_UP_MACH_SUCCESS,
		SYS_RANK_UP_MACH_LOSE,
		SYS_RANK_UP_MACH_FAILED,
		SYS_RANK_UP_MACH_RANK_DOWN,
		SYS_RANK_UP_MACH_SUCCES_2,
		SYS_OPEN_SEQUENCE_CARD,
		SYS_CMN_CARD_DRAW_4,
		SYS_CMN_CARD_SELECT_3,
		SYS_CMN_CARD_RETURN_1,
		SYS_ATTACK_ICON_1,
		SYS_ATTACK_ICON_2,
		SYS_ATTACK_ICON_3,
		SYS_HAND_MOVE_CENTER,
		SYS_HAND_MOVE_RIGHT,
		SYS_BREAK_LEADER,
		SYS_BREAK_LEADER_ST1,
		SYS_APPEAR_MANA,
		SYS_APPEAR_LEADER,
		SYS_CMN_CLASS_DECKOUT_1,
		SE_SYS_WIN_REWARD_BOX_SMALL,
		SE_SYS_WIN_REWARD_BOX_BIG,
		SYS_CMN_UI_EP_6,
		SE_BATTLE_MAX,
		SE_BATTLE_JINGLE_MIN,
		SYS_JINGLE_WIN,
		SYS_JINGLE_LOSE,
		SE_BATTLE_JINGLE_MAX,
		SE_GACHA_MIN,
		SYS_GACHA_LEGEND,
		SYS_GACHA_EPIC,
		SYS_GACHA_RARE,
		SYS_GACHA_COMMON,
		SYS_GACHA_OPEN,
		SYS_GACHA_APPEAR,
		SYS_GACHA_MOVE,
		SYS_GACHA_CHOICE,
		SYS_GACHA_BACK,
		SYS_GACHA_RARE_LOOP,
		SYS_GACHA_EPIC_LOOP,
		SYS_GACHA_LEGEND_LOOP,
		SYS_GACHA_CARD_OUT,
		SYS_GACHA_CARD_IN,
		SE_GACHA_MAX,
		SE_PROLOGUE_MIN,
		SYS_PROLOGUE_CHAR_APPEAR,
		SYS_PROLOGUE_CHAR_APPEAR_EFFECT,
		SYS_PROLOGUE_CHAR_LEAVE,
		SE_PROLOGUE_MAX,
		SE_MAP_MIN,
		SYS_MAP_CLEAR,
		SYS_MAP_CAMERA_MOVE,
		SYS_MAP_NEW_AREA_RELEASE,
		SYS_MAP_CUTIN_TEXT,
		SE_MAP_TREE_EFFECT,
		SE_MAP_SECTION9_CHAPTER1,
		SE_MAP_SECTION9_CHAPTER2,
		SE_MAP_SECTION9_CHANGE_CHAPTER,
		SE_MAP_MAX,
		SE_LOGIN_BONUS_MIN,
		LOGIN_BONUS_STAMP_1,
		LOGIN_BONUS_STAMP_2,
		LOGIN_BONUS_STAMP_NEXT,
		LOGIN_BONUS_STAMP_BIG,
		LOGIN_BONUS_STAMP_SMALL,
		SE_LOGIN_BONUS_MAX,
		INSTRUCTION_ASSAULT,
		INSTRUCTION_FRONT,
		SE_POPUP_CHECK_ON,
		SE_POPUP_CHECK_OFF,
		SYS_BTN_DECIDE_BATTLE_FIELD,
		SYS_BTN_BACK_BATTLE_FIELD,
		SYS_COMMON_SELECT,
		SYS_CHECK_ON,
		SYS_CHECK_OFF,
		SYS_BTN_SWITCH_ON,
		SYS_BTN_SWITCH_OFF,
		SYS_SELECT_CONDITION,
		SYS_SELECT_CANCEL,
		SYS_FAVORITE_ON,
		SYS_FAVORITE_OFF,
		SYS_DECK_LISTPANEL_OPEN,
		SYS_DECK_LISTPANEL_DOWN,
	}

	private CriAtomSource m_SeAudioSource;

	/// <summary>
	/// The looping source. The constructor attaches its fader, and AisacChange adjusts its AISAC
	/// control.
	/// </summary>
	private CriAtomSource m_SeAudioSourcLoop;

	private const string CATEGORY_NAME = "SE";

	public const string CUESHEETNAME_LOGINBONUS = "se_login";

	private Dictionary<TYPE, string> m_AudioData;

	private float m_volume;

	private bool m_isMuted;

	/// <summary> バトルのスペルとサモンのSEの重複チェックの時間 </summary>
	private const int BTL_SMN_SE_DUPLICATE_CHECK_MILLISECOND = 180;

	private BtlSmnSEPlayTimeAndSeName _btlSmnSEPlayTimeAndSeName;

	public Se()
	{
		CriAtom.AttachDspBusSetting("DspBusSetting_0");
		m_SeAudioSource = GameMgr.GetIns().GetGameObjMgr().GetGameObj()
			.AddComponent<CriAtomSource>();
		m_SeAudioSource.loop = false;
		m_SeAudioSource.playOnStart = false;
		m_SeAudioSource.use3dPositioning = false;
		m_SeAudioSourcLoop = GameMgr.GetIns().GetGameObjMgr().GetGameObj().AddComponent<CriAtomSource>();
		m_SeAudioSourcLoop.loop = true;
		m_SeAudioSourcLoop.playOnStart = false;
		m_SeAudioSourcLoop.use3dPositioning = false;
		// With the fader attached, stops on this source fade out over the time set on the next
		// line (150 ms) instead of cutting off.
		m_SeAudioSourcLoop.player.AttachFader();
		m_SeAudioSourcLoop.player.SetFadeOutTime(150);
		m_AudioData = new Dictionary<TYPE, string>();
		_btlSmnSEPlayTimeAndSeName = new BtlSmnSEPlayTimeAndSeName();
		SetVolume(Wizard.PlayerPrefsWrapper.GetValue(Wizard.PlayerPrefsWrapper.SE_VOLUME));
		Mute(Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.SOUND_MUTE));
	}

	/// <summary>
	/// Duplicate loads keep the first string, and the stored string is later played as this type's
	/// cue.
	/// </summary>
	public void Load(TYPE SeType, string Path)
	{
		if (!m_AudioData.ContainsKey(SeType))
		{
			m_AudioData.Add(SeType, Path);
		}
	}

	public void UnLoad(TYPE SeType)
	{
		if (m_AudioData.ContainsKey(SeType))
		{
			m_AudioData.Remove(SeType);
		}
	}

	public void SetVolume(float Prm)
	{
		CriAtomExCategory.SetVolume("SE", Prm);
		m_volume = Prm;
	}

	public float GetVolume()
	{
		return m_volume;
	}

	public void Mute(bool isMute)
	{
		CriAtomExCategory.Mute("SE", isMute);
		m_isMuted = isMute;
	}

	public bool IsMuted()
	{
		return m_isMuted;
	}

	public void SetAisac(string cuename, string param, float num)
	{
		Toolbox.AudioManager.SetAisac(cuename, param, num);
	}

	public void SetAisac(TYPE SeType, string param, float num)
	{
		// Throws KeyNotFoundException for a type that was never loaded. Unlike Play, nothing
		// catches it here.
		Toolbox.AudioManager.SetAisac(m_AudioData[SeType], param, num);
	}

	/// <summary>
	/// Picks the cue sheet by comparing the enum's integer value against fixed ranges and falls
	/// back to "preinstall" outside all of them. For example, a value of 50 falls in 46..107 and
	/// plays from "se_battle", 110 plays from "bgm_btl_jingle", and 200 plays from "preinstall".
	/// The bounds are plain numbers, so they depend on the enum's member order.
	/// </summary>
	private void AddSeCueSheetPlay(TYPE SeType)
	{
		int typeValue = (int)SeType;
		string cueSheetName = "preinstall";
		if (typeValue >= 46 && typeValue <= 107)
		{
			cueSheetName = "se_battle";
		}
		else if (typeValue >= 108 && typeValue <= 111)
		{
			cueSheetName = "bgm_btl_jingle";
		}
		else if (typeValue >= 112 && typeValue <= 127)
		{
			cueSheetName = "se_gacha";
		}
		else if (typeValue >= 128 && typeValue <= 132)
		{
			cueSheetName = "se_st_prologue";
		}
		else if (typeValue >= 133 && typeValue <= 142)
		{
			cueSheetName = "se_st_map";
		}
		else if (typeValue >= 143 && typeValue <= 147)
		{
			cueSheetName = "se_login";
		}
		// An unloaded type throws KeyNotFoundException here. Both callers catch it and log it.
		Toolbox.AudioManager.PlaySeFromName(cueSheetName, m_AudioData[SeType], false, 0f, 0L);
	}

	public void Play(TYPE SeType)
	{
		if (SeType == TYPE.NONE)
		{
			return;
		}
		// Unloaded types and audio manager errors are logged instead of thrown, so a failed effect
		// never interrupts the caller.
		try
		{
			AddSeCueSheetPlay(SeType);
		}
		catch
		{
			Debug.LogError("SE ERR " + SeType);
		}
	}

	public void PlayByStr(string SeStr, string AcbName, float fadeInTime, long startTime)
	{
		try
		{
			// Only battle and summon cues are throttled: the same name again within 180 ms of its
			// last accepted play is dropped. For example, a cue accepted at t and repeated at
			// t+100 ms is skipped. At t+200 ms it plays and becomes the new reference. A different
			// name always plays and replaces the record.
			if (SeStr.Contains("btl") || SeStr.Contains("smn"))
			{
				DateTime now = DateTime.Now;
				if ((now - _btlSmnSEPlayTimeAndSeName.PlayTime).TotalMilliseconds < BTL_SMN_SE_DUPLICATE_CHECK_MILLISECOND && _btlSmnSEPlayTimeAndSeName.SeName == SeStr)
				{
					return;
				}
				// The time updates only on accepted plays, so a cue repeated every 100 ms plays at
				// 0, 200, 400 ms and so on, with each repeat in between dropped.
				_btlSmnSEPlayTimeAndSeName.SetValue(now, SeStr);
			}
			Toolbox.AudioManager.PlaySeFromName(AcbName, SeStr, playLoop: false, fadeInTime, startTime);
		}
		catch
		{
			// A null SeStr throws on Contains and ends up here as a logged error.
			Debug.LogError("SE ERR " + SeStr);
		}
	}

	/// <summary>
	/// Shares AddSeCueSheetPlay with Play, so sheet selection and logged lookup failures behave the
	/// same way.
	/// </summary>
	public void PlayLoop(TYPE SeType)
	{
		try
		{
			AddSeCueSheetPlay(SeType);
		}
		catch
		{
			Debug.LogError("SE ERR " + SeType);
		}
	}

	/// <summary>
	/// Uses SeStr as both the cue sheet and the cue name and requests looping playback. No
	/// duplicate filter applies here.
	/// </summary>
	public void PlayLoopByStr(string SeStr, float fadeInTime, long startTime)
	{
		try
		{
			Toolbox.AudioManager.PlaySeFromName(SeStr, SeStr, playLoop: true, fadeInTime, startTime);
		}
		catch
		{
			Debug.LogError("SE ERR " + SeStr);
		}
	}

	/// <summary>
	/// Ignored unless the looping source is playing, so a value sent before playback starts is not
	/// kept.
	/// </summary>
	public void AisacChange(float aisacnum)
	{
		if (m_SeAudioSourcLoop.status == CriAtomSource.Status.Playing)
		{
			m_SeAudioSourcLoop.SetAisacControl("Speed", aisacnum);
		}
	}

	public void Stop(string cuename, float fadeOutTime)
	{
		Toolbox.AudioManager.StopSe(cuename, fadeOutTime);
	}

	/// <summary>
	/// Has no try/catch, so an unloaded type throws KeyNotFoundException to the caller.
	/// </summary>
	public void Stop(TYPE setype, float fadetime = 0f)
	{
		Toolbox.AudioManager.StopSe(m_AudioData[setype], fadetime);
	}

	public void StopAll(float fadeOutTime)
	{
		Toolbox.AudioManager.StopSeAll(fadeOutTime);
	}
}
