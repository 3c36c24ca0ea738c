/// <summary>
/// Result row of a user search, with the last play time kept as text.
/// </summary>
public class SearchUserDetail : HeaderData
{
  public int search_viewer_id;
  public string name;
  public int rank;
  public int emblem_id;
  public int degree_id;
  public string last_play_time;
}
