/*
 * Builds one dialog for both creating a guild and editing an existing guild's settings. Both modes
 * share the name, activity and join-condition controls, filled either from defaults or from a
 * guild's details. A static factory loads the prefab, wraps it in a medium dialog and then calls
 * an Init method, which sets the title, the blue button's handler and the starting values. Start
 * runs later, so it copies those values into labels and wires the controls. The selectors open a
 * drum-roll picker while this dialog is hidden, and the blue button sends a create or update task
 * after a word check. In settings mode, a breakup button asks for confirmation and then sends a
 * breakup task.
 */
using Cute;
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network.Data;
using Wizard.Scripts.Network.Data.TaskData.Guild;

namespace Wizard
{
	public class GuildSettingDialog : MonoBehaviour
	{
		/// <summary>
		/// A name shorter than this many characters keeps the blue button disabled; see
		/// ValidateGuildNameLength.
		/// </summary>
		private const int MIN_GUILD_NAME_LENGTH = 2;
		private const int DEPTH_BREAKUP_DIALOG = 30;

		[SerializeField]
		private UILabel _labelGuildName;
		[SerializeField]
		private UIInputWizard _inputGuildName;
		[SerializeField]
		private UILabel _labelActivity;
		[SerializeField]
		private UIButton _btnSelectActivity;
		[SerializeField]
		private UILabel _labelJoinCondition;
		[SerializeField]
		private UIButton _btnSelectJoinCondition;
		[SerializeField]
		private UILabel _labelNoticeText;
		[SerializeField]
		private GameObject _rootBreakupObj;
		[SerializeField]
		private UIButton _btnBreakup;

		/// <summary>
		/// The wrapping dialog, created in CreateDialog. Both Init methods, the validator and the
		/// picker use it, so CreateDialog must run before any of them.
		/// </summary>
		private DialogBase _dialog;

		/// <summary>
		/// Start copies these starting values into the labels. The pickers then keep _activity and
		/// _join up to date, but the name sent to the server is read from _labelGuildName.
		/// </summary>
		private string _guildName;
		private GuildDetailInfo.ActivityType _activity;
		private GuildDetailInfo.JoinConditionType _join;

		/// <summary>
		/// Set only in settings mode. It is passed directly to the breakup task's Connect as its
		/// callback.
		/// </summary>
		private Action<NetworkTask.ResultCode> _onSuccessBreakupTask;

		/// <summary>
		/// Entry point for a new guild. The callback takes no arguments and runs when the create
		/// task's Connect calls back.
		/// </summary>
		public static void Create_GuildCreate(Action OnSuccessGuildCreate)
		{
			var dialog = CreateSettingDialog();
			dialog.Init_GuildCreate(OnSuccessGuildCreate);
		}

		/// <summary>
		/// Entry point for editing. guildDetailInfo seeds the fields, the first callback receives
		/// the update task's DetailInfo, and the second is handed to the breakup task.
		/// </summary>
		public static void Create_GuildSetting(Action<GuildDetailInfo> OnSuccessUpdateSettings, Action<NetworkTask.ResultCode> OnSuccessBreakupTask, GuildDetailInfo guildDetailInfo)
		{
			var dialog = CreateSettingDialog();
			dialog.Init_GuildSetting(OnSuccessUpdateSettings, OnSuccessBreakupTask, guildDetailInfo);
		}

		/// <summary>
		/// Loads the prefab from Resources and wraps its component in the dialog before returning
		/// it, so the caller can call an Init method right away.
		/// </summary>
		private static GuildSettingDialog CreateSettingDialog()
		{
			var obj = Instantiate<GameObject>(Resources.Load("UI/layoutParts/Guild/GuildSettingDialog") as GameObject);
			var dialog = obj.GetComponent<GuildSettingDialog>();

			dialog.CreateDialog();

			return dialog;
		}

		private void CreateDialog()
		{
			_dialog = UIManager.GetInstance().CreateDialogClose(false);
			_dialog.SetSize(DialogBase.Size.M);
			_dialog.SetObj(gameObject);
		}

		private void Init_GuildCreate(Action OnSuccessGuildCreate)
		{
			_dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);

			_dialog.SetTitleLabel(Data.SystemText.Get("Guild_Find_List_0011"));
			_dialog.SetButtonText(Data.SystemText.Get("Guild_Find_List_0012"));
			_dialog.SetButtonDelegate(() => { OnClickGuildCreate(OnSuccessGuildCreate); }, null, null, null, null);

