/*
 * Keeps process-wide static state: the master data, the current deck format, the last parsed
 * answer of each server call, the rankings per format and the list of features under maintenance.
 * Initialize resets all of it except SystemText. It gives most answers an empty object and a few
 * of them null, so screens must null-check those few. FormatConvertApi and ParseApiFormat
 * translate between the client's zero-based Format and the server's one-based number. The two
 * Parse methods fill the maintenance list and the battle-pass flag from an answer's JSON.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData;
using Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase;
using Wizard.Scripts.Network.Data.TaskData.ItemPurchase;
using Wizard.Scripts.Network.Data.TaskData.Ranking;
using Wizard.Scripts.Network.Data.TaskData.SkinPurchase;
using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;
using DeckBuilder;

namespace Wizard
{
	/// <summary>
	/// The client's shared data: the master tables, the system text and the last answer of each
	/// server call, kept for the screens that follow.
	/// </summary>
	public static partial class Data
	{
		// マスタ
		public static Master Master;
		/// <summary>
		/// Initialize leaves this as it is.
		/// </summary>
		public static SystemText SystemText;

		// 現在のデッキフォーマット
		public static Format CurrentFormat = Format.Rotation;

		// サーバーからの応答
		public static Load Load;
		public static MyPage MyPage;
		public static LoginQueue LoginQueue;
		public static UserTutorial UserTutorial;
		public static QuestFinish QuestFinish;
		public static StoryFinish StoryFinish;
		public static PracticeFinish PracticeFinish;
		public static FreeMatchFinish FreeMatchFinish;
		public static RankMatchFinish RankMatchFinish;
		public static RoomMatchFinish RoomMatchFinish;
		public static ColosseumBattleFinish ColosseumBattleFinish;
		public static Scripts.Network.Data.TaskData.Arena.Finish ArenaBattleFinish;
		public static MissionInfo MissionInfo;
		public static QuestMissionInfo QuestMissionInfo;
		public static MailTop MailTop;
		public static ReadMail ReadMail;
		public static FriendInfo FriendInfo;
		public static SearchUserInfo SearchUserInfo;
		public static SendFriendApplyInfo SendFriendApplyInfo;
		public static ReceiveFriendApplyInfo ReceiveFriendApplyInfo;
		public static PlayedTogetherInfo PlayedTogetherInfo;
		public static PackInfo PackInfo;
		public static PackOpen PackOpen;
		public static StoryInfo StoryInfo;
		public static StorySection StorySection;
		public static StoryLeaderSelect StoryLeaderSelect;
		public static VoteData VoteInfo;
		public static DoMatchingData DoMatchingDetail;
		public static RoomBattleMatching RoomBattleMatching;
		public static InitializeRoomBattle InitializeRoomBattle;
		public static InviteFriendBattle InviteFriendBattle;
		public static RoomTwoPickInfo RoomTwoPickInfo;
		public static RoomTwoPickBeforeBattleInfo RoomTwoPickBeforeBattleInfo;
		public static RoomTwoPickMultiDeckInfo RoomTwoPickMultiDeckInfo;
		public static ArenaData ArenaData;
		public static Scripts.Network.Data.TaskData.Arena.TwoPickInfo TwoPickInfo;
		public static Scripts.Network.Data.TaskData.Arena.TwoPick.Entry TwoPickEntry;
		public static BattleRecoveryInfo BattleRecoveryInfo;
		public static AIBattleStartData AIBattleStartData;
		public static ReplayInfo ReplayInfo;
		public static ReplayDetailInfo ReplayBattleInfo;
		public static GetDeckDataFromCode DeckDataFromDeckCode;
		public static GenerateDeckCode GenerateDeckCode;
		public static EmptyDeckInfo EmptyDeckInfo;
		public static PracticeDataMgr PracticeDataMgr;
		public static OCFastCompetitionSchedule OCFastCompetitionSchedule;
		public static NtShareEventInfo NtShareEventInfo;
		public static NtFriendRecruitActivityInfo NtFriendRecruitActivityInfo;
		public static BuildDeckPurchaseInfo BuildDeckPurchaseInfo;
		public static ItemPurchaseInfo ItemPurchaseInfo;
		public static SkinPurchaseInfo SkinPurchaseInfo;
		public static SleevePurchaseInfo SleevePurchaseInfo;
		public static ItemAcquireHistoryInfo ItemAcquireHistoryInfo;

		// ランキング (フォーマット毎)
		public static MonthlyRanking[] RankingMasterInfo = new MonthlyRanking[(int)Format.Max];
		/// <summary>
		/// These arrays are indexed by (int)Format and sized Format.Max, so each format below Max
		/// has a slot. A slot stays null until a ranking answer fills it.
		/// </summary>
		public static MonthlyRanking[] RankingRankMatchClassInfo = new MonthlyRanking[(int)Format.Max];
		/// <summary>
		/// Sealed and two-pick hold a single ranking each, not one per format.
		/// </summary>
		public static MonthlyRanking RankingSealedInfo;
		public static MonthlyRanking RankingTwoPickInfo;
		public static MyMasterPointHistories[] RankingMasterMyHistories = new MyMasterPointHistories[(int)Format.Max];
		public static RankingPeriodList RankingPeriodList;

		// 機能メンテナンス中のコード
		public static List<NetworkDefine.MAINTENANCE_TYPE> MaintenanceCodeList = new List<NetworkDefine.MAINTENANCE_TYPE>();

		/// <summary>
		/// Set by ParseIsBattlePassPeriod; false after Initialize until an answer sets it.
		/// </summary>
		public static bool IsBattlePassPeriod;
		public static bool IsDisplayStoryFirstTips;

		// シェア報酬の受け取り後に呼ばれる
		public static Action ShareTaskCallbackEvent;

		/// <summary>
		/// Builds the master holder and an empty holder for every server answer. The system text is
		/// kept: it is built before this and again after the persisted data loads.
		/// </summary>
		public static void Initialize()
		{
			Master = new Master();
			// Back to Rotation, the same value as the field's initializer.
			CurrentFormat = Format.Rotation;
			// Empty until the load task fills it, so the player's data reads as none before then.
			Load = new Load { data = new LoadDetail() };
			MyPage = new MyPage();
			LoginQueue = new LoginQueue();
			UserTutorial = new UserTutorial();
			QuestFinish = new QuestFinish();
			StoryFinish = new StoryFinish();
			PracticeFinish = new PracticeFinish();
			FreeMatchFinish = new FreeMatchFinish();
			RankMatchFinish = new RankMatchFinish();
			RoomMatchFinish = new RoomMatchFinish();
			ColosseumBattleFinish = new ColosseumBattleFinish();
			ArenaBattleFinish = new Scripts.Network.Data.TaskData.Arena.Finish();
			MissionInfo = new MissionInfo();
			// This answer starts as null rather than as an empty object, like ArenaData,
			// TwoPickInfo and the others below that are set to null; code reading them must check
			// for null.
			QuestMissionInfo = null;
			MailTop = new MailTop();
			ReadMail = new ReadMail();
			FriendInfo = new FriendInfo();
			SearchUserInfo = new SearchUserInfo();
			SendFriendApplyInfo = new SendFriendApplyInfo();
			ReceiveFriendApplyInfo = new ReceiveFriendApplyInfo();
			PlayedTogetherInfo = new PlayedTogetherInfo();
			PackInfo = new PackInfo();
			PackOpen = new PackOpen();
			StoryInfo = new StoryInfo();
			StorySection = new StorySection();
			StoryLeaderSelect = new StoryLeaderSelect();
			VoteInfo = new VoteData();
			DoMatchingDetail = new DoMatchingData();
			RoomBattleMatching = new RoomBattleMatching();
			InitializeRoomBattle = new InitializeRoomBattle();
			InviteFriendBattle = new InviteFriendBattle();
			RoomTwoPickInfo = new RoomTwoPickInfo();
			RoomTwoPickBeforeBattleInfo = new RoomTwoPickBeforeBattleInfo();
			RoomTwoPickMultiDeckInfo = new RoomTwoPickMultiDeckInfo();
			ArenaData = null;
			TwoPickInfo = null;
			TwoPickEntry = null;
			BattleRecoveryInfo = null;
			AIBattleStartData = new AIBattleStartData();
			ReplayInfo = new ReplayInfo();
			ReplayBattleInfo = null;
			DeckDataFromDeckCode = new GetDeckDataFromCode();
			GenerateDeckCode = new GenerateDeckCode();
			EmptyDeckInfo = new EmptyDeckInfo();
			PracticeDataMgr = null;
			OCFastCompetitionSchedule = new OCFastCompetitionSchedule();
			NtShareEventInfo = new NtShareEventInfo();
			NtFriendRecruitActivityInfo = new NtFriendRecruitActivityInfo();
			BuildDeckPurchaseInfo = new BuildDeckPurchaseInfo();
			ItemPurchaseInfo = new ItemPurchaseInfo();
			SkinPurchaseInfo = new SkinPurchaseInfo();
			SleevePurchaseInfo = new SleevePurchaseInfo();
			ItemAcquireHistoryInfo = new ItemAcquireHistoryInfo();
			// New arrays drop every per-format ranking read before the reset.
			RankingMasterInfo = new MonthlyRanking[(int)Format.Max];
			RankingRankMatchClassInfo = new MonthlyRanking[(int)Format.Max];
			RankingSealedInfo = null;
			RankingTwoPickInfo = null;
			RankingMasterMyHistories = new MyMasterPointHistories[(int)Format.Max];
			RankingPeriodList = null;
			MaintenanceCodeList = new List<NetworkDefine.MAINTENANCE_TYPE>();
			IsBattlePassPeriod = false;
			IsDisplayStoryFirstTips = false;
			// Clearing the callback means a share-reward handler registered before a reset does
			// not run after it.
			ShareTaskCallbackEvent = null;
		}

		/// <summary>
		/// The server numbers the formats from 1: its code is the Format value plus one.
		/// </summary>
		public static int FormatConvertApi(Format format)
		{
			// Example: Format value 2 is sent as 3, and ParseApiFormat(3) gives back 2.
			return (int)format + 1;
		}

		public static Format ParseApiFormat(int apiFormat)
		{
			// The cast does not check the range; it only subtracts one.
			return (Format)(apiFormat - 1);
		}

		/// <summary>
		/// Reads the list of features under maintenance; anything but an array clears it.
		/// </summary>
		public static void ParseMaintenance(JsonData data)
		{
			// The list is replaced first, so a null or non-array answer leaves it empty, and no
			// earlier entries carry over.
			MaintenanceCodeList = new List<NetworkDefine.MAINTENANCE_TYPE>();
			if (data == null || !data.IsArray)
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				// Each element is read through its string form and parsed as an int, so a numeric
				// element and a numeric string give the same code.
				MaintenanceCodeList.Add((NetworkDefine.MAINTENANCE_TYPE)int.Parse(data[i].ToString()));
			}
		}

		public static void ParseIsBattlePassPeriod(JsonData data)
		{
			// This is true only when data is an object holding that key and the value prints as
			// "1". A null answer, a missing key or any other value gives false. Example: 1 or "1"
			// gives true; 0 or "0" gives false.
			IsBattlePassPeriod = data != null && data.IsObject && data.Keys.Contains("is_battle_pass_period")
				&& data["is_battle_pass_period"].ToString() == "1";
		}
	}
}
