using UnityEngine;
using Wizard;
using Zenvalor;

/// <summary>
/// The popup of the login queue while the player waits: the place in the queue and the time
/// left, kept up to date as the queue answers. Closing it asks whether to leave the queue. The
/// queue opens it at each answer of waiting: the latest one stays, and it goes once the wait ends.
/// </summary>
public class NtLoginQueueUI : MonoBehaviour
{
	[SerializeField]
	private UILabel _positionLabel;
	[SerializeField]
	private UILabel _waitTimeLabel;

	private int _shownPos = int.MinValue;
	private int _shownWaitTime = int.MinValue;

	private static int s_Opened;
	private int _number;

	private void Awake()
	{
		_number = ++s_Opened;
	}

	private void Update()
	{
		LoginQueueManager queue = LoginQueueManager.Current;
		DialogBase dialog = GetComponentInParent<DialogBase>();
		if ((_number != s_Opened || queue == null || queue.IsEnded) && dialog != null && dialog.IsOpen())
		{
			dialog.Close();
			return;
		}
		if (queue == null || (queue.m_Pos == _shownPos && queue.m_WaitTime == _shownWaitTime))
		{
			return;
		}
		_shownPos = queue.m_Pos;
		_shownWaitTime = queue.m_WaitTime;
		_positionLabel.text = _shownPos < 0 ? "-" : _shownPos.ToString();
		_waitTimeLabel.text = _shownWaitTime < 0 ? "-" : _shownWaitTime.ToString();
	}

	public void OnClickedCloseBtn()
	{
		LoginQueueManager queue = LoginQueueManager.Current;
		if (queue != null && !queue.IsEnded)
		{
			queue.IsPause = true;
			queue.OpenCancelPopup();
		}
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("NtLoginQueueUI");
		NtLoginQueueUI ui = root.AddComponent<NtLoginQueueUI>();
		PrefabBuilder.Set(ui, "_positionLabel", PrefabBuilder.Label(root, "Position"));
		PrefabBuilder.Set(ui, "_waitTimeLabel", PrefabBuilder.Label(root, "WaitTime"));
		return root;
	}
}