			// An empty name, activity ALL and join condition FREE are the defaults that Start
			// shows.
			_guildName = string.Empty;
			_activity = GuildDetailInfo.ActivityType.ALL;
			_join = GuildDetailInfo.JoinConditionType.FREE;

			_labelNoticeText.gameObject.SetActive(true);
			// The blue button starts disabled because the name is empty. ValidateGuildNameLength
			// enables it once the name reaches the minimum length.
			_dialog.SetButtonDisable(true, false, false, false);

			// Create mode hides the breakup section.
			_rootBreakupObj.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unlike create mode, the blue button is not disabled here, so the existing name can be
		/// saved unchanged.
		/// </summary>
		private void Init_GuildSetting(Action<GuildDetailInfo> OnSuccessUpdateSettings, Action<NetworkTask.ResultCode> OnSuccessBreakupTask, GuildDetailInfo guildDetailInfo)
		{
			_dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);

			_dialog.SetTitleLabel(Data.SystemText.Get("Guild_Profile_0004"));
			_dialog.SetButtonText(Data.SystemText.Get("Common_0003"));
			_dialog.SetButtonDelegate(() => { OnClickUpdateSettings(OnSuccessUpdateSettings); }, null, null, null, null);

			_guildName = guildDetailInfo.GuildName;
			_activity = guildDetailInfo.Activity;
			_join = guildDetailInfo.JoinCondition;

			_labelNoticeText.gameObject.SetActive(false);

			_rootBreakupObj.gameObject.SetActive(true);
			_onSuccessBreakupTask = OnSuccessBreakupTask;
		}

		/// <summary>
		/// Each listener list is cleared before one handler is added, so every control has exactly
		/// one handler.
		/// </summary>
		private void Start()
		{
			_labelGuildName.text = _guildName;
			SetActivity(_activity);
			SetJoinCondition(_join);

			_btnSelectActivity.onClick.Clear();
			_btnSelectActivity.onClick.Add(new EventDelegate(() => { OnClickSelectActivity(); }));
			_btnSelectJoinCondition.onClick.Clear();
			_btnSelectJoinCondition.onClick.Add(new EventDelegate(() => { OnClickSelectJoinCondition(); }));

			_inputGuildName.onChange.Clear();
			// The name length is rechecked on every edit and again when the input loses focus.
			_inputGuildName.onChange.Add(new EventDelegate(() => { ValidateGuildNameLength(); }));
			_inputGuildName.onDeselect.Clear();
			_inputGuildName.onDeselect.Add(new EventDelegate(() => { ValidateGuildNameLength(); }));

			_btnBreakup.onClick.Clear();
			_btnBreakup.onClick.Add(new EventDelegate(() => { OnClickBreakup(); }));
		}

