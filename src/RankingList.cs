/// <summary>
/// One ranking entry: name, country, rank, wins, and the emblem and degree shown.
/// </summary>
public class RankingList : HeaderData
{
  public int ranking_id;
  public int degree_id;
  public int emblem_id;
  public int rank;
  public int win;
  public string name;
  public string country_code;
}
