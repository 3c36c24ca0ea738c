/*
 * Splits a ranking period answer into four lists by key, one RankingPeriod for each array element,
 * in the order received. Read always returns a list, never null.
 */
using System.Collections.Generic;
using LitJson;
using Wizard.Scripts.Network.Data.TableData.Ranking;

namespace Wizard
{
	/// <summary>
	/// The ranking periods of each ranking, newest first as the server sends them.
	/// </summary>
	public class RankingPeriodList
	{
		public List<RankingPeriod> Master { get; private set; }
		public List<RankingPeriod> RankMatchClass { get; private set; }
		public List<RankingPeriod> Sealed { get; private set; }
		public List<RankingPeriod> TwoPick { get; private set; }

		public RankingPeriodList(JsonData data)
		{
			Master = Read(data, "master");
			RankMatchClass = Read(data, "rank_match_class");
			Sealed = Read(data, "sealed");
			TwoPick = Read(data, "two_pick");
		}

		private static List<RankingPeriod> Read(JsonData data, string key)
		{
			List<RankingPeriod> list = new List<RankingPeriod>();
			// The list is empty when data is null or not an object, or when the key is absent,
			// null or not an array.
			if (data == null || !data.IsObject || !data.Keys.Contains(key) || data[key] == null || !data[key].IsArray)
			{
				return list;
			}
			for (int i = 0; i < data[key].Count; i++)
			{
				list.Add(new RankingPeriod(data[key][i]));
			}
			return list;
		}
	}
}
