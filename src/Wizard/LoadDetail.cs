/*
 * Holds the player's state from the load answer. ConvertJsonData fills the account, tutorial,
 * currencies, cards, items, ranks, class levels, login bonuses and recovery flags from the
 * answer's data object. It reads them through the small Has, Rows, Int, Long, Str and Bool
 * readers. Most lists are rebuilt on each call, so a second load replaces their rows rather than
 * appending. A missing key reads as 0, empty text or false. A present value that is not a number
 * makes int.Parse or long.Parse throw.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Wizard.Battle.Recovery;

namespace Wizard
{
	/// <summary>
	/// The user's data from the load answer: account, tutorial, goods, cards and the lists the
	/// home screen reads. Lists start empty so a short answer leaves nothing null.
	/// </summary>
	public class LoadDetail
	{
		public UserInfo _userInfo = new UserInfo();
		public UserTutorial _userTutorial = new UserTutorial();
		public UserCrystalCount _userCrystalCount = new UserCrystalCount();
		public UserConfig _userConfig = new UserConfig();
		public ChallengeConfig _challengeConfig = new ChallengeConfig();
		/// <summary>
		/// Holds one UserRank per Format value below Format.Max, indexed by the format's number.
		/// </summary>
		public UserRank[] _userRank = NewUserRanks();
		public List<UserCard> UserCardList = new List<UserCard>();
		/// <summary>
		/// Maps each item id to the number the player holds.
		/// </summary>
		public Dictionary<int, int> _userItemDict = new Dictionary<int, int>();
		public Dictionary<int, string> UserItemExpireTimeDictionary = new Dictionary<int, string>();
		public List<int> UserItemNotStartList = new List<int>();
		public List<RankInfo> RankInfoList = new List<RankInfo>();
		public List<ClassCharaExp> _classCharaExpList = new List<ClassCharaExp>();
		public List<zenvalor.NtRecommendDeck> recommend_deck_list = new List<zenvalor.NtRecommendDeck>();
		public List<string> OpenBattleFieldIdList = new List<string>();
		public List<int> RotationCardSetList = new List<int>();
		public List<int> AcquiredSkinList = new List<int>();
		public List<int> _acquiredSleeveList = new List<int>();
		public List<int> _emotionList = new List<int>();
		public List<int> _acquiredNtHonourList = new List<int>();
		public List<Wizard.UIFriend.Friend.FriendChatData> _chatMessages = new List<Wizard.UIFriend.Friend.FriendChatData>();
		public List<NtMyPageBannerListWrap.BannerInfo> _myPageBannerList = new List<NtMyPageBannerListWrap.BannerInfo>();
		public List<ExchangeInfoTask.ExchangeSeries> _exchangeSeries = new List<ExchangeInfoTask.ExchangeSeries>();
		public Dictionary<int, List<ExchangeInfoTask.ExchangeProduct>> _exchangeProducts = new Dictionary<int, List<ExchangeInfoTask.ExchangeProduct>>();
		public List<ExchangeInfoTask.ExchangeProductReward> _exchangeRewards = new List<ExchangeInfoTask.ExchangeProductReward>();
		public Dictionary<long, int> _exchangeCurrency = new Dictionary<long, int>();
		public Dictionary<long, int> _exchangeOwnReward = new Dictionary<long, int>();
		public int _exchangeProductAmountAfterBuy;
		public int _exchangeCurrencyAmountAfterBuy;
		public int _userTriggerLimit;
		public Dictionary<int, BattlePassLevelInfo> BattlePassLevelInfoList = new Dictionary<int, BattlePassLevelInfo>();
		public UI.LoginBonus.NormalData NormalLoginBonusData;
		public UI.LoginBonus.ContinuousData ContinuousLoginBonusData;
		public UI.LoginBonus.NormalData _newLoginBonusData;
		public List<UI.LoginBonus.SpecialData> SpecialLoginBonusDataList = new List<UI.LoginBonus.SpecialData>();
		public CardMasterUpdateInfo CardMasterUpdateInfo = new CardMasterUpdateInfo();
		public int BattleRecoveryStatus;
		public int RoomRecoveryStatus;
		public int _receiveInviteCount;
		public bool IsInviteGathering;
		public int _playerChatSkinID;
		public int _friendChatSkinID;
		/// <summary>
		/// Set to the time of the last ConvertJsonData that got past its first check; it stays
		/// MinValue until then.
		/// </summary>
		public DateTime _lastEntryDate = DateTime.MinValue;
		public DateTime _masterResetNextTime = DateTime.MinValue;
		public List<int> LoadingExclusionCardList = new List<int>();
		public int ResourceDlViewID;
		public long DefaultEmblemId;
		public int DefaultDegreeId;

		/// <summary>
		/// Reads the answer's data; a key the answer leaves out keeps its starting value.
		/// </summary>
		public void ConvertJsonData(JsonData response)
		{
			// Returns before changing anything when data is null or not an object, so earlier
			// values and _lastEntryDate stay as they were.
			JsonData data = response["data"];
			if (data == null || !data.IsObject)
			{
				return;
			}
			if (Has(data, "user_info"))
			{
				JsonData info = data["user_info"];
				_userInfo.viewer_id = Int(info, "viewer_id");
				_userInfo.name = Str(info, "name");
				_userInfo.create_time = Long(info, "create_time");
				_userInfo.selected_emblem_id = Long(info, "selected_emblem_id");
				_userInfo.selected_degree_id = Int(info, "selected_degree_id");
				_userInfo.country_code = Str(info, "country_code");
				_userInfo.birth_day = Str(info, "birth_day");
				_playerChatSkinID = Int(info, "chat_skin_id");
			}
			if (Has(data, "user_tutorial"))
			{
				_userTutorial.tutorial_step = Int(data["user_tutorial"], "tutorial_step");
				_userTutorial.tutorial_replay_step = Int(data["user_tutorial"], "tutorial_replay_step");
			}
			if (Has(data, "user_crystal_count"))
			{
				// These three keys hold a bare number rather than an object, so the whole value is
				// parsed.
				_userCrystalCount.total_crystal = int.Parse(data["user_crystal_count"].ToString());
			}
			if (Has(data, "user_rupy_count"))
			{
				_userCrystalCount.rupy = int.Parse(data["user_rupy_count"].ToString());
			}
			if (Has(data, "user_red_ether_count"))
			{
				_userCrystalCount.red_ether = int.Parse(data["user_red_ether_count"].ToString());
			}
			if (Has(data, "user_config"))
			{
				_userConfig.Parse(data["user_config"]);
			}
			// The list is replaced, not cleared, so a list handed out earlier keeps its old rows.
			// A missing key leaves the new list empty.
			UserCardList = new List<UserCard>();
			foreach (JsonData row in Rows(data, "user_card_list"))
			{
				UserCardList.Add(new UserCard { card_id = Int(row, "card_id"), number = Int(row, "number") });
			}
			_userItemDict = new Dictionary<int, int>();
			foreach (JsonData row in Rows(data, "user_item_list"))
			{
				// Indexing instead of Add means a repeated item_id keeps its last count instead of
				// throwing.
				_userItemDict[Int(row, "item_id")] = Int(row, "number");
			}
			// user_rank is keyed by the format's server code
			if (Has(data, "user_rank"))
			{
				// For each format index i, the key is the text of FormatConvertApi((Format)i). A
				// format the answer leaves out keeps its earlier rank.
				for (int i = 0; i < _userRank.Length; i++)
				{
					string code = Data.FormatConvertApi((Format)i).ToString();
					if (Has(data["user_rank"], code))
					{
						_userRank[i].Initialize(data["user_rank"][code]);
					}
				}
			}
			RankInfoList = new List<RankInfo>();
			foreach (JsonData row in Rows(data, "rank_info"))
			{
				RankInfoList.Add(new RankInfo { RankId = Int(row, "rank_id"), necessary_point = Int(row, "necessary_point"), accumulate_point = Int(row, "accumulate_point"), match_count = Int(row, "match_count"), necessary_win = Int(row, "necessary_win") });
			}
			_classCharaExpList = new List<ClassCharaExp>();
			foreach (JsonData row in Rows(data, "user_class_list"))
			{
				_classCharaExpList.Add(new ClassCharaExp { level = Int(row, "level"), accumulate_exp = Int(row, "exp") });
			}
			// Also hands the class list, and the rank match list if one was sent, to the data
			// manager, but only when both the game manager and its data manager exist.
			if (Has(data, "user_class_list") && GameMgr.GetIns() != null && GameMgr.GetIns().GetDataMgr() != null)
			{
				GameMgr.GetIns().GetDataMgr().SetClassPrm(data["user_class_list"], Has(data, "user_rank_match_list") ? data["user_rank_match_list"] : null);
			}
			RotationCardSetList = new List<int>();
			foreach (JsonData row in Rows(data, "rotation_card_set_id_list"))
			{
				// Each row here is a bare number, so the row's own text is parsed.
				RotationCardSetList.Add(int.Parse(row.ToString()));
			}
			// The battle pass's levels and the points each takes
			foreach (JsonData row in Rows(data, "battle_pass_level_info"))
			{
				// This dictionary is not rebuilt. Levels from an earlier load stay unless the same
				// level comes again and overwrites them.
				BattlePassLevelInfoList[Int(row, "level")] = new BattlePassLevelInfo(row);
			}
			// ローディング画面に出さないカード
			LoadingExclusionCardList = new List<int>();
			foreach (JsonData row in Rows(data, "loading_exclusion_card_list"))
			{
				LoadingExclusionCardList.Add(int.Parse(row.ToString()));
			}
			// A network battle left unfinished (RecoveryRecordManagerBase.BattleRecoveryStatus) and
			// a room left (the room recovery)
			BattleRecoveryStatus = Int(data, "battle_recovery_status");
			RoomRecoveryStatus = Int(data, "room_recovery_status");
			// The emblem and degree that stand for one the master does not know
			DefaultEmblemId = Long(data, "default_emblem_id");
			DefaultDegreeId = Int(data, "default_degree_id");
			OpenBattleFieldIdList = new List<string>();
			foreach (JsonData row in Rows(data, "open_battle_field_id_list"))
			{
				OpenBattleFieldIdList.Add(row.ToString());
			}
			// The login bonuses given with this load, for the login bonus screen to show
			NormalLoginBonusData = null;
			ContinuousLoginBonusData = null;
			_newLoginBonusData = null;
			SpecialLoginBonusDataList = new List<UI.LoginBonus.SpecialData>();
			if (Has(data, "login_bonus"))
			{
				JsonData bonus = data["login_bonus"];
				if (Has(bonus, "normal"))
				{
					NormalLoginBonusData = new UI.LoginBonus.NormalData(bonus["normal"]);
				}
				if (Has(bonus, "continuous"))
				{
					ContinuousLoginBonusData = new UI.LoginBonus.ContinuousData(bonus["continuous"]);
				}
				if (Has(bonus, "new"))
				{
					_newLoginBonusData = new UI.LoginBonus.NormalData(bonus["new"]);
				}
				foreach (JsonData row in Rows(bonus, "special"))
				{
					SpecialLoginBonusDataList.Add(new UI.LoginBonus.SpecialData(row));
				}
			}
			if (Has(data, "card_master_update_info"))
			{
				JsonData update = data["card_master_update_info"];
				// Replaced only when the key is present; otherwise the earlier hash and update
				// flag stay.
				CardMasterUpdateInfo = new CardMasterUpdateInfo(Str(update, "card_master_hash"), Bool(update, "is_update"));
			}
			_lastEntryDate = DateTime.Now;
		}

		private static UserRank[] NewUserRanks()
		{
			// Sized by (int)Format.Max, so every Format value below Max gets a slot and none is
			// left null.
			UserRank[] ranks = new UserRank[(int)Format.Max];
			for (int i = 0; i < ranks.Length; i++)
			{
				ranks[i] = new UserRank();
			}
			return ranks;
		}

		public void InitRecoveryStatus()
		{
			// Sets the battle status to the enum's NONE and the room status to 0, the same value a
			// missing key reads as.
			BattleRecoveryStatus = (int)RecoveryRecordManagerBase.BattleRecoveryStatus.NONE;
			RoomRecoveryStatus = 0;
		}

		public bool IsExistLoginBonusData()
		{
			// True when the last load sent any of the three single bonuses or at least one special
			// bonus.
			return NormalLoginBonusData != null || ContinuousLoginBonusData != null || _newLoginBonusData != null || SpecialLoginBonusDataList.Count > 0;
		}

		public bool IsAcquiredNtHonour(int honourId)
		{
			return _acquiredNtHonourList.Contains(honourId);
		}

		private static bool Has(JsonData data, string key)
		{
			// A key counts only when the node is an object, the key exists and its value is not
			// null. The && order means Keys is never read on a non-object.
			return data.IsObject && data.Keys.Contains(key) && data[key] != null;
		}

		private static IEnumerable<JsonData> Rows(JsonData data, string key)
		{
			// Yields nothing for a missing key or a value that is not an array, so a loop over a
			// scalar or object silently runs zero times.
			if (!Has(data, key) || !data[key].IsArray)
			{
				yield break;
			}
			for (int i = 0; i < data[key].Count; i++)
			{
				yield return data[key][i];
			}
		}

		private static int Int(JsonData data, string key)
		{
			// A present value is parsed from its text, so a number 12 and a string "12" both give
			// 12.
			return Has(data, key) ? int.Parse(data[key].ToString()) : 0;
		}

		private static long Long(JsonData data, string key)
		{
			return Has(data, key) ? long.Parse(data[key].ToString()) : 0L;
		}

		private static string Str(JsonData data, string key)
		{
			// A missing key gives empty text, never null.
			return Has(data, key) ? data[key].ToString() : "";
		}

		private static bool Bool(JsonData data, string key)
		{
			if (!Has(data, key))
			{
				return false;
			}
			string text = data[key].ToString();
			// Accepts a JSON true (whose text is "True"), "true" or "1". Anything else, for
			// example "yes" or 2, reads as false.
			return text == "True" || text == "true" || text == "1";
		}
	}
}
