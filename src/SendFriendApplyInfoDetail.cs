using System.Collections.Generic;

/// <summary>
/// applyList starts as an empty list rather than null.
/// </summary>
public class SendFriendApplyInfoDetail
{
	/// <summary>
	/// フレンドリストの送信可能な残数
	/// </summary>
	public int remainingApplyCount;
	
	/// <summary>
	///  フレンド申請最大数
	/// </summary>
	public int sendApplyMaxCount;
	
	/// <summary>
	/// フレンド申請一覧
	/// </summary>
	public List<FriendApply> applyList = new List<FriendApply>();
}
