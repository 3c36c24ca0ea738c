/*
 * Drives one row of the friend list: it shows, labels and wires the row's buttons for the category
 * currently chosen in the owning Friend view, and runs the server requests those buttons trigger.
 * SetPlayerData lays the row out in a fixed order: name position, time text, mission tag, then
 * every optional button hidden and only the current category's ones turned back on. For
 * played-together rows it then overrides that layout from the player's request and friend flags,
 * and it ends with the unread-mail badge. Each action runs the same chain: a button callback plays
 * a sound and hands a task method to FriendClass.PlayerDialog, and that task method sends a
 * network task whose success or error callback updates the local lists. The callbacks then show a
 * result dialog and ask FriendClass to refresh the affected categories.
 */
using System.Collections.Generic;
using UnityEngine;

using Cute;
using static Cute.Toolbox;

namespace Wizard
{
	namespace UIFriend
	{
		public class FriendData : FriendDataBase
		{
			/// <summary>
			/// Owning view. Every layout decision reads its ChoiceCategory, and list edits and
			/// refreshes go through it.
			/// </summary>
			[SerializeField]
			protected Friend FriendClass = null;
			/// <summary>
			/// Shown for every category except FRIEND. SetTimeText fills it.
			/// </summary>
			[SerializeField]
			protected UILabel TimeText = null;
			/// <summary>
			/// Friend marker and sent-request marker. They can only turn on in the BATTLE_PLAYER
			/// category.
			/// </summary>
			[SerializeField]
			protected GameObject isFriendObject = null;
			[SerializeField]
			protected GameObject isFriendApplyObject = null;
			[SerializeField]
			private UIButton RightButton;
			[SerializeField]
			private UIButton LeftButton;
			[SerializeField]
			private UILabel RightButtonLabel;
			[SerializeField]
			private UILabel LeftButtonLabel;
			[SerializeField]
			private UILabel _labelMissionIcon;
			[SerializeField]
			private UIButton RemoveFriendButton;
			[SerializeField]
			private UIButton MailButton;
			[SerializeField]
			private UILabel MailButtonLabel;
			[SerializeField]
			private UIButton InviteFriendButton;
			[SerializeField]
			private UIButton AcceptFriendButton;
			[SerializeField]
			private UIButton ReportButton;
			/// <summary>
			/// Passed with the report button to CreateReportDialog.
			/// </summary>
			[SerializeField]
			private GameObject NtReport;

			// Report
			private int report_id;
			private string report_name;

			private bool isInReportDic;

			/// <summary>
			/// Only the y value differs between the two positions: 9.2 when the time label is
			/// visible, -2 when it is hidden.
			/// </summary>
			private readonly Vector3 NAME_LABEL_POSITION_WITH_TIME_LABEL = new Vector3(-309f, 9.2f, 0f);
			private readonly Vector3 NAME_LABEL_POSITION_WITHOUT_TIME_LABEL = new Vector3(-309f, -2, 0f);

			/// <summary>
			/// Matched against the int PlayerData.MissionType. None is 0 and BeginnerMission is
			/// implicitly 1.
			/// </summary>
			private enum MissionType
			{
				None = 0,
				BeginnerMission
			}

			protected int EmblemId = 0;

			protected int DegreeId = 0;

			protected int RankId = 0;

			/// <summary>
			/// Set only through SetFriendView. MailCallBack does nothing while this is null, even
			/// though FriendClass may be set.
			/// </summary>
			private Friend friendInstance = null;

			/// <summary>
			/// Fills each static label with system text looked up by its id. Entries whose Label is
			/// null are skipped.
			/// </summary>
			private void Start()
			{
				var systemTextData = Data.SystemText;

				for (int i = 0; i < StaticTextLabel.Length; i++)
				{
					if (StaticTextLabel[i].Label != null)
					{
						StaticTextLabel[i].Label.text = systemTextData.Get(StaticTextLabel[i].TextId);
					}
				}
			}

