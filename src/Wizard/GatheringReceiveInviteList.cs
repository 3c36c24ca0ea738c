/*
 * Lists invitations the player has received and lets them open or decline each one. Show requests
 * the invites. OnReceiveInfo then updates the parent's badge, the footer badge and the empty-state
 * root, and UpdateInviteList loads every inviter's images before building one plate per invite.
 * The invite task is kept in a field because plates read it by index after the scroll view is
 * built. Tapping a plate opens the info dialog. Its reject path asks for confirmation, sends the
 * rejection and, after the result notice closes, has the parent reopen the invite view. Assets
 * loaded here are released in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
	public class GatheringReceiveInviteList : MonoBehaviour
	{
		[SerializeField]
		private SimpleScrollViewUI _inviteListScrollView;

		[SerializeField]
		private GameObject _infoDialogPrefab;

		[SerializeField]
		private GameObject _inviteNoneRoot;

		/// <summary>
		/// Asset paths this list has loaded and must release. It is filled only after a load
		/// finishes, and it is used to skip paths already loaded.
		/// </summary>
		private List<string> _loadedResourceList = new List<string>();

		private GatheringGetReceiveInviteTask _receiveInviteTask;

		private GatheringEntry _parent;

		public void Show(GatheringEntry parent)
		{
			this._parent = parent;
			this._receiveInviteTask = new GatheringGetReceiveInviteTask();
			base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(this._receiveInviteTask, delegate(Cute.NetworkTask.ResultCode code)
			{
				this.OnReceiveInfo(this._receiveInviteTask);
			}, null, null, true, false, true, true));
		}

		public void OnDestroy()
		{
			if (this._loadedResourceList.Count > 0)
			{
				Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._loadedResourceList);
				this._loadedResourceList.Clear();
			}
		}

		private void OnReceiveInfo(GatheringGetReceiveInviteTask task)
		{
			this._parent.UpdateInviteBadge(task);
			this._inviteNoneRoot.SetActive(task.InviteList.Count == 0);
			UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();
			this.UpdateInviteList(task);
		}

		private void InitializePlate(int index, GameObject plate)
		{
			UserListViewPlate component = plate.GetComponent<UserListViewPlate>();
			// index is a method parameter, so each plate's action captures its own invite rather
			// than a shared loop variable.
			component.Initialize(this._receiveInviteTask.InviteList[index].GatherintUserInfo, Data.SystemText.Get("Gathering_Menu_0002"));
			component.OnAction = delegate(UserInfoBase userInfo)
			{
				this.OnClickInviteGatheringInfoButton(this._receiveInviteTask.InviteList[index]);
			};
		}

		private void UpdateInviteList(GatheringGetReceiveInviteTask task)
		{
			// The loading overlay stays up until the images are loaded and the scroll view exists;
			// it is closed in the callback given to LoadImages.
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
			base.StartCoroutine(this.LoadImages(task, delegate
			{
				this._inviteListScrollView.CreateScrollView(task.InviteList.Count, new Action<int, GameObject>(this.InitializePlate));
				UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			}));
		}

		private IEnumerator LoadImages(GatheringGetReceiveInviteTask task, Action callBack = null)
		{
			List<GatheringGetReceiveInviteTask.UserInfo> userInfoList = task.InviteList;
			List<string> pathList = new List<string>();
			for (int i = 0; i < userInfoList.Count; i++)
			{
				GatheringUserInfo info = userInfoList[i].GatherintUserInfo;
				pathList.AddRange(info.GetUserAssetPathList());
			}
			// Example: invites whose paths are [a, b] and [b, c], with a already loaded, give [b,
			// c], so each path is requested once.
			List<string> list = pathList.Distinct<string>().Except(this._loadedResourceList).ToList<string>();
			if (list.Count > 0)
			{
				yield return base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(list, null, true));
				this._loadedResourceList.AddRange(list);
			}
			// The callback runs even when nothing new had to be loaded.
			Cute.EventExtension.Call(callBack);
			yield break;
		}

		private void OnClickInviteGatheringInfoButton(GatheringGetReceiveInviteTask.UserInfo userInfo)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			Action onReject = delegate
			{
				this.OnClickRejectInvite(userInfo);
			};
			GatheringReceiveInfoDialog.Create(this._infoDialogPrefab, userInfo.GatheringId, onReject);
		}

		private void OnClickRejectInvite(GatheringGetReceiveInviteTask.UserInfo userInfo)
		{
			DialogBase dialogBase = UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Gathering_Join_0005"), "", null, "");
			dialogBase.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dialogBase.SetTitleLabel(Data.SystemText.Get("Gathering_Menu_0004"));
			dialogBase.SetButtonText(Data.SystemText.Get("Gathering_Join_0004"), null, null, null);
			dialogBase.onPushButton1 = delegate
			{
				this.InviteReject(userInfo);
			};
		}

		private void InviteReject(GatheringGetReceiveInviteTask.UserInfo userInfo)
		{
			GatheringInviteRejectTask gatheringInviteRejectTask = new GatheringInviteRejectTask();
			gatheringInviteRejectTask.SetParameter(userInfo.InviteId);
			base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(gatheringInviteRejectTask, delegate(Cute.NetworkTask.ResultCode code)
			{
				// The result code is not inspected; the notice is shown, and the parent reopens
				// the invite view when it closes.
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Gathering_Join_0006"), "", null, "").OnClose = delegate
				{
					this._parent.ReOpenInvite();
				};
			}, null, null, true, false, true, true));
		}
	}
}