		private void OnClickGuildCreate(Action onSuccessGuildCreate)
		{
			// The name is read from the label, not from _guildName. An empty name makes the click
			// do nothing.
			if (string.IsNullOrEmpty(_labelGuildName.text))
				return;

			// If ReviewNickname rejects the name, an NG-word error is shown and no network call is
			// made. The third argument is 2 here and 3 in the update path.
			if (!EnvSDK.instance.ReviewNickname(_labelGuildName.text, null, 2))
			{
				ErrorDialog.Dialog.Create(SystemErrorCode.SE_NG_WORD_INCLUDE);
				return;
			}

			var task = new GuildCreateTask();
			// Activity and join condition are sent as their enum's int values.
			task.SetParameter(_labelGuildName.text, (int)_activity, (int)_join);
			// The result code passed to this callback is not inspected here.
			StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) =>
			{
				onSuccessGuildCreate.Call();
			}));
		}

		private void OnClickUpdateSettings(Action<GuildDetailInfo> OnSuccessUpdateSettings)
		{
			if (string.IsNullOrEmpty(_labelGuildName.text))
				return;

			if (!EnvSDK.instance.ReviewNickname(_labelGuildName.text, null, 3))
			{
				ErrorDialog.Dialog.Create(SystemErrorCode.SE_NG_WORD_INCLUDE);
				return;
			}

			var task = new GuildUpdateTask();
			task.SetParameter(_labelGuildName.text, (int)_activity, (int)_join);
			StartCoroutine(Toolbox.NetworkManager.Connect(task, (code) =>
			{
				// DetailInfo is read from the task only after Connect calls back, and is then
				// given to the caller.
				OnSuccessUpdateSettings.Call(task.DetailInfo);
			}));
		}

		/// <summary>
		/// Only the first argument of SetButtonDisable changes. Example: a one-character name gives
		/// 1 &lt; 2, which disables it; a two-character name enables it.
		/// </summary>
		public void ValidateGuildNameLength()
		{
			if (_labelGuildName.text.Length < MIN_GUILD_NAME_LENGTH)
			{
				_dialog.SetButtonDisable(true, false, false, false);
			}
			else
			{
				_dialog.SetButtonDisable(false, false, false, false);
			}
		}

		private void OnClickSelectActivity()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			var textList = GuildDetailInfo.GetActivityTextList();
			// The enum value is mapped to a zero-based picker row by subtracting one, and the
			// chosen row is mapped back by adding one. For example, value 3 shows row 2, and
			// picking row 2 sets value 3.
			var currentIndex = ((int)_activity) - 1;

			CreateDrumrollDialog(Data.SystemText.Get("Guild_Find_List_0002"), textList, currentIndex, (i) =>
			{
				SetActivity((GuildDetailInfo.ActivityType)(i + 1));
			});
		}

		private void OnClickSelectJoinCondition()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			var textList = GuildDetailInfo.GetJoinConditionTextList();
			// Uses the same minus-one and plus-one mapping as the activity picker.
			var currentIndex = ((int)_join) - 1;

			CreateDrumrollDialog(Data.SystemText.Get("Guild_Find_List_0003"), textList, currentIndex, (i) =>
			{
				SetJoinCondition((GuildDetailInfo.JoinConditionType)(i + 1));
			});
		}

		/// <summary>
		/// Hides this dialog while the picker is open. The picker's change callback only records
		/// the row in the captured local. onUpdateIndex runs on the decision button, and only if
		/// the row differs from the starting one. Both the decision path and the
		/// close-without-select path reopen this dialog and call InactiveBackView.
		/// </summary>
		private void CreateDrumrollDialog(string titleLabel, List<string> textList, int currentIndex, Action<int> onUpdateIndex)
		{
			_dialog.SetDisp(false);

			int index = currentIndex;
			DialogBase dia = DrumrollDialog.Create(textList, currentIndex, (i) =>
			{
				index = i;
			});

			dia.SetTitleLabel(titleLabel);
			dia.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
			dia.onPushButton1 = () =>
			{
				if (index != currentIndex)
				{
					onUpdateIndex.Call(index);
				}

				_dialog.ReOpen();
				dia.InactiveBackView();
			};
			dia.onCloseWithoutSelect = () =>
			{
				_dialog.ReOpen();
				dia.InactiveBackView();
			};
		}

		/// <summary>
		/// Keeps the field and its label in step. Start calls this for the initial value and the
		/// picker calls it for a new choice.
		/// </summary>
		private void SetActivity(GuildDetailInfo.ActivityType type)
		{
			_activity = type;
			_labelActivity.text = GuildDetailInfo.GetActivityText(type);
		}

		private void SetJoinCondition(GuildDetailInfo.JoinConditionType type)
		{
			_join = type;
			_labelJoinCondition.text = GuildDetailInfo.GetJoinConditionText(type);
		}

		private void OnClickBreakup()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			CreateBreakupDialog();
		}

		/// <summary>
		/// On the red button, the breakup task's coroutine is started and this settings dialog's
		/// Close is called at once, without waiting for the task to finish.
		/// </summary>
		private void CreateBreakupDialog()
		{
			var dia = UIManager.GetInstance().CreateDialogClose(false);
			dia.SetTitleLabel(Data.SystemText.Get("Common_0021"));
			dia.SetText(Data.SystemText.Get("Guild_Member_0019"), false);
			dia.SetSize(DialogBase.Size.S);
			dia.SetPanelDepth(DEPTH_BREAKUP_DIALOG);
			dia.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dia.SetButtonText(Data.SystemText.Get("Guild_Member_0020"));
			dia.onPushButton1 = () =>
			{
				var task = new GuildBreakupTask();
				StartCoroutine(Toolbox.NetworkManager.Connect(task, _onSuccessBreakupTask));
				_dialog.Close();
			};
		}
	}
}
