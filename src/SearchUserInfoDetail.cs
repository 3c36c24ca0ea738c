/// <summary>
/// Holds one user returned by the search.
/// </summary>
public class SearchUserInfoDetail
{
	/// <summary>
	/// フレンドデータ
	/// </summary>
	public UserFriend user;
}
