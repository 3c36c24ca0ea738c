/*
 * Requests the result of one competition round and parses the player list into the shared schedule
 * data. Parse clears both schedule lists and reads the competition type and the join flag. It then
 * stores each player either as an OCFastCompetitor in competitorList, when the type equals rank,
 * or as an OCFastCompetitionResultDetail in resultList.
 */
using System.Linq;
using Wizard;
using Cute;
using LitJson;


public class OCFastCompetitionResultDetail
{
	public int viewID;
	public string name;
	public int rank;
	public long emblem_id;
	public int degree_id;
	public int ranking;

	/// <summary>
	/// Copies one player_list entry field by field from the keys viewer_id, name, rank, emblem_id,
	/// degree_id and ranking.
	/// </summary>
	public OCFastCompetitionResultDetail(JsonData data)
	{
		viewID = data["viewer_id"].ToInt ();
		name = data["name"].ToString();

		rank = data["rank"].ToInt ();
		emblem_id = data["emblem_id"].ToLong ();
		degree_id = data["degree_id"].ToInt ();

		ranking = data["ranking"].ToInt ();
	}
}

public class OCFastCompetitionResultTask : BaseTask
{
	public class OCFastCompetitionResultTaskParam : BaseParam
	{
		public int competition_id;
		public int round;
	}

	public OCFastCompetitionResultTask() : base() { }

	public void SetParameter( int competition_id, int round)
	{
		Params = new OCFastCompetitionResultTaskParam { 
			competition_id = competition_id,
			round = round,
		};
	}

	public override string Url {
		get {
			return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[this.apiType]);
		}
	}

	private Cute.CuteNetworkDefine.ApiType apiType = Cute.CuteNetworkDefine.ApiType.CompetitonResult;
	private int normal;
	/// <summary>
	/// The competition_type value that makes Parse build OCFastCompetitor entries instead of result
	/// details.
	/// </summary>
	private int rank = 1;

	protected override int Parse ()
	{
		int retCode = base.Parse ();

		// Any code other than 1 is returned unchanged and leaves the schedule data as it was.
		if (retCode != 1)
		{
			return retCode;
		}

		// Both lists are cleared before they are filled, so entries from an earlier request do not
		// remain.
		Wizard.Data.OCFastCompetitionSchedule.resultList.Clear ();
		Wizard.Data.OCFastCompetitionSchedule.competitorList.Clear ();
		JsonData player_list = this.ResponseData["data"]["player_list"];

		Wizard.Data.OCFastCompetitionSchedule.competition_result_type = ResponseData ["data"] ["competition_type"].ToInt ();
		Wizard.Data.OCFastCompetitionSchedule.is_join = ResponseData ["data"] ["is_join"].ToBoolean ();

		for (int i = 0; i < player_list.Count; i++) 
		{
			OCFastCompetitionResultDetail result = new OCFastCompetitionResultDetail (player_list [i]);

			if (Wizard.Data.OCFastCompetitionSchedule.competition_result_type == rank) 
			{
				OCFastCompetitor competitor = new OCFastCompetitor ();

				competitor.ViewerId = result.viewID;
				competitor.UserName = result.name;
				competitor.UserEmblemID = result.emblem_id;
				competitor.Degree = result.degree_id;
				competitor.Rank = result.rank;
				competitor.OCRanking = result.ranking;

				Wizard.Data.OCFastCompetitionSchedule.competitorList.Add (competitor);
			} 
			else {
				Wizard.Data.OCFastCompetitionSchedule.resultList.Add (result);
			}
		}

		if (Wizard.Data.OCFastCompetitionSchedule.competitorList.Count > 0) 
		{
			// Replaces the list with a copy ordered by OCRanking ascending; entries with equal
			// ranking keep their response order.
			Wizard.Data.OCFastCompetitionSchedule.competitorList = Wizard.Data.OCFastCompetitionSchedule.competitorList.OrderBy (competitor => competitor.OCRanking).ToList();
		}


		return retCode;
	}
}
