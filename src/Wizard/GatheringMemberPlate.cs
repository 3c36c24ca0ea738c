/*
 * Fills one member plate of the list and exposes its three buttons as callbacks that the list
 * assigns.
 */
using Cute;

using UnityEngine;

namespace Wizard
{
	public class GatheringMemberPlate : UserPlateBase
	{
		[SerializeField] private UIButton _friendRequestButton;

		[SerializeField] private UIButton _dropOutButton;

		[SerializeField] private UIButton _kickButton;

		[SerializeField] private UILabel _ownerOrGuestLabel;

		[SerializeField] private GameObject _friendRequestSending;

		[SerializeField] private GameObject _friendIcon;

		public System.Action<GatheringUserInfo> OnClickFriendRequest;

		public System.Action OnClickDropOut;

		public System.Action<GatheringUserInfo> OnClickKick;

		public void Initialize(GatheringInfo info, GatheringUserInfo userInfo)
		{
			InitializeBase(userInfo);

			// Drop-out is offered only on the viewer's own plate when the viewer is a guest, kick
			// only on other members' plates when the viewer is the owner, and a friend request
			// only to others who are neither friends nor already requested.
			_dropOutButton.gameObject.SetActive(info.Role == GatheringRule.eRole.GUEST && userInfo.IsSelf);
			_friendRequestButton.gameObject.SetActive(userInfo.IsFriend == false && userInfo.IsSelf == false && userInfo.IsFriendRequestSending == false);
			_friendIcon.SetActive(userInfo.IsFriend.Value);
			_friendRequestSending.SetActive(userInfo.IsFriendRequestSending.Value);
			_kickButton.gameObject.SetActive(info.Role == GatheringRule.eRole.OWNER && userInfo.IsSelf == false);

			// Handlers are cleared before being added, so a plate initialized again does not fire
			// one callback per earlier initialization.
			_friendRequestButton.onClick.Clear();
			_dropOutButton.onClick.Clear();
			_kickButton.onClick.Clear();

			this._friendRequestButton.onClick.Add(new EventDelegate(() =>
			{
				OnClickFriendRequest?.Invoke(userInfo);
			}));

			this._dropOutButton.onClick.Add(new EventDelegate(() =>
			{
				OnClickDropOut?.Invoke();
			}));

			this._kickButton.onClick.Add(new EventDelegate(() =>
			{
				OnClickKick?.Invoke(userInfo);

			}));

			var systemText = Data.SystemText;
			_ownerOrGuestLabel.text = userInfo.IsOwner ? systemText.Get("Gathering_Information_0013") : systemText.Get("Gathering_Member_0001");
		}
	}
}
