/*
 * Gathers the UI pieces that screens share on the UIManager partial class. The footer is loaded
 * from the parts prefab folder on first access and kept in _footer until DisposeFooterMenu.
 * Headers are made fresh for each screen by CreateTopBar, and crystal counts reach every header
 * through m_CrystalLabelList. Atlas and card calls forward to _atlasManager and to a
 * UIBase_CardManager that is added on first use. The other helpers grey out widgets, set layers,
 * fill NGUI tables by reusing rows, apply the orientation setting, wrap a vfx in the center
 * loading indicator and keep a single video hosting HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// 共通パーツ (header, footer, atlases, card objects and the small helpers screens share)
/// </summary>
public partial class UIManager
{
	/// <summary>
	/// Resources path prefix under which the footer, header and HUD prefabs are all loaded.
	/// </summary>
	public const string PARTS_PREFAB_ROOT = "UI/layoutParts/";

	#region ヘッダー・フッター
	private Footer _footer;

	/// <summary>
	/// Instantiates the footer under the front layer on first access, with its menu hidden. If the
	/// prefab is missing it returns null and tries again on the next access.
	/// </summary>
	public Footer _Footer
	{
		get
		{
			if (_footer == null)
			{
				GameObject prefab = Resources.Load<GameObject>(PARTS_PREFAB_ROOT + "Footer");
				if (prefab != null)
				{
					_footer = NGUITools.AddChild(_frontLayerObject, prefab).GetComponent<Footer>();
					_footer.ShowFooterMenu(false);
				}
			}
			return _footer;
		}
	}

	public void ShowFooterMenu(bool isShow)
	{
		// A hide request is skipped while no footer exists, so hiding never loads the prefab just
		// to hide it.
		if (isShow || _footer != null)
		{
			Footer footer = _Footer;
			if (footer != null)
			{
				footer.ShowFooterMenu(isShow);
			}
		}
	}

	public void DisposeFooterMenu()
	{
		if (_footer != null)
		{
			// Clearing the field lets _Footer build a new footer on the next access.
			Destroy(_footer.gameObject);
			_footer = null;
		}
	}

	/// <summary>
	/// Marks the footer button of the page the scene belongs to.
	/// </summary>
	public void UpdateFooterMenuTexture(ViewScene scene)
	{
		// Going through _Footer loads the footer if it is not made yet. Scenes not listed below
		// leave the current index unchanged.
		Footer footer = _Footer;
		if (footer == null)
		{
			return;
		}
		switch (scene)
		{
			case ViewScene.StorySelectPage:
			case ViewScene.AreaSelect:
			case ViewScene.Scenario:
				footer.UpdateCurrentIndex(MyPageMenu.STORY_INDEX);
				break;
			case ViewScene.RankMatch:
			case ViewScene.Room:
				footer.UpdateCurrentIndex(MyPageMenu.BATTLE_INDEX);
				break;
			case ViewScene.TwoPick:
			case ViewScene.Colosseum:
			case ViewScene.Sealed:
				footer.UpdateCurrentIndex(MyPageMenu.ARENA_INDEX);
				break;
			case ViewScene.NtDeckPage:
			case ViewScene.DeckCardEdit:
			case ViewScene.CardAllList:
			case ViewScene.CardDestruct:
				footer.UpdateCurrentIndex(MyPageMenu.DECK_INDEX);
				break;
			case ViewScene.Gacha:
			case ViewScene.CardSleevePurchasePage:
			case ViewScene.ClassSkinPurchasePage:
			case ViewScene.BuildDeckPurchasePage:
				footer.UpdateCurrentIndex(MyPageMenu.SHOP_INDEX);
				break;
			case ViewScene.Profile:
			case ViewScene.Friend:
			case ViewScene.Mission:
			case ViewScene.Ranking:
				footer.UpdateCurrentIndex(MyPageMenu.OTHER_INDEX);
				break;
		}
	}

	/// <summary>
	/// Makes a header under parent. Its back button goes to backScene (with backParam); with
	/// isDestroyView the screen left is destroyed.
	/// </summary>
	public TopBar CreateTopBar(GameObject parent, string title, ViewScene backScene = ViewScene.None, bool isDestroyView = false, ChangeViewSceneParam backParam = null)
	{
		// Each call instantiates a new header; headers are not cached like the footer.
		GameObject prefab = Resources.Load<GameObject>(PARTS_PREFAB_ROOT + "TopBar");
		TopBar topBar = NGUITools.AddChild(parent, prefab).GetComponent<TopBar>();
		topBar.SetTitleLabel(title);
		// The destroy flag is set on the passed backParam object itself, or on a new one when none
		// is given.
		if (isDestroyView)
		{
			if (backParam == null)
			{
				backParam = new ChangeViewSceneParam();
			}
			backParam.IsDestroy_CurrentView = true;
		}
		// Passing parent lets the back button find the screen's UIBase and ask it before leaving.
		topBar.SetBackButtonEvent(parent, backScene, null, backParam);
		// The back button is hidden when there is no scene to go to, in line with OnClickBack
		// doing nothing for None.
		topBar.SetBackButtonActive(backScene != ViewScene.None);
		return topBar;
	}

	/// <summary>
	/// Shows the player's crystals again on every header and crystal label.
	/// </summary>
	public void UpDateCrystalNum()
	{
		if (Data.Load == null || Data.Load.data == null)
		{
			return;
		}
		string crystalText = Data.Load.data._userCrystalCount.total_crystal.ToString();
		// Drops labels whose objects were destroyed, which Unity's null comparison reports as
		// null, so the loop below never touches them.
		m_CrystalLabelList.RemoveAll(label => label == null);
		foreach (UILabel label in m_CrystalLabelList)
		{
			label.text = crystalText;
		}
	}

	public void UpDateRupyNum()
	{
		// Rupies have no registered label list, so every active TopBar is found and refreshed;
		// this also rewrites the crystals and the name.
		foreach (TopBar topBar in FindObjectsOfType<TopBar>())
		{
			topBar.UpdateCurrency();
		}
	}
	#endregion

	#region アトラス
	public void AssetBundleLoad(Action onLoaded)
	{
		_atlasManager.LoadCurrentScene(onLoaded);
	}

	public bool getAssetBundleEnd()
	{
		return _atlasManager.getAssetBundleEnd();
	}

	public void setAssetBundleEnd(bool flag)
	{
		_atlasManager.setAssetBundleEnd(flag);
	}

	public List<UIAtlas> GetAtlasList()
	{
		return _atlasManager.GetAtlasList();
	}

	public void AttachAtlas(GameObject obj, bool isTargetChildren = true)
	{
		// Wraps the single object in a list so both overloads share one path.
		_atlasManager.AttachAtlas(new List<GameObject> { obj }, isTargetChildren);
	}

	public void AttachAtlas(List<GameObject> objList, bool isTargetChildren = true)
	{
		_atlasManager.AttachAtlas(objList, isTargetChildren);
	}

	public void AddResidentAtlas(UIAtlasManager.AssetBundleNames atlasName)
	{
		_atlasManager.AddResidentAtlas(atlasName);
	}

	public void RemoveResidentAtlas(UIAtlasManager.AssetBundleNames atlasName)
	{
		_atlasManager.RemoveResidentAtlas(atlasName);
	}

	/// <summary>
	/// The atlas's bundle name, or with isUpper the atlas's path inside the bundle.
	/// </summary>
	public string GetSceneAssetPath(UIAtlasManager.AssetBundleNames atlasName, string singleBundleName = null, bool isUpper = false)
	{
		return _atlasManager.GetAtlasPath(atlasName, singleBundleName, isUpper);
	}

	/// <summary>
	/// Unloads the atlases the scene being left used and the next does not.
	/// </summary>
	public void AssetBundleLeaveRemove(ViewScene nextScene)
	{
		_atlasManager.RemoveSceneAtlas(nextScene);
	}
	#endregion

	#region カード
	private UIBase_CardManager _cardManager;

	public UIBase_CardManager getUIBase_CardManager()
	{
		// Added to this object on first use and reused afterwards, so all the card methods share
		// its lists and flags.
		if (_cardManager == null)
		{
			_cardManager = gameObject.AddComponent<UIBase_CardManager>();
		}
		return _cardManager;
	}

	/// <summary>
	/// Loads what every card view needs before the first screen.
	/// </summary>
	public IEnumerator CardLoadResident()
	{
		// Runs the card manager's coroutine on this MonoBehaviour and finishes when it does.
		yield return StartCoroutine(getUIBase_CardManager().LoadResident());
	}

	public void CardLoadSelect(GameObject parent, IList<int> cardIdList, int layer, bool is2D = false, Action onCreated = null, bool isPremium = false, CardMaster.CardMasterId masterId = CardMaster.CardMasterId.Default)
	{
		getUIBase_CardManager().CreateSelectCards(parent, cardIdList, layer, is2D, onCreated, isPremium, masterId);
	}

	public void CardLoadGachaPack(GameObject parent, IList<int> cardIdList, int layer, bool is2D, long sleeveId)
	{
		// Copies the ids into a new list before handing them on; cards are made with the default
		// options plus the sleeve.
		getUIBase_CardManager().CreateSelectCards(parent, new List<int>(cardIdList), layer, is2D, null, false, CardMaster.CardMasterId.Default, sleeveId);
	}

	public void MyPageHomeCardLoadDeck(GameObject parent, DeckData deck, int layer)
	{
		getUIBase_CardManager().CreateDeckCards(parent, deck, layer);
	}

	public bool isCardCreatEnd()
	{
		return getUIBase_CardManager().getCreateEndFlag();
	}

	public List<UIBase_CardManager.CardObjData> getCardListObjs()
	{
		return getUIBase_CardManager().CardList;
	}

	public List<UIBase_CardManager.CardObjData> getSelectCardListObjs()
	{
		return getUIBase_CardManager().SelectCardList;
	}

	public List<UIBase_CardManager.CardObjData> getCardList2DObjs()
	{
		return getUIBase_CardManager().SelectCardList;
	}

	public bool IsWizardSetupFinish()
	{
		// True only when setup exists, reports itself initialized and the global all-loaded flag
		// is set.
		return ToolboxGame.SetUp != null && ToolboxGame.SetUp.Initialized && Global.IS_LOAD_ALLDONE;
	}
	#endregion

	#region 表示の補助
	/// <summary>
	/// Greys the object's widgets out, or back; its colliders follow (a greyed button takes no
	/// tap) unless isDisableCollider is false.
	/// </summary>
	public static void SetObjectToGrey(GameObject obj, bool isGrey = true, bool isDisableCollider = true)
	{
		if (obj == null)
		{
			return;
		}
		// Grey is half brightness, and each widget keeps its own alpha so faded parts stay faded.
		// Labels are skipped, so text keeps its colour.
		Color color = isGrey ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white;
		foreach (UIWidget widget in obj.GetComponentsInChildren<UIWidget>(true))
		{
			if (!(widget is UILabel))
			{
				widget.color = new Color(color.r, color.g, color.b, widget.color.a);
			}
		}
		if (isDisableCollider)
		{
			// Includes inactive children, so the colliders of hidden parts are switched as well.
			foreach (Collider collider in obj.GetComponentsInChildren<Collider>(true))
			{
				collider.enabled = !isGrey;
			}
		}
	}

	public void SetLayerRecursive(Transform target, int layer)
	{
		if (target == null)
		{
			return;
		}
		target.gameObject.layer = layer;
		// Recurses depth-first over every descendant, including inactive ones.
		foreach (Transform child in target)
		{
			SetLayerRecursive(child, layer);
		}
	}

	/// <summary>
	/// Makes one item a row under the table from the original, reusing the rows there, and lets
	/// setData fill each.
	/// </summary>
	public static void RefreshTableItem<T>(UITable table, int count, T original, Action<T, int> setData) where T : Component
	{
		Transform parent = table.transform;
		List<T> rows = new List<T>();
		// Collects the existing rows in sibling order, leaving out the original template when it
		// sits under the table.
		foreach (Transform child in parent)
		{
			T row = child.GetComponent<T>();
			if (row != null && row != original)
			{
				rows.Add(row);
			}
		}
		for (int i = 0; i < count; i++)
		{
			// Reuses the i-th collected row or adds a copy of the original; for example, with 3
			// existing rows and a count of 5, rows 0 to 2 are reused and two new ones are made.
			T row = i < rows.Count ? rows[i] : NGUITools.AddChild(table.gameObject, original.gameObject).GetComponent<T>();
			row.gameObject.SetActive(true);
			// Zero-padded names such as 007 sort in the same order as the index, so ordering by
			// name keeps the rows in sequence.
			row.gameObject.name = string.Format("{0:D3}", i);
			if (setData != null)
			{
				setData(row, i);
			}
		}
		// Surplus rows are hidden rather than destroyed, so a later call with a larger count can
		// reuse them.
		for (int i = count; i < rows.Count; i++)
		{
			rows[i].gameObject.SetActive(false);
		}
		// Repositions after all rows are switched on or off, so hidden rows take no space.
		table.Reposition();
	}

	/// <summary>
	/// Applies the saved screen orientation setting.
	/// </summary>
	public void SetDeviceOrientation()
	{
		// A true setting locks the screen to landscape-left; otherwise the orientation follows the
		// device.
		bool isFixed = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.DEVICE_ORIENTATION);
		Screen.orientation = isFixed ? ScreenOrientation.LandscapeLeft : ScreenOrientation.AutoRotation;
	}

	#endregion

	#region 読み込み演出
	/// <summary>
	/// Plays vfx with the center loading up, taken down when it ends.
	/// </summary>
	public Wizard.Battle.View.Vfx.VfxBase CreateNowLoadingVfx(Wizard.Battle.View.Vfx.VfxBase vfx)
	{
		Wizard.Battle.View.Vfx.SequentialVfxPlayer player = Wizard.Battle.View.Vfx.SequentialVfxPlayer.Create();
		// Instant steps registered before and after vfx show and close the center loading
		// indicator, so it is up only while vfx plays.
		player.Register(Wizard.Battle.View.Vfx.InstantVfx.Create(() => createInSceneCenterLoading(false, false, true)));
		player.Register(vfx);
		player.Register(Wizard.Battle.View.Vfx.InstantVfx.Create(() => closeInSceneCenterLoading(true)));
		return player;
	}
	#endregion

	#region 動画配信
	private VideoHostingHUD _videoHostingHUD;

	public VideoHostingHUD CreateVideoHostingHUD(VideoHostingHUD.HUDMode mode)
	{
		// Only one HUD exists; later calls initialise it again with the new mode instead of making
		// another. Returns null if the prefab cannot be loaded.
		if (_videoHostingHUD == null)
		{
			GameObject prefab = Resources.Load<GameObject>(PARTS_PREFAB_ROOT + "VideoHostingHUD");
			if (prefab == null)
			{
				return null;
			}
			_videoHostingHUD = NGUITools.AddChild(_systemLayerObject, prefab).GetComponent<VideoHostingHUD>();
		}
		_videoHostingHUD.Init(mode);
		return _videoHostingHUD;
	}

	public VideoHostingHUD GetVideoHostingHUD()
	{
		return _videoHostingHUD;
	}

	public void DestroyVideoHostingHUD()
	{
		if (_videoHostingHUD != null)
		{
			Destroy(_videoHostingHUD.gameObject);
			_videoHostingHUD = null;
		}
	}

	#endregion
}
