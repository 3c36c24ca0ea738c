/// <summary>
/// One mission of the player: what it asks for, how far the player is, its reward, and the
/// message shown when it is achieved.
/// </summary>
public class UserMission : HeaderData
{
	public int id;
	public string mission_name = "";
	public int require_number;
	public int total_count;
	public int reward_type;
	public long RewardUserGoodsId;
	public int reward_number;
	public string achieved_message = "";
}
