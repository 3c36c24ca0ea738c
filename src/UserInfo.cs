/// <summary>
/// Profile record; selected_honour_id starts at a fixed default, and create_time is numeric, unlike
/// the text times elsewhere.
/// </summary>
public class UserInfo : HeaderData
{
  public string name;
  public long selected_emblem_id;
  public int selected_degree_id;
	public int selected_honour_id = 100000;
  public string country_code;
  public string birth_day;
  public long create_time;
  public int sexID;
};
