/*
 * Shows a mission screen with two tabs, beginner missions and friend missions, both filled from
 * one server request. On open it creates the top bar, fetches both mission sets through
 * UpdateBeginnerMissionInfo, sizes the layout by whether beginner data came back, builds four
 * reusable item plates and shows the first tab. The wrap content recycles those plates and asks
 * OnInitializeItem to fill each with an entry of the current tab, so _currentType must be set
 * before the list is rebuilt. Apply and cancel buttons on the plates call back here, open a player
 * dialog, send the request and, on success, refetch the data and redraw the current tab.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.UIFriend;

namespace Wizard
{
	public class BeginnerMission : UIBase
	{
		/// <summary>
		/// Extra height for the list background and scroll bar, and the upward shift of the list
		/// head, used when there is no beginner data and the tab buttons are hidden; with beginner
		/// data the offset is 0.
		/// </summary>
		private const int NOT_BEGINNER_DIFF_SIZE    = 54;
		private const int MAIN_BG_HEIGHT_BEGINNER   = 400;
		private const int HEAD_POS_Y_BEGINNER       = 0;
		private const int SCROLL_BAR_BG_HEIGHT_BEGINNER = 312;
		private const int SCROLL_BAR_FG_HEIGHT_BEGINNER = 316;

		public enum MissionType
		{
			BeginnerMission,
			FriendMission,
		}

		/// <summary>
		/// Tab currently shown; SetMissionView writes it, while OnInitializeItem and the refresh
		/// callbacks read it.
		/// </summary>
		private MissionType         _currentType;

		[SerializeField] private    UISprite                _spriteMissionListBG;
		[SerializeField] private GameObject _objMissionListHead;
		[SerializeField] private    UILabel                 _labelMissionPeriod;
		[SerializeField] private    UILabel                 _labelMissionDescription;
		[SerializeField] private    UILabel                 _labelClearedNum;
		[SerializeField] private    UIButton                _tabButtonBeginner;
		[SerializeField] private    UIButton                _tabButtonFriend;
		[SerializeField] private    UIScrollView            _scrollView;
		[SerializeField] private    UIWrapMuchContent       _wrapContent;
		[SerializeField] private    WrapContentsScrollBarSize _wrapContentScrollBarSize;
		[SerializeField] private    BeginnerMissionItemPlate _missionObjOriginal;
		[SerializeField] private    ResourceHandler         _resourceHandler;
		[SerializeField] private    FriendDataDialog			_dialogFriendData;

		/// <summary>
		/// Both are filled by UpdateBeginnerMissionInfo; a null beginner set means the screen opens
		/// on the friend tab with no tab buttons.
		/// </summary>
		private BeginnerMissionData _beginnerMissionData;
		private BeginnerMissionData _friendMissionData;

		public override void onFirstStart()
		{
			// Set before the base call so the flag is already in place when base.onFirstStart
			// runs.
			IsShowFooterMenu = true;

			base.onFirstStart();
		}

		protected override void onOpen()
		{
			base.onOpen();

			var title = Data.SystemText.Get("Mission_0066");
			var topBar = UIManager.GetInstance().CreateTopBar(
				this.gameObject,
				title,
				UIManager.ViewScene.MyPage);
			topBar.gameObject.layer = LayerMask.NameToLayer("MyPage");

			// The view is reported ready only once the mission data has arrived and the list is
			// built, through the callback handed to Init.
			this.Init(() =>
			{
				UIManager.GetInstance().OnReadyViewScene(true);
			});
		}

		public override bool IsUseCommonBackground()
		{
			return true;
		}

		protected override void onClose()
		{
			// Releases the assets loaded through the shared handler, which every item plate was
			// given in CreateMissionObjects.
			this._resourceHandler.UnloadAll();

			base.onClose();
		}

		private void Init(Action onFinish)
		{
			StartCoroutine(this.UpdateBeginnerMissionInfo(() =>
			{
				// Whether beginner data exists decides both the layout and which tab opens first.
				bool isPopUpInfoDialog = (this._beginnerMissionData != null);

				// レイアウトとスクロールバラーのサイズを設定
				this.SetLayoutBeginner(isPopUpInfoDialog);

				// Plates are created once here, after the data has arrived, and reused for both
				// tabs.
				this.CreateMissionObjects();

				var targetOpenType = isPopUpInfoDialog ? MissionType.BeginnerMission : MissionType.FriendMission;
				this.SetMissionView(targetOpenType);

				onFinish.Call();
			}));
		}

		/// <summary>
		/// Sends the mission info request and waits one frame at a time until its callback fires,
		/// then stores both mission sets and fills the period label with the begin and end times
		/// converted to local time. The callback sets the flag for any result code, so the wait
		/// ends when the request completes. Runs on open and again after each successful friend
		/// apply or cancel.
		/// </summary>
		private IEnumerator UpdateBeginnerMissionInfo(Action onFinish = null)
		{
			bool isSuccess = false;

			BeginnerMissionInfoTask task = new BeginnerMissionInfoTask();

			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (Cute.NetworkTask.ResultCode code) =>
			{
				isSuccess = true;
			}));

			while (isSuccess == false)
			{
				yield return null;
			}

			_beginnerMissionData = task.BeginnerMissionInfo;
			_friendMissionData = task.FriendMissionInfo;

			var beginDate = ConvertTime.ToLocal(task.BeginTime, ConvertTime.FORMAT.TIME_DATE_LONG);
			var endDate   = ConvertTime.ToLocal(task.EndTime, ConvertTime.FORMAT.TIME_DATE_LONG);
			_labelMissionPeriod.text = Data.SystemText.Get("Mission_0069", new string[] { beginDate, endDate} );

			onFinish.Call();
		}

		/// <summary>
		/// 対象によってレイアウトを変更する
		/// 初心者ミッションの場合は距離を54px縮める
		/// </summary>
		/// <param name="isBeginner"> 初心者ミッション対象かどうか</param>
		private void SetLayoutBeginner(bool isBeginner)
		{
			// 初心者対象かどうかで調整値を取得
			var diffValue = isBeginner ? 0 : NOT_BEGINNER_DIFF_SIZE;

			// Example: without beginner data the background is 400 + 54 = 454 high and the head
			// moves up 54; with beginner data it stays 400 and the head sits at the origin.
			_spriteMissionListBG.height = MAIN_BG_HEIGHT_BEGINNER + diffValue;
			_objMissionListHead.transform.localPosition = Vector3.up * diffValue;

			// The scroll bar parts grow by the same offset, e.g. 312 to 366 and 316 to 370.
			_scrollView.verticalScrollBar.backgroundWidget.height = SCROLL_BAR_BG_HEIGHT_BEGINNER + diffValue;
			_scrollView.verticalScrollBar.foregroundWidget.height = SCROLL_BAR_FG_HEIGHT_BEGINNER + diffValue;

			this.SetTabButton(isBeginner);
		}

		/// <summary>
		/// タブボタンを設定する
		/// </summary>
		/// <param name="isBeginner"> 初心者ミッション対象かどうか</param>
		private void SetTabButton(bool isBeginner)
		{
			// Both tabs are shown only when beginner data exists; otherwise the method returns
			// before attaching listeners, since the buttons stay hidden.
			_tabButtonBeginner.gameObject.SetActive(isBeginner);
			_tabButtonFriend.gameObject.SetActive(isBeginner);

			if(isBeginner == false)
				return;

			// Clearing before adding keeps exactly one listener per button.
			_tabButtonBeginner.onClick.Clear();
			_tabButtonBeginner.onClick.Add(
				new EventDelegate(() =>
				{
					this.OnClickTabButton(MissionType.BeginnerMission);
				}));

			_tabButtonFriend.onClick.Clear();
			_tabButtonFriend.onClick.Add(
				new EventDelegate(() =>
				{
					this.OnClickTabButton(MissionType.FriendMission);
				}));
		}

		private void CreateMissionObjects()
		{
			// オブジェクトを生成
			const int CREATE_OBJ_COUNT = 4;
			// Four plates suffice because the wrap content reuses them while scrolling; each plate
			// gets the resource handler and the apply and cancel callbacks before any data is set.
			for (var i = 0; i < CREATE_OBJ_COUNT; i++)
			{
				var obj = NGUITools.AddChild(_wrapContent.gameObject, _missionObjOriginal.gameObject);
				var scr = obj.GetComponent<BeginnerMissionItemPlate>();
				scr.Init(this._resourceHandler, this.OnClickFriendApply,this.OnClickFriendApplyCancel);
				obj.SetActive(false);
			}
			// The template is hidden so only its clones take part in the list.
			_missionObjOriginal.gameObject.SetActive(false);
		}

		private void OnClickTabButton(MissionType type)
		{
			// Tapping the tab already shown does nothing: no sound and no rebuild.
			if (this._currentType == type)
				return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
			this.SetMissionView(type);
		}

		/// <summary>
		/// Records the type, swaps the tab sprites, writes the description and the cleared-of-total
		/// count, then rebuilds the list. Refresh callbacks also call it with the unchanged type to
		/// redraw with new data. Example: 3 cleared out of 8 entries fills Mission_0070 with "3"
		/// and "8".
		/// </summary>
		private void SetMissionView(MissionType type)
		{
			this._currentType = type;
			var isBeginner = type == MissionType.BeginnerMission;
			var boardData = isBeginner ? this._beginnerMissionData : this._friendMissionData;
			this.ChangeTabButtonSprite(this._tabButtonBeginner, isBeginner);
			this.ChangeTabButtonSprite(this._tabButtonFriend, !isBeginner);

			_labelMissionDescription.text = boardData.Description;

			var clearNum  = boardData.ClearedMissionNum.ToString();
			var totalNum  = boardData.MissionList.Count.ToString();

			_labelClearedNum.text = Data.SystemText.Get("Mission_0070", new string[] { clearNum, totalNum });

			this.ChangeMissionList(type);
		}

		/// <summary>
		/// タブボタンの画像を変更する
		/// </summary>
		private void ChangeTabButtonSprite(UIButton button, bool isPressed)
		{
			// ボタンの通常時スプライトを選択してセットする
			button.normalSprite = isPressed ? button.pressedSprite : button.disabledSprite;

			// ボタンの表示部分の画像も入れ替える
			var uiSprite = button.GetComponent<UISprite>();
			uiSprite.spriteName = button.normalSprite;
		}

		private List<BeginnerMissionData.MissionData> GetMissionList(MissionType type)
		{
			// Any type other than BeginnerMission maps to the friend data.
			switch (type)
			{
				case MissionType.BeginnerMission: return _beginnerMissionData.MissionList;
				default:	  return _friendMissionData.MissionList;
			}
		}

		private void ChangeMissionList(MissionType type)
		{
			var missionDataList = GetMissionList(type);
			if (missionDataList == null)
				return;

			// Indices run from 0 down to -(Count - 1), so the list scrolls downward through the
			// entries; with 5 entries the range is -4 to 0, which OnInitializeItem negates back to
			// 0 to 4.
			this._wrapContent.minIndex = -(missionDataList.Count - 1);
			this._wrapContent.maxIndex = 0;
			this._wrapContent.onInitializeItem = OnInitializeItem;

			// Stopping momentum and the spring first keeps the previous tab's scroll motion from
			// carrying into the new list.
			this._scrollView.currentMomentum = Vector3.zero;
			this._scrollView.DisableSpring();
			this.ResetScrollView();
		}

		private void ResetScrollView()
		{
			// Order matters: the position is reset, the plates are re-sorted so they are refilled
			// for the new data, then the scroll bar size and scroll bars are updated to match.
			this._scrollView.ResetPosition();

			this._wrapContent.SortBasedOnScrollMovement();
			this._wrapContentScrollBarSize.ContentUpdate();
			this._scrollView.UpdateScrollbars();
		}

		private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
		{
			// Called by the wrap content when a plate takes a new position. realIndex is zero or
			// negative, so negating it gives the list index, e.g. -2 becomes entry 2; plates
			// outside the list, as when there are fewer than four entries, are hidden instead of
			// filled.
			var dataIndex = -realIndex;
			var dataList = GetMissionList(this._currentType);
			if (dataIndex >= dataList.Count || dataIndex < 0)
			{
				obj.SetActive(false);
				return;
			}

			obj.SetActive(true);

			var objPlate = obj.GetComponent<BeginnerMissionItemPlate>();
			objPlate.SetData(this._currentType, dataList[dataIndex]);
		}

		#region フレンド申請,キャンセル


		/// <summary>
		/// フレンド申請ボタンがタップされた
		/// </summary>
		private void OnClickFriendApply()
		{
			// The user first enters a viewer ID; the dialog's callback then starts the server
			// search for it.
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			var title = Data.SystemText.Get("OtherFriend_0006");
			var buttonText = Data.SystemText.Get("OtherFriend_0028");
			DialogInputViewerId.Create(title,buttonText,
			   (viewerId) =>
			   {
				   StartCoroutine(SearchButtonClickCallback(viewerId));
			   });
		}

		/// <summary>
		/// プレイヤー検索の通信処理
		/// </summary>
		private IEnumerator SearchButtonClickCallback(int viewerId)
		{
			//通信処理 サーバの検索処理
			bool isSuccess = false;

			// Waits until the search completes for any result code, then builds the dialog's
			// player from the user read out of Data.SearchUserInfo.
			FriendUserSearchTask task = new FriendUserSearchTask();
			task.SetParameter(viewerId);
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (Cute.NetworkTask.ResultCode code) =>
			{
				isSuccess = true;
			}));

			while (isSuccess == false)
			{
				yield return null;
			}

			//プレイヤーデータを取ってくる
			var playerData = new Friend.PlayerData();
			playerData.Copy(Data.SearchUserInfo.data.user);

			// The apply request is sent only when the blue button is pressed, using the viewer ID
			// from the search result; FriendApplySuccess then refreshes the screen.
			Action onPushBlueBtn = () =>
			{
				BeginnerMissionSendFriendApplyTask task2 = new BeginnerMissionSendFriendApplyTask();
				task2.SetParameter(playerData.ViewerId);
				StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task2, this.FriendApplySuccess));
			};

			//ダイアログ生成
			this.CreateDialogPlayerView(playerData, onPushBlueBtn,
								   "OtherFriend_0031",
								   "OtherFriend_0019",
								   "OtherFriend_0032",
								   "Common_0005");
		}

		/// <summary>
		/// Shows the sent confirmation, then refetches the mission data and redraws the current tab
		/// so the plates show the new friend state.
		/// </summary>
		private void FriendApplySuccess(Cute.NetworkTask.ResultCode result)
		{
			var dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_012_Title"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetText(Data.SystemText.Get("OtherFriend_0049"));

			StartCoroutine(this.UpdateBeginnerMissionInfo(() =>
			{
				this.SetMissionView(_currentType);
			}));
		}

		private void OnClickFriendApplyCancel(BeginnerMissionData.FriendData friendData)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			var playerData = new Friend.PlayerData();
			playerData.Copy(friendData.UserFriendData);
			// ApplyId is copied separately because the cancel request below is sent with it.
			playerData.ApplyId = friendData.ApplyId;

			Action onPushBlueBtn = () =>
			{
				// The viewer ID is kept so the error path can look this user up in the refreshed
				// friend list.
				int removeViewerId = friendData.UserFriendData.viewerId;
				var task = new FriendApplyCancelTask();
				task.SetParameter(playerData.ApplyId);
				// Default error popups are skipped so the error callback below decides what to
				// show.
				task.SkipAllCuteResultCodeCheckErrorPopup();
				StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, this.FriendApplyCancelSuccess, null, (code) =>
				{
					// Result code 1559 goes to FriendApplyCancelErrorUnknownApply; every other
					// error gets the common error dialog for its code.
					if (code == 1559)
					{
						StartCoroutine(FriendApplyCancelErrorUnknownApply(removeViewerId));
					}
					else
					{
						ErrorDialog.Dialog.Create(code);
					}
				}));
			};

			//ダイアログ生成
			this.CreateDialogPlayerView(playerData, onPushBlueBtn,
								   "OtherFriend_0031",
								   "OtherFriend_0016",
								   "Dia_Friend_007_Button",
								   "Common_0005");

		}

		/// <summary>
		/// フレンド申請キャンセルで、すでに有る申請了がされてエラーだった場合の再取得処理
		/// </summary>
		private IEnumerator FriendApplyCancelErrorUnknownApply(int removeViewerId)
		{
			// Refetches the friend list and waits for it. If the user is now a friend, a dialog
			// says so and the mission data is refreshed; otherwise the flow continues as a
			// successful cancel, which shows its own dialog and also refreshes.
			bool isSuccess = false;
			var task = new FriendInfoTask();
			task.SetParameter();
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (code) =>
			{
				isSuccess = true;
			}));

			while(isSuccess == false) yield return null;

			if (Data.FriendInfo.data.friendList.Any(x => x.viewerId == removeViewerId))
			{
				//フレンドならどっか通ってハネている
				var dialog = UIManager.GetInstance().CreateDialogClose();
				dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_013_Title"));
				dialog.SetText(Data.SystemText.Get("OtherFriend_0056"));
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				StartCoroutine(this.UpdateBeginnerMissionInfo(() =>
				{
					this.SetMissionView(_currentType);
				}));
			}
			else
			{
				//フレンドじゃない場合一応gameObject削除のキャンセル処理
				FriendApplyCancelSuccess(Cute.NetworkTask.ResultCode.Success);
			}
		}

		private void FriendApplyCancelSuccess(Cute.NetworkTask.ResultCode result)
		{
			// Shared by the normal cancel result and the fallback above; both end with the mission
			// data refetched and the current tab redrawn.
			var dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_008_Title"));
			dialog.SetText(Data.SystemText.Get("OtherFriend_0050"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			StartCoroutine(this.UpdateBeginnerMissionInfo(() =>
			{
				this.SetMissionView(_currentType);
			}));
		}

		private void CreateDialogPlayerView(Friend.PlayerData playerData, Action onPushBlueBtn,
											string titleTextID, string mainTextID, string blueBtnTextID, string grayBtnTextID)
		{
			// Builds a two-button dialog: the blue button runs the given action and the gray one
			// only closes. The FriendDataDialog body is attached only after the player's icons
			// have loaded, and closing the dialog releases that asset group.
			var dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(Data.SystemText.Get(titleTextID));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
			dialog.SetButtonText(Data.SystemText.Get(blueBtnTextID),
								 Data.SystemText.Get(grayBtnTextID));
			dialog.onPushButton1 = onPushBlueBtn;
			dialog.onPushButton2 = () => dialog.Close();
			LoadAssetPlayerInfo(playerData, (loadedAssetList) =>
			{
				var ui = Instantiate(_dialogFriendData) as FriendDataDialog;
				dialog.SetObj(ui.gameObject);
				ui.GetComponent<FriendDataDialog>().SetPlayerData(loadedAssetList, playerData, mainTextID);
				dialog.OnClose = () => { Cute.Toolbox.ResourcesManager.RemoveAssetGroup(loadedAssetList); };
			});
		}

		private void LoadAssetPlayerInfo(Friend.PlayerData playerData, Action<List<string>> onFinishLoad)
		{
			// Collects the emblem, degree and rank icon paths, plus a country icon only when a
			// country is set, shows the center loading indicator while they load, and hands the
			// same path list on so the caller can release it later. The rank gets two digits, e.g.
			// 7 becomes "07".
			UIManager.GetInstance().createInSceneCenterLoading();
			var loadAssetList = new List<string>();
			loadAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(playerData.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S));
			loadAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(playerData.DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S));
			loadAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(playerData.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S));

			if (string.IsNullOrEmpty(playerData.Country) == false)
				loadAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(playerData.Country, Cute.ResourcesManager.AssetLoadPathType.Country_S));

			StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(loadAssetList, () =>
			{
				UIManager.GetInstance().closeInSceneCenterLoading();
				onFinishLoad.Call(loadAssetList);
			}));
		}



		#endregion

	}
}
