/// <summary>
/// Arena record for one mode and turn, carrying four card ids.
/// </summary>
public class UserArenaCard : HeaderData
{
  public int mode;
  public int turn;
  public int card_id_1;
  public int card_id_2;
  public int card_id_3;
  public int card_id_4;
  public string create_time;
  public string update_time;
  public string delete_time;
  public string affected_rows;
}
