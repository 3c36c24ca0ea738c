/// <summary>
/// Rank row holding the points, match count, wins and loss reset value for one rank.
/// </summary>
public class RankInfo : HeaderData
{
  public int RankId;
  public string rank_name;
  public int necessary_point;
  public int accumulate_point;
  public int match_count;
  public int necessary_win;
  public int reset_lose;
  public int _necessaryMasterPoint;
}
