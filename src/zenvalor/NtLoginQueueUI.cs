using UnityEngine;
using Wizard;
using Zenvalor;

/// <summary>
/// The popup of the login queue while the player waits: the place in the queue and the time
/// left, kept up to date as the queue answers. Closing it asks whether to leave the queue.
/// </summary>
public class NtLoginQueueUI : MonoBehaviour
{
	[SerializeField]
	private UILabel _positionLabel;
	[SerializeField]
	private UILabel _waitTimeLabel;

	private int _shownPos = int.MinValue;
	private int _shownWaitTime = int.MinValue;

	private void Update()
	{
		LoginQueueManager queue = LoginQueueManager.Current;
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
