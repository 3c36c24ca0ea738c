using UnityEngine;
using Wizard;
using Wizard.DeckCardEdit;

/// <summary>
/// The sealed arena's screens built in code in their plainest working form: its lobby (the
/// run's state, the class choice, the deck edit, battle and retire buttons, and the cards the
/// end of the run offers), its pack opening and its deck edit.
/// </summary>
public static class SealedPrefabs
{
	/// <summary>The cards the end of a run offers at most.</summary>
	private const int REWARD_CARD_NUM = 3;
	/// <summary>The pack whose box the sealed pack opening shows (SealedCardPackOpen's).</summary>
	private const int SEALED_PACK_ID = 70;

	public static void Register()
	{
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.Sealed, BuildLobby);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.SealedCardPackOpen, BuildCardPackOpen);
		PrefabBuilder.Provide(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.SealedDeckEdit, BuildDeckEdit);
		// the page marks of the cards drawn, when they take more than a page
		PrefabBuilder.Provide(ResourcesLoadPathDefine.PAGE_ICONS, () => PrefabBuilder.Filled<PageIcons>("PageIcons"));
	}

	/// <summary>
	/// The lobby: a row of each class (its name, its leader, its button) under the class choice,
	/// the run's labels and buttons, and a row of each card offered (its name and button).
	/// </summary>
	private static GameObject BuildLobby()
	{
		GameObject root = new GameObject(UIManager.ViewScene.Sealed.ToString());
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		SealedUI lobby = root.AddComponent<SealedUI>();
		GameObject classSelect = PrefabBuilder.Child(root, "_classSelectRoot");
		PrefabBuilder.Set(lobby, "_classSelectRoot", classSelect);
		NguiObjs[] classObjs = new NguiObjs[(int)CardBasePrm.ClanType.MAX - (int)CardBasePrm.ClanType.MIN];
		for (int i = 0; i < classObjs.Length; i++)
		{
			classObjs[i] = ScreenPrefabs.Row(PrefabBuilder.Child<NguiObjs>(classSelect, "Class" + i), 1, 1, 1);
		}
		PrefabBuilder.Set(lobby, "_classObjs", classObjs);
		GameObject rewardCards = PrefabBuilder.Child(root, "_rewardCardRoot");
		PrefabBuilder.Set(lobby, "_rewardCardRoot", rewardCards);
		NguiObjs[] rewardCardObjs = new NguiObjs[REWARD_CARD_NUM];
		for (int i = 0; i < rewardCardObjs.Length; i++)
		{
			rewardCardObjs[i] = ScreenPrefabs.Row(PrefabBuilder.Child<NguiObjs>(rewardCards, "RewardCard" + i), 1, 0, 1);
		}
		PrefabBuilder.Set(lobby, "_rewardCardObjs", rewardCardObjs);
		GameObject run = PrefabBuilder.Child(root, "_runRoot");
		PrefabBuilder.Set(lobby, "_runRoot", run);
		foreach (string button in new[] { "_deckEditButton", "_battleButton", "_retireButton" })
		{
			PrefabBuilder.Set(lobby, button, PrefabBuilder.Button(run, button));
		}
		foreach (string label in new[] { "_classNameLabel", "_cardNumLabel", "_winLabel", "_loseLabel" })
		{
			PrefabBuilder.Set(lobby, label, PrefabBuilder.Label(run, label));
		}
		PrefabBuilder.Set(lobby, "_classCharacterTexture", PrefabBuilder.Texture(run, "_classCharacterTexture"));
		return root;
	}

	/// <summary>The pack opening and its pack's box; its touch prompt is a label, hidden until the box waits for a touch.</summary>
	private static GameObject BuildCardPackOpen()
	{
		GameObject view = ShopPrefabs.Build(typeof(SealedCardPackOpen), UIManager.ViewScene.SealedCardPackOpen.ToString(), 0);
		NguiObjs touch = PrefabBuilder.Get<NguiObjs>(PrefabBuilder.Get<CardPackManager>(view.GetComponent<SealedCardPackOpen>(), "_cardPackManager"), "TouchObj");
		touch.labels = new[] { PrefabBuilder.Label(touch.gameObject, "Label0") };
		touch.gameObject.SetActive(false);
		PackConfig pack = new PackConfig();
		pack.PackId = SEALED_PACK_ID;
		ShopPrefabs.ProvidePackBox(pack.GetGachaIdForEffectResource());
		return view;
	}

	/// <summary>The deck edit: the deck editor it opens inside itself (kept hidden until then), its buttons and the dialog of the cards drawn.</summary>
	private static GameObject BuildDeckEdit()
	{
		GameObject view = ShopPrefabs.Build(typeof(SealedDeckEdit), UIManager.ViewScene.SealedDeckEdit.ToString(), 0);
		PrefabBuilder.Get<DeckCardEditUI>(view.GetComponent<SealedDeckEdit>(), "_deckEditPrefab").gameObject.SetActive(false);
		return view;
	}
}