			public override void SetPlayerData(Friend.PlayerData in_PlayerData, List<string> in_LoadList)
			{
				// The base call runs first because every step below reads PlayerData.
				base.SetPlayerData(in_PlayerData, in_LoadList);
				var systemTextData = Data.SystemText;

				SetNameLabelPosition();
				SetTimeText();
				// Any nonzero MissionType shows the tag, but only 1 gets text. A value of 2 would
				// show the tag with an empty label.
				SetActiveMissionIcon(in_PlayerData.MissionType != (int)MissionType.None);
				switch (in_PlayerData.MissionType)
				{
					case (int)MissionType.BeginnerMission:
						_labelMissionIcon.text = Data.SystemText.Get("Mission_0071");
						break;
					default:
						_labelMissionIcon.text = string.Empty;
						break;
				}

				// Everything optional is hidden first so that only the buttons a case turns on
				// stay visible. A category not listed below leaves RightButton and LeftButton as
				// they were.
				MailButton.gameObject.SetActive(false);
				RemoveFriendButton.gameObject.SetActive(false);
				ReportButton.gameObject.SetActive(false);

				InviteFriendButton.gameObject.SetActive(false);
				AcceptFriendButton.gameObject.SetActive(false);

				switch (FriendClass.ChoiceCategory)
				{
					case Friend.CATEGORY.FRIEND://友達
						RightButton.gameObject.SetActive(false);
						LeftButton.gameObject.SetActive(false);

						MailButton.gameObject.SetActive(true);
						RemoveFriendButton.gameObject.SetActive(true);

						RightButtonLabel.text = systemTextData.Get("OtherFriend_0035");

						// The EventDelegate binds the method by its name string, so renaming a
						// callback breaks the button without a compile error. Set replaces the
						// existing onClick handlers, so laying out the row again does not stack
						// callbacks.
						EventDelegate myEventDelegate1 = new EventDelegate(this, "FriendRemoveButtonCallBack");

						EventDelegate.Set(RemoveFriendButton.onClick, myEventDelegate1);

						EventDelegate myEventDelegate6 = new EventDelegate(this, "MailCallBack");

						EventDelegate.Set(MailButton.onClick, myEventDelegate6);

						// Both buttons are first gated by the same flag. RefreshInviteAcceptUI
						// then leaves at most one of them visible.
						InviteFriendButton.gameObject.SetActive(Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.FRIEND_MSG_OPEN_ROOM_FLAG));
						AcceptFriendButton.gameObject.SetActive(Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.FRIEND_MSG_OPEN_ROOM_FLAG));
						EventDelegate myEventDelegate1_4 = new EventDelegate(this, "InviteButtonCallBack");
						EventDelegate.Set(InviteFriendButton.onClick, myEventDelegate1_4);

						EventDelegate myEventDelegate1_5 = new EventDelegate(this, "AcceptButtonCallBack");
						EventDelegate.Set(AcceptFriendButton.onClick, myEventDelegate1_5);

						RefreshInviteAcceptUI();

						// Assigning onClick directly replaces any earlier handler on the report
						// button.
						UIEventListener.Get(ReportButton.gameObject).onClick = ClickReportBtn;
						report_id = PlayerData.ViewerId;
						report_name = PlayerData.Name;
						UIManager.GetInstance().InitReportBtn(report_id, ReportButton.gameObject);
						ReportButton.gameObject.SetActive(Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.REPORT_FLAG));
						break;
					case Friend.CATEGORY.APPLY_RECEIVED://合流申請受信
						// Right accepts the incoming request and Left rejects it.
						RightButton.gameObject.SetActive(true);
						LeftButton.gameObject.SetActive(true);

						RightButtonLabel.text = systemTextData.Get("OtherFriend_0037");
						LeftButtonLabel.text = systemTextData.Get("OtherFriend_0036");

						EventDelegate myEventDelegate2 = new EventDelegate(this, "FriendAddButtonCallBack");
						EventDelegate myEventDelegate3 = new EventDelegate(this, "FriendAddCancelButtonCallBack");
						EventDelegate.Set(RightButton.onClick, myEventDelegate2);
						EventDelegate.Set(LeftButton.onClick, myEventDelegate3);
						break;
					case Friend.CATEGORY.APPLY_OUT://合流申請送信
						// Only one button here, which cancels the request this player sent.
						RightButton.gameObject.SetActive(true);
						LeftButton.gameObject.SetActive(false);

						RightButtonLabel.text = systemTextData.Get("OtherFriend_0038");

						EventDelegate myEventDelegate4 = new EventDelegate(this, "FriendApplyRemoveButtonCallBack");
						EventDelegate.Set(RightButton.onClick, myEventDelegate4);

						break;
					case Friend.CATEGORY.BATTLE_PLAYER://一緒にバトルをしたプレイヤリスト
						// Right sends a friend request to someone from a shared battle.
						RightButton.gameObject.SetActive(true);
						LeftButton.gameObject.SetActive(false);

