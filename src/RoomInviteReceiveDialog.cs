using UnityEngine;
using Wizard;

/// <summary>
/// The invitations the player has received: one row for each friend who invited them, as
/// InviteGetListTask left them in Data.FriendInfo. Choosing a row enters that friend's room.
/// </summary>
public class RoomInviteReceiveDialog : MonoBehaviour
{
	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private UIButton _rowOriginal;

	public MyPageMenu MyPageClass { get; set; }

	public void SetFriendList()
	{
		foreach (UserFriend friend in Data.FriendInfo.data.friendList)
		{
			UserFriend inviter = friend;
			GameObject row = NGUITools.AddChild(_grid.gameObject, _rowOriginal.gameObject);
			row.SetActive(true);
			row.GetComponentInChildren<UILabel>().text = inviter.name;
			row.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => JoinRoom(inviter)));
		}
		_grid.Reposition();
	}

	private void JoinRoom(UserFriend inviter)
	{
		// As a player entering by a room id, the joiner sends no format, pick or rule of its own.
		var param = new Wizard.RoomMatch.RoomConnectController.InitializeParameter(Wizard.RoomMatch.RoomConnectController.PositionMode.GUEST,
			new BattleParameter(NetworkDefine.ServerBattleType.Free, Format.Max, TwoPickFormat.None, Wizard.RoomMatch.RoomConnectController.BattleRule.None, false));
		param.WatchOwnerID = inviter.viewerId;
		UIManager.GetInstance().StartCoroutine(MyPageItemBattle.JoinRoomSub(param, true));
		Destroy(gameObject);
	}
}
