/*
 * Lists the guilds that have invited the player. Opening requests the invite list from the server,
 * updates the invitation badge count, loads a small emblem for each inviting guild and then either
 * builds a scroll view or shows a "no invitations" label. Each row offers reject, which confirms
 * and sends a reject task, and join, which opens a join dialog that refreshes the guild info on
 * completion. Both a successful reject and one specific reject error re-fetch the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Guild;

namespace Wizard
{
	using static Cute.Toolbox;
	/// <summary>
	/// ギルド招待されたギルド一覧クラス
	/// </summary>
	public class GuildReceiveInvitation : GuildCategoryBase
	{
		/// <summary>
		/// Emblem paths collected over every fetch; the whole list is handed to the loader each
		/// time and released in UnloadImages.
		/// </summary>
		List<string> _loadedResourceList = new List<string>();
		
		[SerializeField]
		UILabel _labelNoInvitation = null;
		[SerializeField]
		SimpleScrollViewUI _invitationScrollView = null;
		[SerializeField]
		GameObject _joinGuildDialogPrefab = null;
		
		/// <summary>
		/// Replaced by each server response and null until the first one arrives, so LoadImages and
		/// InitializePlate need a completed fetch.
		/// </summary>
		List<GuildInvitedListTask.GuildInviteInfo> _invitedGuildList;
		
		#region public
		/// <summary>
		/// カテゴリを開く時に呼ばれるメソッド
		/// </summary>
		/// <param name="onOpenFinCallBack">オープンが完了したときに呼ばれるコールバック</param>
		public override void OpenCategory(Action onOpenFinCallBack)
		{
			GetInvitedList(onOpenFinCallBack);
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
			Destroy(this.gameObject);
		}
		#endregion
		
		#region private
		/// <summary>
		/// 招待一覧を取得する
		/// </summary>
		/// <param name="onFinish">表示処理が終わったときに呼ばれるコールバック</param>
		void GetInvitedList(Action onFinish = null)
		{
			GuildInvitedListTask task = new GuildInvitedListTask();
			task.SetParameter(0);
			
			StartCoroutine(NetworkManager.Connect(task, (NetworkTask.ResultCode code) => {
				
				_invitedGuildList = task._InvitedGuildList;
				
				// 通知バッジを送られてきたギルド招待の数に更新する
				_guildManager.UpdateInvitedNotificationNum(_invitedGuildList.Count);
				
				// 送られてきた全てのギルドを表示
				UpdateInvitedList(onFinish);
			}));
		}

		/// <summary>
		/// ギルド招待一覧を更新する
		/// </summary>
		/// <param name="onFinish">更新終了時に呼ばれるコールバック</param>
		void UpdateInvitedList(Action onFinish = null)
		{
			// インジケータ表示
			UIManager.GetInstance().createInSceneCenterLoading(false, false);
			
			StartCoroutine(LoadImages(() => {
				// An empty list hides the scroll view and shows the no-invitation label instead.
				if (_invitedGuildList.Count > 0) {
					// リストを表示
					_invitationScrollView.SetVisiable(true);
					_invitationScrollView.CreateScrollView(_invitedGuildList.Count, InitializePlate);
					_labelNoInvitation.gameObject.SetActive(false);
				} else {
					// リストを非表示
					_invitationScrollView.SetVisiable(false);
					_labelNoInvitation.gameObject.SetActive(true);
				}
				// インジケータ削除
				UIManager.GetInstance().closeInSceneCenterLoading(true);
				onFinish.Call();
			}));
		}
		
		/// <summary>
		/// リスト表示に使う画像を読み込む
		/// </summary>
		/// <param name="callBack">読み込みが終了した時に呼ばれるコールバック</param>
		IEnumerator LoadImages(Action callBack = null)
		{
			foreach (var plate in _invitedGuildList) {
				// One small emblem path per inviting guild, built from its emblem id.
				string path = ResourcesManager.GetAssetTypePath(plate._guildInfo.GuildEmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S, false);
				// The Contains check keeps each path once when guilds share an emblem or the list
				// is fetched again.
				if (!_loadedResourceList.Contains(path)) {
					_loadedResourceList.Add(path);				
				}
			}
			
			// 読み込み処理開始
			if (_loadedResourceList.Count > 0) {
				// The full accumulated list is passed, paths from earlier fetches included.
				yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(_loadedResourceList));
			}
			
			callBack.Call();
		}
		
		/// <summary>
		/// 読み込んでいた画像を破棄する
		/// </summary>
		void UnloadImages()
		{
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
			GuildListPlate plateScript = plate.GetComponent<GuildListPlate>();
			// The index comes from the scroll view, created with _invitedGuildList.Count plates.
			GuildInvitedListTask.GuildInviteInfo inviteInfo = _invitedGuildList[index];
			
			SystemText systemText = SystemText.GetInstance();
			plateScript.SetLayout(GuildListPlate.PlateLayout.TWO_BUTTON);
			// The player's own guild Common data is passed along with the inviting guild's info.
			plateScript.SetGuildInfoText(inviteInfo._guildInfo, _guildManager.GuildInfo.Common);
			plateScript.SetLeftButton(systemText.Get("Guild_Invite_List_0002"), () => {
				
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				
				ShowRejectInviteDialog(inviteInfo);
			});
			plateScript.SetRightButton(systemText.Get("Guild_Invite_List_0003"), () => {
				
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				
				// ギルド加入ダイアログを表示
				GameObject instance = NGUITools.AddChild(this.gameObject, _joinGuildDialogPrefab);
				GuildJoinDialog joinGuildDialog = instance.GetComponent<GuildJoinDialog>();
				joinGuildDialog.Create(
					inviteInfo._guildInfo,
					true,
					systemText.Get("Guild_Find_List_0017"),
					systemText.Get("Guild_Find_List_0018", new string[]{inviteInfo._guildInfo.GuildName}),
					systemText.Get("Guild_Find_List_0019"),
					() => {
						// ギルド情報を更新する
						_guildManager.RefreshGuildInfo();
					}
				);
			});
		}

		/// <summary>
		/// 招待拒否確認ダイアログを表示する
		/// </summary>
		/// <param name="inviteInfo">ダイアログに値に使う招待情報</param>
		void ShowRejectInviteDialog(GuildInvitedListTask.GuildInviteInfo inviteInfo)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(SystemText.Get("Guild_Invite_List_0004"));
			dialog.SetText(SystemText.Get("Guild_Invite_List_0005", new string[]{inviteInfo._guildInfo.GuildName}), false);
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText(SystemText.Get("Guild_Invite_List_0006"), null, null, null);
			dialog.onPushButton1 = () => {
				
				RejectInvite(inviteInfo._inviteId);
			};
		}
		
		/// <summary>
		/// ギルド招待を拒否する
		/// </summary>
		/// <param name="inviteId">招待ID</param>
		void RejectInvite(int inviteId)
		{
			GuildRejectInviteTask task = new GuildRejectInviteTask();
			task.SetParameter(inviteId);
			// 指定のエラー時はダイアログからの拒否と同じ扱い
			task.SkipAllCuteResultCodeCheckErrorPopup();
			// Connect gets the success handler, null for the third argument and the error handler.
			StartCoroutine(NetworkManager.Connect(task, OnSuccessRejectInviteTask, null, OnErrorRejectInviteTask));
		}
	
		/// <summary>
		/// 招待拒否処理成功時に呼ばれる処理
		/// </summary>
		void OnSuccessRejectInviteTask(NetworkTask.ResultCode code)
		{
			UIManager.GetInstance().CreateConfirmationDialog(SystemText.Get("Guild_Invite_List_0007"), "", null, "");
			
			// リストを更新
			GetInvitedList();
		}

		/// <summary>
		/// 拒否処理失敗時処理
		/// </summary>
		/// <param name="errorId">エラーID</param>
		void OnErrorRejectInviteTask(int errorId)
		{
			// That one error id goes through the success path, showing the confirmation and
			// re-fetching the list; any other id shows the standard error dialog.
			if (errorId == 4475) {
				// 招待が既に存在しない場合は拒否成功として扱う
				OnSuccessRejectInviteTask(NetworkTask.ResultCode.Success);
			} else {
				// それ以外は正常通りエラー表示
				ErrorDialog.Dialog.Create(errorId);
			}
		}
		
		#endregion
	}
}
