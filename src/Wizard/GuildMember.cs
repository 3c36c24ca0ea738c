/*
 * Shows the members of the player's current guild and lets the player act on them. Opening first
 * asks the guild manager to refresh guild info, stops with an error dialog unless the status is
 * JOINING, then fills the member-count label, loads every member's assets in a coroutine and
 * builds one scroll-view plate per entry of MemberList. Each plate's buttons depend on whether it
 * is the player's own row and whether the player is LEADER. Friend request, removal, role change
 * and leaving each go through a confirmation dialog and then a network task, and each success
 * refreshes the list or the guild info. Asset paths loaded so far are kept in _loadedResourceList,
 * so refreshes only load new ones, and CloseCategory releases them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using LitJson;

namespace Wizard
{
	using static Cute.Toolbox;
	
	/// <summary>
	/// ギルドメンバーカテゴリクラス
	/// </summary>
	public class GuildMember : GuildCategoryBase
	{
		/// <summary>
		/// Panel depth given to the three dialogs that embed a member's user data (friend request,
		/// removal, role change); the manage-member dialog does not set a depth.
		/// </summary>
		const int USER_DATA_DIALOG_DEPTH = 29;
		
		[SerializeField]
		UILabel _labelMemberNum = null;
		
		[SerializeField]
		SimpleScrollViewUI _guildMemberListScrollView = null;
		[SerializeField]
		GameObject _guildManageMemberDialog = null;
		[SerializeField]
		GameObject _guildUserDataDialog = null;		
	
		/// <summary>
		/// Asset paths already loaded by LoadImages; it grows across refreshes so later loads can
		/// skip them, and UnloadImages releases and empties it.
		/// </summary>
		List<string> _loadedResourceList = new List<string>();
	
		#region public
		/// <summary>
		/// カテゴリを開く時に呼ばれるメソッド
		/// </summary>
		/// <param name="onOpenFinCallBack">オープンが完了したときに呼ばれるコールバック</param>
		public override void OpenCategory(Action onOpenFinCallBack)
		{
			// Opening is a full refresh, so the caller's callback runs only once the server data
			// has come back and passed the status check.
			UpdateGuildMemberList(onOpenFinCallBack);
		}

		/// <summary>
		/// カテゴリを閉じる前に呼ばれるメソッド
		/// </summary>
		public override void ReadyCloseCategory()
		{
		}

		/// <summary>
		/// カテゴリを閉じる時に呼ばれるメソッド
		/// </summary>
		public override void CloseCategory()
		{
			UnloadImages();
			// Images are released before the object is destroyed, because _loadedResourceList is
			// lost with this instance.
			Destroy(this.gameObject);
		}
		#endregion
		
		#region private
		/// <summary>
		/// ギルドのメンバー一覧更新処理を行う
		/// </summary>
		/// <param name="onFinish">表示処理が終わったときに呼ばれるコールバック</param>
		void UpdateGuildMemberList(Action onFinish = null)
		{
			// ギルド情報更新
			_guildManager.UpdateGuildInfo(() => {
				// Returning here skips UpdateText and DisplayGuildMemberList, so onFinish is never
				// invoked on this path.
				if (_guildManager.GuildInfo.GuildStatus != Scripts.Network.Data.TaskData.Guild.GuildInfo.eGUILD_STATUS.JOINING) {
					// ギルド状態が参加中以外なら、ギルド情報が更新されているのでエラーメッセージを出して終了
					ErrorDialog.Dialog.Create(4467);
					return;
				}
				
				UpdateText();
				DisplayGuildMemberList(onFinish);
			});
		}

		/// <summary>
		/// テキスト表示を更新する
		/// </summary>
		void UpdateText()
		{
			// Guild_0005 takes two arguments: the current member count and then the guild's
			// maximum.
			_labelMemberNum.text = SystemText.Get("Guild_0005", new string[]{
				_guildManager.GuildInfo.DetailInfo.MemberNum.ToString(),
				_guildManager.GuildInfo.Common.MaxMemberNum.ToString(),
			});
		}

		/// <summary>
		/// メンバーリストを表示する
		/// </summary>
		/// <param name="onFinish">リスト表示が終わったときに呼ばれるコールバック</param>
		void DisplayGuildMemberList(Action onFinish = null)
		{
			// インジケータを表示する
			UIManager.GetInstance().createInSceneCenterLoading(false, false);
			
			// The scroll view is built and the loading indicator is closed inside the completion
			// callback, so both happen only after the member assets have been loaded.
			StartCoroutine(LoadImages(() => {
				// スクロールビューを作成する
				_guildMemberListScrollView.CreateScrollView(_guildManager.GuildInfo.MemberList.Count, InitializePlate);
				// インジケータを削除する
				UIManager.GetInstance().closeInSceneCenterLoading(true);
				onFinish.Call();
			}));
		}

		/// <summary>
		/// リストで使う画像を読み込む
		/// </summary>
		/// <param name="callBack">読み込み終了時に呼ばれるコールバック</param>
		IEnumerator LoadImages(Action callBack = null)
		{
			List<string> assetPathList = new List<string>();
			
			// Collects the asset paths of every member; the same path can come from several
			// members.
			List<Scripts.Network.Data.TaskData.Guild.GuildMemberInfo> memberList = _guildManager.GuildInfo.MemberList;
			for (int index = 0; index < memberList.Count; ++index) {
				GuildUserInfo userInfo = memberList[index].UserData;
				assetPathList.AddRange(userInfo.GetUserAssetPathList());
			}
			// ロード済みの物を除外
			List<string> loadPathList = assetPathList.Distinct().Except(_loadedResourceList).ToList();
			// When nothing new is needed the coroutine never yields, so the callback runs straight
			// away.
			if (loadPathList.Count > 0) {
				yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadPathList, null, true));
				// Paths are recorded only after the group load has finished, so the next refresh
				// treats them as loaded.
				_loadedResourceList.AddRange(loadPathList);
			}
			
			callBack.Call();
		}

		/// <summary>
		/// 読み込んでいた画像を破棄する
		/// </summary>
		void UnloadImages()
		{
			// The Clear lets a later LoadImages request the same paths again.
			if (_loadedResourceList.Count > 0) {
				ResourcesManager.RemoveAssetGroup(_loadedResourceList);
				_loadedResourceList.Clear();
			}
		}

		/// <summary>
		/// スクロールビューのプレートキャラバック
		/// </summary>
		/// <param name="index">プレートインデックス</param>
		/// <param name="plate">プレートオブジェクト</param>
		void InitializePlate(int index, GameObject plate)
		{
			// プレートを初期化
			GuildMemberListPlate guildMemberPlate = plate.GetComponent<GuildMemberListPlate>();
			// The index comes from the scroll view, which was created with MemberList.Count
			// plates.
			Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo = _guildManager.GuildInfo.MemberList[index];

			// Four cases: own row as leader shows info only; own row otherwise gets a leave
			// button; another member's row as leader gets manage and friend buttons; otherwise
			// only the friend button.
			if (memberInfo.IsSelf) {
				// 自身のプレートなら
				if (_guildManager.GuildInfo.OwnRole == Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType.LEADER) {
					// ギルドリーダーならマネージメントボタンだけ表示
					guildMemberPlate.SetSelfPlate_OwnLeader(memberInfo);
				} else  {
					// ギルドリーダー以外なら脱退ボタンのみ表示
					guildMemberPlate.SetSelfPlate(memberInfo, OnClickLeaveBtn);
				}
			} else {
				// 他人のプレートなら
				if (_guildManager.GuildInfo.OwnRole == Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType.LEADER) {
					// ギルドリーダーならマネージメントボタンと処理切り替え
					guildMemberPlate.SetOtherPlate_OwnLeader(memberInfo, ShowManageMemberDialog, ShowApplyFriendDialog);
				} else {
					// ギルドリーダー以外なら通常のフレンド申請
					guildMemberPlate.SetOtherPlate(memberInfo, ShowApplyFriendDialog);
				}
			}
		}

		/// <summary>
		/// フレンド申請確認ダイアログを表示する
		/// </summary>
		/// <param name="memberInfo">対象の会員情報</param>
		void ShowApplyFriendDialog(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			
			// フレンド申請ダイアログを表示
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetTitleLabel(SystemText.Get("Guild_Profile_0014"));
			// Raises this dialog's panel to the shared user-data depth.
			dialog.SetPanelDepth(USER_DATA_DIALOG_DEPTH);
			
			// ユーザ情報追加
			GameObject guildUserDataDialog = Instantiate(_guildUserDataDialog);
			// The instantiated user-data panel becomes the dialog's content.
			dialog.SetObj(guildUserDataDialog);
			GuildUserDataDialog userDataDialog = guildUserDataDialog.GetComponent<GuildUserDataDialog>();
			userDataDialog.SetUserData(memberInfo.UserData);
			userDataDialog.SetDiscriptionLabel(SystemText.Get("Guild_Profile_0015"));
			
			dialog.SetButtonText(SystemText.Get("OtherFriend_0032"), null, null, null);
			// Only the first button gets a handler; the cancel button just closes the dialog.
			dialog.onPushButton1 = () => {
				ApplyFriend(memberInfo.UserData.ViewerId);
			};
		}
		
		/// <summary>
		/// フレンド申請処理
		/// </summary>
		/// <param name="viewerId">申請先のビューワーID</param>
		private void ApplyFriend(int viewerId)
		{
			FriendApplySendTask task = new FriendApplySendTask();
			task.SetParameter(viewerId);
			
			// Only a success handler is passed to Connect.
			StartCoroutine(NetworkManager.Connect(task, OnSuccessApplyFriend));
		}

	    /// <summary>
	    /// フレンド申請成功時の処理
	    /// </summary>
	    private void OnSuccessApplyFriend(NetworkTask.ResultCode code)
	    {
			UIManager.GetInstance().CreateConfirmationDialog(SystemText.Get("Guild_Profile_0016"), "", null, "");

			// A full refresh re-fetches guild info, so the plate's friend-request state is rebuilt
			// from the server data.
			UpdateGuildMemberList();
		}

		/// <summary>
		/// ギルド乗員管理ダイアログを表示する
		/// </summary>
		/// <param name="memberInfo">メンバー情報</param>
		void ShowManageMemberDialog(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			
			// ギルドマネージメントダイアログを表示
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
			dialog.SetTitleLabel(SystemText.Get("Guild_Profile_0018"));
			
			GameObject guildManageMemberDialog = Instantiate(_guildManageMemberDialog);
			dialog.SetObj(guildManageMemberDialog);
			GuildManageMemberDialog manageMemberDialog = guildManageMemberDialog.GetComponent<GuildManageMemberDialog>();
			manageMemberDialog.SetMemberInfo(memberInfo);
			// Passes the current sub-leader count and the maximum to the manage dialog.
			manageMemberDialog.SetSubleaderNum(_guildManager.GuildInfo.DetailInfo.SubLeaderNum, _guildManager.GuildInfo.Common.MaxSubLeaderNum);
			manageMemberDialog.SetRemoveButton(() => {
				
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				
				// The manage dialog closes only when the removal confirmation's first button is
				// pressed, through the callback.
				ShowRemoveMemberDialog(memberInfo, () => {
					// ギルドメンバー処理ダイアログを閉じる
					dialog.Close();
				});
			});
			manageMemberDialog.SetAppointLeaderButton(() => {
				
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				
				ShowConfirmChangeRoleDialog(memberInfo, Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType.LEADER, () => {
					// ギルドメンバー処理ダイアログを閉じる
					dialog.Close();
				});
			});
			
			// Exactly one sub-leader button is set up: appoint, disabled when the slots are full
			// (2 of 2 gives disabled), or dismiss back to REGULAR, always enabled.
			Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType changeRole;
			string buttonText;
			bool isDisable;
			if (memberInfo.Role != Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType.SUB_LEADER) {
				// サブリーダー担当ボタン用設定
				buttonText = SystemText.Get("Guild_Member_0009");
				isDisable = _guildManager.GuildInfo.DetailInfo.SubLeaderNum >= _guildManager.GuildInfo.Common.MaxSubLeaderNum;
				changeRole = Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType.SUB_LEADER;
			} else {
				// サブリーダー解任ボタン用設定
				buttonText = SystemText.Get("Guild_Member_0010");
				isDisable = false;
				changeRole = Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType.REGULAR;
			}
			manageMemberDialog.SetAppointSubLeaderButton(buttonText, isDisable, () => {
				
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				
				// changeRole is captured by the closure, so the role decided above is the one
				// sent.
				ShowConfirmChangeRoleDialog(memberInfo, changeRole, () => {
					// ギルドメンバー処理ダイアログを閉じる
					dialog.Close();
				});				
				
			});			 
		}
		
		/// <summary>
		/// 削除確認ダイアログを表示する
		/// </summary>
		/// <param name="memberInfo">対象の会員情報</param>
		/// <param name="onCkickRemove">削除ボタンが押された時に呼ばれるコールバック</param>
		void ShowRemoveMemberDialog(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo, Action onCkickRemove)
		{
			// 削除確認ダイアログを表示
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dialog.SetTitleLabel(SystemText.Get("Common_0021"));
			dialog.SetPanelDepth(USER_DATA_DIALOG_DEPTH);
			
			// ユーザ情報追加
			GameObject guildUserDataDialog = Instantiate(_guildUserDataDialog);
			dialog.SetObj(guildUserDataDialog);
			GuildUserDataDialog userDataDialog = guildUserDataDialog.GetComponent<GuildUserDataDialog>();
			userDataDialog.SetUserData(memberInfo.UserData);
			userDataDialog.SetDiscriptionLabel(SystemText.Get("Guild_Member_0002"));
			
			dialog.SetButtonText(SystemText.Get("Guild_Member_0003"), null, null, null);
			dialog.onPushButton1 = () => {
				RemoveGuildMember(memberInfo.UserData.ViewerId);
				// The remove request has only been started when the manage dialog is closed; the
				// code does not wait for the result.
				onCkickRemove.Call();
			};
		}
		
		/// <summary>
		/// ギルド乗員を脱退させる
		/// </summary>
		/// <param name="removeViewerId">脱退させる乗員のビューワーID</param>
		void RemoveGuildMember(int removeViewerId)
		{
			Scripts.Network.Data.TaskData.Guild.GuildRemoveTask task = new Scripts.Network.Data.TaskData.Guild.GuildRemoveTask();
			task.SetParameter(removeViewerId);
			StartCoroutine(NetworkManager.Connect(task, OnSuccessRemoveMemverTask));
		}
		
		/// <summary>
		/// ギルド乗員を脱退させる際の成功時処理
		/// </summary>
		void OnSuccessRemoveMemverTask(NetworkTask.ResultCode result)
		{
			UIManager.GetInstance().CreateConfirmationDialog(SystemText.Get("Guild_Member_0004"), "", null, "");
				
			// Re-fetches the whole guild info and redraws the label and list.
			UpdateGuildMemberList(null);
		}
		
		/// <summary>
		/// 変更確認ダイアログを表示する
		/// </summary>
		/// <param name="memberInfo">対象の会員情報</param>
		/// <param name="changeRole">変更する役職</param>
		/// <param name="onChangeRole">役職を変えた時に呼ばれるコールバック</param>
		void ShowConfirmChangeRoleDialog(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo, Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType changeRole, Action onChangeRole)
		{
			// 役職変更確認ダイアログを表示
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetTitleLabel(SystemText.Get("Common_0021"));
			dialog.SetPanelDepth(USER_DATA_DIALOG_DEPTH);
			
			// ユーザ情報追加
			GameObject guildUserDataDialog = Instantiate(_guildUserDataDialog);
			dialog.SetObj(guildUserDataDialog);
			GuildUserDataDialog userDataDialog = guildUserDataDialog.GetComponent<GuildUserDataDialog>();
			userDataDialog.SetUserData(memberInfo.UserData);
			// The target role's text is put into the description string.
			userDataDialog.SetDiscriptionLabel(SystemText.Get("Guild_Member_0011", new string[]{Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.GetRoleText(changeRole)}));
			
			dialog.SetButtonText(SystemText.Get("Guild_Member_0012"), null, null, null);
			dialog.onPushButton1 = () => {
				ChangeRoleMember(memberInfo.UserData.ViewerId, changeRole);
				onChangeRole.Call();
			};
		}

		/// <summary>
		/// 役職を変更する
		/// </summary>
		/// <param name="memberViewerId">役職を変えるメンバーのビューワーID</param>
		/// <param name="changeRole">変更後の役職</param>
		void ChangeRoleMember(int memberViewerId, Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType changeRole)
		{
			Scripts.Network.Data.TaskData.Guild.GuildChangeRoleTask task = new Scripts.Network.Data.TaskData.Guild.GuildChangeRoleTask();
			// The role enum goes to the task as its int value.
			task.SetParameter(memberViewerId, (int)changeRole);
			StartCoroutine(NetworkManager.Connect(task, (NetworkTask.ResultCode code) => {
				// The handler reads the member info from the task's response rather than from the
				// result code.
				OnSuccessChangeRoleTask(task.JsonMemberInfo);
			}));
		}
		
		/// <summary>
		/// 会員役職変更成功時の処理
		/// </summary>
		void OnSuccessChangeRoleTask(JsonData JsonMemberInfo)
		{
			// The response is applied locally instead of re-fetching, so only the list is redrawn;
			// the count label and the status check are skipped.
			_guildManager.GuildInfo.SetGuildMemberInfo(JsonMemberInfo);
			
			UIManager.GetInstance().CreateConfirmationDialog(SystemText.Get("Guild_Member_0013"), "", null, "");
			
			// 画面更新
			DisplayGuildMemberList(() => {
				// After the player hands over LEADER, OwnRole is no longer leader, so the category
				// menu is updated.
				if (_guildManager.GuildInfo.OwnRole != Scripts.Network.Data.TaskData.Guild.GuildMemberInfo.RoleType.LEADER) {
					// リーダーでなかった場合は、他のカテゴリが表示できない状態をメニューに反映する。
					_guildManager.UpdateCategoryMenu(GuildManager.eCATEGORY.GUILD_MEMBER, null);	
				}
			});
		}

		/// <summary>
		/// ギルド脱退ボタンクリック時に呼ばれる処理
		/// </summary>
		void OnClickLeaveBtn()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(SystemText.Get("Common_0021"));
			dialog.SetText(SystemText.Get("Guild_Member_0015"), false);
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dialog.SetButtonText(SystemText.Get("Guild_Member_0016"), null, null, null);
			dialog.onPushButton1 = () => {
				Scripts.Network.Data.TaskData.Guild.GuildLeaveTask task = new Scripts.Network.Data.TaskData.Guild.GuildLeaveTask();
				// The leave task takes no parameters and has only a success handler.
				StartCoroutine(NetworkManager.Connect(task, OnSuccessLeaveTask));
			};
		}

		/// <summary>
		/// ギルド脱退処理成功時に呼ばれる処理
		/// </summary>
		void OnSuccessLeaveTask(NetworkTask.ResultCode code)
		{
			DialogBase confirmDialog = UIManager.GetInstance().CreateConfirmationDialog(SystemText.Get("Guild_Member_0017"), "", null, "");
			// The guild info is refreshed only after the player closes the confirmation.
			confirmDialog.OnClose += () => {
				_guildManager.RefreshGuildInfo();
			};
		}
		
		#endregion
	}
	
}
