using System.Collections.Generic;
using LitJson;

/// <summary>
/// applyList starts as an empty list, so it is never null before it is filled.
/// </summary>
public class ReceiveFriendApplyInfoDetail
{
	/// <summary>
	///  フレンド申請態数
	/// </summary>
	public int approveApplyCount;

	/// <summary>
	/// フレンド申請一覧
	/// </summary>
	public List<FriendApply> applyList = new List<FriendApply>();
	
}
