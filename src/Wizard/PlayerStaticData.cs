/*
 * Exposes the player's own standing as static members over the load answer held in Data.Load.data:
 * profile fields, currency and item counts, per-format rank figures, promotion progress, agreement
 * states and the server time gap. Most properties read and write that load data directly, so they
 * show whatever the last load put there, and changes made through them are lost when it is
 * replaced. Goods updates take a new total rather than a difference, and arrive either one at a
 * time or as a reward JSON array. The Load methods put textures into static fields, and the Attach
 * methods hand those fields to a UITexture, so a Load call has to come first.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The player's own standing, read from the load answer: name, ids, goods, ranks and
	/// agreements, with the textures of the player's emblem, degree, country and rank.
	/// </summary>
	public static class PlayerStaticData
	{
		/// <summary>
		/// The explicit values 0 and 1 keep casts to and from int stable if the members are
		/// reordered.
		/// </summary>
		public enum AgreementState
		{
			NotYet = 0,
			Agreed = 1,
		}

		public enum EmblemTexSize { S, M, L }
		public enum DegreeTexSize { S, M, L }
		public enum CountryTexSize { S, M, L }
		public enum RankTexSize { S, M, L }

		/// <summary>
		/// IsLootBoxRegulation checks these values against s_RegulatedLootBoxes.
		/// </summary>
		public enum LootBoxType
		{
			GACHA,
			TWOPICK,
			SEALED,
			COLOSSEUM,
			SPECIAL_CRYSTAL,
		}

		public enum Friend_MsgType
		{
			MSG_TYPE_TEXT = 1,
			MSG_TYPE_STAMP = 2,
		}

		/// <summary>
		/// The time on the server's clock: the local clock moved by the gap the last answer showed.
		/// </summary>
		public class ServerTime
		{
			/// <summary>
			/// Seconds added to the local clock, negative when the local clock runs ahead. Example:
			/// a gap of 30 turns a local time t into t plus 30 seconds.
			/// </summary>
			public long GapSeconds;

			public DateTime GetNowTime()
			{
				return DateTime.Now.AddSeconds(GapSeconds);
			}

			/// <summary>
			/// Adds the same gap as GetNowTime, so the two results differ only by the local
			/// time-zone offset.
			/// </summary>
			public DateTime GetNowTime_UTC()
			{
				return DateTime.UtcNow.AddSeconds(GapSeconds);
			}
		}

		/// <summary>
		/// One shared instance, so setting GapSeconds changes the time every caller sees.
		/// </summary>
		public static ServerTime UserTime = new ServerTime();

		public static AgreementState _tosAgreementState = AgreementState.NotYet;
		public static AgreementState _privacyPolicyAgreementState = AgreementState.NotYet;
		public static AgreementState KorAuthorityAgreementState = AgreementState.NotYet;

		// アイテム ID (アイテムマスタ)
		private const int ORB_ITEM_ID = 1001;
		private const int TWO_PICK_TICKET_ITEM_ID = 2001;
		private const int COLOSSEUM_TICKET_ITEM_ID = 2002;

		// 地域ごとのガチャ規制
		private static readonly HashSet<LootBoxType> s_RegulatedLootBoxes = new HashSet<LootBoxType>();

		public static bool UserPromotionFlag;
		/// <summary>
		/// The count is kept in the crystal-count part of the load data rather than a field of its
		/// own, so it is replaced along with that part.
		/// </summary>
		public static int UserSpotCardPointCount
		{
			get { return Detail._userCrystalCount._spotcardPoint; }
			set { Detail._userCrystalCount._spotcardPoint = value; }
		}
		/// <summary>
		/// These rates start at -1 rather than 0 and keep that value until something assigns them.
		/// </summary>
		public static float UserRankCardDeckWinRate = -1f;
		public static float UserFreeCardDeckWinRate = -1f;

		/// <summary>
		/// The load data is read afresh on every access, so every property below follows the
		/// current load answer. An access before that data is set fails.
		/// </summary>
		private static LoadDetail Detail { get { return Data.Load.data; } }

		public static int UserViewerID { get { return Detail._userInfo.viewer_id; } }
		public static string UserName { get { return Detail._userInfo.name; } set { Detail._userInfo.name = value; } }
		public static long UserEmblemID { get { return Detail._userInfo.selected_emblem_id; } set { Detail._userInfo.selected_emblem_id = value; } }
		public static int UserDegreeID { get { return Detail._userInfo.selected_degree_id; } set { Detail._userInfo.selected_degree_id = value; } }
		public static string UserCountryCode { get { return Detail._userInfo.country_code; } set { Detail._userInfo.country_code = value; } }
		public static string UserBirthDay { get { return Detail._userInfo.birth_day; } set { Detail._userInfo.birth_day = value; } }
		public static long UserCreateTime { get { return Detail._userInfo.create_time; } }
		public static bool IsOfficialUser { get; set; }
		// Whether the official mark is shown; an official user shows it until they choose otherwise
		private static bool? s_isOfficialUserDisplay;
		/// <summary>
		/// After a value is set, later changes to IsOfficialUser no longer change what this
		/// returns.
		/// </summary>
		public static bool IsOfficialUserDisplay { get { return s_isOfficialUserDisplay ?? IsOfficialUser; } set { s_isOfficialUserDisplay = value; } }

		public static int UserCrystalCount { get { return Detail._userCrystalCount.total_crystal; } }
		/// <summary>
		/// This reads the same total_crystal as UserCrystalCount, so the two always agree.
		/// </summary>
		public static int UserGachaCrystalCount { get { return Detail._userCrystalCount.total_crystal; } }
		public static int UserRupyCount { get { return Detail._userCrystalCount.rupy; } }
		public static int UserRedEtherCount { get { return Detail._userCrystalCount.red_ether; } }
		public static int UserOrbNum { get { return GetItemNum(ORB_ITEM_ID); } }
		public static int UserTwoPickTicketNum { get { return GetItemNum(TWO_PICK_TICKET_ITEM_ID); } }
		public static int UserColosseumTicketNum { get { return GetItemNum(COLOSSEUM_TICKET_ITEM_ID); } }

		#region アイテム・所持品

		public static int GetItemNum(int itemId)
		{
			int itemNum;
			// An item id with no entry reads as 0, not as an error.
			return Detail._userItemDict.TryGetValue(itemId, out itemNum) ? itemNum : 0;
		}

		/// <summary>
		/// This entry and InitializeItemNum both overwrite the entry, or add it when it is missing.
		/// </summary>
		public static void UpdateItemNum(int itemId, int num)
		{
			Detail._userItemDict[itemId] = num;
		}

		public static void InitializeItemNum(int itemId, int num)
		{
			Detail._userItemDict[itemId] = num;
		}

		/// <summary>
		/// How many of the goods the player holds.
		/// </summary>
		public static int GetHaveUserGoods(UserGoods.Type type, long id)
		{
			// Crystal and CrystalFree both return the one total. Types with no case here, such as
			// Sleeve and Skin, return 0.
			switch (type)
			{
				case UserGoods.Type.Crystal:
				case UserGoods.Type.CrystalFree:
					return UserCrystalCount;
				case UserGoods.Type.Rupy:
					return UserRupyCount;
				case UserGoods.Type.RedEther:
					return UserRedEtherCount;
				case UserGoods.Type.SpotCardPoint:
					return UserSpotCardPointCount;
				case UserGoods.Type.Item:
					return GetItemNum((int)id);
				case UserGoods.Type.Card:
					return GameMgr.GetIns().GetDataMgr().GetPossessionCardNum((int)id);
				default:
					return 0;
			}
		}

		/// <summary>
		/// Sets the held number of the goods to the new total.
		/// </summary>
		public static void UpdateHaveUserGoodsNum(UserGoods.Type type, long id, int num)
		{
			// Each case replaces the held total with num. Sleeve and Skin ignore num and add the
			// id once to their acquired list. Types not listed change nothing.
			switch (type)
			{
				case UserGoods.Type.Crystal:
				case UserGoods.Type.CrystalFree:
					Detail._userCrystalCount.total_crystal = num;
					break;
				case UserGoods.Type.Rupy:
					Detail._userCrystalCount.rupy = num;
					break;
				case UserGoods.Type.RedEther:
					Detail._userCrystalCount.red_ether = num;
					break;
				case UserGoods.Type.SpotCardPoint:
					UserSpotCardPointCount = num;
					break;
				case UserGoods.Type.Item:
					UpdateItemNum((int)id, num);
					break;
				case UserGoods.Type.Card:
					// The card case copies the whole owned-card dictionary, sets one entry in the
					// copy and hands the copy back to the data manager.
					var own = GameMgr.GetIns().GetDataMgr().ClonePossessionCardDictionary(false);
					own[(int)id] = num;
					GameMgr.GetIns().GetDataMgr().SetUserOwnCardData(own);
					break;
				case UserGoods.Type.Sleeve:
					if (!Detail._acquiredSleeveList.Contains((int)id))
					{
						Detail._acquiredSleeveList.Add((int)id);
					}
					break;
				case UserGoods.Type.Skin:
					if (!Detail.AcquiredSkinList.Contains((int)id))
					{
						Detail.AcquiredSkinList.Add((int)id);
					}
					break;
			}
		}

		/// <summary>
		/// Applies a list of rewards, each with reward_type, reward_detail_id and the new total in
		/// reward_number.
		/// </summary>
		public static void UpdateHaveUserGoodsNumByJsonData(JsonData rewardList)
		{
			// A null input or a JSON value that is not an array is ignored.
			if (rewardList == null || !rewardList.IsArray)
			{
				return;
			}
			for (int i = 0; i < rewardList.Count; i++)
			{
				JsonData reward = rewardList[i];
				// Each field goes through ToString and then a parse, so both JSON numbers and
				// numeric strings work. A value that does not parse raises an exception at that
				// reward, and rewards earlier in the list stay applied.
				UpdateHaveUserGoodsNum((UserGoods.Type)int.Parse(reward["reward_type"].ToString()), long.Parse(reward["reward_detail_id"].ToString()), int.Parse(reward["reward_number"].ToString()));
			}
		}

		/// <summary>
		/// Builds the same three-field shape that UpdateHaveUserGoodsNumByJsonData reads, with
		/// reward_number holding the new total.
		/// </summary>
		public static JsonData ConvertToStandardRewardJsonData(int rewardType, int rewardNumber, long userGoodsId)
		{
			var data = new JsonData();
			data["reward_type"] = rewardType;
			data["reward_number"] = rewardNumber;
			data["reward_detail_id"] = userGoodsId;
			return data;
		}

		public static bool IsLootBoxRegulation(LootBoxType type)
		{
			return s_RegulatedLootBoxes.Contains(type);
		}

		#endregion

		#region ランク

		private static UserRank RankOf(Format format)
		{
			var ranks = Detail._userRank;
			int index = (int)format;
			// Indexes the rank array by the Format value. A null array or an index out of range
			// gives null, which each caller below turns into 0 or false.
			return (ranks != null && index >= 0 && index < ranks.Length) ? ranks[index] : null;
		}

		public static int UserRank(Format format)
		{
			var rank = RankOf(format);
			return rank != null ? rank.rank : 0;
		}

		public static int UserRankCurrentFormat() { return UserRank(Data.CurrentFormat); }

		public static int UserBattlePoint(Format format)
		{
			var rank = RankOf(format);
			return rank != null ? rank.battle_point : 0;
		}

		public static int UserBattlePointCurrentFormat() { return UserBattlePoint(Data.CurrentFormat); }

		public static int UserMasterPoint(Format format)
		{
			var rank = RankOf(format);
			return rank != null ? rank.master_point : 0;
		}

		public static int UserMasterPointCurrentFormat() { return UserMasterPoint(Data.CurrentFormat); }

		private static RankInfo RankInfoOf(int rankId)
		{
			return Detail.RankInfoList.Find(info => info.RankId == rankId);
		}

		/// <summary>
		/// The points earned inside the current rank.
		/// </summary>
		public static int UserBattlePointEachRank(Format format)
		{
			var info = RankInfoOf(UserRank(format));
			// Example: 1500 battle points with accumulate_point 1200 for the current rank gives
			// 300. When the rank has no RankInfo entry, the full battle point is returned.
			return info != null ? UserBattlePoint(format) - info.accumulate_point : UserBattlePoint(format);
		}

		public static int UserBattlePointEachRankCurrentFormat() { return UserBattlePointEachRank(Data.CurrentFormat); }

		public static int UserNextRankExp(Format format)
		{
			var info = RankInfoOf(UserRank(format));
			// Example: accumulate_point 1200 plus necessary_point 800, minus 1500 battle points,
			// gives 500. A total past that threshold gives 0 rather than a negative number.
			return info != null ? Math.Max(0, info.accumulate_point + info.necessary_point - UserBattlePoint(format)) : 0;
		}

		public static bool IsMaxRank(Format format)
		{
			// The highest RankId in the list counts as the maximum. With an empty list maxRank
			// stays 0, so any rank of 0 or more counts as max.
			int maxRank = 0;
			foreach (var info in Detail.RankInfoList)
			{
				maxRank = Math.Max(maxRank, info.RankId);
			}
			return UserRank(format) >= maxRank;
		}

		public static bool IsMasterRank(Format format)
		{
			var info = RankInfoOf(UserRank(format));
			// && binds tighter than ||. The result is true when the rank's info needs master
			// points, or when the player is at max rank and the rank list is not empty.
			return info != null && info._necessaryMasterPoint > 0 || IsMaxRank(format) && Detail.RankInfoList.Count > 0;
		}

		public static bool IsMasterRankCurrentFormat() { return IsMasterRank(Data.CurrentFormat); }

		public static bool IsGrandMasterRank(Format format)
		{
			var info = RankInfoOf(UserRank(format));
			// Requires master rank, a master-point threshold above 0 for the current rank, and
			// held master points at or above that threshold.
			return IsMasterRank(format) && info != null && info._necessaryMasterPoint > 0 && UserMasterPoint(format) >= info._necessaryMasterPoint;
		}

		public static bool IsGrandMasterRankCurrentFormat() { return IsGrandMasterRank(Data.CurrentFormat); }

		/// <summary>
		/// The format in which the player stands higher; rotation when even.
		/// </summary>
		public static Format HighRankFormat()
		{
			// A tie goes to Rotation.
			return UserRank(Format.Unlimited) > UserRank(Format.Rotation) ? Format.Unlimited : Format.Rotation;
		}

		public static int UserRankHighAllFormat() { return UserRank(HighRankFormat()); }
		public static int UserBattlePointHighFormat() { return UserBattlePoint(HighRankFormat()); }
		/// <summary>
		/// Takes the larger master point, which can come from a different format than
		/// HighRankFormat picks.
		/// </summary>
		public static int UserMasterPointHighAllFormat() { return Math.Max(UserMasterPoint(Format.Rotation), UserMasterPoint(Format.Unlimited)); }

		private static UserPromotionMatch Promotion
		{
			get
			{
				// Promotion data always comes from the current format's rank entry and is null
				// when that entry is missing.
				var rank = RankOf(Data.CurrentFormat);
				return rank != null ? rank.user_promotion_match : null;
			}
		}

		/// <summary>Set to 0 when a promotion series has ended.</summary>
		public static int UserPromotionMatchCount
		{
			get { return Promotion != null ? Promotion.match_count : 0; }
			// Setting does nothing when there is no promotion data.
			set { if (Promotion != null) { Promotion.match_count = value; } }
		}
		public static int UserPromotionWinCount { get { return Promotion != null ? Promotion.win : 0; } }
		public static int UserPromotionLoseCount { get { return Promotion != null ? Promotion.lose : 0; } }

		public static bool UserPromotionIsWin(int index)
		{
			// battle_result is read as bit flags, with bit index set to 1 for a win. Example: 5,
			// binary 101, gives wins at 0 and 2 and a loss at 1.
			return Promotion != null && ((Promotion.battle_result >> index) & 1) == 1;
		}

		#endregion

		#region テクスチャ

		private static Texture s_EmblemTexture;
		private static Texture s_DegreeTexture;
		private static Texture s_CountryTexture;
		private static Texture s_RankTexture;

		public static void LoadUserEmblemTexture()
		{
			// The texture is loaded for the emblem id current at call time, so it must be loaded
			// again after UserEmblemID changes.
			s_EmblemTexture = Cute.Toolbox.ResourcesManager.LoadObject(Data.Master.EmblemMgr.GetResourcePath(UserEmblemID), true) as Texture;
		}

		public static void LoadUserDegreeTexture()
		{
			s_DegreeTexture = Cute.Toolbox.ResourcesManager.LoadObject(Data.Master.DegreeMgr.GetResourcePath(UserDegreeID), true) as Texture;
		}

		public static void LoadUserCountryTexture()
		{
			s_CountryTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(UserCountryCode, Cute.ResourcesManager.AssetLoadPathType.Country_M), true) as Texture;
		}

		public static void LoadUserRankTexture(Format format)
		{
			// The rank is formatted with two digits, so rank 7 asks for the asset named "07".
			s_RankTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(UserRank(format).ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, false), true) as Texture;
		}

		public static void ReLoadUserRankTexture(string oldRank, string newRank, Format format)
		{
			// Reloads only when the two strings differ. The load itself reads the rank from
			// format, not from newRank.
			if (oldRank != newRank)
			{
				LoadUserRankTexture(format);
			}
		}

		public static void AttachUserEmblemTexture(UITexture target, EmblemTexSize size)
		{
			// Passes the cached texture, which stays null until LoadUserEmblemTexture has run.
			Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(target, UserEmblemID, size, s_EmblemTexture);
		}

		public static void AttachUserDegreeTexture(UITexture target, DegreeTexSize size)
		{
			Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(target, UserDegreeID, size, s_DegreeTexture);
		}

		public static void AttachUserCountryTexture(UITexture target, CountryTexSize size)
		{
			// Sets the texture cached by LoadUserCountryTexture, which is null until that load has
			// run.
			target.mainTexture = s_CountryTexture;
		}

		public static void AttachUserRankTexture(UITexture target, RankTexSize size)
		{
			target.mainTexture = s_RankTexture;
		}

		#endregion
	}
}
