using UnityEngine;
using Wizard;

/// <summary>
/// The cache repair panel of the title menu, in its dialog: clearing runs the title's cache
/// clear; the other button closes the dialog.
/// </summary>
public class NtClearCache : MonoBehaviour
{
	[SerializeField]
	private UIButton _clearButton;
	[SerializeField]
	private UIButton _cancelButton;

	private DialogBase _dialog;

	public void Init(DialogBase dialog)
	{
		_dialog = dialog;
		_clearButton.onClick.Clear();
		EventDelegate.Add(_clearButton.onClick, OnClickClear);
		_cancelButton.onClick.Clear();
		EventDelegate.Add(_cancelButton.onClick, OnClickCancel);
	}

	private void OnClickClear()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		_dialog.Close();
		TitleUI title = UIManager.GetInstance().GetUiBaseOfCurrentScene() as TitleUI;
		if (title != null)
		{
			title.ClearCache();
		}
	}

	private void OnClickCancel()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
		_dialog.Close();
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("NtClearCache");
		NtClearCache panel = root.AddComponent<NtClearCache>();
		PrefabBuilder.Set(panel, "_clearButton", PrefabBuilder.Button(root, "ClearButton"));
		PrefabBuilder.Set(panel, "_cancelButton", PrefabBuilder.Button(root, "CancelButton"));
		return root;
	}
}
