using System;
using UnityEngine;
using Cute;

/// <summary>
/// One skin of the skin selection list: its thumbnail and name, marked when it is the one picked,
/// the one in use, not yet owned, or not usable by the class. A tap picks it; a drag turns the page.
/// </summary>
public class NtSkinSelectListItem : MonoBehaviour
{
	[SerializeField]
	private UITexture _thumbnail;
	[SerializeField]
	private UILabel _nameLabel;
	[SerializeField]
	private GameObject _selectedMark;
	[SerializeField]
	private GameObject _usingMark;
	[SerializeField]
	private GameObject _notOwnedMark;
	[SerializeField]
	private GameObject _newMark;

	private NtSkinSelectList _parent;

	public NtSkinItem Item { get; private set; }

	public void Init(NtSkinSelectList parent)
	{
		_parent = parent;
	}

	public void UpdateUI(NtSkinItem item, int curSkinId, int classId, Action<Wizard.ClassCharacterMasterData, int> onSelect, UIEventListener.VectorDelegate onDrag, UIEventListener.VoidDelegate onDragEnd)
	{
		Item = item;
		int skinId = int.Parse(item.SkinID);
		Wizard.ClassCharacterMasterData chara = item.CharaPrm;
		_thumbnail.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(item.FetchTexPath, true, false);
		_nameLabel.text = chara.chara_name;
		_selectedMark.SetActive(skinId == curSkinId);
		_usingMark.SetActive(_parent != null && skinId == _parent.CurUseSkinID);
		_notOwnedMark.SetActive(!chara.IsAcquired);
		_newMark.SetActive(chara.IsNew);
		bool isUsable = chara.all || chara.class_id == classId;
		_thumbnail.color = isUsable ? Color.white : Color.gray;

		UIEventListener listener = UIEventListener.Get(gameObject);
		listener.onClick = g =>
		{
			if (onSelect != null)
			{
				onSelect(chara, skinId);
			}
		};
		listener.onDrag = onDrag;
		listener.onDragEnd = onDragEnd;
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("NtSkinSelectListItem");
		root.AddComponent<BoxCollider>();
		NtSkinSelectListItem item = root.AddComponent<NtSkinSelectListItem>();
		item._thumbnail = PrefabBuilder.Texture(root, "Thumbnail", 140, 140);
		item._nameLabel = PrefabBuilder.Label(root, "Name");
		item._selectedMark = PrefabBuilder.Child(root, "Selected");
		item._usingMark = PrefabBuilder.Child(root, "Using");
		item._notOwnedMark = PrefabBuilder.Child(root, "NotOwned");
		item._newMark = PrefabBuilder.Child(root, "New");
		return root;
	}
}
