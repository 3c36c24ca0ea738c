using LitJson;

namespace Wizard
{
	/// <summary>
	/// The player's rank in one format: rank, points, best win streak, the promotion match under
	/// way and the grand master seasons.
	/// </summary>
	public class UserRank
	{
		// グランドマスターの対象シーズン数
		public const int GRAND_MASTER_SEASON_MAX = 3;

		/// <summary>
		/// The grand master points of the last seasons, newest first.
		/// </summary>
		public class GrandMasterData
		{
			public int[] id = new int[GRAND_MASTER_SEASON_MAX];
			public int[] periodNum = new int[GRAND_MASTER_SEASON_MAX];
			public int[] masterPoint = new int[GRAND_MASTER_SEASON_MAX];
			public int[] rankId = new int[GRAND_MASTER_SEASON_MAX];
		}

		// グランドマスター制度が開かれているか (全フォーマット共通)
		public static bool IsGrandMasterAvailability;

		public int rank;
		public int battle_point;
		public int master_point;
		public int max_successive_win_number;
		public UserPromotionMatch user_promotion_match = new UserPromotionMatch();
		public GrandMasterData grandMasterData = new GrandMasterData();

		/// <summary>
		/// Reads the rank of one format as the server sends it; a key left out keeps its value.
		/// </summary>
		public void Initialize(JsonData data)
		{
			if (data == null || !data.IsObject)
			{
				return;
			}
			if (data.Keys.Contains("rank")) { rank = data["rank"].ToInt(); }
			if (data.Keys.Contains("battle_point")) { battle_point = data["battle_point"].ToInt(); }
			if (data.Keys.Contains("master_point")) { master_point = data["master_point"].ToInt(); }
			if (data.Keys.Contains("max_successive_win_number")) { max_successive_win_number = data["max_successive_win_number"].ToInt(); }
			if (data.Keys.Contains("user_promotion_match") && data["user_promotion_match"] != null && data["user_promotion_match"].IsObject)
			{
				JsonData match = data["user_promotion_match"];
				user_promotion_match = new UserPromotionMatch();
				if (match.Keys.Contains("match_count")) { user_promotion_match.match_count = match["match_count"].ToInt(); }
				if (match.Keys.Contains("battle_result")) { user_promotion_match.battle_result = match["battle_result"].ToInt(); }
				if (match.Keys.Contains("win")) { user_promotion_match.win = match["win"].ToInt(); }
				if (match.Keys.Contains("lose")) { user_promotion_match.lose = match["lose"].ToInt(); }
				if (match.Keys.Contains("is_promotion")) { user_promotion_match.is_promotion = match["is_promotion"].ToBoolean(); }
			}
		}
	}
}
