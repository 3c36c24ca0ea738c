/// <summary>
/// One achievement the player reached in a battle, with the message shown for it.
/// </summary>
public class UserAchievement : HeaderData
{
	public string achieved_message = "";
}
