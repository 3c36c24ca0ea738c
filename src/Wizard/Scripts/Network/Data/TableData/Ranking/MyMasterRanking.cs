using System;
using LitJson;

namespace Wizard.Scripts.Network.Data.TableData.Ranking
{
	/// <summary>
	/// The player's master ranking in one past period: the period (its number and span) and the
	/// record the histories of the format hold under the period's id.
	/// </summary>
	public class MyMasterRanking
	{
		public int periodId;
		/// <summary>The season's number as its name shows it (the period's id when it gives none).</summary>
		public int periodNum;
		public DateTime beginTime = DateTime.MinValue;
		public DateTime endTime = DateTime.MinValue;
		public int score;
		public int rank;
		public bool isCalculated;
		public int _masterRankId;

		public MyMasterRanking(JsonData period, JsonData histories)
		{
			var ranking = new RankingPeriod(period);
			periodId = ranking.id;
			periodNum = period != null && period.IsObject && period.Keys.Contains("period_num") ? period["period_num"].ToInt() : ranking.id;
			beginTime = ranking.beginTime;
			endTime = ranking.endTime;

			string key = ranking.id.ToString();
			if (histories == null || !histories.IsObject || !histories.Keys.Contains(key))
			{
				return;
			}
			JsonData history = histories[key];
			if (history.Keys.Contains("score")) { score = history["score"].ToInt(); }
			if (history.Keys.Contains("rank")) { rank = history["rank"].ToInt(); }
			if (history.Keys.Contains("is_calculated")) { isCalculated = history["is_calculated"].ToBoolean(); }
			if (history.Keys.Contains("master_rank_id")) { _masterRankId = history["master_rank_id"].ToInt(); }
		}
	}
}
