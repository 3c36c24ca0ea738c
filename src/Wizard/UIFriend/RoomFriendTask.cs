/*
 * Runs the room's friend-request dialog. Init keeps the player and a shared load list, then builds
 * a dialog that shows that player's profile. One button sends a friend request; the other has no
 * callback. The result opens a confirmation dialog or an error dialog, unless DialogStop was
 * called first. Icon assets load asynchronously, and their paths are appended to the same list the
 * embedded FriendDataDialog polls, which tells the display they are ready.
 */
using UnityEngine;
using System.Collections.Generic;
using Wizard.ErrorDialog;
using Wizard.RoomMatch;
using System;
using static Wizard.UIFriend.Friend;
using Wizard.UIFriend;

namespace Wizard.UIFriend
{
	/// <summary>
	/// フレンド申請タスククラス
	/// </summary>
	public class RoomFriendTask : MonoBehaviour
	{
		/// <summary> フレンド申請ダイアログ </summary>
		[SerializeField]
		protected GameObject _dialogSetObject;

		/// <summary> プレイヤーデータ </summary>
		protected PlayerData _playerData;

		/// <summary> データ読み込み終了リスト </summary>
		protected List<string> _loadList;

		/// <summary> ダイアログ </summary>
		protected DialogBase _dialog = null;

		/// <summary> ダイアログ停止フラグ </summary>
		protected bool _dialogStopFlg;


		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="in_PlayerData">プレイヤーデータ</param>
		/// <param name="in_LoadList">データ読み込みリスト</param>
		public void Init(PlayerData in_PlayerData, List<string> in_LoadList)
		{
			// _loadList must be set before PlayerDialog runs, because its load callback appends to
			// the list and its dialog receives it.
			this._playerData = in_PlayerData;
			this._loadList = in_LoadList;

			PlayerDialog(this._playerData, null, _FriendApplyTask, "OtherFriend_0031", "Common_0005", "OtherFriend_0032", "OtherFriend_0019");
			_dialogStopFlg = false;
		}

		/// <summary>
		/// プレイヤー専用ダイアログ
		/// </summary>
		/// <param name="PlayerData"> プレイヤー情報</param>
		/// <param name="LeftButtonCallBack"> 左ボタンコールバック </param>
		/// <param name="RightButtonCallBack"> 右ボタンコールバック </param>
		/// <param name="TitleId"> タイトルID </param>
		/// <param name="LeftButtonId"> 左ボタンテキスト </param>
		/// <param name="RightButtonId"> 右ボタンテキスト </param>
		/// <param name="TextId"> テキストID </param>
		private void PlayerDialog(PlayerData PlayerData, Action LeftButtonCallBack, Action RightButtonCallBack, string TitleId, 
		                                 string LeftButtonId, string RightButtonId, string TextId)
		{
			_dialog = UIManager.GetInstance().CreateDialogClose(false);
			_dialog.SetTitleLabel(Data.SystemText.Get(TitleId));
			_dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
			// Button 1 takes the right-hand text and callback, and button 2 the left. Here button
			// 1 sends the request and button 2 has no callback.
			_dialog.SetButtonText(Data.SystemText.Get(RightButtonId), Data.SystemText.Get(LeftButtonId));
			_dialog.onPushButton1 = RightButtonCallBack;
			_dialog.onPushButton2 = LeftButtonCallBack;
			GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
			// After the back key is enabled above, back-key state is handed back to the room when
			// the dialog starts closing.
			_dialog.OnCloseStart = new Action(() => {
				RoomBase.GetInstance().UpdateBackKeyEnable();
			});
	        
			GameObject obj = Instantiate(_dialogSetObject);
			_dialog.SetObj(obj);

			List<string> LoadList = new List<string>();
			// These paths are built with the false flag so they match the ones FriendDataBase
			// waits for.
			LoadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(PlayerData.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S, false));
			LoadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(PlayerData.DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S, false));
			LoadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(PlayerData.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false));

			if (!string.IsNullOrEmpty(PlayerData.Country))
			{
				LoadList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(PlayerData.Country, Cute.ResourcesManager.AssetLoadPathType.Country_S, false));
			}

			StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(LoadList, ()=> 
			                                                                 {
				// Paths are appended only after the whole group has loaded; that is the signal the
				// dialog's coroutine polls for.
				_loadList.AddRange(LoadList);
			}, true));

			// フレンド一覧から呼ばれている場合とOCなどの場合で名前のマスキング処理を行わない場合とがあるので
			// ダイアログに渡す直前でマスキング処理を行う
			PlayerData.Name = VideoHostingUtil.GetUserNameHidden(PlayerData.Name);
			// The dialog receives the shared _loadList, not the local LoadList, so it sees the
			// paths appended by the callback above.
			obj.GetComponent<FriendDataDialog>().SetPlayerData(_loadList, PlayerData, TextId);

	    }

		/// <summary>
		/// ダイアログ破棄
		/// </summary>
		public void DialogDestroy()
		{
			if(_dialog != null)
			{
				_dialog.Close();
				// Clearing the reference makes a second call do nothing.
				_dialog = null;
			}
		}

		/// <summary>
		/// ダイアログ停止
		/// </summary>
		public void DialogStop()
		{
			// Suppresses the success and failure dialogs for requests still in flight; the request
			// itself is not cancelled.
			_dialogStopFlg = true;
		}

		/// <summary>
		/// フレンド申請押下タスク処理
		/// </summary>
		private void _FriendApplyTask()
		{
			FriendApplySendTask task = new FriendApplySendTask();
			task.SetParameter(_playerData.ViewerId);
			// Built-in result-code popups are skipped; _FriendApplyFailure shows an error dialog
			// instead.
			task.SkipAllCuteResultCodeCheckErrorPopup();

			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
				task,
				_FriendApplySuccess,
				null,
				_FriendApplyFailure,
				true));
		}

		/// <summary>
		/// フレンド申請成功処理
		/// </summary>
		/// <param name="in_ResultCode"> 結果コード </param>
		private void _FriendApplySuccess(Cute.NetworkTask.ResultCode in_ResultCode)
		{
			if(_dialogStopFlg == false)
			{
				// _dialog now points at the result dialog, so a later DialogDestroy closes this
				// one and not the profile dialog.
				_dialog = UIManager.GetInstance().CreateDialogClose(false);
				_dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_012_Title"));
				_dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				_dialog.SetText(Data.SystemText.Get("OtherFriend_0049"));
				_dialog.SetPanelDepth(1000);
			}
		}

		/// <summary>
		/// フレンド申請失敗処理
		/// </summary>
		/// <param name="in_ErrorNo"> エラーNo </param>
		private void _FriendApplyFailure(int in_ErrorNo)
		{
			if(_dialogStopFlg == false)
			{
				_dialog = ErrorDialog.Dialog.Create(in_ErrorNo);
			}
		}
	}
}
