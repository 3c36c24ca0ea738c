/*
 * Runs the member list tab of a joined gathering. Show requests the viewer's own gathering info;
 * on response the parent checks the status, the task is stored, member images are loaded, the
 * scroll view is built and the count label is filled. Each plate's friend, kick and drop-out
 * buttons open confirmation dialogs whose decide actions send a network request, then reopen the
 * current category or, after leaving, return to my page. Loaded asset paths are remembered so
 * later loads skip them and OnDestroy releases them together.
 */
using Cute;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Wizard
{
	using static Cute.Toolbox;
	public class GatheringMemberList : MonoBehaviour
	{
		[SerializeField] private SimpleScrollViewUI _memberListScrollView;

		[SerializeField] private GameObject _userDataDialog;

		[SerializeField] private GameObject _kickConfirmPrefab;

		[SerializeField] private UILabel _memberCount;

		[SerializeField] private GameObject _memberNoneObject;

		private GatheringJoining _parent;

		private GatheringGetSelfInfoTask _task;

		public void Show(GatheringJoining parent)
		{
			this._parent = parent;

			var getSelfInfoTask = new GatheringGetSelfInfoTask(isActiveStateOnly: true);
			// The count label and empty marker stay hidden until the response arrives.
			this._memberCount.gameObject.SetActive(false);
			this._memberNoneObject.SetActive(false);
			UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(getSelfInfoTask, (code) =>
			{
				this._memberCount.gameObject.SetActive(true);
				OnReceiveInfo(getSelfInfoTask);
			}));
		}

		public void OnDestroy()
		{
			// Releases the asset paths this list loaded; nothing is called when none were loaded.
			if(_loadedResourceList.Count > 0)
			{
				ResourcesManager.RemoveAssetGroup(_loadedResourceList);
				_loadedResourceList.Clear();
			}
		}

		/// <summary>
		/// Asset paths already loaded by this component; it grows across reloads and is released in
		/// OnDestroy.
		/// </summary>
		private List<string> _loadedResourceList = new List<string>();

		private void OnReceiveInfo(GatheringGetSelfInfoTask task)
		{
			_parent.CheckChangeStatus(task.Info);

			// Stored before UpdateMemberList because InitializePlate reads the member list from
			// this field when the scroll view builds plates.
			_task = task;

			UpdateMemberList(task);

			var info = task.Info;
			// Fills the count text with the current and maximum member counts; the empty marker
			// shows only when the current count is zero.
			_memberCount.text = Data.SystemText.Get("Guild_0005", new string[] { info.CurrentMemberCount.ToString(), info.Rule.MaxMember.ToString() });
			_memberNoneObject.SetActive(info.CurrentMemberCount == 0);
		}

		private void UpdateMemberList(GatheringGetSelfInfoTask task)
		{
			// A loading indicator covers the wait for images and is closed once the scroll view
			// has been built.
			UIManager.GetInstance().createInSceneCenterLoading();

			StartCoroutine(LoadImages(task, callBack: () =>
			{
				_memberListScrollView.CreateScrollView(task.Info.MemberList.Count, InitializePlate);
				UIManager.GetInstance().closeInSceneCenterLoading();
			}));
		}

		private IEnumerator LoadImages(GatheringGetSelfInfoTask task, System.Action callBack = null)
		{
			var memberList = task.Info.MemberList;
			var userAssetList = new List<string>();
			for (int i = 0; i < memberList.Count; ++i)
			{
				var member = memberList[i];
				userAssetList.AddRange(member.GetUserAssetPathList());
			}

			// Duplicates are removed and already loaded paths skipped; for example members needing
			// [a, b] and [b, c] with a already loaded give a load list of [b, c].
			var loadPathList = userAssetList.Distinct().Except(_loadedResourceList).ToList();

			// With nothing new to load, the callback runs at once without waiting on a load.
			if (loadPathList.Count > 0)
			{
				yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadPathList));
				_loadedResourceList.AddRange(loadPathList);
			}
			callBack?.Invoke();
		}

		private void InitializePlate(int index, GameObject plate)
		{
			var pl = plate.GetComponent<GatheringMemberPlate>();
			pl.Initialize(_task.Info, _task.Info.MemberList[index]);

			pl.OnClickFriendRequest = OnClickFriendRequest;
			pl.OnClickKick = OnClickKickButton;
			pl.OnClickDropOut = OnClickDropOutButton;
		}

		/// <summary>
		/// Shows a member's profile with a description and a blue decide button; onDecide runs only
		/// when that button is pressed.
		/// </summary>
		private DialogBase CreateMemberActionDialog(GatheringUserInfo member, string title, string discription, string decideText, System.Action onDecide)
		{
			var userData = Instantiate(_userDataDialog).GetComponent<GuildUserDataDialog>();

			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetTitleLabel(title);
			dialog.SetObj(userData.gameObject);

			userData.SetUserData(member);
			userData.SetDiscriptionLabel(discription);

			dialog.SetButtonText(decideText);
			dialog.onPushButton1 = () =>
			{
				onDecide();
			};

			return dialog;
		}

		/// <summary>
		/// フレンド申請ボタンが押された
		/// </summary>
		private void OnClickFriendRequest(GatheringUserInfo member)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			System.Action onDecide = () =>
			{
				ApplyFriend(member.ViewerId);
			};

			var systemText = Data.SystemText;
			var title = systemText.Get("Guild_Profile_0014");
			var description = systemText.Get("Guild_Profile_0015");
			var decideText = systemText.Get("OtherFriend_0032");
			CreateMemberActionDialog(member, title, description, decideText, onDecide);
		}

		/// <summary>
		/// キックボタンが押された
		/// </summary>
		private void OnClickKickButton(GatheringUserInfo member)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// The kick dialog reports the permanent-kick choice, which is forwarded together with
			// the member to Kick.
			System.Action<bool> kickMember = (bool kickEternal) =>
			{
				Kick(member, kickEternal);
			};

			GatheringKickConfirm.Create(_kickConfirmPrefab, member, kickMember);
		}

		/// <summary>
		/// キックさせる (引数:永久キックするかどうか?)
		/// </summary>
		private void Kick(GatheringUserInfo member, bool kickEternal)
		{
			var task = new GatheringKickTask();
			// The viewer id is sent as a string together with the permanent-kick flag.
			task.SetParameter(member.ViewerId.ToString(), kickEternal);
			StartCoroutine(NetworkManager.Connect(task, errorCode =>
			{
				OnKickSuccess();
			}));
		}

		private void OnKickSuccess()
		{
			var dialog = UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Gathering_Member_0006"), "");

			// The category is reopened as the confirmation starts closing, so the member list is
			// requested and built again.
			dialog.OnCloseStart = () =>
			{
				_parent.ReOpenCurrentCategory();
			};
		}

		private void OnClickDropOutButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			var systemText = Data.SystemText;
			var title = systemText.Get("Gathering_Member_0011");
			var text = systemText.Get("Gathering_Member_0008");
			var decideText = systemText.Get("Gathering_Member_0009");

			var dialog = UIManager.GetInstance().CreateConfirmationDialog(text, "");
			dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dialog.SetButtonText(decideText);
			dialog.SetTitleLabel(title);

			dialog.onPushButton1 = () =>
			{
				DropOut();
			};
		}

		private void DropOut()
		{
			var task = new GatheringLeaveTask();
			StartCoroutine(NetworkManager.Connect(task, code =>
			{
				var message = Data.SystemText.Get("Gathering_Member_0010");
				var dialog = UIManager.GetInstance().CreateConfirmationDialog(message, "");
				dialog.OnCloseStart = () =>
				{
					// After leaving, closing the message returns to my page rather than reopening
					// a category.
					Gathering.BackToMyPageForDrop();
				};
			}));
		}

		private void ApplyFriend(int viewerId)
		{
			var task = new FriendApplySendTask();
			task.SetParameter(viewerId);
			StartCoroutine(NetworkManager.Connect(task, OnSuccessApplyFriend));
		}

		private void OnSuccessApplyFriend(NetworkTask.ResultCode code)
		{
			UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_Profile_0016"), "");
			// The category is reopened right away, alongside the confirmation, so the plates are
			// rebuilt from freshly requested info.
			_parent.ReOpenCurrentCategory();
		}
	}
}
