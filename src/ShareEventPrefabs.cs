using UnityEngine;
using Wizard;

/// <summary>
/// The share event page's prefab, built in code in its plainest working form: its textures,
/// labels and buttons, the reward row it copies into its scrolling grid, the reward dialog's
/// part, the info dialog's text, and the pictures and claim effect it loads.
/// </summary>
public static class ShareEventPrefabs
{
	/// <summary>The claim effect the page copies onto each reward that may be claimed.</summary>
	private const string SELECT_EFFECT = "cmn_login_icon_3_nt";

	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.NtShareEventPage, BuildShareEventPage);
		PrefabBuilder.Provide("Prefab/Zenvalor/NtShareUI", BuildShareUI);
	}

	/// <summary>
	/// The page: its pictures and labels, the close and info buttons, the character (tapped for
	/// its line) with its chat, the scroll's buttons, bar and view, the rewards' grid and the row
	/// it copies (picture, texts, the taken mark), the reward dialog's part and the info text.
	/// </summary>
	private static GameObject BuildShareEventPage()
	{
		ProvideAssets();
		GameObject root = new GameObject(UIManager.ViewScene.NtShareEventPage.ToString());
		root.AddComponent<UIPanel>();
		NtShareEventPage page = root.AddComponent<NtShareEventPage>();
		UITexture chara = PrefabBuilder.Texture(root, "_charaTexture", 600, 800);
		chara.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(page, "_charaTexture", chara);
		PrefabBuilder.Set(page, "_bgTexture", PrefabBuilder.Texture(root, "_bgTexture", 1136, 640));
		PrefabBuilder.Set(page, "_chatPart", PrefabBuilder.Child<UIWidget>(root, "_chatPart"));
		GameObject originals = PrefabBuilder.Child(root, "Originals");
		originals.SetActive(false);
		RewardBase rewardPart = RewardBase.BuildPrefab().GetComponent<RewardBase>();
		rewardPart.transform.parent = originals.transform;
		PrefabBuilder.Set(page, "_parts_rewardDialog", rewardPart);
		GameObject onlyText = PrefabBuilder.Child(originals, "NtDialogOnlyText");
		PrefabBuilder.Label(onlyText, "NtDetailMsg");
		page.NtDialogOnlyTextObj = onlyText;
		GameObject item = PrefabBuilder.Child(originals, "ItemReward");
		UITexture img = PrefabBuilder.Texture(item, "img");
		img.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Label(item, "txtDesc");
		PrefabBuilder.Label(item, "txtShareTimes");
		PrefabBuilder.Label(item, "txtNum");
		PrefabBuilder.Label(item, "txtGet").gameObject.SetActive(false);
		page.ItemReward = item;
		GameObject view = PrefabBuilder.Child(root, "ScrollView");
		view.AddComponent<UIPanel>();
		page.ScrollView = view.AddComponent<UIScrollView>();
		page.GridReward = PrefabBuilder.Child<UIGrid>(view, "GridReward");
		GameObject bar = PrefabBuilder.Child(root, "Scrollbar");
		PrefabBuilder.Sprite(bar, "Foreground");
		page.Scrollbar = bar.AddComponent<UIScrollBar>();
		page.ScrollView.horizontalScrollBar = page.Scrollbar;
		page.BtnLeft = PrefabBuilder.Button(root, "BtnLeft").gameObject;
		page.BtnRight = PrefabBuilder.Button(root, "BtnRight").gameObject;
		page.BtnDrag = PrefabBuilder.Button(view, "BtnDrag").gameObject;
		PrefabBuilder.Fill(page);
		return root;
	}

	/// <summary>
	/// The share dialog's content: a button a channel (the two of WeChat, Weibo, QQ, to a
	/// friend) in its grid; kept inactive until its share is set, as its script asks.
	/// </summary>
	private static GameObject BuildShareUI()
	{
		GameObject root = new GameObject("NtShareUI");
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		Zenvalor.NtRankingShareDialog share = root.AddComponent<Zenvalor.NtRankingShareDialog>();
		UIGrid grid = PrefabBuilder.Child<UIGrid>(root, "m_Grid");
		PrefabBuilder.Set(share, "m_Grid", grid);
		foreach (string button in new[] { "mBtnWeiXinFriend", "mBtnWeiXinCircle", "mBtnWeibo", "mBtnShadowVerse", "mBtnShareToFriend" })
		{
			PrefabBuilder.Set(share, button, PrefabBuilder.Button(grid.gameObject, button));
		}
		return root;
	}

	/// <summary>The pictures of each event the master sets up, and the claim effect.</summary>
	private static void ProvideAssets()
	{
		Cute.ResourcesManager resources = Cute.Toolbox.ResourcesManager;
		PrefabBuilder.Provide(resources.GetAssetTypePath(SELECT_EFFECT, Cute.ResourcesManager.AssetLoadPathType.Effect2D, true), () => new GameObject(SELECT_EFFECT));
		if (Data.Master == null || Data.Master.NtShareEventSettingDic == null)
		{
			return;
		}
		foreach (NtShareEventSettingMaster setting in Data.Master.NtShareEventSettingDic.Values)
		{
			ProvideTexture(resources.GetAssetTypePath(setting.bg_name, Cute.ResourcesManager.AssetLoadPathType.StoryBackground, true), setting.bg_name, 1136, 640);
			ProvideTexture(resources.GetAssetTypePath(setting.character_pic_id, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, true), setting.character_pic_id, 600, 800);
			ProvideTexture(resources.GetAssetTypePath(setting.title_pic_name, Cute.ResourcesManager.AssetLoadPathType.NtShareEventTitle, true), setting.title_pic_name, 512, 128);
		}
	}

	private static void ProvideTexture(string path, string name, int width, int height)
	{
		Resources.Provide(path, () => new Texture2D(width, height) { name = name });
	}
}
