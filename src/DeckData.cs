using System.Collections.Generic;
using System.Linq;
using LitJson;
using Wizard;

/// <summary>
/// One deck: its id, format and kind, class, leader skin, sleeve, cards and battle record, and
/// the rules that say whether it may be taken into a battle.
/// </summary>
public class DeckData
{
	// デッキが使えない理由
	public enum UnusableReason
	{
		None = 0,
		MaintenanceCard,
		FormatRestrictCard,
		TooLittleCards,
		TooMuchCards,
		NonPossessionCard,
		Unknown,
	}

	public Format Format { get; private set; }
	public DeckAttributeType DeckAttributeType { get; private set; }

	// リーダースキンをランダムに選ぶか、その選択肢
	public bool IsSkinRandom { get; set; }
	public List<int> SelectRandomSkinIdList { get; set; }

	// メンテナンス中のカードを含むか
	public bool IsMaintenanceDeck { get; set; }

	// 借りているデッキ (ビルドデッキ・トライアルデッキ)
	public bool IsRentalDeck
	{
		get { return DeckAttributeType == DeckAttributeType.BuildDeck || DeckAttributeType == DeckAttributeType.TrialDeck; }
	}

	private int _deckId;
	private int _classId;
	private string _deckName = "";
	private long _sleeveId;
	private int _skinId;
	private bool _isComplete;
	private bool _isRecommendAvailable = true;
	private int _deckType = (int)GenerateDeckCodeTask.SubmitDeckType.NORMAL;
	private List<int> _cardIdList = new List<int>();
	private int _totalWin;
	private int _totalMatchCount;
	private int _rankWin;
	private int _rankMatchCount;

	public DeckData(Format format, DeckAttributeType deckAttributeType = DeckAttributeType.CustomDeck)
	{
		Format = format;
		DeckAttributeType = deckAttributeType;
		SelectRandomSkinIdList = new List<int>();
	}

	/// <summary>
	/// Reads a deck as the server sends it; a key left out keeps its value.
	/// </summary>
	public void Initialize(JsonData deck)
	{
		if (Has(deck, "deck_no")) { _deckId = deck["deck_no"].ToInt(); }
		// a deck made before its format is known (Format.Max) takes the one its entry gives
		if (Format == Format.Max && Has(deck, "deck_format")) { Format = Wizard.Data.ParseApiFormat(deck["deck_format"].ToInt()); }
		if (Has(deck, "class_id")) { _classId = deck["class_id"].ToInt(); }
		if (Has(deck, "deck_name")) { _deckName = deck["deck_name"].ToString(); }
		if (Has(deck, "sleeve_id")) { _sleeveId = deck["sleeve_id"].ToLong(); }
		if (Has(deck, "leader_skin_id")) { _skinId = deck["leader_skin_id"].ToInt(); }
		if (Has(deck, "deck_type")) { _deckType = deck["deck_type"].ToInt(); }
		if (Has(deck, "is_random_leader_skin")) { IsSkinRandom = deck["is_random_leader_skin"].ToBoolean(); }
		if (Has(deck, "random_leader_skin_id_list"))
		{
			SelectRandomSkinIdList = ReadIntList(deck["random_leader_skin_id_list"]);
		}
		if (Has(deck, "win_count")) { _totalWin = deck["win_count"].ToInt(); }
		if (Has(deck, "match_count")) { _totalMatchCount = deck["match_count"].ToInt(); }
		if (Has(deck, "rank_win_count")) { _rankWin = deck["rank_win_count"].ToInt(); }
		if (Has(deck, "rank_match_count")) { _rankMatchCount = deck["rank_match_count"].ToInt(); }
		if (Has(deck, "card_id_array"))
		{
			ParseCardIdList(deck);
		}
		_isComplete = Has(deck, "is_complete_deck") ? deck["is_complete_deck"].ToBoolean() : _cardIdList.Count == FormatBehaviorManager.GetDefaultBehaviour(Format).DeckCardNumMax;
	}

	public void ParseCardIdList(JsonData deck)
	{
		SetCardIdList(ReadIntList(deck["card_id_array"]), false);
	}

	public DeckData Clone()
	{
		DeckData clone = (DeckData)MemberwiseClone();
		clone._cardIdList = new List<int>(_cardIdList);
		clone.SelectRandomSkinIdList = new List<int>(SelectRandomSkinIdList);
		return clone;
	}

	public int GetDeckID() { return _deckId; }
	public void SetDeckID(int deckId) { _deckId = deckId; }
	public int GetDeckClassID() { return _classId; }
	public void SetDeckClassID(int classId) { _classId = classId; }
	public string GetDeckName() { return _deckName; }
	public void SetDeckName(string deckName) { _deckName = deckName ?? ""; }
	public long GetDeckSleeveID() { return _sleeveId; }
	public void SetDeckSleeveID(long sleeveId) { _sleeveId = sleeveId; }
	public bool GetDeckIsComplete() { return _isComplete; }
	public void SetDeckIsComplete(bool isComplete) { _isComplete = isComplete; }
	public int GetDeckType() { return _deckType; }
	public int GetTotalWin() { return _totalWin; }
	public int GetTotalMatchCount() { return _totalMatchCount; }
	public int GetRankWin() { return _rankWin; }
	public int GetRankMatchCount() { return _rankMatchCount; }

	// おすすめデッキが今使えるか
	public void SetDeckRecommend(bool isAvailable) { _isRecommendAvailable = isAvailable; }

	public List<int> GetCardIdList() { return _cardIdList; }