						RightButtonLabel.text = systemTextData.Get("OtherFriend_0031");

						EventDelegate myEventDelegate5 = new EventDelegate(this, "FriendApplyButtonCallBack");
						EventDelegate.Set(RightButton.onClick, myEventDelegate5);

						UIEventListener.Get(ReportButton.gameObject).onClick = ClickReportBtn;
						report_id = PlayerData.ViewerId;
						report_name = PlayerData.Name;

						UIManager.GetInstance().InitReportBtn(report_id, ReportButton.gameObject);
						ReportButton.gameObject.SetActive(Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.REPORT_FLAG));
						break;
				}

				// An incoming request outranks the other states. It swaps the apply button for the
				// accept/reject pair and hides the report button. Otherwise isFriend is checked
				// before isFriendApply, so the friend marker wins when both flags are true.
				if (FriendClass.ChoiceCategory == Friend.CATEGORY.BATTLE_PLAYER)
				{
					//一緒にバトルをしたプレイヤーの隙間に合流申請受信表示

					if (PlayerData.isFriendApplyRecived)
					{
						RightButton.gameObject.SetActive(true);
						LeftButton.gameObject.SetActive(true);
						ReportButton.gameObject.SetActive(false);

						RightButtonLabel.text = systemTextData.Get("OtherFriend_0037");
						LeftButtonLabel.text = systemTextData.Get("OtherFriend_0036");

						EventDelegate myEventDelegate2 = new EventDelegate(this, "FriendAddButtonCallBack");
						EventDelegate myEventDelegate3 = new EventDelegate(this, "FriendAddCancelButtonCallBack");
						EventDelegate.Set(RightButton.onClick, myEventDelegate2);
						EventDelegate.Set(LeftButton.onClick, myEventDelegate3);

						isFriendObject.SetActive(false);
						isFriendApplyObject.SetActive(false);
					}
					else if (PlayerData.isFriend || PlayerData.isFriendApply)
					{
						//一緒にバトルをしたプレイヤーの隙間に友達/合流済み表示
						RightButton.gameObject.SetActive(false);

						if (PlayerData.isFriend)
						{
							isFriendObject.SetActive(true);
							isFriendApplyObject.SetActive(false);
						}
						else
						{
							isFriendObject.SetActive(false);
							isFriendApplyObject.SetActive(true);
						}
					}
					else
					{
						isFriendObject.SetActive(false);
						isFriendApplyObject.SetActive(false);
					} // if
				}
				else
				{
					isFriendObject.SetActive(false);
					isFriendApplyObject.SetActive(false);
				} // if

				// Badge rules: 0 or less hides the label, 1 to 99 shows the number, and 100 or
				// more shows "99+". These early returns end the method, so any new layout step
				// must go above this block.
				if (PlayerData.MailCount <= 0)
				{
					MonoUtils.SetActive(MailButtonLabel, false);
					return;
				}

				MonoUtils.SetActive(MailButtonLabel, true);

				if (PlayerData.MailCount > 99)
				{
					MailButtonLabel.text = "99+";
					return;
				}

				MailButtonLabel.text = PlayerData.MailCount.ToString();
			}

			/// <summary>
			/// At most one of the two buttons is visible. With isInvite true only Accept can show,
			/// otherwise only Invite can, and each still needs the open-room flag. SetPlayerData
			/// calls this, and so does the accept callback after it clears isInvite.
			/// </summary>
			private void RefreshInviteAcceptUI()
			{
				if (PlayerData.isInvite)
				{
					MonoUtils.SetActive(InviteFriendButton, false);
					MonoUtils.SetActive(AcceptFriendButton, Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.FRIEND_MSG_OPEN_ROOM_FLAG));
				}
				else
				{
					MonoUtils.SetActive(AcceptFriendButton, false);
					MonoUtils.SetActive(InviteFriendButton, Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.FRIEND_MSG_OPEN_ROOM_FLAG));
				}
			}

			public void SetActiveMissionIcon(bool isActive)
			{
				_labelMissionIcon.gameObject.SetActive(isActive);
			}

			/// <summary>
			/// FRIEND rows have no time line, so the name moves down and TimeText is hidden. Every
			/// other category shows it.
			/// </summary>
			private void SetNameLabelPosition()
			{
				switch (FriendClass.ChoiceCategory)
				{
					case Friend.CATEGORY.FRIEND:
						FriendName.transform.localPosition = NAME_LABEL_POSITION_WITHOUT_TIME_LABEL;
						TimeText.gameObject.SetActive(false);
						break;
					default:
						FriendName.transform.localPosition = NAME_LABEL_POSITION_WITH_TIME_LABEL;
						TimeText.gameObject.SetActive(true);
						break;
				}
			}

			/// <summary>
			/// For FRIEND no case matches, so TimeText is cleared to an empty string. Request times
			/// are converted to local time before being turned into an "ago" phrase. Battle rows
			/// show a short date and the battle type name.
			/// </summary>
			private void SetTimeText()
			{
				string text = "";

				switch (FriendClass.ChoiceCategory)
				{
					case Friend.CATEGORY.APPLY_RECEIVED://合流申請受信
						text = Data.SystemText.Get("OtherFriend_0045", new string[] { ConvertTime.DateTimeToAgoText(PlayerData.ApplyReceivedTime.ToLocalTime()) });
						break;
					case Friend.CATEGORY.APPLY_OUT://合流申請送信
						text = Data.SystemText.Get("OtherFriend_0043", new string[] { ConvertTime.DateTimeToAgoText(PlayerData.ApplyTime.ToLocalTime()) });
						break;
					case Friend.CATEGORY.BATTLE_PLAYER://一緒にバトルをしたプレイヤリスト
						text = Data.SystemText.Get("OtherFriend_0044", new string[] {
							ConvertTime.ToLocal(PlayerData.BattleTime, ConvertTime.FORMAT.DATE_SHORT),
							UIUtil.GetBattleTypeName(PlayerData.BattleParameter.BattleType)
						});
						break;
				}

				TimeText.text = text;
			}

			//-----------------------------------------------
			//フレンド削除確認 
			//-----------------------------------------------
			protected void FriendRemoveButtonCallBack()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				// The removal request lives in _FriendRemoveTask, which is handed to PlayerDialog
				// together with the player and the text keys for the dialog.
				FriendClass.PlayerDialog(PlayerData,
					null,
					_FriendRemoveTask,
					"OtherFriend_0035",
					"Common_0005",
					"OtherFriend_0012",
					"OtherFriend_0015"
				);
			}

			protected void _FriendRemoveTask()
			{
				// The built-in result-code popups are skipped so that the error callback given to
				// Connect decides what the user sees. The coroutine runs on this row, so it is
				// tied to this component's lifetime.
				var setParamTask = new FriendRejectTask();
				setParamTask.SetParameter(PlayerData.ViewerId);
				setParamTask.SkipAllCuteResultCodeCheckErrorPopup();

				StartCoroutine(
					Toolbox.NetworkManager.Connect(
						setParamTask,
						FriendRemoveSuccess,
						null,
						ErrorCodeDialogFriendRemove
					)
				);
			}

			/// <summary>
			/// Also called by ErrorCodeDialogFriendRemove when the server reports the two players
			/// are not friends, so both paths end with the same local cleanup. The player is
			/// removed from the cached friend list and from the view's list by viewer id.
			/// </summary>
			public void FriendRemoveSuccess(NetworkTask.ResultCode in_ResultCode)
			{
				//ダイアログ表示 
				var dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_001_Title"));
				dialog.SetText(Data.SystemText.Get("OtherFriend_0048"), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

				//データベースの更新
				Data.FriendInfo.data.friendList.RemoveAll(x => x.viewerId == PlayerData.ViewerId);
				FriendClass.PlayerList.RemoveAll(x => x.ViewerId == PlayerData.ViewerId);

				FriendClass.SetGetServerData(Friend.CATEGORY.BATTLE_PLAYER);
				FriendClass.CategoryMenuUpdate();
			}


			//-----------------------------------------------
			//フレンド申請 
			//-----------------------------------------------
			protected void FriendApplyButtonCallBack()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				FriendClass.PlayerDialog(PlayerData,
					null,
					_FriendApplyTask,
					"OtherFriend_0031",
					"Common_0005",
					"OtherFriend_0032",
					"OtherFriend_0019"
				);
			}

			protected void _FriendApplyTask()
			{
				var setParamTask = new FriendApplySendTask();
				setParamTask.SetParameter(PlayerData.ViewerId);
				setParamTask.SkipAllCuteResultCodeCheckErrorPopup();

				StartCoroutine(
					Toolbox.NetworkManager.Connect(
						setParamTask,
						FriendApplySuccess,
						null,
						ErrorCodeApply
					)
				);
			}

			/// <summary>
			/// Marks the matching list entry as applied so that the played-together row shows the
			/// sent-request marker. It then re-fetches the played-together list on FriendClass's
			/// coroutine, with SetBattlePlayerList taking the result.
			/// </summary>
			public void FriendApplySuccess(NetworkTask.ResultCode in_ResultCode)
			{
				//ダイアログ表示 
				var dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_012_Title"));
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				dialog.SetText(Data.SystemText.Get("OtherFriend_0049"), false);

				//データベースの更新
				Friend.PlayerData friend = FriendClass.PlayerList.Find(x => x.ViewerId == PlayerData.ViewerId);

				// Drops any entry for this viewer id from the cached sent-request list before both
				// categories are flagged through SetGetServerData.
				Data.SendFriendApplyInfo.data.applyList.RemoveAll(x => x.viewerId == PlayerData.ViewerId);
				friend.isFriendApply = true;

				FriendClass.SetGetServerData(Friend.CATEGORY.APPLY_OUT);
				FriendClass.SetGetServerData(Friend.CATEGORY.BATTLE_PLAYER);

				var task = new PlayedTogetherInfoTask();
				task.SetParameter();

				FriendClass.StartCoroutine(
					Toolbox.NetworkManager.Connect(
						task,
						FriendClass.SetBattlePlayerList
					)
				);
			}


			//-----------------------------------------------
			//フレンド申請の取消 
			//-----------------------------------------------
			protected void FriendApplyRemoveButtonCallBack()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				FriendClass.PlayerDialog(PlayerData,
					null,
					_FriendApplyRemoveTask,
					"OtherFriend_0031",
					"Common_0005",
					"Dia_Friend_007_Button",
					"OtherFriend_0016"
				);
			}

			protected void _FriendApplyRemoveTask()
			{
				var setParamTask = new FriendApplyCancelTask();
				// Cancelling is keyed by ApplyId, not by ViewerId as removal and sending are.
				setParamTask.SetParameter(PlayerData.ApplyId);
				setParamTask.SkipAllCuteResultCodeCheckErrorPopup();

				StartCoroutine(
					Toolbox.NetworkManager.Connect(
						setParamTask,
						FriendApplyRemoveSuccess,
						null,
						ErrorCodeDialogApplyRemove
					)
				);
			}

			//フレンド申請キャンセル実行 
			public void FriendApplyRemoveSuccess(NetworkTask.ResultCode in_ResultCode)
			{
				//ダイアログ表示 
				var dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_008_Title"));
				dialog.SetText(Data.SystemText.Get("OtherFriend_0050"), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

				//データベースの更新
				FriendClass.PlayerList.RemoveAll(x => x.ApplyId == PlayerData.ApplyId);
				Data.SendFriendApplyInfo.data.applyList.RemoveAll(x => (long)x.id == PlayerData.ApplyId);

				FriendClass.CategoryMenuUpdate();
				FriendClass.SetGetServerData(Friend.CATEGORY.BATTLE_PLAYER);
			}


			//-----------------------------------------------
			//フレンド申請許可
			//-----------------------------------------------
			protected void FriendAddButtonCallBack()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				// Checked against the cached friend list before any request is sent. With
				// FriendMax 20 and 20 cached friends a limit dialog appears and nothing is sent.
				// With 19 friends the confirmation opens.
				if (FriendClass.FriendMax <= Data.FriendInfo.data.friendList.Count)
				{
					var dialog = UIManager.GetInstance().CreateDialogClose(false);
					dialog.SetTitleLabel(Data.SystemText.Get("OtherFriend_0005"));
					dialog.SetText(Data.SystemText.Get("OtherFriend_0063"), false);
					dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

					return;
				}

				FriendClass.PlayerDialog(PlayerData,
					null,
					_FriendAddTask,
					"OtherFriend_0005",
					"Common_0005",
					"OtherFriend_0014",
					"OtherFriend_0062"
				);
			}

			protected void _FriendAddTask()
			{
				var task = new FriendApplyApproveTask();
				task.SetParameter(PlayerData.ApplyId);
				task.SkipAllCuteResultCodeCheckErrorPopup();

				// The success lambda ignores the result code and reads RewardList from the
				// finished task.
				StartCoroutine(Toolbox.NetworkManager.Connect(task,
				code =>
				{
					FriendAddOk(task.RewardList);
				},
				null,
				ErrorCodeDialogAddOk));
			}

			//フレンド申請許可実行
			public void FriendAddOk(List<ReceivedReward> rewardList)
			{
				//ダイアログ表示 
				var dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_002_Title"));
				dialog.SetText(Data.SystemText.Get("OtherFriend_0051"), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

				if (rewardList != null)
				{
					dialog.OnClose = () =>
					{
						CreateRewardDialog(rewardList);
					};

				}

				//データベースの更新
				FriendClass.PlayerList.RemoveAll(x => x.ApplyId == PlayerData.ApplyId);
				Data.ReceiveFriendApplyInfo.data.applyList.RemoveAll(x => (long)x.id == PlayerData.ApplyId);
				FriendClass.SetGetServerData(Friend.CATEGORY.FRIEND);

				// When the played-together list is on screen it is fetched again right away.
				// Otherwise it is only flagged through SetGetServerData. The error handlers below
				// use the same pattern.
				if (FriendClass.ChoiceCategory == Friend.CATEGORY.BATTLE_PLAYER)
				{
					var task = new PlayedTogetherInfoTask();
					task.SetParameter();

					FriendClass.StartCoroutine(
						Toolbox.NetworkManager.Connect(
							task,
							FriendClass.SetBattlePlayerList
						)
					);
				}
				else
				{
					FriendClass.SetGetServerData(Friend.CATEGORY.BATTLE_PLAYER);
				}

				FriendClass.CategoryMenuUpdate();

				//フレンド申請数
				DecrementReceiveFriendApplyCount();
			}

			//-----------------------------------------------
			//報酬ダイアログの処理
			//-----------------------------------------------
			private void CreateRewardDialog(List<ReceivedReward> rewardList)
			{
				// Beginner-mission players get their own title. Every other MissionType value uses
				// the general one.
				string title = string.Empty;
				switch (PlayerData.MissionType)
				{
					case (int)MissionType.BeginnerMission:
						title = Data.SystemText.Get("Mission_0072");
						break;
					default:
						title = Data.SystemText.Get("Story_0029");
						break;
				}

				var dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(title);
				dialog.SetSize(DialogBase.Size.M);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

				// The reward layout is a fresh copy of the prefab, attached as the dialog's
				// content. EndCreate runs once after all rewards are added, and still runs when
				// the list is empty.
				GameObject dialogContent = GameObject.Instantiate(UIManager.GetInstance().GetRewardDialogPrefab().gameObject) as GameObject;
				dialog.SetObj(dialogContent);

				RewardBase rewardContent = dialogContent.GetComponent<RewardBase>();

				foreach (var reward in rewardList)
				{
					rewardContent.AddReward(reward);
				}

				rewardContent.EndCreate();
			}

			//-----------------------------------------------
			//フレンド申請数の減算
			//-----------------------------------------------
			private void DecrementReceiveFriendApplyCount()
			{
				// Lowers the cached count by one and then redraws the footer badge from it. Both
				// accepting and rejecting call this.
				Data.MyPage.data.ReceiveFriendApplyCount--;
				UIManager.GetInstance()._Footer.UpdateOtherBadgeIcon();
			}

			//-----------------------------------------------
			//フレンド申請拒否
			//-----------------------------------------------
			protected void FriendAddCancelButtonCallBack()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				FriendClass.PlayerDialog(PlayerData,
					null,
					_FriendAddCancelTask,
					"OtherFriend_0005",
					"Common_0005",
					"Dia_Friend_003_Button",
					"OtherFriend_0064"
				);
			}

			protected void _FriendAddCancelTask()
			{
				// Rejecting is keyed by ApplyId, like accepting.
				var setParamTask = new FriendApplyRejectTask();
				setParamTask.SetParameter(PlayerData.ApplyId);
				setParamTask.SkipAllCuteResultCodeCheckErrorPopup();

				StartCoroutine(
					Toolbox.NetworkManager.Connect(
						setParamTask,
						FriendAddCancelSuccess,
						null,
						ErrorCodeDialogAddCancel
					)
				);
			}

			//フレンド申請キャンセル実行 
			public void FriendAddCancelSuccess(NetworkTask.ResultCode in_ResultCode)
			{
				//ダイアログ表示 
				var dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_004_Title"));
				dialog.SetText(Data.SystemText.Get("OtherFriend_0052"), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

				//データベースの更新
				FriendClass.PlayerList.RemoveAll(x => x.ApplyId == PlayerData.ApplyId);
				Data.ReceiveFriendApplyInfo.data.applyList.RemoveAll(x => (long)x.id == PlayerData.ApplyId);
				FriendClass.SetGetServerData(Friend.CATEGORY.BATTLE_PLAYER);

				if (FriendClass.ChoiceCategory == Friend.CATEGORY.BATTLE_PLAYER)
				{
					var task = new PlayedTogetherInfoTask();
					task.SetParameter();

					FriendClass.StartCoroutine(
						Toolbox.NetworkManager.Connect(
							task,
							FriendClass.SetBattlePlayerList
						)
					);
				}

				FriendClass.CategoryMenuUpdate();

				//フレンド申請数
				DecrementReceiveFriendApplyCount();
			}

			//-----------------------------------------------
			//サーバーエラー処理
			//-----------------------------------------------
			public void ErrorCodeDialogFriendRemove(int in_ErrorNo)
			{
				// A not-friends error means the friendship is already gone, so it is handled as a
				// successful removal.
				switch (in_ErrorNo)
				{
					case (int)ErrorCode.CODE_1557_FRIEND_NOT_FRIEND: //フレンド関係違反
						FriendRemoveSuccess(NetworkTask.ResultCode.Success);
						break;
					default:
						Wizard.ErrorDialog.Dialog.Create(in_ErrorNo);
						break;
				}
			}

			/// <summary>
			/// Every error shows the error dialog. The played-together list is then refreshed,
			/// because the row's shown state may no longer match the server.
			/// </summary>
			public void ErrorCodeApply(int in_ErrorNo)
			{
				Wizard.ErrorDialog.Dialog.Create(in_ErrorNo);

				if (FriendClass.ChoiceCategory == Friend.CATEGORY.BATTLE_PLAYER)
				{
					var task = new PlayedTogetherInfoTask();
					task.SetParameter();

					FriendClass.StartCoroutine(
						Toolbox.NetworkManager.Connect(
							task,
							FriendClass.SetBattlePlayerList
						)
					);
				}
				else
				{
					FriendClass.SetGetServerData(Friend.CATEGORY.BATTLE_PLAYER);
				}
			}

			public void ErrorCodeDialogAddOk(int in_ErrorNo)
			{
				switch (in_ErrorNo)
				{
					// If the request is missing, the friend category is flagged, and the received
					// requests are fetched again before the error is shown in AddOkErrorExec.
					// Whatever the code, the played-together refresh below still runs.
					case (int)ErrorCode.CODE_1559_FRIEND_APPLY_NOT_FOUND: //申請情報が見つからない
						FriendClass.SetGetServerData(Friend.CATEGORY.FRIEND);
						ReceiveFriendApplyInfoTask task = new ReceiveFriendApplyInfoTask();
						task.SetParameter();

						StartCoroutine(Toolbox.NetworkManager.Connect(task,
							AddOkErrorExec
						));
						break;
					default:
						Wizard.ErrorDialog.Dialog.Create(in_ErrorNo);
						break;
				}
				if (FriendClass.ChoiceCategory == Friend.CATEGORY.BATTLE_PLAYER)
				{
					var task = new PlayedTogetherInfoTask();
					task.SetParameter();

					FriendClass.StartCoroutine(
						Toolbox.NetworkManager.Connect(
							task,
							FriendClass.SetBattlePlayerList
						)
					);
				}
				else
				{
					FriendClass.SetGetServerData(Friend.CATEGORY.BATTLE_PLAYER);
				}
			}

			/// <summary>
			/// Rebuilds the received-request list from the fresh data first, so the error dialog
			/// appears over a list that already matches the server.
			/// </summary>
			public void AddOkErrorExec(NetworkTask.ResultCode in_ResultCode)
			{
				FriendClass.SetApplyRecivedPlayerList();
				Wizard.ErrorDialog.Dialog.Create((int)ErrorCode.CODE_1559_FRIEND_APPLY_NOT_FOUND);

			}

			public void ErrorCodeDialogAddCancel(int in_ErrorNo)
			{
				switch (in_ErrorNo)
				{
					// A request that is already missing is treated as rejected.
					case (int)ErrorCode.CODE_1559_FRIEND_APPLY_NOT_FOUND: //申請情報が見つからない
						FriendAddCancelSuccess(NetworkTask.ResultCode.Success);
						break;
					default:
						Wizard.ErrorDialog.Dialog.Create(in_ErrorNo);
						break;
				}
				if (FriendClass.ChoiceCategory == Friend.CATEGORY.BATTLE_PLAYER)
				{
					var task = new PlayedTogetherInfoTask();
					task.SetParameter();

					FriendClass.StartCoroutine(
						Toolbox.NetworkManager.Connect(
							task,
							FriendClass.SetBattlePlayerList
						)
					);
				}
				else
				{
					FriendClass.SetGetServerData(Friend.CATEGORY.BATTLE_PLAYER);
				}
			}

			public void ErrorCodeDialogApplyRemove(int in_ErrorNo)
			{
				switch (in_ErrorNo)
				{
					// If the request is missing, the friend list is fetched again to find out
					// whether the other player accepted it in the meantime.
					case (int)ErrorCode.CODE_1559_FRIEND_APPLY_NOT_FOUND: //申請情報が見つからない
						FriendInfoTask task = new FriendInfoTask();
						task.SetParameter();

						StartCoroutine(Toolbox.NetworkManager.Connect(task,
							ApplyRemoveErrorExec
						));
						break;
					default:
						Wizard.ErrorDialog.Dialog.Create(in_ErrorNo);
						break;
				}
			}

			public void ApplyRemoveErrorExec(NetworkTask.ResultCode in_ResultCode)
			{
				// If the viewer id is now in the refreshed friend list, the request was accepted.
				// A dialog says so, and the request is removed from both lists by ApplyId. If it
				// is not there, the request is treated as cancelled.
				UserFriend friend = Data.FriendInfo.data.friendList.Find(x => x.viewerId == PlayerData.ViewerId);
				if (friend != null)
				{
					//ダイアログ表示 
					var dialog = UIManager.GetInstance().CreateDialogClose(false);
					dialog.SetTitleLabel(Data.SystemText.Get("Dia_Friend_013_Title"));
					dialog.SetText(Data.SystemText.Get("OtherFriend_0056"), false);
					dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

					FriendClass.PlayerList.RemoveAll(x => x.ApplyId == PlayerData.ApplyId);
					Data.SendFriendApplyInfo.data.applyList.RemoveAll(x => (long)x.id == PlayerData.ApplyId);

					FriendClass.CategoryMenuUpdate();
				}
				else
				{
					FriendApplyRemoveSuccess(NetworkTask.ResultCode.Success);
				}
			}

			//-----------------------------------------------
			//メール送信画面起動コールバック 
			//-----------------------------------------------
			protected void MailCallBack()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				// Subtracts this row's unread count from the global mail count. With 12 unread in
				// total and 3 from this friend, the badge drops to 9. PlayerData.MailCount itself
				// is left unchanged here.
				if (friendInstance != null)
				{
					friendInstance.ShowFriendMailView(PlayerData);
					Data.MyPage.data.ReceiveFriendMailCount -= PlayerData.MailCount;
					UIManager.GetInstance()._Footer.UpdateOtherBadgeIcon();
				}
			}

			//-----------------------------------------------
			//ViewのクラスInstance設定
			//-----------------------------------------------
			public void SetFriendView(Friend instance)
			{
				// Must be called for the mail button to do anything, because MailCallBack checks
				// this reference.
				friendInstance = instance;
			}

			protected void InviteButtonCallBack()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				// Sends the invite through the owning view, and the row's buttons stay as they
				// are.
				FriendClass.InviteFriendMatchRoom(PlayerData);
			}

			protected void AcceptButtonCallBack()
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

				// Once the view reports back, the row clears its own invite flag and the view's
				// record of it. It then redraws the pair so that the Invite button can show again.
				FriendClass.AcceptFriendMatchRoom(PlayerData, (isInvite, room) =>
				{
					PlayerData.isInvite = false;
					FriendClass.RemoveFriendInvite(PlayerData.ViewerId);

					RefreshInviteAcceptUI();
				});
			}

			/// <summary>
			/// Uses the viewer id and name stored when the row was laid out, not the current
			/// PlayerData.
			/// </summary>
			private void ClickReportBtn(GameObject go)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				UIManager.GetInstance().CreateReportDialog(report_id, NtReport, ReportButton.gameObject, report_name);
			}

		}
	}
}
