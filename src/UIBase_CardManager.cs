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
		// 進化後の表示
		public string Evo_Names = "";
		public string Evo_Costs = "";
		public string Evo_Atks = "";
		public string Evo_lifes = "";
		public CardBasePrm.ClanType clan;
		/// <summary>The card's kind: follower, spell or amulet.</summary>
		public CardBasePrm.CharaType cardType;
		// 進化できる (フォロワー) か
		public bool EvolOk;
		public bool isPremiere;
		/// <summary>How many of the card the deck holds, and how many it lacks (shown as virtual cards).</summary>
		public int mainCardNum;
		public int cardNumVirtual;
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
		/// <summary>Words the card's name, tribe or skill text must hold (space separated).</summary>
		public string Word = "";
		/// <summary>1: only cards owned; 2: only cards not owned; 0: either.</summary>
		public int Own;
		/// <summary>1: only cards that can be crafted and destructed; 2: only those that cannot; 0: either.</summary>
		public int Craftable;
		/// <summary>Each list, when not empty, keeps only cards with one of its values.</summary>
		public List<CardBasePrm.ClanType> Clans = new List<CardBasePrm.ClanType>();
		/// <summary>Costs; COST_MAX_FILTER stands for that cost and above.</summary>
		public List<int> Costs = new List<int>();
		public List<int> Rarities = new List<int>();
		public List<CardBasePrm.CharaType> CharTypes = new List<CardBasePrm.CharaType>();
		public List<int> CardSets = new List<int>();
		/// <summary>Only cards a deck of this format may hold (Format.All: any).</summary>
		public Format Format = Format.All;
		/// <summary>1: only foil cards; 2: only plain ones; 0: either.</summary>
		public int Foil;

		public const int COST_MAX_FILTER = 8;

		/// <summary>Whether the card passes every condition but ownership and favourites.</summary>
		public bool IsMatch(CardParameter card)
		{
			if (Clans.Count > 0 && !Clans.Contains(card.Clan))
			{
				return false;
			}
			if (Costs.Count > 0 && !Costs.Contains(Math.Min(card.Cost, COST_MAX_FILTER)))
			{
				return false;
			}
			if (Rarities.Count > 0 && !Rarities.Contains(card.Rarity))
			{
				return false;
			}
			if (CharTypes.Count > 0 && !CharTypes.Contains(card.CharType))
			{
				return false;
			}
			if (CardSets.Count > 0 && !CardSets.Contains(card.CardSetId))
			{
				return false;
			}
			if (Format != Format.All && !card.IsAvailableFormat(Format))
			{
				return false;
			}
			if ((Craftable == 1 && card.IsNotCraftDestruct) || (Craftable == 2 && !card.IsNotCraftDestruct))
			{
				return false;
			}
			if ((Foil == 1 && !card.IsFoil) || (Foil == 2 && card.IsFoil))
			{
				return false;
			}
			return IsWordMatch(card);
		}

		private bool IsWordMatch(CardParameter card)
		{
			if (string.IsNullOrEmpty(Word))
			{
				return true;
			}
			string text = string.Join("\n", card.CardName, card.TribeName, card.SkillDescription, card.EvoSkillDescription);
			foreach (string word in Word.Split(new[] { ' ', '\u3000' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (text.IndexOf(word, StringComparison.OrdinalIgnoreCase) < 0)
				{
					return false;
				}
			}
			return true;
		}

		public bool IsFavoriteState(FavoriteBit bit)
		{
			return (Favorite & bit) == bit;
		}
	}

	private static readonly Color PREMIERE_LABEL_COLOR = new Color(1f, 0.85f, 0.4f, 1f);

	/// <summary>The frame materials of the 3D cards.</summary>
	public readonly Card3DFrameManager _3dCardFrameManager = new Card3DFrameManager();

	private readonly List<CardObjData> _cardList = new List<CardObjData>();
	private List<CardObjData> _selectCardList = new List<CardObjData>();
	private long _sleeveId = Cute.ResourcesManager.DEFAULT_SLEEVE_ID;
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
	public void CreateSelectCards(GameObject parent, IList<int> cardIdList, int layer, bool is2D, Action onCreated, bool isPremium,
		CardMaster.CardMasterId masterId, long sleeveId = Cute.ResourcesManager.DEFAULT_SLEEVE_ID)
	{
		_isCreateEnd = false;
		_selectCardList = null;
		List<CardObjData> list = new List<CardObjData>();
		foreach (int id in cardIdList)
		{
			list.Add(CreateCard(parent, id, layer, isPremium, is2D));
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
		// the card circle clears the entries it has destroyed (MyPageCenterCard.CardAllDelete)
		foreach (CardObjData data in _cardList)
		{
			if (data != null && data.CardObj != null)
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

	private CardObjData CreateCard(GameObject parent, int cardId, int layer, bool isPremiere, bool is2D = false)
	{
		GameObject obj = is2D ? CreateListCard(parent, cardId) : parent != null ? NGUITools.AddChild(parent) : new GameObject();
		obj.name = "Card_" + cardId;
		if (!is2D)
		{
			obj.AddComponent<UITexture>();
		}
		// the card prefab tells the card it shows
		obj.AddComponent<CharIdx>().SetCardId(cardId);
		UIManager.GetInstance().SetLayerRecursive(obj.transform, layer);
		CardObjData data = new CardObjData();
		data.ids = cardId;
		data.CardObj = obj;
		data.isPremiere = isPremiere;
		obj.AddComponent<CharIdx>().SetCardId(cardId);
		CardParameter card = CardMaster.GetInstance().GetCardParameterFromId(cardId);
		if (!is2D)
		{
			AddCardParts(obj, card, layer);
		}
		if (card != null)
		{
			data.Names = card.CardName;
			data.Cost = card.Cost.ToString();
			data.Atks = card.Atk.ToString();
			data.lifes = card.Life.ToString();
			data.Evo_Names = card.CardName;
			data.Evo_Costs = card.Cost.ToString();
			data.Evo_Atks = card.EvoAtk.ToString();
			data.Evo_lifes = card.EvoLife.ToString();
			data.clan = card.Clan;
			data.cardType = card.CharType;
			data.EvolOk = card.CharType == CardBasePrm.CharaType.NORMAL;
		}
		return data;
	}

	/// <summary>
	/// A card of a 2D list: the card list template with its labels, its picture on a material of
	/// its own as the card's asset has it (the lists move it to the texture).
	/// </summary>
	private static GameObject CreateListCard(GameObject parent, int cardId)
	{
		GameObject obj = new CardCreator().Create(cardId, parent != null ? parent.transform : null, null, 1f, FormatBehaviorManager.GetDefaultBehaviour(Data.CurrentFormat));
		UITexture picture = obj.GetComponent<CardListTemplate>()._cardTexture;
		Material material = new Material((Shader)null);
		material.mainTexture = picture.mainTexture;
		picture.material = material;
		return obj;
	}

	/// <summary>
	/// The card's parts the screens look up: the base the sleeve is drawn on (its one level of
	/// detail) with the base's specular layer, the cost and name
	/// (and a follower's attack and life) labels, the kind's specular layer, and the collider
	/// that takes touches of the card (tagged a card).
	/// </summary>
	private static void AddCardParts(GameObject obj, CardParameter card, int layer)
	{
		MeshRenderer cardBase = new GameObject("CardBase").AddComponent<MeshRenderer>();
		cardBase.transform.parent = obj.transform;
		new GameObject("CardBase_Specular").AddComponent<MeshRenderer>().transform.parent = cardBase.transform;
		obj.tag = "Card";
		new GameObject("Collider").AddComponent<BoxCollider>().transform.parent = obj.transform;
		obj.AddComponent<LODGroup>().SetLODs(new[] { new LOD(1f, new Renderer[] { cardBase }) });
		bool isUnit = card != null && card.CharType == CardBasePrm.CharaType.NORMAL;
		AddCardLabel(obj, "Cost", card != null ? card.Cost.ToString() : "");
		AddCardLabel(obj, "Name", card != null ? card.CardName : "");
		if (isUnit)
		{
			AddCardLabel(obj, "Atk", card.Atk.ToString());
			AddCardLabel(obj, "Life", card.Life.ToString());
		}
		string specular = isUnit ? "SpecularUnit" : card != null && card.CharType == CardBasePrm.CharaType.SPELL ? "SpecularSpell" : "SpecularField";
		GameObject specularObj = new GameObject(specular);
		specularObj.AddComponent<MeshRenderer>();
		specularObj.transform.parent = obj.transform;
		UIManager.GetInstance().SetLayerRecursive(obj.transform, layer);
	}

	/// <summary>A label part of a card, the card decoration's clone ("Cost(Clone)/CostLabel").</summary>
	private static void AddCardLabel(GameObject card, string part, string text)
	{
		GameObject partObj = UnityEngine.Object.Instantiate(Resources.Load("Prefab/CardDeco/" + part) as GameObject, card.transform);
		partObj.transform.Find(part + "Label").GetComponent<UILabel>().text = text;
	}

	/// <summary>
	/// Sorts the ids by cost, then by id; with isNewSort the newest (largest) ids come first.
	/// </summary>
	public List<int> SortIDList(List<int> idList, CardMaster.CardMasterId masterId = CardMaster.CardMasterId.Default, bool isNewSort = false)
	{
		CardMaster master = CardMaster.GetInstance(masterId);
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

	/// <summary>
	/// The material of the card back: the sleeve last put on a texture, or the default one.
	/// </summary>
	public Material GetUIBaseSleeveTexture()
	{
		string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(_sleeveId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveMaterial, true);
		return Cute.Toolbox.ResourcesManager.LoadObject<Material>(path, true, false);
	}

	public void SetSleeveTextureWithoutPremium(UITexture texture, long sleeveId)
	{
		_sleeveId = sleeveId;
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

	/// <summary>
	/// The cards of the format's card master that pass the filter: ownership counts the cards
	/// held (and spot cards when included); the crafting view (isCraft) lists every card a
	/// deck of the format may hold.
	/// </summary>
	public IEnumerable<int> SelectAllCardIDInConditionMask(FilterParameter param, IFormatBehavior formatBehavior, bool isIncludingSpotCard, bool isCraft)
	{
		CardMaster master = CardMaster.GetInstance(formatBehavior.CardMasterId);
		return SelectCardIDInConditionMask(master.GetAllCardIds(), param, formatBehavior, isIncludingSpotCard)
			.Where(id => !isCraft || !master.GetCardParameterFromId(id).IsNotCraftDestruct);
	}

	/// <summary>The cards of the list (for example a pack's) that pass the filter.</summary>
	public IEnumerable<int> SelectCardIDInConditionMask(IEnumerable<int> cardIds, FilterParameter param, IFormatBehavior formatBehavior, bool isIncludingSpotCard = false)
	{
		CardMaster master = CardMaster.GetInstance(formatBehavior.CardMasterId);
		List<int> favorites = GameMgr.GetIns().GetDataMgr().FavoriteCardList;
		foreach (int id in cardIds)
		{
			CardParameter card = master.GetCardParameterFromId(id);
			if (card == null || !param.IsMatch(card))
			{
				continue;
			}
			int owned = formatBehavior.GetPossessionCardNum(id, isIncludingSpotCard);
			if ((param.Own == 1 && owned <= 0) || (param.Own == 2 && owned > 0))
			{
				continue;
			}
			bool isFavorite = favorites != null && favorites.Contains(id);
			if (!param.IsFavoriteState(isFavorite ? FilterParameter.FavoriteBit.FAVORITE : FilterParameter.FavoriteBit.NOT_FAVORITE))
			{
				continue;
			}
			yield return id;
		}
	}

	private readonly Dictionary<string, List<int>> _keyWordCache = new Dictionary<string, List<int>>();

	/// <summary>Forgets the cards found for search words, after the card master changed.</summary>
	public void ClearKeyWordCache()
	{
		_keyWordCache.Clear();
	}

	/// <summary>Adds the material a premium sleeve is drawn with to the paths to load.</summary>
	public void AddPremireSleevePath(ref List<string> pathList, Sleeve sleeve)
	{
		if (sleeve == null || !sleeve.IsPremiumSleeve)
		{
			return;
		}
		string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(sleeve.sleeve_id + "_material", Cute.ResourcesManager.AssetLoadPathType.SleeveTexture);
		if (!pathList.Contains(path))
		{
			pathList.Add(path);
		}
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
