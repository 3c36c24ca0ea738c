namespace Wizard.UIFriend
{
	/// <summary>
	/// The friend status of another player as the server gives it (friend_status).
	/// </summary>
	public enum GS_FriendStatusType
	{
		NoAction = PlayedTogetherHistory.FRIEND_STATUS_NO_ACTION,
		IsFriend = PlayedTogetherHistory.FRIEND_STATUS_IS_FRIEND,
		IsSendingApproveRequest = PlayedTogetherHistory.FRIEND_STATUS_IS_SEND,
		IsReceiveApproveRequest = PlayedTogetherHistory.FRIEND_STATUS_IS_RECEIVED,
	}

	/// <summary>
	/// The kind of a message sent to a friend (msg_type); Send is the invitation to a room.
	/// </summary>
	public enum GS_FriendMessageActionType
	{
		None = Friend.FriendChatType.None,
		Normal = Friend.FriendChatType.Normal,
		Send = Friend.FriendChatType.MatchRoom,
	}

	/// <summary>
	/// The mission a friend request comes with (none, or the beginner mission).
	/// </summary>
	public enum MissionType
	{
		NONE = 0,
		BEGINNER_MISSION = 1,
	}
}
