/*
 * Keeps the player's local settings in Unity's PlayerPrefs through typed keys. Each static pair
 * holds the saved name and the value returned while nothing is saved under it, and the GetValue
 * and SetValue overloads pick the matching PlayerPrefs call from the pair's value type. Every
 * setter calls PlayerPrefs.Save straight away, so each change is written out before the call
 * returns. Bools have no PlayerPrefs type of their own and are kept as ints. The stage-choice
 * helpers work on one comma-joined string under OFF_STAGE_ID, matched by position or by text
 * against the open stage list in the load data, and USE_OFF_STAGE decides whether that list
 * reaches the server.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The player's local settings, kept through PlayerPrefs. Each key carries its saved name and
	/// the value it has before anything is saved.
	/// </summary>
	public static class PlayerPrefsWrapper
	{
		/// <summary>
		/// Every key below is a readonly KeyValuePair struct, so neither its name nor its default
		/// can change at run time. The overload that reads or writes it is chosen from the declared
		/// value type at compile time. Renaming a key string leaves whatever was saved under the
		/// old name unread, and reads then fall back to the default.
		/// </summary>
		public static readonly KeyValuePair<string, bool> AUTO_MESSAGE = new KeyValuePair<string, bool>("AUTO_MESSAGE", true);
		/// <summary>
		/// Int pairs read through PlayerPrefs.GetInt, so a key never saved returns the number given
		/// here. For example, this one returns 0 until SetValue writes another number.
		/// </summary>
		public static readonly KeyValuePair<string, int> BATTLE_PASS_LAST_TIPS_LEASON = new KeyValuePair<string, int>("BATTLE_PASS_LAST_TIPS_LEASON", 0);
		public static readonly KeyValuePair<string, bool> BATTLE_PASS_SHOW_RESULT = new KeyValuePair<string, bool>("BATTLE_PASS_SHOW_RESULT", false);
		public static readonly KeyValuePair<string, int> BATTLE_WINNER_REWARD_GRADE = new KeyValuePair<string, int>("BATTLE_WINNER_REWARD_GRADE", 0);
		public static readonly KeyValuePair<string, string> BATTLE_WINNER_REWARD_STRING = new KeyValuePair<string, string>("BATTLE_WINNER_REWARD_STRING", "");
		/// <summary>
		/// Volume pairs start at 1.0. Nothing in this class clamps a saved float into a range, so
		/// any value a caller writes is read back unchanged.
		/// </summary>
		public static readonly KeyValuePair<string, float> BGM_VOLUME = new KeyValuePair<string, float>("BGM_VOLUME", 1.0f);
		public static readonly KeyValuePair<string, bool> CARDPACK_CARD_AUTO_OPEN = new KeyValuePair<string, bool>("CARDPACK_CARD_AUTO_OPEN", false);
		public static readonly KeyValuePair<string, bool> CARD_COMMENT_SHOW_CN = new KeyValuePair<string, bool>("CARD_COMMENT_SHOW_CN", true);
		public static readonly KeyValuePair<string, int> CLASS_SELECTION_CN = new KeyValuePair<string, int>("CLASS_SELECTION_CN", 0);
		public static readonly KeyValuePair<string, bool> COLOSSEUM_PUBLISHED_SETTING = new KeyValuePair<string, bool>("COLOSSEUM_PUBLISHED_SETTING", false);
		public static readonly KeyValuePair<string, bool> CONFIRM_EVOLVE = new KeyValuePair<string, bool>("CONFIRM_EVOLVE", true);
		public static readonly KeyValuePair<string, bool> CONFIRM_TURN_END = new KeyValuePair<string, bool>("CONFIRM_TURN_END", true);
		public static readonly KeyValuePair<string, int> CONVENTION_LAST_SELECT_DECK_ID = new KeyValuePair<string, int>("CONVENTION_LAST_SELECT_DECK_ID", 0);
		public static readonly KeyValuePair<string, string> CURRENT_REGION_CODE = new KeyValuePair<string, string>("CURRENT_REGION_CODE", "");
		/// <summary>
		/// Some on/off settings are bool pairs and others are int pairs, as with
		/// ENABLE_PUSH_NOTIFICATION below. A key must be read through the overload of its declared
		/// type, so an int pair cannot be passed to GetBool.
		/// </summary>
		public static readonly KeyValuePair<string, bool> DEVICE_ORIENTATION = new KeyValuePair<string, bool>("DEVICE_ORIENTATION", false);
		public static readonly KeyValuePair<string, int> ENABLE_PUSH_NOTIFICATION = new KeyValuePair<string, int>("ENABLE_PUSH_NOTIFICATION", 0);
		/// <summary>
		/// Unlike most string keys, this default is the text "0" rather than an empty string, so a
		/// read before any save returns "0".
		/// </summary>
		public static readonly KeyValuePair<string, string> FIRST_TIPS = new KeyValuePair<string, string>("FIRST_TIPS", "0");
		public static readonly KeyValuePair<string, bool> FIRST_TIPS_AFTER_ROTATION_USER_FLAG = new KeyValuePair<string, bool>("FIRST_TIPS_AFTER_ROTATION_USER_FLAG", false);
		public static readonly KeyValuePair<string, int> FIRST_TIPS_COLOSSEUM_ID = new KeyValuePair<string, int>("FIRST_TIPS_COLOSSEUM_ID", 0);
		public static readonly KeyValuePair<string, bool> FIXEDUSE_COST_INFO = new KeyValuePair<string, bool>("FIXEDUSE_COST_INFO", false);
		public static readonly KeyValuePair<string, int> FRAMERATE = new KeyValuePair<string, int>("FRAMERATE", 0);
		/// <summary>
		/// The gathering settings start at small nonzero numbers such as 1, 2 and 5. A read before
		/// any save returns those numbers, not 0.
		/// </summary>
		public static readonly KeyValuePair<string, int> GATHERING_BATTLE_HOUR = new KeyValuePair<string, int>("GATHERING_BATTLE_HOUR", 1);
		public static readonly KeyValuePair<string, int> GATHERING_BATTLE_STYLE = new KeyValuePair<string, int>("GATHERING_BATTLE_STYLE", 1);
		public static readonly KeyValuePair<string, int> GATHERING_BATTLE_TORNAMENT_TYPE = new KeyValuePair<string, int>("GATHERING_BATTLE_TORNAMENT_TYPE", 0);
		public static readonly KeyValuePair<string, int> GATHERING_BATTLE_TYPE = new KeyValuePair<string, int>("GATHERING_BATTLE_TYPE", 1);
		public static readonly KeyValuePair<string, int> GATHERING_DECK_ENTRY_MINUTE = new KeyValuePair<string, int>("GATHERING_DECK_ENTRY_MINUTE", 5);
		public static readonly KeyValuePair<string, int> GATHERING_FORMAT = new KeyValuePair<string, int>("GATHERING_FORMAT", 0);
		public static readonly KeyValuePair<string, bool> GATHERING_IS_ENTRY_DECK_ONLY = new KeyValuePair<string, bool>("GATHERING_IS_ENTRY_DECK_ONLY", false);
		public static readonly KeyValuePair<string, bool> GATHERING_IS_RESET = new KeyValuePair<string, bool>("GATHERING_IS_RESET", false);
		public static readonly KeyValuePair<string, int> GATHERING_MAX_MEMBER = new KeyValuePair<string, int>("GATHERING_MAX_MEMBER", 2);
		public static readonly KeyValuePair<string, bool> GATHERING_OWNER_ENTRY_BATTLE = new KeyValuePair<string, bool>("GATHERING_OWNER_ENTRY_BATTLE", true);
		public static readonly KeyValuePair<string, int> GATHERING_WATCH_SETTING = new KeyValuePair<string, int>("GATHERING_WATCH_SETTING", 1);
		public static readonly KeyValuePair<string, int> HOME_CENTER_CARD_INDEX = new KeyValuePair<string, int>("HOME_CENTER_CARD_INDEX", 0);
		public static readonly KeyValuePair<string, string> INSTALL_REGION_CODE = new KeyValuePair<string, string>("INSTALL_REGION_CODE", "");
		public static readonly KeyValuePair<string, bool> IS_COPY_SLEEVE_AND_SKIN = new KeyValuePair<string, bool>("IS_COPY_SLEEVE_AND_SKIN", false);
		public static readonly KeyValuePair<string, bool> IS_IN_ROOM_BATTLE = new KeyValuePair<string, bool>("IS_IN_ROOM_BATTLE", false);
		public static readonly KeyValuePair<string, bool> IS_PLAY_STORY_VOICE = new KeyValuePair<string, bool>("IS_PLAY_STORY_VOICE", true);
		public static readonly KeyValuePair<string, bool> IS_SKIP_CLEARED_STORY_BATTLE = new KeyValuePair<string, bool>("IS_SKIP_CLEARED_STORY_BATTLE", false);
		/// <summary>
		/// The default here is -1, not 0. A read before any save therefore differs from a saved id
		/// of 0.
		/// </summary>
		public static readonly KeyValuePair<string, int> JOINING_GUILD_ID = new KeyValuePair<string, int>("JOINING_GUILD_ID", -1);
		public static readonly KeyValuePair<string, string> LAST_BATTLE_DECK_CARD_LIST = new KeyValuePair<string, string>("LAST_BATTLE_DECK_CARD_LIST", "");
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_CLASSID = new KeyValuePair<string, int>("LAST_BATTLE_DECK_CLASSID", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_FORMAT_FOR_MYPAGE = new KeyValuePair<string, int>("LAST_BATTLE_DECK_FORMAT_FOR_MYPAGE", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_FORMAT_FOR_SINGLE_RECOVER = new KeyValuePair<string, int>("LAST_BATTLE_DECK_FORMAT_FOR_SINGLE_RECOVER", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_ID = new KeyValuePair<string, int>("LAST_BATTLE_DECK_ID", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_ID_FOR_MYPAGE = new KeyValuePair<string, int>("LAST_BATTLE_DECK_ID_FOR_MYPAGE", 0);
		/// <summary>
		/// The four room slots each have their own key. Nothing here maps a slot number to a field,
		/// so a caller picks the field for the slot it needs.
		/// </summary>
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM1 = new KeyValuePair<string, int>("LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM1", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM2 = new KeyValuePair<string, int>("LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM2", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM3 = new KeyValuePair<string, int>("LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM3", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM4 = new KeyValuePair<string, int>("LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM4", 0);
		public static readonly KeyValuePair<string, string> LAST_BATTLE_DECK_SLEEVE_ID = new KeyValuePair<string, string>("LAST_BATTLE_DECK_SLEEVE_ID", "");
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_BAN_DECK_ID = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_BAN_DECK_ID", 0);
		/// <summary>
		/// The FORMAT1 to FORMAT4 enemy card keys are int pairs, while the ROOM1 to ROOM4 keys
		/// below are string pairs. The two groups therefore go through different overloads.
		/// </summary>
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CARD_ID_FORMAT1 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CARD_ID_FORMAT1", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CARD_ID_FORMAT2 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CARD_ID_FORMAT2", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CARD_ID_FORMAT3 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CARD_ID_FORMAT3", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CARD_ID_FORMAT4 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CARD_ID_FORMAT4", 0);
		public static readonly KeyValuePair<string, string> LAST_BATTLE_ENEMY_CARD_ID_ROOM1 = new KeyValuePair<string, string>("LAST_BATTLE_ENEMY_CARD_ID_ROOM1", "");
		public static readonly KeyValuePair<string, string> LAST_BATTLE_ENEMY_CARD_ID_ROOM2 = new KeyValuePair<string, string>("LAST_BATTLE_ENEMY_CARD_ID_ROOM2", "");
		public static readonly KeyValuePair<string, string> LAST_BATTLE_ENEMY_CARD_ID_ROOM3 = new KeyValuePair<string, string>("LAST_BATTLE_ENEMY_CARD_ID_ROOM3", "");
		public static readonly KeyValuePair<string, string> LAST_BATTLE_ENEMY_CARD_ID_ROOM4 = new KeyValuePair<string, string>("LAST_BATTLE_ENEMY_CARD_ID_ROOM4", "");
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CLASSID = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CLASSID", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM1 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM1", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM2 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM2", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM3 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM3", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM4 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM4", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM1 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM1", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM2 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM2", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM3 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM3", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM4 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM4", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM1 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM1", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM2 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM2", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM3 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM3", 0);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM4 = new KeyValuePair<string, int>("LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM4", 0);
		/// <summary>
		/// Sleeve ids for the enemy are string pairs, like LAST_BATTLE_DECK_SLEEVE_ID, while the
		/// skin ids just above are ints.
		/// </summary>
		public static readonly KeyValuePair<string, string> LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM1 = new KeyValuePair<string, string>("LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM1", "");
		public static readonly KeyValuePair<string, string> LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM2 = new KeyValuePair<string, string>("LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM2", "");
		public static readonly KeyValuePair<string, string> LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM3 = new KeyValuePair<string, string>("LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM3", "");
		public static readonly KeyValuePair<string, string> LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM4 = new KeyValuePair<string, string>("LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM4", "");
		public static readonly KeyValuePair<string, bool> LAST_BATTLE_IS_DEFAULT_DECK_FOR_MYPAGE = new KeyValuePair<string, bool>("LAST_BATTLE_IS_DEFAULT_DECK_FOR_MYPAGE", false);
		public static readonly KeyValuePair<string, bool> LAST_BATTLE_IS_DEFDECK = new KeyValuePair<string, bool>("LAST_BATTLE_IS_DEFDECK", false);
		public static readonly KeyValuePair<string, bool> LAST_BATTLE_IS_TRIALDECK = new KeyValuePair<string, bool>("LAST_BATTLE_IS_TRIALDECK", false);
		public static readonly KeyValuePair<string, int> LAST_BATTLE_LEADER_ID = new KeyValuePair<string, int>("LAST_BATTLE_LEADER_ID", 0);
		public static readonly KeyValuePair<string, string> LAST_BATTLE_NAME_TRIALDECK = new KeyValuePair<string, string>("LAST_BATTLE_NAME_TRIALDECK", "");
		public static readonly KeyValuePair<string, int> LAST_BATTLE_PLAYER_BAN_DECK_ID = new KeyValuePair<string, int>("LAST_BATTLE_PLAYER_BAN_DECK_ID", 0);
		public static readonly KeyValuePair<string, string> LAST_ENTRY_DATE = new KeyValuePair<string, string>("LAST_ENTRY_DATE", "");
		public static readonly KeyValuePair<string, int> LAST_PURCHASE_DECK_SERIES_ID = new KeyValuePair<string, int>("LAST_PURCHASE_DECK_SERIES_ID", 0);
		public static readonly KeyValuePair<string, int> LAST_PURCHASE_PACK_ID = new KeyValuePair<string, int>("LAST_PURCHASE_PACK_ID", 0);
		public static readonly KeyValuePair<string, int> LAST_PURCHASE_PACK_ID_IN_EXIST_ADDITIONALPACK = new KeyValuePair<string, int>("LAST_PURCHASE_PACK_ID_IN_EXIST_ADDITIONALPACK", 0);
		public static readonly KeyValuePair<string, int> LAST_PURCHASE_SLEEVE_SERIES_ID = new KeyValuePair<string, int>("LAST_PURCHASE_SLEEVE_SERIES_ID", 0);
		public static readonly KeyValuePair<string, string> LAST_REPORT_DATETIME = new KeyValuePair<string, string>("LAST_REPORT_DATETIME", "");
		public static readonly KeyValuePair<string, int> LAST_ROOM_MATCH_BASE_RULE = new KeyValuePair<string, int>("LAST_ROOM_MATCH_BASE_RULE", 0);
		public static readonly KeyValuePair<string, int> LAST_ROOM_MATCH_FORMAT_2PICK = new KeyValuePair<string, int>("LAST_ROOM_MATCH_FORMAT_2PICK", 0);
		public static readonly KeyValuePair<string, int> LAST_ROOM_MATCH_RULE = new KeyValuePair<string, int>("LAST_ROOM_MATCH_RULE", 0);
		public static readonly KeyValuePair<string, int> LAST_ROOM_MATCH_RULE_2PICK = new KeyValuePair<string, int>("LAST_ROOM_MATCH_RULE_2PICK", 0);
		public static readonly KeyValuePair<string, int> LAST_SELECT_DECK_FORMAT = new KeyValuePair<string, int>("LAST_SELECT_DECK_FORMAT", 0);
		public static readonly KeyValuePair<string, int> LAST_SELECT_DECK_ID_PRE_ROTATION = new KeyValuePair<string, int>("LAST_SELECT_DECK_ID_PRE_ROTATION", 0);
		public static readonly KeyValuePair<string, int> LAST_SELECT_DECK_ID_ROTATION = new KeyValuePair<string, int>("LAST_SELECT_DECK_ID_ROTATION", 0);
		public static readonly KeyValuePair<string, int> LAST_SELECT_DECK_ID_UNLIMITED = new KeyValuePair<string, int>("LAST_SELECT_DECK_ID_UNLIMITED", 0);
		public static readonly KeyValuePair<string, int> LAST_SELECT_IS_BUILD_DECK = new KeyValuePair<string, int>("LAST_SELECT_IS_BUILD_DECK", 0);
		public static readonly KeyValuePair<string, bool> LAST_SELECT_IS_DEFDECK_ROTATION = new KeyValuePair<string, bool>("LAST_SELECT_IS_DEFDECK_ROTATION", false);
		public static readonly KeyValuePair<string, bool> LAST_SELECT_IS_DEFDECK_UNLIMITED = new KeyValuePair<string, bool>("LAST_SELECT_IS_DEFDECK_UNLIMITED", false);
		public static readonly KeyValuePair<string, int> LAST_SELECT_STORY_PRE_BUILD_DECK = new KeyValuePair<string, int>("LAST_SELECT_STORY_PRE_BUILD_DECK", 0);
		public static readonly KeyValuePair<string, int> LAST_STORY_ID = new KeyValuePair<string, int>("LAST_STORY_ID", 0);
		public static readonly KeyValuePair<string, int> LAST_STORY_SECTION_ID = new KeyValuePair<string, int>("LAST_STORY_SECTION_ID", 0);
		public static readonly KeyValuePair<string, int> LATEST_DECK_SERIES_ID = new KeyValuePair<string, int>("LATEST_DECK_SERIES_ID", 0);
		public static readonly KeyValuePair<string, int> LATEST_SLEEVE_SERIES_ID = new KeyValuePair<string, int>("LATEST_SLEEVE_SERIES_ID", 0);
		public static readonly KeyValuePair<string, bool> MOVIE_SUBTITLES = new KeyValuePair<string, bool>("MOVIE_SUBTITLES", false);
		public static readonly KeyValuePair<string, bool> NT_DECK_CARD_FIRST_TIPS_GUIDE = new KeyValuePair<string, bool>("NT_DECK_CARD_FIRST_TIPS_GUIDE", false);
		public static readonly KeyValuePair<string, bool> NT_FRESHMAN_OP_BATTLE_CLASS_TIP = new KeyValuePair<string, bool>("NT_FRESHMAN_OP_BATTLE_CLASS_TIP", true);
		public static readonly KeyValuePair<string, bool> NT_FRESHMAN_OP_BATTLE_FAILED_TIP = new KeyValuePair<string, bool>("NT_FRESHMAN_OP_BATTLE_FAILED_TIP", true);
		public static readonly KeyValuePair<string, bool> NT_FRESHMAN_OP_SELELCT_CLASS = new KeyValuePair<string, bool>("NT_FRESHMAN_OP_SELELCT_CLASS", true);
		public static readonly KeyValuePair<string, bool> NT_FRESHMAN_OP_STORY = new KeyValuePair<string, bool>("NT_FRESHMAN_OP_STORY", true);
		public static readonly KeyValuePair<string, bool> NT_FRESHMAN_OP_TOGGLE = new KeyValuePair<string, bool>("NT_FRESHMAN_OP_TOGGLE", true);
		public static readonly KeyValuePair<string, int> NT_PERSONALIZED_RECOMMENDATION_TOGGLE = new KeyValuePair<string, int>("NT_PERSONALIZED_RECOMMENDATION_TOGGLE", 0);
		public static readonly KeyValuePair<string, bool> NT_SCENARIO_EFFECT = new KeyValuePair<string, bool>("NT_SCENARIO_EFFECT", true);
		public static readonly KeyValuePair<string, int> NT_SIMPLE_BATTLE_EFFECT = new KeyValuePair<string, int>("NT_SIMPLE_BATTLE_EFFECT", 0);
		/// <summary>
		/// Holds the ids of switched-off stages joined by commas, for example "10,30", in the form
		/// ConvertStageIdListToSaveData returns. The empty default means no stage is off. It is
		/// read only through GetOffStageIdList in this class.
		/// </summary>
		public static readonly KeyValuePair<string, string> OFF_STAGE_ID = new KeyValuePair<string, string>("OFF_STAGE_ID", "");
		public static readonly KeyValuePair<string, int> PACK_FIRST_TRANSITION_SERIAL_ID = new KeyValuePair<string, int>("PACK_FIRST_TRANSITION_SERIAL_ID", 0);
		public static readonly KeyValuePair<string, bool> PLAY_SOUND_IN_BACKGROUND = new KeyValuePair<string, bool>("PLAY_SOUND_IN_BACKGROUND", true);
		public static readonly KeyValuePair<string, int> PREMIUM_PASS_APPEAL_LAST_LEVEL = new KeyValuePair<string, int>("PREMIUM_PASS_APPEAL_LAST_LEVEL", 0);
		public static readonly KeyValuePair<string, int> PREMIUM_PASS_APPEAL_LAST_SEASON = new KeyValuePair<string, int>("PREMIUM_PASS_APPEAL_LAST_SEASON", 0);
		public static readonly KeyValuePair<string, bool> PURCHASE_ALERT = new KeyValuePair<string, bool>("PURCHASE_ALERT", false);
		public static readonly KeyValuePair<string, string> PUSH_LAST_DATE = new KeyValuePair<string, string>("PUSH_LAST_DATE", "");
		public static readonly KeyValuePair<string, int> PUSH_LOGIN_TIME = new KeyValuePair<string, int>("PUSH_LOGIN_TIME", 0);
		public static readonly KeyValuePair<string, int> RANKING_START_TYPE = new KeyValuePair<string, int>("RANKING_START_TYPE", 0);
		public static readonly KeyValuePair<string, int> READ_LATEST_GATHERING_CHAT_MESSAGE_ID = new KeyValuePair<string, int>("READ_LATEST_GATHERING_CHAT_MESSAGE_ID", 0);
		public static readonly KeyValuePair<string, int> READ_LATEST_GUILD_CHAT_MESSAGE_ID = new KeyValuePair<string, int>("READ_LATEST_GUILD_CHAT_MESSAGE_ID", 0);
		/// <summary>
		/// The default is the text "[]" rather than an empty string, so a read before any save
		/// returns those two characters.
		/// </summary>
		public static readonly KeyValuePair<string, string> ROOM_MATCH_2PICK_DRAFT_MY_SELECT_DECK = new KeyValuePair<string, string>("ROOM_MATCH_2PICK_DRAFT_MY_SELECT_DECK", "[]");
		public static readonly KeyValuePair<string, string> ROOM_MATCH_DISPLAY_ID = new KeyValuePair<string, string>("ROOM_MATCH_DISPLAY_ID", "");
		/// <summary>
		/// Both emote keys default to -1 rather than 0, so an unsaved value differs from a saved 0.
		/// </summary>
		public static readonly KeyValuePair<string, int> ROOM_MATCH_EMOTE_ENEMY = new KeyValuePair<string, int>("ROOM_MATCH_EMOTE_ENEMY", -1);
		public static readonly KeyValuePair<string, int> ROOM_MATCH_EMOTE_MINE = new KeyValuePair<string, int>("ROOM_MATCH_EMOTE_MINE", -1);
		public static readonly KeyValuePair<string, bool> ROOM_MATCH_ENEMY_IS_FRIEND = new KeyValuePair<string, bool>("ROOM_MATCH_ENEMY_IS_FRIEND", false);
		public static readonly KeyValuePair<string, bool> ROOM_MATCH_ENEMY_IS_JOIN_GUILD = new KeyValuePair<string, bool>("ROOM_MATCH_ENEMY_IS_JOIN_GUILD", false);
		public static readonly KeyValuePair<string, bool> ROOM_MATCH_ENEMY_IS_SAME_GUILD = new KeyValuePair<string, bool>("ROOM_MATCH_ENEMY_IS_SAME_GUILD", false);
		public static readonly KeyValuePair<string, int> ROOM_MATCH_FORMAT = new KeyValuePair<string, int>("ROOM_MATCH_FORMAT", 0);
		public static readonly KeyValuePair<string, bool> ROOM_MATCH_FRIEND_WATCH_PERMIT = new KeyValuePair<string, bool>("ROOM_MATCH_FRIEND_WATCH_PERMIT", true);
		public static readonly KeyValuePair<string, bool> ROOM_MATCH_GUILD_WATCH_PERMIT = new KeyValuePair<string, bool>("ROOM_MATCH_GUILD_WATCH_PERMIT", true);
		public static readonly KeyValuePair<string, int> ROOM_MATCH_OWNER_IS_FIRST_TURN = new KeyValuePair<string, int>("ROOM_MATCH_OWNER_IS_FIRST_TURN", 0);
		public static readonly KeyValuePair<string, int> ROOM_MATCH_RULE = new KeyValuePair<string, int>("ROOM_MATCH_RULE", 0);
		public static readonly KeyValuePair<string, int> SCENE_TRANSITION_VIEW_DECK_SERIES_ID = new KeyValuePair<string, int>("SCENE_TRANSITION_VIEW_DECK_SERIES_ID", 0);
		public static readonly KeyValuePair<string, int> SCENE_TRANSITION_VIEW_SLEEVE_SERIES_ID = new KeyValuePair<string, int>("SCENE_TRANSITION_VIEW_SLEEVE_SERIES_ID", 0);
		public static readonly KeyValuePair<string, int> SELF_DISCONNECT_OPEN_STATUS_TO_REPLACE_LOG = new KeyValuePair<string, int>("SELF_DISCONNECT_OPEN_STATUS_TO_REPLACE_LOG", 0);
		public static readonly KeyValuePair<string, float> SE_VOLUME = new KeyValuePair<string, float>("SE_VOLUME", 1.0f);
		public static readonly KeyValuePair<string, bool> SHOW_BATTLE_EFFECT = new KeyValuePair<string, bool>("SHOW_BATTLE_EFFECT", true);
		public static readonly KeyValuePair<string, bool> SHOW_FUSION_CARD_PLAY_DIALOG = new KeyValuePair<string, bool>("SHOW_FUSION_CARD_PLAY_DIALOG", true);
		public static readonly KeyValuePair<string, bool> SHOW_LEADER_ANIMATION = new KeyValuePair<string, bool>("SHOW_LEADER_ANIMATION", true);
		public static readonly KeyValuePair<string, bool> SHOW_OPPONENT_DEFAULT_SKIN = new KeyValuePair<string, bool>("SHOW_OPPONENT_DEFAULT_SKIN", true);
		public static readonly KeyValuePair<string, bool> SHOW_SIDE_LOG = new KeyValuePair<string, bool>("SHOW_SIDE_LOG", true);
		public static readonly KeyValuePair<string, bool> SIMPLE_STAGE = new KeyValuePair<string, bool>("SIMPLE_STAGE", false);
		public static readonly KeyValuePair<string, bool> SOCIAL_ACHIEVEMENT_SIGNIN = new KeyValuePair<string, bool>("SOCIAL_ACHIEVEMENT_SIGNIN", false);
		public static readonly KeyValuePair<string, bool> SOUND_MUTE = new KeyValuePair<string, bool>("SOUND_MUTE", false);
		public static readonly KeyValuePair<string, int> STORY_BATTLE_LOSE_COUNT = new KeyValuePair<string, int>("STORY_BATTLE_LOSE_COUNT", 0);
		/// <summary>
		/// CreateServerSendStageOffList checks this key: 0, the default, sends no off stages, and
		/// any other number sends the saved list.
		/// </summary>
		public static readonly KeyValuePair<string, int> USE_OFF_STAGE = new KeyValuePair<string, int>("USE_OFF_STAGE", 0);
		public static readonly KeyValuePair<string, int> VIDEOHOSTING_FLAGS = new KeyValuePair<string, int>("VIDEOHOSTING_FLAGS", 0);
		public static readonly KeyValuePair<string, float> VIDEOHOSTING_MICROPHONE_GAIN = new KeyValuePair<string, float>("VIDEOHOSTING_MICROPHONE_GAIN", 1.0f);
		public static readonly KeyValuePair<string, string> VIDEOHOSTING_VERSION = new KeyValuePair<string, string>("VIDEOHOSTING_VERSION", "");
		public static readonly KeyValuePair<string, float> VOICE_VOLUME = new KeyValuePair<string, float>("VOICE_VOLUME", 1.0f);

		// ステージ ID の区切り文字
		private const char STAGE_ID_SEPARATOR = ',';

		/// <summary>
		/// PlayerPrefs.GetInt returns the pair's Value when the key was never saved. The float and
		/// string overloads below fall back to the pair's Value the same way.
		/// </summary>
		public static int GetValue(KeyValuePair<string, int> key)
		{
			return PlayerPrefs.GetInt(key.Key, key.Value);
		}

		public static float GetValue(KeyValuePair<string, float> key)
		{
			return PlayerPrefs.GetFloat(key.Key, key.Value);
		}

		public static string GetValue(KeyValuePair<string, string> key)
		{
			return PlayerPrefs.GetString(key.Key, key.Value);
		}

		/// <summary>
		/// Each setter writes and then saves at once, so setting several keys in a row saves once
		/// per call.
		/// </summary>
		public static void SetValue(KeyValuePair<string, int> key, int value)
		{
			PlayerPrefs.SetInt(key.Key, value);
			PlayerPrefs.Save();
		}

		public static void SetValue(KeyValuePair<string, float> key, float value)
		{
			PlayerPrefs.SetFloat(key.Key, value);
			PlayerPrefs.Save();
		}

		public static void SetValue(KeyValuePair<string, string> key, string value)
		{
			// A null value is stored as an empty string. After that the key exists, so GetValue
			// returns "" rather than the pair's default.
			PlayerPrefs.SetString(key.Key, value ?? string.Empty);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Bools are kept as 1 or 0.
		/// </summary>
		public static bool GetBool(KeyValuePair<string, bool> key)
		{
			// The default bool is first turned into 1 or 0, and any nonzero stored int reads as
			// true. A 5 written through the int overload below therefore reads as true, and only 0
			// reads as false.
			return PlayerPrefs.GetInt(key.Key, key.Value ? 1 : 0) != 0;
		}

		public static void SetBool(KeyValuePair<string, bool> key, bool value)
		{
			// True is stored as 1 and false as 0, the same encoding GetBool reads.
			PlayerPrefs.SetInt(key.Key, value ? 1 : 0);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Lets bool keys use the same GetValue name as the other types. It reads the same stored
		/// int as GetBool.
		/// </summary>
		public static bool GetValue(KeyValuePair<string, bool> key)
		{
			return GetBool(key);
		}

		/// <summary>
		/// Routes through SetBool, so the value is stored as 1 or 0 and saved at once.
		/// </summary>
		public static void SetValue(KeyValuePair<string, bool> key, bool value)
		{
			SetBool(key, value);
		}

		public static void SetValue(KeyValuePair<string, bool> key, int value)
		{
			// Stores the int as given, without turning it into 1 or 0. GetBool later treats every
			// nonzero number as true, so -1 and 2 both read as true.
			PlayerPrefs.SetInt(key.Key, value);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// The stages the player switched off, saved as their ids joined by commas. The flags run in
		/// the order of the open stage list.
		/// </summary>
		public static string ConvertStageIdListToSaveData(bool[] offFlags)
		{
			// The open list is read again from the load data on every call, so the load must have
			// filled it before this runs. The flag at index i belongs to the stage at index i of
			// that list.
			var openList = Data.Load.data.OpenBattleFieldIdList;
			var offIds = new List<string>();
			// Stops at the shorter of the two, so extra flags or extra open stages are ignored.
			for (int i = 0; i < offFlags.Length && i < openList.Count; i++)
			{
				if (offFlags[i])
				{
					// Ids keep the order of the open list, and nothing is sorted or removed.
					offIds.Add(openList[i].ToString());
				}
			}
			// Example: open list [10, 20, 30] with flags [true, false, true] gives "10,30". With
			// no flag set, or with an empty flag array, the result is an empty string.
			return string.Join(STAGE_ID_SEPARATOR.ToString(), offIds.ToArray());
		}

		private static List<string> GetOffStageIdList()
		{
			// Splitting "" gives one empty piece, and "3,,7" gives an empty piece in the middle.
			// The Where drops these, so an unsaved key yields an empty list. Pieces are not
			// trimmed here, so " 7" stays as written.
			return GetValue(OFF_STAGE_ID).Split(STAGE_ID_SEPARATOR).Where(id => id.Length > 0).ToList();
		}

		/// <summary>
		/// The ids the server must leave out when it picks a stage; empty unless the player uses
		/// the stage choice.
		/// </summary>
		public static List<int> CreateServerSendStageOffList()
		{
			var list = new List<int>();
			// At 0, the default, this returns the empty list even when OFF_STAGE_ID holds ids. The
			// server then gets no stages to leave out.
			if (GetValue(USE_OFF_STAGE) == 0)
			{
				return list;
			}
			foreach (var text in GetOffStageIdList())
			{
				int id;
				// Pieces that do not parse as an int are skipped rather than raising an error.
				// int.TryParse accepts blanks before and after the digits, so " 7" gives 7. A
				// repeated id is added once for each time it appears.
				if (int.TryParse(text, out id))
				{
					list.Add(id);
				}
			}
			return list;
		}

		/// <summary>
		/// Earlier saves kept the ids with blanks and repeats; they are saved again sorted and once
		/// each.
		/// </summary>
		public static void ConvertOldStageIdListToNewStageIdList()
		{
			// Nothing is written when the key was never saved, so a fresh install keeps the key
			// absent and reads keep returning the default.
			if (!PlayerPrefs.HasKey(OFF_STAGE_ID.Key))
			{
				return;
			}
			// Each piece is trimmed, repeats are dropped and the rest is sorted as text with the
			// default string comparer. Example: "12, 3,12" becomes "12,3", because text order puts
			// "12" before "3".
			var ids = GetOffStageIdList().Select(id => id.Trim()).Distinct().OrderBy(id => id).ToArray();
			// Goes back through SetValue, so the tidied string is saved at once.
			SetValue(OFF_STAGE_ID, string.Join(STAGE_ID_SEPARATOR.ToString(), ids));
		}

		/// <summary>
		/// When every open stage is switched off, the first one is switched back on so one stays
		/// playable.
		/// </summary>
		public static void TurnOnFirsStageIfStageIdListAllOff()
		{
			var openList = Data.Load.data.OpenBattleFieldIdList;
			var offList = GetOffStageIdList();
			// Returns without change when the open list is null or empty, or when any open stage
			// is missing from the off list. Ids are compared as text, so a stored id must match
			// the id's ToString exactly. Off ids for stages that are not open do not affect the
			// check.
			if (openList == null || openList.Count == 0 || !openList.All(id => offList.Contains(id.ToString())))
			{
				return;
			}
			// Only the first open stage is switched back on, and every other off id stays as it
			// was. Example: open [10, 20] with off "10,20,99" is saved as "20,99".
			offList.Remove(openList[0].ToString());
			SetValue(OFF_STAGE_ID, string.Join(STAGE_ID_SEPARATOR.ToString(), offList.ToArray()));
		}
	}
}
