using LitJson;

namespace Wizard
{
	/// <summary>
	/// What the server said of the move of the player's data to this service: whether it was
	/// moved (isTranslate), and the message that asks the player to bind the account again.
	/// </summary>
	public class NtDataTranslateManager
	{
		private static NtDataTranslateManager _instance;

		public bool isTranslate { get; private set; }

		/// <summary>The server's text of the binding request; empty when it sent none.</summary>
		public string rebindMessage { get; private set; }

		public static NtDataTranslateManager GetInstance()
		{
			if (_instance == null)
			{
				_instance = new NtDataTranslateManager();
			}
			return _instance;
		}

		private NtDataTranslateManager()
		{
			rebindMessage = string.Empty;
		}

		/// <summary>Reads is_translate and message of the answer; missing ones read as not moved.</summary>
		public void SetData(JsonData data)
		{
			JsonData value;
			isTranslate = data.TryGetValue("is_translate", out value) && value != null && value.ToBoolean();
			rebindMessage = data.TryGetValue("message", out value) && value != null ? value.ToString() : string.Empty;
		}

		/// <summary>
		/// Tells the player the data was moved and the account must be bound again: the server's
		/// message in a dialog with one OK button, under the banner's title.
		/// </summary>
		public DialogBase ShowRebind()
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(Data.SystemText.Get("Account_0111"));
			dialog.SetText(rebindMessage, false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			return dialog;
		}
	}
}
