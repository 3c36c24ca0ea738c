/*
 * String constants naming the keys read from and written to room-match messages, grouped into
 * nested static classes by message kind, plus two lookup tables that map enum members to their own
 * names. The string values are what count on the wire, not the constant names. Several groups
 * share a value: for example "deck_info", "banDeckIdxList", "turnSelect", "leaveCount" and
 * "battleNum" each appear under more than one name, so they refer to the same key. The static
 * constructor fills both tables once. Const fields are inlined at compile time, so reading a key
 * constant does not trigger that constructor.
 */
using System;
using System.Collections.Generic;

namespace Wizard.RoomMatch
{
	public static class RoomParamKey
	{
		public const string URI = "uri";
		public const string IS_FORCE = "isForce";
		public const string PLAY_SEQ = "playSeq";
		public const string RETRY = "retry";
		public const string TURN_SELECT = "turnSelect";
		public const string USER_STATE = "userState";

		/// <summary>
		/// Holds one entry per distinct ROOM_URI value, keyed by the member and holding its
		/// declared name. A member named Foo maps to "Foo", so renaming an enum member changes the
		/// string produced here.
		/// </summary>
		public static readonly Dictionary<PlayerController.ROOM_URI, string> UriNames;
		/// <summary>
		/// Built the same way as UriNames, from PlayerControllerForWatching.SEND_PARAMETER.
		/// </summary>
		public static readonly Dictionary<PlayerControllerForWatching.SEND_PARAMETER, string> WatchUriNames;

		/// <summary>
		/// Capacity is preset to the enum's member count, so filling the table needs no resizing.
		/// </summary>
		static RoomParamKey()
		{
			//Wizardマッチ時のイベントのURIとKeyの紐づけ処理
			UriNames = new Dictionary<PlayerController.ROOM_URI, string>( Enum.GetValues( typeof( PlayerController.ROOM_URI ) ).Length );
			// Enum.GetValues returns every declared member, including aliases that share a numeric
			// value.
			foreach ( PlayerController.ROOM_URI uri in Enum.GetValues(typeof(PlayerController.ROOM_URI)) )
			{
				// Uses the indexer rather than Add, so an aliased value that comes up twice
				// overwrites its entry instead of throwing. Enum.GetName then returns a single
				// name for that value.
				UriNames[uri] = Enum.GetName( typeof( PlayerController.ROOM_URI ), uri );
			}
			//観戦時に使用するパラメータKeyの紐づけ処理
			WatchUriNames = new Dictionary<PlayerControllerForWatching.SEND_PARAMETER, string>( Enum.GetValues( typeof( PlayerControllerForWatching.SEND_PARAMETER ) ).Length );
			// Same pass as above, for the watching parameter enum.
			foreach ( PlayerControllerForWatching.SEND_PARAMETER uri in Enum.GetValues(typeof(PlayerControllerForWatching.SEND_PARAMETER)) )
			{
				WatchUriNames[uri] = Enum.GetName( typeof( PlayerControllerForWatching.SEND_PARAMETER ), uri );
			}
		}

		public static class DeckEntry
		{
			public const string DECK_LIST = "deckList";
		}

		public static class SelectClass
		{
			public const string CLASS_INFO = "class_info";
			public const string SELECTED_CLASS_ID = "selected_class_id";
			public const string SELECTED_CHARA_ID = "selected_chara_id";
			public const string SELECTED_CHAOS_ID = "selected_chaos_id";
			public const string DECK_INFO = "deck_info";
			public const string SELECTED_CARD_IDS = "selected_card_ids";
		}

		public static class BeginCreateDeck
		{
			public const string CANDIDATE_CLASS_IDS = "candidate_class_ids";
			
			/// <summary>
			/// The _1 to _3 suffixes give three parallel slots; class, chara, chaos and
			/// usable-class keys that share a suffix belong to the same candidate.
			/// </summary>
			public const string CLASS_ID_1 = "class_id_1";
			public const string CLASS_ID_2 = "class_id_2";
			public const string CLASS_ID_3 = "class_id_3";

			public const string CHARA_ID_1 = "chara_id_1";
			public const string CHARA_ID_2 = "chara_id_2";
			public const string CHARA_ID_3 = "chara_id_3";

			public const string CHAOS_ID_1 = "chaos_id_1";
			public const string CHAOS_ID_2 = "chaos_id_2";
			public const string CHAOS_ID_3 = "chaos_id_3";

