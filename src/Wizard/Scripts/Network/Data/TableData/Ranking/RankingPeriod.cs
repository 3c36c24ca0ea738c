using System;
using LitJson;

namespace Wizard.Scripts.Network.Data.TableData.Ranking
{
	/// <summary>
	/// One ranking period: its id, kind of score, span (UTC) and whether the player has a record
	/// in it.
	/// </summary>
	public class RankingPeriod
	{
		public int id;
		public int _detailType;
		public DateTime beginTime = DateTime.MinValue;
		public DateTime endTime = DateTime.MinValue;
		public bool hasHistory;

		public RankingPeriod()
		{
		}

		public RankingPeriod(JsonData data)
		{
			if (data == null || !data.IsObject)
			{
				return;
			}
			if (data.Keys.Contains("id")) { id = data["id"].ToInt(); }
			if (data.Keys.Contains("ranking_detail_type")) { _detailType = data["ranking_detail_type"].ToInt(); }
			if (data.Keys.Contains("begin_time")) { beginTime = DateTimeOffset.FromUnixTimeSeconds(data["begin_time"].ToLong()).UtcDateTime; }
			if (data.Keys.Contains("end_time")) { endTime = DateTimeOffset.FromUnixTimeSeconds(data["end_time"].ToLong()).UtcDateTime; }
			if (data.Keys.Contains("has_history")) { hasHistory = data["has_history"].ToBoolean(); }
		}
	}
}
