using LitJson;

namespace Wizard.Scripts.Network.Data.TableData.Ranking
{
	/// <summary>
	/// One row of a ranking: the player, their place (ranking_rank) and score, and what their
	/// row shows (emblem, degree, country, rank icon).
	/// </summary>
	public class RankingUser
	{
		public int viewerId;
		public string name;
		public int rankingRank;
		public int score;
		public long emblemId;
		public int degreeId;
		public string countryCode;
		public int rank;

		public RankingUser(JsonData data)
		{
			if (data == null || !data.IsObject)
			{
				return;
			}
			if (data.Keys.Contains("viewer_id")) { viewerId = data["viewer_id"].ToInt(); }
			if (data.Keys.Contains("name")) { name = data["name"].ToString(); }
			if (data.Keys.Contains("ranking_rank")) { rankingRank = data["ranking_rank"].ToInt(); }
			if (data.Keys.Contains("score")) { score = data["score"].ToInt(); }
			if (data.Keys.Contains("emblem_id")) { emblemId = data["emblem_id"].ToLong(); }
			if (data.Keys.Contains("degree_id")) { degreeId = data["degree_id"].ToInt(); }
			if (data.Keys.Contains("country_code")) { countryCode = data["country_code"].ToString(); }
			if (data.Keys.Contains("rank")) { rank = data["rank"].ToInt(); }
		}
	}
}
