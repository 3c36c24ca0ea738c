/*
 * Shows the information tab of a joined gathering. Show hides the content and requests the
 * viewer's own gathering info; the response goes to the parent for a status check, is stored, and
 * fills the rule view, board text and owner-only buttons. The edit, copy and setting handlers all
 * read the stored task, so they depend on a response having arrived first. Saving an edited board
 * sends an update request and then reopens the current category through the parent.
 */
using Cute;
using static Cute.Toolbox;

using UnityEngine;

namespace Wizard
{
	public class GatheringJoiningInfo : MonoBehaviour
	{
		[SerializeField] private GatheringRuleView _ruleView;

		[SerializeField] private GatheringRuleView _eliminationRuleView;

		[SerializeField] private GameObject _root;

		[SerializeField] private UILabel _boardText;

		[SerializeField] private UIButton _editBoardButton;

		[SerializeField] private GameObject _editBoardInputDialogPrefab;

		[SerializeField] private UIButton _idCopyButton;

		[SerializeField] private UIButton _settingButton;

		[SerializeField] private GameObject _gatheringSettingDialogPrefab;

		/// <summary>
		/// Latest self-info response; read by the three button handlers, so it is null until
		/// OnReceiveInfo has run.
		/// </summary>
		private GatheringGetSelfInfoTask _infoTask;

		private GatheringJoining _parent;

		private void Start()
		{
			this._editBoardButton.onClick.Add(new EventDelegate(() =>
			{
				OnClickEditBoardButton();
			}));

			this._idCopyButton.onClick.Add(new EventDelegate(() =>
			{
				OnClickIdCopyButton();
			}));

			this._settingButton.onClick.Add(new EventDelegate(() =>
			{
				OnClickSettingButton();
			}));
		}

		public void Show(GatheringJoining parent)
		{
			this._parent = parent;

			// Kept hidden until OnReceiveInfo has filled in the rule view and board text.
			_root.SetActive(false);
			var getSelfInfoTask = new GatheringGetSelfInfoTask(isActiveStateOnly: true);
			UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(getSelfInfoTask, (code) =>
			{
				OnReceiveInfo(getSelfInfoTask);
			}));
		}

		private void OnReceiveInfo(GatheringGetSelfInfoTask task)
		{
			_parent.CheckChangeStatus(task.Info);

			_infoTask = task;

			// Tournament gatherings use the elimination rule view; the other view is hidden so
			// exactly one of the two is shown.
			var isTournament = _infoTask.Info.Rule.IsTournament;

			_ruleView.gameObject.SetActive(!isTournament);
			_eliminationRuleView.gameObject.SetActive(isTournament);

			if (isTournament)
			{
				_eliminationRuleView.SetGatheringInfo(task.Info);
			}
			else
			{
				_ruleView.SetGatheringInfo(task.Info);
			}

			_root.SetActive(true);
			_boardText.text = task.Info.Description;
			// Only the owner gets the buttons for editing the board text and opening the settings
			// dialog.
			var isOwner = task.Info.Role == GatheringRule.eRole.OWNER;
			_editBoardButton.gameObject.SetActive(isOwner);
			_settingButton.gameObject.SetActive(isOwner);
		}

		private void OnClickEditBoardButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			var input = Instantiate(_editBoardInputDialogPrefab).GetComponent<GuildInputDescriptionDialog>();

			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetTitleLabel(Data.SystemText.Get("Guild_Profile_0007"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
			dialog.SetObj(input.gameObject);

			// The dialog opens prefilled with the current board text.
			input.InputValue = _infoTask.Info.Description;

			dialog.onPushButton1 = () =>
			{
				// The entered text must pass the SDK word review before it is sent; when it fails,
				// an error dialog appears and no update request is made.
				if (!EnvSDK.instance.ReviewWords("0", "0", 17, input.InputValue, null))
				{
					ErrorDialog.Dialog.Create(207);
					return;
				}

				UpdateBoardText(input.InputValue);
			};
		}

		private void UpdateBoardText(string text)
		{
			var task = new GatheringUpdateDescriptionTask();
			task.SetParameter(text);

			StartCoroutine(Toolbox.NetworkManager.Connect(task, errorCode =>
			{
				var dialog = UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_Profile_0010"), "");
				// Both confirming and closing the dialog reopen the current category, so the tab
				// is reloaded either way.
				dialog.onPushButton1 = () => { _parent.ReOpenCurrentCategory(); };
				dialog.onCloseWithoutSelect = () => { _parent.ReOpenCurrentCategory(); };
			}));
		}

		private void OnClickIdCopyButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// Copies the gathering's Id to the clipboard and confirms with a dialog.
			NativePluginWrapper.SetStringToClipboard(_infoTask.Info.Id);
			UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Gathering_Information_0011"), "");
		}

		private void OnClickSettingButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			GatheringSettingDialog.Create(_gatheringSettingDialogPrefab, _infoTask.Info);
		}
	}
}
