/// <summary>
/// One achievement the player reached in a battle, with the message shown for it; on the mission
/// screen, an achievement's next level: what it asks for, how far the player is, its reward and
/// whether it was received.
/// </summary>
public class UserAchievement : HeaderData
{
	public string achieved_message = "";
	public int achievement_type;
	public int level;
	public string name = "";
	public int require_number;
	public int total_count;
	public bool is_received;
	public int reward_type;
	public long RewardUserGoodsId;
	public int reward_number;
}
