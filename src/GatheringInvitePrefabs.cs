using System;
using UnityEngine;
using Wizard;
using Object = UnityEngine.Object;

/// <summary>
/// The gathering's invites built in code in their plainest working form: the joined view's invite
/// category (its friend list dialog with a plate each, the invite's confirmation and the list of
/// invites sent) and the entry view's list of invites received with the invite's dialog.
/// </summary>
public static class GatheringInvitePrefabs
{
	/// <summary>The joined view's invite category: the prefabs it copies, the rest filled.</summary>
	public static GameObject BuildInvite()
	{
		GameObject root = new GameObject("GatheringInvite");
		GatheringInvite invite = root.AddComponent<GatheringInvite>();
		PrefabBuilder.Set(invite, "_userDataDialogPrefab", Part<UserDataDialog>("UserDataDialog", 2));
		PrefabBuilder.Set(invite, "_friendListDialogPrefab", UserList("FriendListDialog", true));
		PrefabBuilder.Set(invite, "_friendViewOriginal", UserList("InviteList", false).GetComponent<UserListView>());
		PrefabBuilder.Fill(invite, 1);
		return root;
	}

	/// <summary>The entry view's list of invites received: a plate each (its owner, with the button to the invite's dialog), the dialog with the gathering's rules.</summary>
	public static GameObject BuildReceiveInviteList()
	{
		GameObject root = Part<GatheringReceiveInviteList>("GatheringReceiveInviteList", 2);
		GatheringReceiveInviteList list = root.GetComponent<GatheringReceiveInviteList>();
		Plates(PrefabBuilder.Get<SimpleScrollViewUI>(list, "_inviteListScrollView"), plate => { });
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(list, "_infoDialogPrefab"));
		PrefabBuilder.Set(list, "_infoDialogPrefab", Part<GatheringReceiveInfoDialog>("GatheringReceiveInfoDialog", 3));
		return root;
	}

	/// <summary>A list of users: its scroll view of plates (a user each, with its action button), a friend's with its marks of joined and invited.</summary>
	private static GameObject UserList(string name, bool friendPlates)
	{
		GameObject root = Part<UserListView>(name, 2);
		Plates(PrefabBuilder.Get<SimpleScrollViewUI>(root.GetComponent<UserListView>(), "_scrollView"), plate =>
		{
			if (friendPlates)
			{
				GatheringFriendInviteListPlate marks = plate.gameObject.AddComponent<GatheringFriendInviteListPlate>();
				PrefabBuilder.Set(marks, "_friendListPlate", plate);
				PrefabBuilder.Fill(marks, 1);
			}
		});
		return root;
	}

	/// <summary>The scroll view's plate original (a user's plate, then customized) under its wrap content, the bar sized by it.</summary>
	private static void Plates(SimpleScrollViewUI list, Action<UserListViewPlate> customize)
	{
		UIScrollView scrollView = PrefabBuilder.Get<UIScrollView>(list, "_scrollView");
		scrollView.gameObject.AddComponent<UIPanel>();
		UIWrapContent wrap = PrefabBuilder.Get<UIWrapContent>(list, "_wrapContent");
		wrap.transform.parent = scrollView.transform;
		// the plates it lines up are the copies shown, not their hidden original
		wrap.hideInactive = true;
		WrapContentsScrollBarSize size = PrefabBuilder.Get<WrapContentsScrollBarSize>(list, "_scrollBarSize");
		if (size.wrapContent != null)
		{
			Object.DestroyImmediate(size.wrapContent.gameObject);
		}
		size.wrapContent = wrap;
		Object.DestroyImmediate(PrefabBuilder.Get<GameObject>(list, "_plateOriginal"));
		GameObject plate = PrefabBuilder.Child(wrap.gameObject, "UserListViewPlate");
		UserListViewPlate user = plate.AddComponent<UserListViewPlate>();
		PrefabBuilder.Fill(user, 1);
		customize(user);
		// the original is copied into the plates the list shows, itself hidden
		plate.SetActive(false);
		PrefabBuilder.Set(list, "_plateOriginal", plate);
	}

	/// <summary>A part copied: its script with its fields filled (depth levels down).</summary>
	private static GameObject Part<T>(string name, int depth) where T : MonoBehaviour
	{
		GameObject root = new GameObject(name);
		PrefabBuilder.Fill(root.AddComponent<T>(), depth);
		return root;
	}
}
