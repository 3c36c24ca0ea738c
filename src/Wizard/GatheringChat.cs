/*
 * Builds and drives the gathering chat screen and its action panels. OpenCategory fetches the
 * player's own gathering info from the server and stores it in the shared settings. It then
 * creates the chat off-screen and, once the chat has initialised, picks the panels to show from
 * the gathering state and moves the chat into view. Each new chat message rechecks the auto-join
 * button and scans for battle start or end, raising a dialog that leads back to My Page.
 * GatheringChatAutoJoinRoomMatch joins a room either by polling for a vacant room (free battles)
 * or through the tournament entry API with retries, pausing chat polling while it waits.
 */
using Cute;
using static Cute.Toolbox;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Wizard.RoomMatch;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The serialized panel fields must all be assigned, because ClearActionUI and ChangeActionUI
	/// use each of them without a null check.
	/// </summary>
	public class GatheringChat : MonoBehaviour
	{
		[SerializeField]
		private GameObject _rootObj;

		[SerializeField]
		private Chat _chatPrefab;
		/// <summary>
		/// Created only inside OpenCategory's network callback. ReadyCloseCategory and
		/// CloseCategory dereference it, so they must not run before that callback has completed.
		/// </summary>
		private Chat _chat;

		[SerializeField]
		private GatheringChatSettings _chatSettings;

		[SerializeField]
		private GatheringChatDeckList _gatheringDeckListUI;

		[SerializeField]
		private GatheringChatAutoJoinRoomMatch _autoJoinRoomMatchUI;

		[SerializeField]
		private ChatSendDeckUI _sendDeckUI;

		[SerializeField]
		private ChatSendReplayUI _sendReplayUI;

		[SerializeField]
		private GatheringChatSendRoomMatchUI _sendRoomMatchUI;

		[SerializeField]
		private ChatShareDeckUI _shareDeckUI;

		[SerializeField]
		private GatheringChatInterruptOrLeave _interruptOrLeaveUI;

		// チャット状態切替時確認ダイアログ
		private DialogBase _confirmStateChangeDialog = null;

		/// <summary>
		/// Clearing first keeps panels from an earlier open hidden until the new state is known.
		/// The same seven panels are handed to Chat.Init.
		/// </summary>
		public void OpenCategory()
		{
			// UI全てを一旦非表示に（何重にも開かれないように）
			ClearActionUI();

			List<IChatActionUI> chatActionUIList = new List<IChatActionUI>()
			{
				_gatheringDeckListUI,
				_autoJoinRoomMatchUI,
				_sendDeckUI,
				_sendReplayUI,
				_sendRoomMatchUI,
				_shareDeckUI,
				_interruptOrLeaveUI,
			};

			GatheringGetSelfInfoTask task = new GatheringGetSelfInfoTask(true);

			UIManager.GetInstance().StartCoroutine(
				Toolbox.NetworkManager.Connect(task,
				new System.Action<NetworkTask.ResultCode>((code) =>
				{
					// Settings are filled before the chat is created because the Init methods of
					// the action UIs in this document read GatheringInfo from them.
					_chatSettings.SetGatheringInfo(task.Info, task.EntrySetting);
					_chat = NGUITools.AddChild(_rootObj, _chatPrefab.gameObject).GetComponent<Chat>();
					_chat.OnAddNewChatMessage = OnAddNewChatMessage;
					// Parked at x = 2000 so the chat is off-screen until the Init completion
					// callback resets it to the origin.
					_chat.gameObject.transform.localPosition = new Vector3(2000f, 0f, 0f);
					// The completion callback receives the first ChatInfo. Panels are chosen from
					// it before the chat is moved into view.
					_chat.Init(_chatSettings, chatActionUIList, task.ChatStampList, (ChatInfo chatInfo) =>
					{
						ChangeActionUI(_chatSettings.GatheringInfo, chatInfo);
						_chat.gameObject.transform.localPosition = Vector3.zero;
					});
				}),
				null,
				null,
				true,
				false,
				true,
				true
				)
				);
		}

		/// <summary>
		/// キャラクター画像・ギャザリングのフッターを透明にして、手前に持ってくる
		/// </summary>
		public void ReadyCloseCategory()
		{
			_chat.ReadyClose();
		}

		/// <summary>
		/// Chatの隠したUIを戻す
		/// </summary>
		public void CloseCategory()
		{
			_chat.ExecuteClose();
		}

		/// <summary>
		/// Every panel starts hidden and is turned on by state. BEFORE_BATTLE shows only the deck
		/// list, and only if the player can join. ACTIVE_BATTLE adds the room match send panel for
		/// non-tournaments, plus the auto-join check. AFTER_BATTLE shows four post-battle panels
		/// regardless of CanBattleJoin. Example: ACTIVE_BATTLE, a tournament and canBattleJoin true
		/// show the deck list and auto-join, while room match stays hidden.
		/// </summary>
		private void ChangeActionUI(GatheringInfo gatheringInfo, ChatInfo chatInfo)
		{
			ClearActionUI();

			bool canBattleJoin = gatheringInfo.CanBattleJoin;

			switch (gatheringInfo.State)
			{
				case GatheringInfo.eState.BEFORE_BATTLE:
					// 参加DeckList登録可能UIのみ表示対応可能
					_gatheringDeckListUI.gameObject.SetActive(canBattleJoin);
					break;

				case GatheringInfo.eState.ACTIVE_BATTLE:
					// 何でも出来る
					_gatheringDeckListUI.gameObject.SetActive(canBattleJoin);

					if (gatheringInfo.Rule.IsTournament == false)
					{
						// 参加DeckList登録可能かつ、トナメでない場合、ルーム
						_sendRoomMatchUI.gameObject.SetActive(canBattleJoin);
					}

					// Reads the settings' GatheringInfo rather than the argument. From
					// OpenCategory both are the same object.
					UpdateActiveAutoJoinRoomMatchUI(chatInfo);
					break;

				case GatheringInfo.eState.AFTER_BATTLE:
					// デッキとリプレイを送って、デッキを見る事が出来る
					_sendDeckUI.gameObject.SetActive(true);
					_sendReplayUI.gameObject.SetActive(true);
					_shareDeckUI.gameObject.SetActive(true);
					_interruptOrLeaveUI.gameObject.SetActive(true);
					break;
			}
		}

		/// <summary>
		/// Hides all seven panels, so a re-selection never leaves a panel from the previous state
		/// showing.
		/// </summary>
		private void ClearActionUI()
		{
			_gatheringDeckListUI.gameObject.SetActive(false);
			_autoJoinRoomMatchUI.gameObject.SetActive(false);
			_sendRoomMatchUI.gameObject.SetActive(false);
			_sendDeckUI.gameObject.SetActive(false);
			_sendReplayUI.gameObject.SetActive(false);
			_shareDeckUI.gameObject.SetActive(false);
			_interruptOrLeaveUI.gameObject.SetActive(false);
		}

		/// <summary>
		/// Runs through the chat's OnAddNewChatMessage hook. The auto-join button is refreshed
		/// first, and then the state scan may raise a dialog.
		/// </summary>
		private void OnAddNewChatMessage(ChatInfo chatInfo)
		{
			UpdateActiveAutoJoinRoomMatchUI(chatInfo);

			UpdateStateByChatMessage(chatInfo.MessageList);
		}

		/// <summary>
		/// Shown only while the gathering is in ACTIVE_BATTLE and the player can join. For
		/// tournaments the matched room is passed on so the button greys out when no room exists.
		/// For free battles its grey state is left untouched.
		/// </summary>
		private void UpdateActiveAutoJoinRoomMatchUI(ChatInfo chatInfo)
		{
			if (_chatSettings.GatheringInfo.State != GatheringInfo.eState.ACTIVE_BATTLE)
			{
				_autoJoinRoomMatchUI.gameObject.SetActive(false);
				return;
			}

			if (!_chatSettings.GatheringInfo.CanBattleJoin)
			{
				_autoJoinRoomMatchUI.gameObject.SetActive(false);
				return;
			}

			_autoJoinRoomMatchUI.gameObject.SetActive(true);

			if (_chatSettings.GatheringInfo.Rule.Type == GatheringRule.eType.TOURNAMENT)
			{
				_autoJoinRoomMatchUI.SetViewTournamentRoomMatch(chatInfo.GatheringMatchedRoom);
			}
		}

		/// <summary>
		/// Derives the state implied by the new messages. A start message moves to ACTIVE_BATTLE,
		/// and an end message moves to AFTER_BATTLE and stops the scan. Example: from
		/// BEFORE_BATTLE, [START, END] gives AFTER_BATTLE, [START] gives ACTIVE_BATTLE, and an
		/// empty list gives no change. The stored state itself is not written here; only a dialog
		/// is raised.
		/// </summary>
		private void UpdateStateByChatMessage(List<ChatMessageInfo> chatMessageList)
		{
			GatheringInfo.eState beforeState = _chatSettings.GatheringInfo.State;
			GatheringInfo.eState afterState = beforeState;

			if (beforeState == GatheringInfo.eState.AFTER_BATTLE)
			{
				// 対戦終了状態だったら変更しない
				return;
			}

			foreach (ChatMessageInfo chatMessageInfo in chatMessageList)
			{
				ChatMessageInfo.eMessageType messageType = chatMessageInfo.MessageType;
				if (messageType == ChatMessageInfo.eMessageType.GATHERING_BATTLE_END)
				{
					// 終了したら対戦終了
					afterState = GatheringInfo.eState.AFTER_BATTLE;
					break;
				}
				else if (messageType == ChatMessageInfo.eMessageType.GATHERING_BATTLE_START)
				{
					// 開始時は対戦中
					afterState = GatheringInfo.eState.ACTIVE_BATTLE;
				}
			}

			if (afterState != beforeState)
			{
				CreateConfirmStateChangeDialog(afterState);
			}
		}

		/// <summary>
		/// Changes to My Page with MyPageMenuIndex 3, then opens the gathering action menu once the
		/// view change finishes.
		/// </summary>
		private void ChangeViewSceneGoToGatheringActionMenu()
		{
			UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
			param.MyPageMenuIndex = 3;
			param.OnFinishChangeView = () =>
			{
				MyPageMenu.Instance.GoToGatheringActionMenu();
			};
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
		}

		/// <summary>
		/// UpdateStateByChatMessage never passes BEFORE_BATTLE, since it only moves to
		/// ACTIVE_BATTLE or AFTER_BATTLE, but the guard keeps other callers from getting an empty
		/// dialog.
		/// </summary>
		private void CreateConfirmStateChangeDialog(GatheringInfo.eState state)
		{
			if (state == GatheringInfo.eState.BEFORE_BATTLE)
			{
				return;
			}

			// 以前のダイアログが残っていたら消す
			if (_confirmStateChangeDialog != null)
			{
				// The old dialog's close handler is removed before closing it; otherwise closing
				// it would also start the change to My Page.
				_confirmStateChangeDialog.OnCloseStart = null;
				_confirmStateChangeDialog.Close();
			}

			_confirmStateChangeDialog = UIManager.GetInstance().CreateDialogClose(useCloseButton: false);

			string dialogText = string.Empty;

			switch (state)
			{
				case GatheringInfo.eState.ACTIVE_BATTLE:
					dialogText = Data.SystemText.Get("Gathering_Chat_0009");
					break;

				case GatheringInfo.eState.AFTER_BATTLE:
					dialogText = Data.SystemText.Get("Gathering_Chat_0010");
					break;
			}

			_confirmStateChangeDialog.SetText(dialogText, false);
			_confirmStateChangeDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			// The only button is OK and there is no close button, so closing this dialog plays the
			// sound and leaves for the gathering action menu.
			_confirmStateChangeDialog.OnCloseStart = () =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
				ChangeViewSceneGoToGatheringActionMenu();
			};
			_confirmStateChangeDialog.SetPanelDepth(4000);
		}

		// メンテナンス中か
		public static bool IsMaintenance(List<NetworkDefine.MAINTENANCE_TYPE> maintenanceCodeList, GatheringRule rule)
		{
			// メンテナンス: 全体
			if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_ALL_MAINTENANCE)
				|| maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_BATTLE_MAINTENANCE)
				)
			{
				// Room-wide or room-battle maintenance blocks every format and rule.
				return true;
			}

			// メンテナンス: フォーマット
			// prerotationがないため、メンテナンスリストを直接見る
			switch (rule.BattleParameterInstance.DeckFormat)
			{
				// Format and rule are checked independently, so one matching code is enough to
				// report maintenance. A format not listed here falls through to the rule check.
				case Format.Rotation:
					if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_ROTATION))
					{
						return true;
					}
					break;
				case Format.Unlimited:
					if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_UNLIMITED))
					{
						return true;
					}
					break;
				case Format.PreRotation:
					if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_PRE_ROTATION))
					{
						return true;
					}
					break;
			}

			// メンテナンス: ルール
			switch (rule.BattleParameterInstance.Rule)
			{
				// Example: an Unlimited Bo3 rule with a list holding only ROOM_RULE_BO3 passes the
				// format check, then returns true here.
				case RoomConnectController.BattleRule.Bo1:
					if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO1))
					{
						return true;
					}
					break;
				case RoomConnectController.BattleRule.Bo3:
					if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO3))
					{
						return true;
					}
					break;
				case RoomConnectController.BattleRule.Bo5:
					if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO5))
					{
						return true;
					}
					break;
				case RoomConnectController.BattleRule.Bo3Ban:
					if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO3_BAN1))
					{
						return true;
					}
					break;
				case RoomConnectController.BattleRule.Bo5Ban:
					if (maintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO5_BAN1))
					{
						return true;
					}
					break;
			}

			// Reached only when no listed code matches, so an empty list yields false.
			return false;
		}

		/// <summary>
		/// 既に登録されているメッセージの既読フラグは別文脈での書き込みがありうるため、初回のみ行う
		/// </summary>
		public static void ResetLatestReadChatMessageId()
		{
			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.READ_LATEST_GATHERING_CHAT_MESSAGE_ID, -1);
		}
	}

	/// <summary>
	/// Retry limits and tournament retry state for both join paths are the constants and fields at
	/// the end of this class.
	/// </summary>
	public class GatheringChatAutoJoinRoomMatch : MonoBehaviour, IChatActionUI
	{
		[SerializeField]
		private UIButton _buttonAutoJoinRoomMatch;

		[SerializeField]
		private UILabel _labelAutoJoinRoomMatchBtn;

		private ChatConnectController _chatConnectController;

		private GatheringChatSettings _gatheringChatSettings;

		/// <summary>
		/// Taken from the room match send UI when the settings hold one. It is called when
		/// free-battle retries run out, so the player starts creating a room instead.
		/// </summary>
		private System.Action _startCreateRoomAction;

		/// <summary>
		/// Kept for the tournament join path. matchedRoom is dereferenced here, so it must not be
		/// null.
		/// </summary>
		public void SetViewTournamentRoomMatch(GatheringMatchedRoom matchedRoom)
		{
			_tournamentMatchedRoom = matchedRoom;

			//部屋が建てられていない場合, 対戦ボタンをグレー表示にする
			UIManager.SetObjectToGrey(_buttonAutoJoinRoomMatch.gameObject, !matchedRoom.IsMatched);
		}

		public void Init(IChatSettings chatSettings, ChatConnectController chatConnectController, ChatLogUI chatLogUI, System.Action actionAddNewChatLogAfterSendChat)
		{
			_chatConnectController = chatConnectController;

			// The as-cast gives null for any other settings type, and the next line would then
			// throw, so this UI requires GatheringChatSettings.
			_gatheringChatSettings = chatSettings as GatheringChatSettings;
			if (_gatheringChatSettings.SendRoomMatchUI != null)
			{
				_startCreateRoomAction = _gatheringChatSettings.SendRoomMatchUI.StartCreateRoom;
			}

			if (_gatheringChatSettings.GatheringInfo.Rule.IsTournament)
			{
				// トーナメントタイプ
				_labelAutoJoinRoomMatchBtn.text = Data.SystemText.Get("Gathering_Chat_0022");
			}
			else
			{
				// フリータイプ
				_labelAutoJoinRoomMatchBtn.text = Data.SystemText.Get("Gathering_Chat_0002");
			}

			// Clearing first means repeated Init calls leave a single click handler.
			_buttonAutoJoinRoomMatch.onClick.Clear();
			_buttonAutoJoinRoomMatch.onClick.Add(new EventDelegate(() =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
				EnterAutoJoinRoomMatch();
			}));
		}

		/// <summary>
		/// Maintenance is checked before any request. Free battles poll for a vacant room.
		/// Tournaments need a matched room already delivered by SetViewTournamentRoomMatch;
		/// otherwise an error dialog sends the player to My Page.
		/// </summary>
		public void EnterAutoJoinRoomMatch()
		{
			// メンテナンスチェック
			if (GatheringChat.IsMaintenance(Data.MaintenanceCodeList, _gatheringChatSettings.GatheringInfo.Rule))
			{
				// メンテナンス中
				ErrorDialog.Dialog.Create(2030);
				return;
			}

			GatheringInfo gatheringInfo = _gatheringChatSettings.GatheringInfo;

			if (gatheringInfo.Rule.Type == GatheringRule.eType.FREE_BATTLE)
			{
				// フリータイプ
				UIManager.GetInstance().StartCoroutine(EnterVacancyRoom(gatheringInfo));
			}
			else if (gatheringInfo.Rule.Type == GatheringRule.eType.TOURNAMENT)
			{
				// トーナメントタイプ
				if (_tournamentMatchedRoom == null || (_tournamentMatchedRoom.IsMatched == false))
				{
					// 部屋が建っていない場合
					DialogBase noMatchDialog = UIManager.GetInstance().CreateDialogClose(useCloseButton: false);
					ErrorDialog.Dialog.Setup(noMatchDialog, "5315");
					noMatchDialog.SetPanelDepth(5400);
					noMatchDialog.onPushButton1 = () =>
					{
						UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
					};
				}
				else
				{
					// 部屋の詳細は取得済みなので、すぐ参加APIへ
					EnterTournamentRoom(gatheringInfo);
				}
			}
			else
			{
				Debug.LogError("ユーザー大会タイプが不正です。:" + gatheringInfo.Rule.Type);
			}
		}

		/// <summary>
		/// Polls the vacant-room API until the server stops asking for a retry, with chat polling
		/// paused meanwhile. A failed request resets polling and stops at once. Retries are 1 s
		/// apart, up to RETRY_COUNT_MAX. Example: with 5, the sixth NeedsRetry response takes
		/// retryCount to 6, which exceeds 5, so six requests are made before falling back to room
		/// creation.
		/// </summary>
		private IEnumerator EnterVacancyRoom(GatheringInfo gatheringInfo)
		{
			bool isRoomReady = false;
			int retryCount = 0;

			UIManager.GetInstance().createInSceneCenterLoading(doDark: true);

			_chatConnectController.PausePolling();

			GatheringAutoJoinTaskInfo gatheringAutoJoinTaskInfo = null;
			string battleId = "";

			while (!isRoomReady)
			{
				GatheringRoomEnterVacancyRoomTask enterVacancyRoomTask = new GatheringRoomEnterVacancyRoomTask(gatheringInfo);
				yield return UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(enterVacancyRoomTask));

				gatheringAutoJoinTaskInfo = enterVacancyRoomTask.GatheringAutoJoinTaskInfo;

				if (!enterVacancyRoomTask.IsResultSuccess)
				{
					// エラー、通信失敗
					_chatConnectController.ResetPolling();
					UIManager.GetInstance().closeInSceneCenterLoading();
					yield break;
				}

				// Read on every pass, so JoinRoom receives the id from the final, non-retry
				// response.
				battleId = enterVacancyRoomTask.BattleID;
				if (gatheringAutoJoinTaskInfo.NeedsRetry)
				{
					retryCount++;
					if (retryCount > RETRY_COUNT_MAX)
					{
						_chatConnectController.ResetPolling();
						UIManager.GetInstance().closeInSceneCenterLoading();
						_startCreateRoomAction.Call();
						yield break;
					}
					yield return new WaitForSeconds(RETRY_INTERVAL);
				}
				else
				{
					isRoomReady = true;
				}
			}

			// 部屋に入る
			int position = gatheringAutoJoinTaskInfo.IsOwner ? (int)RoomConnectController.PositionMode.OWNER : (int)RoomConnectController.PositionMode.GUEST;
			string roomId = gatheringAutoJoinTaskInfo.IsOwner ? "" : gatheringAutoJoinTaskInfo.RoomId;
			RoomConnectController.InitializeParameter initializeParameter = new RoomConnectController.InitializeParameter(
				(RoomConnectController.PositionMode)position,
				gatheringInfo.Rule.BattleParameterInstance,
				roomId);
			initializeParameter.IsGathering = true;
			initializeParameter.GatheringAutoJoinTaskInfo = gatheringAutoJoinTaskInfo;
			UIManager.GetInstance().StartCoroutine(GatheringUtility.JoinRoom(initializeParameter, battleId));
		}

		/// <summary>
		/// The retry count lives in a field because each retry re-enters
		/// GatheringRoomEnterTournamentRoom from EnterTournamentSuccess; it is reset here before
		/// the first request.
		/// </summary>
		private void EnterTournamentRoom(GatheringInfo gatheringInfo)
		{
			UIManager.GetInstance().createInSceneCenterLoading(doDark: true);

			_chatConnectController.PausePolling();

			_tournamentApiRetryCount = 0;

			GatheringRoomEnterTournamentRoom(gatheringInfo);
		}

		/// <summary>
		/// Success continues in EnterTournamentSuccess. Failure resets polling and closes the
		/// loading overlay. The disconnect handler is null, so that case is left to Connect.
		/// </summary>
		private void GatheringRoomEnterTournamentRoom(GatheringInfo gatheringInfo)
		{
			GatheringRoomEnterTournamentRoomTask tournamentTask = new GatheringRoomEnterTournamentRoomTask(gatheringInfo);
			UIManager.GetInstance().StartCoroutine(
				Toolbox.NetworkManager.Connect(
					tournamentTask,
					(NetworkTask.ResultCode result) => //成功
					{
						UIManager.GetInstance().StartCoroutine(EnterTournamentSuccess(tournamentTask, gatheringInfo));
					},
					null, // 切断の場合
					(int result) => // 失敗
					{
						_chatConnectController.ResetPolling();
						UIManager.GetInstance().closeInSceneCenterLoading();
					}));
		}

		/// <summary>
		/// A NeedsRetry response waits RETRY_INTERVAL and sends a new request. The sixth
		/// consecutive one (count 6 &gt; 5) shows a timeout error and resets polling instead.
		/// Otherwise the room is entered as in EnterVacancyRoom, using the tournament task's battle
		/// id.
		/// </summary>
		private IEnumerator EnterTournamentSuccess(GatheringRoomEnterTournamentRoomTask tournamentTask, GatheringInfo gatheringInfo)
		{
			// API正常終了

			GatheringAutoJoinTaskInfo gatheringAutoJoinTaskInfo = tournamentTask.GatheringAutoJoinTaskInfo;
			if (gatheringAutoJoinTaskInfo.NeedsRetry)
			{
				// リトライ必要
				_tournamentApiRetryCount++;
				if (_tournamentApiRetryCount > RETRY_COUNT_MAX)
				{
					// 上限まで
					_chatConnectController.ResetPolling();
					UIManager.GetInstance().closeInSceneCenterLoading();
					ErrorDialog.Dialog.Create("TIMEOUT_NORETRY");
				}
				else
				{
					// リトライ
					yield return new WaitForSeconds(RETRY_INTERVAL);
					GatheringRoomEnterTournamentRoom(gatheringInfo);
				}
				yield break;
			}

			// 部屋に入る
			int position = gatheringAutoJoinTaskInfo.IsOwner ? (int)RoomConnectController.PositionMode.OWNER : (int)RoomConnectController.PositionMode.GUEST;
			string roomId = gatheringAutoJoinTaskInfo.IsOwner ? "" : gatheringAutoJoinTaskInfo.RoomId;
			RoomConnectController.InitializeParameter initializeParameter = new RoomConnectController.InitializeParameter(
				(RoomConnectController.PositionMode)position,
				gatheringInfo.Rule.BattleParameterInstance,
				roomId);

			initializeParameter.IsGathering = true;
			initializeParameter.GatheringAutoJoinTaskInfo = gatheringAutoJoinTaskInfo;
			UIManager.GetInstance().StartCoroutine(GatheringUtility.JoinRoom(initializeParameter, tournamentTask.BattleID));
		}

		//再試行待機時間
		private const float RETRY_INTERVAL = 1.0f;

		//再試行回数
		private const int RETRY_COUNT_MAX = 5;

		//Tournament用再試行回数
		private int _tournamentApiRetryCount = 0;

		//Tournamentの対戦データ
		private GatheringMatchedRoom _tournamentMatchedRoom = null;
	}
}
