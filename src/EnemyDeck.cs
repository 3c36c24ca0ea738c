/// <summary>
/// Enemy deck for a story chapter and mode, with its cards given as an array of card ids.
/// </summary>
public class EnemyDeck : HeaderData
{
  public int story_id;
  public int chapter_id;
  public int mode;
  public int[] card_id_array;
  public int is_complete_deck;
	public string create_time;
	public string update_time;
	public string delete_time;
	public string affected_rows;
};
