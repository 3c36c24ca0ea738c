/*
 * Configures one friend plate in the invite picker. Markers show whether the friend has already
 * joined or has already been invited, and the invite button stays visible only when neither is
 * true.
 */
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// ギャザリング用招待受付一覧プレート
	/// </summary>
	public class GatheringFriendInviteListPlate : MonoBehaviour
	{
		[SerializeField]
		private GameObject _alreadyAddGathering = null;
		[SerializeField]
		private GameObject _alreadyInvited = null;
		[SerializeField]
		private UserListViewPlate _friendListPlate = null;

		public void Initialize( GatheringFriendListTask.InviteFriendData inviteData )
		{
			_alreadyAddGathering.SetActive( inviteData.IsJoinGathering );

			//ギャザリング参加者に招待はできない
			_friendListPlate.SetButtonVisible( !inviteData.IsJoinGathering && !inviteData.IsInvited );

			_alreadyInvited.SetActive( inviteData.IsInvited );
		}
	}
}