			/// <summary>
			/// The sent key has no "chaos" prefix even though the constant name does; the string is
			/// "usable_class_ids_N".
			/// </summary>
			public const string CHAOS_USABLE_CLASS_IDS_1 = "usable_class_ids_1";
			public const string CHAOS_USABLE_CLASS_IDS_2 = "usable_class_ids_2";
			public const string CHAOS_USABLE_CLASS_IDS_3 = "usable_class_ids_3";
		}

		public static class TwoPickDeckInfo
		{
			/// <summary>
			/// Same string as SelectClass.DECK_INFO, so both constants address one key.
			/// </summary>
			public const string TWO_PICK_DECK_INFO = "deck_info";
			public const string CANDIDATE_CARD_LIST = "candidate_card_list";

			public const string DECK_NUMBER = "deckNumber";
			public const string DECK_FINISH = "isFinish";

			public const string CLASS_ID = "classId";
			public const string SKIN_ID = "skinId";
			public const string CARD_IDS = "cardIds";
			public const string CHAOS_ID = "chaosId";
			public const string TURN = "turn";
			public const string CARD_ID_1 = "cardId1";
			public const string CARD_ID_2 = "cardId2";
			public const string IS_SELF = "isSelf";
		}

		public static class Recovery
		{
			public const string NEED_MULTI_DECK_CLEAR = "isMultiInitialize";
		}

		public static class Watch
		{
			public const string LEAVE_COUNT = "leaveCount";
			public const string RELEASE = "release";
			public const string USER_INFO = "userInfo";
			public const string ROOM_INFO = "roomInfo";
			public const string BATTLE_NUM = "battleNum";
			public const string FIRST_TURN = "firstTurn";
			/// <summary>
			/// The value is "uinfoList", which is not the same key as InitWatch.USER_LIST
			/// ("userInfoList").
			/// </summary>
			public const string USER_INFO_LIST = "uinfoList";
			public const string FIELD_ID = "fieldId";
			public const string SEED = "seed";
			public const string PLAY_LIST_ROOM = "playlist_room";
			public static class PlayList
			{
				public const string SEQUENCE = "seq";
				public const string VIEWER_ID = "vid";
				public const string TURN_SELECT = "turnSelect";
			}
		}

		public static class InitWatch
		{
			public const string LEAVE_COUNT = "leaveCount";
			public const string WAIT_TIME = "waitTime";
			public const string DECK_LIST = "deckList";
			public static class DeckList
			{
				public const string CLASS_ID = "classId";
				public const string SLEEVE_ID = "sleeveId";
				public const string CHARA_ID = "charaId";
				public const string DECK_ID = "deckId";
				public const string CARD_ID_LIST = "cardIdList";
			}
			public const string USER_LIST = "userInfoList";
			/// <summary>
			/// Same string as MultiDeckBan.DECIDE_BAN_DECK.
			/// </summary>
			public const string BAN_DECK = "banDeckIdxList";
			public const string TURN_SELECT = "turnSelect";
		}
		public static class MultiDeckBan
		{
			public const string DECIDE_BAN_DECK = "banDeckIdxList";
		}
		public static class BattleNum
		{
			public const string BATTLE_NUM = "battleNum";
			public const string OWNER_WIN = "ownerWin";
			public const string GUEST_WIN = "guestWin";
		}

		public static class RoomNotify
		{
			public const string NOTIFY = "notify";
			public const string DRAFT_DECK_RESET = "draftDeckReset";
			public const string RETRY_DECK_CREATE = "retry_deck_create";
		}

		public static class RoomEntry
		{
			public const string USER_NAME = "userName";
			public const string EMBLEM_ID = "emblemId";
			public const string DEGREE_ID = "degreeId";
			public const string COUNTRY_CODE = "countryCode";
			public const string RANK = "rank";
			public const string MAX_RANK = "maxRank";
			public const string IS_FRIEND = "isFriend";
			public const string IS_GUILD_MEMBER = "isGuildMember";
			public const string IS_GUILD_JOINED = "isGuildJoined";
			public const string OPPONENT_ID = "oppoId";
			public const string NTHONOUR_ID = "honourId";
		}

		public static class ChatStamp
		{
			public const string CHAT_STAMP = "chatStamp";
			public const string STAMP = "stamp";
		}

		public static class WatchSendParam
		{
			public const string USERS = "users";
			public const string W_SEQ = "wSeq";
			public const string VIEWER_ID = "viewerId";
		}
	}
}
