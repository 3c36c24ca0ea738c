using UnityEngine;
using Wizard;
using Zenvalor;

/// <summary>
/// The popup that asks whether to leave the login queue: leaving ends the wait; closing it
/// goes back to waiting.
/// </summary>
public class NtLoginQueueCancelUI : MonoBehaviour
{
	[SerializeField]
	private UIButton _leaveButton;

	private bool _isLeft;

	private void Awake()
	{
		EventDelegate.Add(_leaveButton.onClick, OnClickedLeaveBtn);
	}

	private void OnClickedLeaveBtn()
	{
		LoginQueueManager queue = LoginQueueManager.Current;
		_isLeft = true;
		if (queue != null)
		{
			queue.CancelQueue();
		}
		DialogBase dialog = GetComponentInParent<DialogBase>();
		if (dialog != null)
		{
			dialog.Close();
		}
	}

	public void OnClickedCloseBtn()
	{
		LoginQueueManager queue = LoginQueueManager.Current;
		if (!_isLeft && queue != null && !queue.IsEnded)
		{
			queue.IsPause = false;
			queue.OpenWaitingPopup();
		}
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("NtLoginQueueCancelUI");
		NtLoginQueueCancelUI ui = root.AddComponent<NtLoginQueueCancelUI>();
		PrefabBuilder.Set(ui, "_leaveButton", PrefabBuilder.Button(root, "LeaveButton"));
		return root;
	}
}
