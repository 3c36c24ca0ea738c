using BrivoRix;
using UnityEngine;
using Wizard;

/// <summary>
/// The appeal form of a player whose address is taken for one abroad: a mail address, the
/// network used and a message, sent to the data reports.
/// </summary>
public class NtOverseasIpBlockAppealUI : MonoBehaviour
{
	[SerializeField]
	private UIInput _emailInput;
	[SerializeField]
	private UIInput _networkInput;
	[SerializeField]
	private UIInput _messageInput;

	/// <summary>
	/// Sends the appeal once the address and the message are filled in; once sent, the popup
	/// that it was sent takes the form's place.
	/// </summary>
	public void OnClickAppealBtn()
	{
		if (string.IsNullOrEmpty(_emailInput.value) || string.IsNullOrEmpty(_messageInput.value))
		{
			return;
		}
		NtDRPF.OverseasIP(_emailInput.value, _networkInput.value, _messageInput.value);
		DialogBase dialog = GetComponentInParent<DialogBase>();
		if (dialog != null)
		{
			dialog.onCloseWithoutSelect = null;
			dialog.Close();
		}
		NetworkUI.GetInstance().OpenOverseasIpBlockAppealFinishedPopUp();
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("NtOverseasIpBlockAppealUI");
		NtOverseasIpBlockAppealUI ui = root.AddComponent<NtOverseasIpBlockAppealUI>();
		PrefabBuilder.Set(ui, "_emailInput", PrefabBuilder.Child<UIInput>(root, "Email"));
		PrefabBuilder.Set(ui, "_networkInput", PrefabBuilder.Child<UIInput>(root, "Network"));
		PrefabBuilder.Set(ui, "_messageInput", PrefabBuilder.Child<UIInput>(root, "Message"));
		return root;
	}
}
