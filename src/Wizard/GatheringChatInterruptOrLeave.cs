/*
 * Provides the post-battle button that lets the gathering owner interrupt the gathering and any
 * other participant leave it. Init picks the label, sprites and click handler from the role.
 * Either click pauses chat polling and asks for confirmation. Confirming sends the matching
 * request and, on success, stops polling and shows a message whose close returns to My Page.
 * Cancelling or dismissing resumes polling.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
	//ギャザリングの中断、退出UI
	public class GatheringChatInterruptOrLeave : MonoBehaviour, IChatActionUI
	{
		[SerializeField]
		private UIButton _button;

		[SerializeField]
		private UILabel _label;

		private bool _isOwner;

		private ChatConnectController _chatConnectController = null;

		private const string BUTTON_SPRITE_NAME_DEFAULT_OFF = "btn_common_01_s_off";
		private const string BUTTON_SPRITE_NAME_DEFAULT_ON = "btn_common_01_s_on";
		private const string BUTTON_SPRITE_NAME_RED_OFF = "btn_common_04_s_off";
		private const string BUTTON_SPRITE_NAME_RED_ON = "btn_common_04_s_on";

		public void Init(IChatSettings chatSettings, ChatConnectController chatConnectController, ChatLogUI chatLogUI, System.Action actionAddNewChatLogAfterSendChat)
		{
			_chatConnectController = chatConnectController;

			GatheringChatSettings gatheringChatSettings = chatSettings as GatheringChatSettings;

			// The role is read once here; swapping between interrupt and leave needs another Init.
			_isOwner = gatheringChatSettings.GatheringInfo.Role == GatheringRule.eRole.OWNER;
			// Cleared before the role-specific handler is added, so only one of interrupt or leave
			// is bound.
			_button.onClick.Clear();
			if (_isOwner)
			{
				// 主催者は中断
				_label.text = Data.SystemText.Get("Gathering_Chat_0011");
				_button.onClick.Add(new EventDelegate(OnClickInterrupt));
				_button.normalSprite = BUTTON_SPRITE_NAME_RED_OFF;
				_button.pressedSprite = BUTTON_SPRITE_NAME_RED_ON;
			}
			else
			{
				// 一般参加者は退出
				_label.text = Data.SystemText.Get("Gathering_Chat_0015");
				_button.onClick.Add(new EventDelegate(OnClickLeave));
				_button.normalSprite = BUTTON_SPRITE_NAME_DEFAULT_OFF;
				_button.pressedSprite = BUTTON_SPRITE_NAME_DEFAULT_ON;
			}
		}

		private void OnClickInterrupt()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

			// Paused while the confirmation is open. Polling stops only after a successful
			// request, and resumes on cancel or dismissal.
			PauseChatPolling();

			SystemText systemText = Data.SystemText;

			var dialog = UIManager.GetInstance().CreateDialogClose(useCloseButton: false);
			dialog.SetTitleLabel(systemText.Get("Gathering_Chat_0012"));
			dialog.SetText(systemText.Get("Gathering_Chat_0013"), false);
			dialog.SetButtonText(systemText.Get("Gathering_Chat_0014"), systemText.Get("Common_0005"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dialog.SetSize(DialogBase.Size.S);
			dialog.onPushButton1 = () =>
			{
				GatheringInterruptTask task = new GatheringInterruptTask();
				_chatConnectController.StartConnectCommon(task, (NetworkTask.ResultCode result) =>
				{
					// チャット監視停止
					StopChatPolling();
					ChangeViewWithDialog(systemText.Get("Gathering_Chat_0019"));
				});
			};
			// Cancel and closing without a choice both resume polling, restoring the state from
			// before the click.
			dialog.onPushButton2 = () => { ResumeChatPolling(); };
			dialog.onCloseWithoutSelect = () => { ResumeChatPolling(); };
		}

		private void OnClickLeave()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

			PauseChatPolling();

			SystemText systemText = Data.SystemText;

			var dialog = UIManager.GetInstance().CreateDialogClose(useCloseButton: false);
			dialog.SetTitleLabel(systemText.Get("Gathering_Chat_0016"));
			dialog.SetText(systemText.Get("Gathering_Chat_0017"), false);
			dialog.SetButtonText(systemText.Get("Gathering_Chat_0018"), systemText.Get("Common_0005"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetSize(DialogBase.Size.S);
			dialog.onPushButton1 = () =>
			{
				GatheringLeaveTask task = new GatheringLeaveTask();
				_chatConnectController.StartConnectCommon(task, (NetworkTask.ResultCode result) =>
				{
					// チャット監視停止
					StopChatPolling();
					ChangeViewWithDialog(systemText.Get("Gathering_Chat_0020"));
				});
			};
			dialog.onPushButton2 = () => { ResumeChatPolling(); };
			dialog.onCloseWithoutSelect = () => { ResumeChatPolling(); };
		}

		private void ChangeViewWithDialog(string text)
		{
			// The return to My Page is tied to this message closing, so the screen changes only
			// after the player dismisses it.
			DialogBase confirm = UIManager.GetInstance().CreateConfirmationDialog(text, "", null, "");
			confirm.OnCloseStart = Gathering.BackToMyPageForDrop;
		}

		private void PauseChatPolling()
		{
			_chatConnectController.PausePolling();
		}

		private void ResumeChatPolling()
		{
			_chatConnectController.ResumePolling();
		}

		private void StopChatPolling()
		{
			_chatConnectController.StopPolling();
		}
	}
}
