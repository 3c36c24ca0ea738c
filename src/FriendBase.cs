/*
 * Fills a scroll view with one row per friend. It reuses the template row for the first friend and
 * clones it for the rest. Each row shows the friend's viewer id, and its button closes the parent
 * dialog.
 */
using UnityEngine;

public class FriendBase : MonoBehaviour
{

	[SerializeField]
	private NguiObjs ListItemObjs;
	
	[SerializeField]
	private UIScrollView FriendScrollView;
	
	private DialogBase ParentDialog;

	public void CreateFriendList(DialogBase parent)
	{
		ParentDialog = parent;
		for (int idx = 0; idx < Wizard.Data.FriendInfo.data.friendList.Count; idx++)
		{
			NguiObjs friendListItemObjs = null;
			if(idx == 0)
			{
				friendListItemObjs = ListItemObjs.GetComponent<NguiObjs>();
			}else
			{
				friendListItemObjs = NGUITools.AddChild(FriendScrollView.gameObject, ListItemObjs.gameObject).GetComponent<NguiObjs>();
			}

			// The id is copied into a loop-local variable, so each button's delegate keeps its own
			// friend's id.
			int ViewerId = Wizard.Data.FriendInfo.data.friendList [idx].viewerId;
			friendListItemObjs.labels [0].text = ViewerId.ToString();

			//招待ボタン
			friendListItemObjs.buttons[0].onClick.Clear();
			friendListItemObjs.buttons[0].onClick.Add(new EventDelegate(delegate()
			{
				InviteFriend(ViewerId);
			}));
		}
		// The scroll view is reset after a short delay rather than immediately after adding rows.
		Invoke ("ResetPositionDelay", 0.2f);
	}

	private void ResetPositionDelay()
	{
		FriendScrollView.ResetPosition ();
	}
	
	private void InviteFriend(int viewer_id)
	{
		ParentDialog.CloseWithoutSelect();
	}
}