	/// <summary>
	/// Sets the cards; sorted by card id unless the order given is to be kept.
	/// </summary>
	public void SetCardIdList(List<int> cardIdList, bool isSort = true)
	{
		_cardIdList = cardIdList != null ? new List<int>(cardIdList) : new List<int>();
		if (isSort)
		{
			_cardIdList.Sort();
		}
	}

	public int GetRawSkinId() { return _skinId; }
	public void SetSkinId(int skinId) { _skinId = skinId; }

	/// <summary>
	/// The leader skin to show: the class's default with isDefaultSkin, otherwise one of the
	/// random choices when the deck picks at random, or the skin set, or the class's default
	/// when none is set.
	/// </summary>
	public int GetSkinId(bool isDefaultSkin = false)
	{
		if (!isDefaultSkin)
		{
			if (IsSkinRandom && SelectRandomSkinIdList.Count > 0)
			{
				return SelectRandomSkinIdList[UnityEngine.Random.Range(0, SelectRandomSkinIdList.Count)];
			}
			if (_skinId > 0)
			{
				return _skinId;
			}
		}
		ClassCharacterMasterData chara = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(_classId, true);
		return chara != null ? chara.skin_id : _skinId;
	}

	public bool IsDeckAttributeMatch(DeckAttributeType deckAttributeType)
	{
		return DeckAttributeType == deckAttributeType;
	}

	public bool IsDefaultDeck() { return DeckAttributeType == DeckAttributeType.DefaultDeck; }

	public bool IsRecommendDeck() { return DeckAttributeType == DeckAttributeType.RecommendDeck; }

	public bool IsNormalDeck() { return _deckType == (int)GenerateDeckCodeTask.SubmitDeckType.NORMAL; }

	public bool IsNoCard() { return _cardIdList.Count == 0; }

	// 表示できるデッキ: クラスが決まりカードがある
	public bool IsDisplayable() { return _classId > 0 && !IsNoCard(); }

	public bool IsUsable(bool canUseNonPossessionCard = false)
	{
		UnusableReason reason;
		return IsUsable(out reason, canUseNonPossessionCard);
	}

	/// <summary>
	/// Whether the deck may go into a battle of its format, and if not the first rule it
	/// breaks: no card under maintenance, every card allowed in the format and within its copy
	/// limit, the format's card count, and, for the player's own decks, only cards owned.
	/// </summary>
	public bool IsUsable(out UnusableReason reason, bool canUseNonPossessionCard = false)
	{
		IFormatBehavior behavior = FormatBehaviorManager.GetDefaultBehaviour(Format);
		CardMaster cardMaster = CardMaster.GetInstance(behavior.CardMasterId);
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		reason = UnusableReason.None;
		if (DeckAttributeType == DeckAttributeType.RecommendDeck && !_isRecommendAvailable)
		{
			reason = UnusableReason.Unknown;
			return false;
		}
		if (IsMaintenanceDeck || _cardIdList.Any(id => dataMgr.IsMaintenanceCard(id)))
		{
			reason = UnusableReason.MaintenanceCard;
			return false;
		}
		if (Format != Format.Max && IsBreakingFormatRule(cardMaster, behavior))
		{
			reason = UnusableReason.FormatRestrictCard;
			return false;
		}
		if (_cardIdList.Count < behavior.DeckCardNumMin)
		{
			reason = UnusableReason.TooLittleCards;
			return false;
		}
		if (_cardIdList.Count > behavior.DeckCardNumMax)
		{
			reason = UnusableReason.TooMuchCards;
			return false;
		}
		// (the hall of fame's and the windfall's decks are lent: their cards need not be owned)
		if (!canUseNonPossessionCard && DeckAttributeType == DeckAttributeType.CustomDeck && Format != Format.Hof && Format != Format.Windfall
			&& ContainsNonPossessionCard(_cardIdList, behavior))
		{
			reason = UnusableReason.NonPossessionCard;
			return false;
		}
		return true;
	}

	private bool IsBreakingFormatRule(CardMaster cardMaster, IFormatBehavior behavior)
	{
		foreach (IGrouping<int, CardParameter> sameKind in _cardIdList.Select(id => cardMaster.GetCardParameterFromId(id)).Where(p => p != null).GroupBy(p => p.BaseCardId))
		{
			CardParameter parameter = sameKind.First();
			if (!parameter.IsAvailableFormat(Format) || sameKind.Count() > parameter.GetSameKindNumMaxInFormat(Format, behavior))
			{
				return true;
			}
		}
		return _cardIdList.Any(id => cardMaster.GetCardParameterFromId(id) == null);
	}

	/// <summary>
	/// Whether the cards ask for more copies of a card than the player owns in the format's
	/// card pool.
	/// </summary>
	public static bool ContainsNonPossessionCard(List<int> cardIdList, IFormatBehavior formatBehavior)
	{
		IDictionary<int, int> pool = formatBehavior.GetCardPool(true);
		foreach (IGrouping<int, int> sameCard in cardIdList.GroupBy(id => id))
		{
			int ownedCount;
			pool.TryGetValue(sameCard.Key, out ownedCount);
			if (sameCard.Count() > ownedCount)
			{
				return true;
			}
		}
		return false;
	}

	private static bool Has(JsonData data, string key)
	{
		return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null;
	}

	private static List<int> ReadIntList(JsonData array)
	{
		List<int> list = new List<int>();
		if (array == null || !array.IsArray)
		{
			return list;
		}
		for (int i = 0; i < array.Count; i++)
		{
			list.Add(array[i].ToInt());
		}
		return list;
	}
}
