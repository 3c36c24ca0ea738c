/// <summary>
/// The log of a solo battle: its deck, story, opponent and how it went.
/// </summary>
public class NtBattleLog
{
	public int deckId;
	public int storyId;
	public int cpu_enemy_class_id;
	public int cpu_difficulty;
	public long startTime;
	public long endTime;
	public int cemetary_card_count;
	public int total_turn_count;
	public bool is_retire;
}
