using UnityEngine;
using Wizard;
using Zenvalor;

/// <summary>
/// The popup that tells the player's turn in the login queue has come: entering, or closing
/// the popup, goes on into the game.
/// </summary>
public class NtLoginQueueEnterUI : MonoBehaviour
{
	[SerializeField]
	private UIButton _enterButton;

	private void Awake()
	{
		EventDelegate.Add(_enterButton.onClick, OnClickedEnterBtn);
	}

	private void OnClickedEnterBtn()
	{
		DialogBase dialog = GetComponentInParent<DialogBase>();
		if (dialog != null)
		{
			dialog.Close();
		}
		Enter();
	}

	public void OnClickedCloseBtn()
	{
		Enter();
	}

	private static void Enter()
	{
		LoginQueueManager queue = LoginQueueManager.Current;
		if (queue != null && !queue.IsFinished)
		{
			queue.EnterServer();
		}
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("NtLoginQueueEnterUI");
		NtLoginQueueEnterUI ui = root.AddComponent<NtLoginQueueEnterUI>();
		PrefabBuilder.Set(ui, "_enterButton", PrefabBuilder.Button(root, "EnterButton"));
		return root;
	}
}
