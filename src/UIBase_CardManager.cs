using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

/// <summary>
/// 画面用カード管理
/// Makes the card objects the screens show (the my page card circle, card lists, pack
/// openings), and the sleeve textures and label styles that go with them.
/// </summary>
public class UIBase_CardManager : MonoBehaviour
{
	/// <summary>
	/// One card made for a screen.
	/// </summary>
	public class CardObjData
	{
		public int ids;
		public GameObject CardObj;
		public string Names = "";
		public string Cost = "";
		public string Atks = "";
		public string lifes = "";
		public bool isPremiere;
	}

	/// <summary>
	/// What a card list is filtered and sorted by.
	/// </summary>
	public class FilterParameter
	{
		[Flags]
		public enum FavoriteBit
		{
			NONE = 0,
			FAVORITE = 1,
			NOT_FAVORITE = 2,
			ALL = FAVORITE | NOT_FAVORITE,
		}

		public FavoriteBit Favorite = FavoriteBit.ALL;
		public bool SortNew;

		public bool IsFavoriteState(FavoriteBit bit)
		{
			return (Favorite & bit) == bit;
		}
	}

	private static readonly Color PREMIERE_LABEL_COLOR = new Color(1f, 0.85f, 0.4f, 1f);

	private readonly List<CardObjData> _cardList = new List<CardObjData>();
	private List<CardObjData> _selectCardList;
	private bool _isCreateEnd = true;
	private readonly List<string> _sleeveTexturePaths = new List<string>();

	public List<CardObjData> CardList { get { return _cardList; } }

	/// <summary>Null until the cards asked for last are made.</summary>
	public List<CardObjData> SelectCardList { get { return _selectCardList; } }

	public bool isAssetAllReady { get; private set; }

	public bool getCreateEndFlag()
	{
		return _isCreateEnd;
	}

	public IEnumerator LoadResident()
	{
		isAssetAllReady = true;
		yield break;
	}

	/// <summary>
	/// Makes the cards of the ids under parent on the layer; onCreated runs once all are made.
	/// </summary>
	public void CreateSelectCards(GameObject parent, List<int> cardIdList, int layer, bool is2D, Action onCreated, bool isPremium,
		CardMaster.CardMasterId masterId, long sleeveId = Cute.ResourcesManager.DEFAULT_SLEEVE_ID)
	{
		_isCreateEnd = false;
		_selectCardList = null;
		List<CardObjData> list = new List<CardObjData>();
		foreach (int id in cardIdList)
		{
			list.Add(CreateCard(parent, id, layer, isPremium));
		}
		_selectCardList = list;
		_isCreateEnd = true;
		isAssetAllReady = true;
		if (onCreated != null)
		{
			onCreated();
		}
	}

	/// <summary>
	/// Makes the deck's cards for the my page card circle.
	/// </summary>
	public void CreateDeckCards(GameObject parent, DeckData deck, int layer)
	{
		_isCreateEnd = false;
		foreach (CardObjData data in _cardList)
		{
			if (data.CardObj != null)
			{
				Destroy(data.CardObj);
			}
		}
		_cardList.Clear();
		foreach (int id in deck.GetCardIdList().Distinct())
		{
			_cardList.Add(CreateCard(parent, id, layer, false));
		}
		_selectCardList = _cardList;
		_isCreateEnd = true;
		isAssetAllReady = true;
	}

	private CardObjData CreateCard(GameObject parent, int cardId, int layer, bool isPremiere)
	{
		GameObject obj = parent != null ? NGUITools.AddChild(parent) : new GameObject();
		obj.name = "Card_" + cardId;
		obj.AddComponent<UITexture>();
		UIManager.GetInstance().SetLayerRecursive(obj.transform, layer);
		CardObjData data = new CardObjData();
		data.ids = cardId;
		data.CardObj = obj;
		data.isPremiere = isPremiere;
		return data;
	}

	/// <summary>
	/// Sorts the ids by cost, then by id; with isNewSort the newest (largest) ids come first.
	/// </summary>
	public List<int> SortIDList(List<int> idList, CardMaster.CardMasterId masterId, bool isNewSort = false)
	{
		CardMaster master = CardMaster.GetInstance();
		IOrderedEnumerable<int> sorted = isNewSort
			? idList.OrderByDescending(id => id)
			: idList.OrderBy(id => master.GetCardParameterFromId(id).Cost).ThenBy(id => id);
		return sorted.ToList();
	}

	public void SetNumberLabelStyle(UILabel label, bool isPremiere)
	{
		label.color = isPremiere ? PREMIERE_LABEL_COLOR : Color.white;
	}

	public void SetNameLabelStyle(UILabel label, bool isPremiere)
	{
		label.color = isPremiere ? PREMIERE_LABEL_COLOR : Color.white;
	}

	/// <summary>
	/// Puts the sleeve's texture on the UITexture, loading it first.
	/// </summary>
	public void SetSleeveTexture(UITexture texture, long sleeveId)
	{
		SetSleeveTextureWithoutPremium(texture, sleeveId);
	}

	public void SetSleeveTextureWithoutPremium(UITexture texture, long sleeveId)
	{
		if (texture == null)
		{
			return;
		}
		string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture);
		if (!_sleeveTexturePaths.Contains(path))
		{
			_sleeveTexturePaths.Add(path);
		}
		Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(path, () =>
		{
			if (texture != null)
			{
				texture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false);
			}
		});
	}

	public void UnloadSleeveTexture()
	{
		if (_sleeveTexturePaths.Count > 0)
		{
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_sleeveTexturePaths);
			_sleeveTexturePaths.Clear();
		}
	}
}
