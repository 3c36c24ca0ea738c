/// <summary>
/// Reward amounts in crystal and red_ether, with record times kept as strings.
/// </summary>
public class Reward : HeaderData
{
  public int crystal;
  public int red_ether;
  public string create_time;
  public string update_time;
  public string delete_time;
}
