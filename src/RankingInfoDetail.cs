/*
 * Ranking list with start and end time strings, self_id and is_has_self.
 */
using System.Collections.Generic;

public class RankingInfoDetail
{
	public bool is_has_self;

	public int self_id;

	public string ranking_start_time;

	public string ranking_end_time;

	public List<RankingList> ranking_list;
}
