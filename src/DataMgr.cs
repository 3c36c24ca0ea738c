/*
 * Holds the state that carries from the menus into a battle: the chosen battle type, both sides'
 * characters, sleeves, emotion sets and card lists, the enemy AI's parameters, the owned,
 * maintenance and new cards, class levels, and any special story setup. Most members are setters
 * and getters over private fields. Character lookups resolve ids through Data.Master's class
 * character list; when no row matches they return null, and derived class and skin ids fall back
 * to 0 or the override. The enemy deck is always set through SetCurrentEnemyDeckDataFromAIDeck,
 * which the story and quest helpers feed from their AI settings tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Wizard;

/// <summary>
/// What the coming battle and the deck screens need: the battle type, both players' class,
/// character, sleeve, emotions and decks, the enemy AI's settings, the cards the player owns and
/// the player's class levels.
/// </summary>
public class DataMgr
{
	/// <summary>
	/// Practice, Story and Quest are the single-player types. Every other type except None counts
	/// as a network battle in IsNetworkBattleType, so a new member is treated as networked unless
	/// it is added to IsSingleBattleType.
	/// </summary>
	public enum BattleType
	{
		None = 0,
		Practice,
		Story,
		Quest,
		FreeBattle,
		RankBattle,
		RoomBattle,
		RoomTwoPick,
		TwoPick,
		TwoPickBackdraft,
		TwoPickLeague,
		FreeTwoPick,
		Sealed,
		ColosseumNormal,
		ColosseumTwoPick,
		ColosseumHof,
		ColosseumWindFall,
		Gathering,
		GatheringMatch,
		CrisisJudgement,
	}

	/// <summary>
	/// Story battles that start from set conditions rather than the usual ones.
	/// </summary>
	public class SpecialBattleSetting
	{
		/// <summary>Whether the player goes first; null leaves it to the usual choice.</summary>
		public bool? PlayerPlayFirst;
		public string PlayerAttachSkillText;
		public string EnemyAttachSkillText;
		public int PlayerStartPp;
		public int EnemyStartPp;
		public int PlayerStartLife;
		public int EnemyStartLife;
		public string IdOverrideInBattleLogText;
		public bool ResultSkip;
	}

	// 1デッキの枚数
	public const int DEFAULT_DECK_MAX_COUNT = 40;

	/// <summary>
	/// Stays None until a mode sets it. All the instance battle-type checks below read this field.
	/// </summary>
	public BattleType m_BattleType = BattleType.None;
	public TwoPickFormat TwoPickFormat;
	public TitleUI.ImageType TitleImageType;

	// 敵 AI の設定
	public int m_EnemyAIDeckId = -1;
	/// <summary>
	/// -1 means no difficulty; the story and quest setups always pass -1.
	/// </summary>
	public int m_EnemyAIDifficulty = -1;
	public int m_EnemyAILogicLevel = 0;
	/// <summary>
	/// Starts at 20. The story and quest setups pass the current value back in, so it keeps
	/// whatever was last set.
	/// </summary>
	public int m_EnemyAIMaxLife = 20;
	public int m_EnemyAIStyleId = -1;
	public int m_EnemyAIEmoteId = -1;
	public bool m_EnemyAIUseInnerEmote = false;
	/// <summary>
	/// Filled by RegisterAllAIData and searched by file name when an AI enemy deck is set.
	/// </summary>
	public AIDataLibrary m_AIDataLibrary = new AIDataLibrary();

	public Dictionary<int, DeckData> m_RecommendDeckDataDict = new Dictionary<int, DeckData>();
	public DeckData _roomTwoPickDeckData;
	public DisplayDeckListParamData CurrentDeckListParamData;
	public List<int> FavoriteCardList = new List<int>();
	public SpotCardData SpotCardData = new SpotCardData();
	public QuestBattleData QuestBattleData { get; private set; }
	public int PuzzleQuestId;
	public PuzzleQuestBoard PuzzleQuestBoard;
	public int Practice3DfieldId;
	public int PracticeDifficultyDegreeId;
	public bool IsPreBuildDeck { get; private set; }
	public bool SelectRecommendDeck;
	public bool SkipStorySpecialBatlleResult { get; private set; }
	public SpecialBattleSetting SpecialBattleSettingInfo { get; private set; }

	private int m_PlayerCharaId;
	private int m_EnemyCharaId;
	private long m_PlayerSleeveId;
	private long m_EnemySleeveId;
	private string m_PlayerEmotionId = "";
	private string m_EnemyEmotionId = "";
	/// <summary>
	/// The class to report when the enemy was set by class id but no master character matched; -1
	/// means none. SetEnemyCharaId and ResetEnemyData set it back to -1.
	/// </summary>
	private int m_EnemyClassIdOverride = -1;
	private int m_SelectDeckId;
	private Format m_SelectDeckFormat = Format.Rotation;
	private bool m_SelectDefDeck;
	private bool m_SelectTrialDeck;
	/// <summary>
	/// Starts at DEFAULT_DECK_MAX_COUNT (40) and changes only through SetDeckMaxCount.
	/// </summary>
	private int m_DeckMaxCount = DEFAULT_DECK_MAX_COUNT;
	private bool m_IsDeckMaxCountFixed;
	private int m_SoroPlay3DFieldId;
	/// <summary>
	/// "NONE" until a story sets its track.
	/// </summary>
	private string m_StoryBgmId = "NONE";
	private List<int> m_CurrentDeckData = new List<int>();
	private List<int> m_CurrentEnemyDeckData = new List<int>();
	/// <summary>
	/// Owned count per card id. It is replaced with a copy on every set.
	/// </summary>
	private Dictionary<int, int> m_UserOwnCardData = new Dictionary<int, int>();
	private HashSet<int> m_MaintenanceCardIds = new HashSet<int>();
	private HashSet<int> m_NewCardIds = new HashSet<int>();
	/// <summary>
	/// Replaced by SetRecommendCachedDeckList, which never stores null.
	/// </summary>
	private IDictionary<int, IList<int>> m_RecommendCachedDeckList = new Dictionary<int, IList<int>>();
	private Dictionary<int, ClassCharaPrm> m_ClassPrmDic = new Dictionary<int, ClassCharaPrm>();
	private LitJson.JsonData m_RecoveryData;
	private deckSelectEnd m_DeckSelectEnd = new deckSelectEnd();

	/// <summary>
	/// Readies what is read before the first scene and again before a battle; the class levels
	/// come later with SetClassPrm and the computer's data as its files load, and a later load
	/// keeps both.
	/// </summary>
	public void Load()
	{
		// The ?? rebuilds only a field that was nulled, so class levels and AI data already loaded
		// survive a second Load.
		m_ClassPrmDic = m_ClassPrmDic ?? new Dictionary<int, ClassCharaPrm>();
		m_AIDataLibrary = m_AIDataLibrary ?? new AIDataLibrary();
	}

	public void BuildDeckData()
	{
		if (CurrentDeckListParamData != null)
		{
			var decks = CurrentDeckListParamData.GetDeckListByAttribute(DeckAttributeType.CustomDeck, Format.All);
			// The number of custom decks across all formats is passed as an unfixed max, so it is
			// ignored once a fixed max has been set.
			SetDeckMaxCount(decks.Count, false);
		}
	}

	#region バトル種別

	public static bool IsSingleBattleType(BattleType type)
	{
		return type == BattleType.Practice || type == BattleType.Story || type == BattleType.Quest;
	}

	public static bool IsNetworkBattleType(BattleType type)
	{
		// Sealed, for example, is neither None nor Practice, Story or Quest, so it counts as a
		// network battle.
		return type != BattleType.None && !IsSingleBattleType(type);
	}

	public static bool IsStoryBattleType(BattleType type)
	{
		return type == BattleType.Story;
	}

	/// <summary>
	/// Battles whose decks are bound to a format (rotation or unlimited) show its icon.
	/// </summary>
	public static bool IsEnableFormatIconBattleType(BattleType type)
	{
		// Practice shows the icon even though it is a single battle; no two-pick type shows it.
		return type == BattleType.FreeBattle || type == BattleType.RankBattle || type == BattleType.RoomBattle
			|| type == BattleType.Practice || type == BattleType.ColosseumNormal;
	}

	public bool IsFormatEnableBattleType()
	{
		// Narrower than IsEnableFormatIconBattleType: only free and rank battles count.
		return m_BattleType == BattleType.FreeBattle || m_BattleType == BattleType.RankBattle;
	}

	public bool IsRoomBattleType()
	{
		return m_BattleType == BattleType.RoomBattle || m_BattleType == BattleType.RoomTwoPick;
	}

	public bool IsTwoPickBattleType()
	{
		// RoomTwoPick counts here and also in IsRoomBattleType.
		return m_BattleType == BattleType.TwoPick || m_BattleType == BattleType.TwoPickBackdraft
			|| m_BattleType == BattleType.TwoPickLeague || m_BattleType == BattleType.FreeTwoPick
			|| m_BattleType == BattleType.RoomTwoPick || m_BattleType == BattleType.ColosseumTwoPick;
	}

	public bool IsColosseumBattleType()
	{
		return m_BattleType == BattleType.ColosseumNormal || m_BattleType == BattleType.ColosseumTwoPick
			|| m_BattleType == BattleType.ColosseumHof || m_BattleType == BattleType.ColosseumWindFall;
	}

	/// <summary>
	/// The higher-ranked format is shown only where the battle has no format of its own.
	/// </summary>
	public bool IsDipslayHighRankFormat()
	{
		return !IsFormatEnableBattleType();
	}

	#endregion

	#region キャラクター

	public ClassCharacterMasterData GetCharaPrmByCharaId(int charaId)
	{
		// Returns the first matching master row, or null when none matches.
		return Data.Master.ClassCharacterList.FirstOrDefault(c => c.chara_id == charaId);
	}

	public ClassCharacterMasterData GetCharaPrmBySkinId(int skinId)
	{
		return Data.Master.ClassCharacterList.FirstOrDefault(c => c.skin_id == skinId);
	}

	/// <summary>
	/// The class's leader: its base character, or with isDefault false the skin the player set.
	/// </summary>
	public ClassCharacterMasterData GetCharaPrmByClassId(int classId, bool isDefault = false)
	{
		// Unless isDefault is set, the player's chosen skin is tried first. A skin id of 0 or
		// less, or one not in the master list, falls through to the base character.
		if (!isDefault)
		{
			ClassCharaPrm prm;
			if (m_ClassPrmDic.TryGetValue(classId, out prm) && prm.skin_id > 0)
			{
				var skin = GetCharaPrmBySkinId(prm.skin_id);
				if (skin != null)
				{
					return skin;
				}
			}
		}
		// Null when the class has no base character row.
		return Data.Master.ClassCharacterList.FirstOrDefault(c => c.class_id == classId && c.IsBaseCharacter);
	}

	public string GetClanNameByKey(int classId)
	{
		return Data.SystemText.Get("Class_Name_" + classId);
	}

	public static string GetTribeNameByKey(int tribe)
	{
		return Data.Master.GetTribeNameText(tribe.ToString());
	}

	public void SetPlayerCharaId(int charaId) { m_PlayerCharaId = charaId; }
	public int GetPlayerCharaId() { return m_PlayerCharaId; }
	public ClassCharacterMasterData GetPlayerCharaData() { return GetCharaPrmByCharaId(m_PlayerCharaId); }

	public int GetPlayerClassId()
	{
		var chara = GetPlayerCharaData();
		return chara != null ? chara.class_id : 0;
	}

	public int GetPlayerSkinId()
	{
		var chara = GetPlayerCharaData();
		return chara != null ? chara.skin_id : 0;
	}

	public void SetPlayerCharaIdBySkinId(int skinId)
	{
		var chara = GetCharaPrmBySkinId(skinId);
		// An unknown skin leaves the current character unchanged.
		if (chara != null)
		{
			m_PlayerCharaId = chara.chara_id;
		}
	}

	public void SetPlayerCharaIdByClassId(int classId, bool isPrefix)
	{
		// isPrefix goes in as isDefault: true picks the base character, false the player's skin
		// for the class.
		var chara = GetCharaPrmByClassId(classId, isPrefix);
		if (chara != null)
		{
			m_PlayerCharaId = chara.chara_id;
		}
	}

	/// <summary>
	/// Clears the class override, so the class now comes from this character alone.
	/// </summary>
	public void SetEnemyCharaId(int charaId) { m_EnemyCharaId = charaId; m_EnemyClassIdOverride = -1; }
	public int GetEnemyCharaId() { return m_EnemyCharaId; }
	public ClassCharacterMasterData GetEnemyCharaData() { return GetCharaPrmByCharaId(m_EnemyCharaId); }

	public void SetEnemyClassId(int classId)
	{
		// Always the base character, never the player's skin. With no base row the character id
		// becomes 0 and the class is kept only in the override.
		var chara = GetCharaPrmByClassId(classId, true);
		m_EnemyCharaId = chara != null ? chara.chara_id : 0;
		m_EnemyClassIdOverride = classId;
	}

	public int GetEnemyClassId()
	{
		var chara = GetEnemyCharaData();
		// The override is used only when the character id finds no master row; it is -1 if no
		// class was ever set by id.
		return chara != null ? chara.class_id : m_EnemyClassIdOverride;
	}

	public int GetEnemySkinId()
	{
		var chara = GetEnemyCharaData();
		return chara != null ? chara.skin_id : 0;
	}

	/// <summary>
	/// The enemy leader faces the other way when its character says so.
	/// </summary>
	public int GetEnemyBattleSkillReverse()
	{
		var chara = GetEnemyCharaData();
		return chara != null ? chara.battle_skill_reverse : 0;
	}

	public void SetPlayerSleeveId(long sleeveId) { m_PlayerSleeveId = sleeveId; }
	public long GetPlayerSleeveId() { return m_PlayerSleeveId; }
	public void SetEnemySleeveId(long sleeveId) { m_EnemySleeveId = sleeveId; }
	public long GetEnemySleeveId() { return m_EnemySleeveId; }

	/// <summary>
	/// Null becomes empty, which the emotion lookups read as "use the skin id".
	/// </summary>
	public void SetPlayerEmotionId(string emotionId) { m_PlayerEmotionId = emotionId ?? ""; }
	public void SetEnemyEmotionId(string emotionId) { m_EnemyEmotionId = emotionId ?? ""; }
	public string GetPlayerEmotionId() { return m_PlayerEmotionId; }
	public string GetEnemyEmotionId() { return m_EnemyEmotionId; }

	public Dictionary<ClassCharaPrm.EmotionType, Emotion> GetEmotionDataBySkinId(string skinId)
	{
		Dictionary<ClassCharaPrm.EmotionType, Emotion> emotion;
		// A null id, a missing table or an unknown key all return a new empty dictionary, never
		// null.
		if (skinId != null && Data.Master._emotionDic != null && Data.Master._emotionDic.TryGetValue(skinId, out emotion))
		{
			return emotion;
		}
		return new Dictionary<ClassCharaPrm.EmotionType, Emotion>();
	}

	public Dictionary<ClassCharaPrm.EmotionType, Emotion> GetPlayerEmotionData()
	{
		// An explicit emotion set wins. Otherwise the skin id is used as text, e.g. skin 100 looks
		// up "100", and no character gives "0".
		return GetEmotionDataBySkinId(m_PlayerEmotionId != "" ? m_PlayerEmotionId : GetPlayerSkinId().ToString());
	}

	public Dictionary<ClassCharaPrm.EmotionType, Emotion> GetEnemyEmotionData()
	{
		return GetEmotionDataBySkinId(m_EnemyEmotionId != "" ? m_EnemyEmotionId : GetEnemySkinId().ToString());
	}

	#endregion

	#region クラスレベル

	/// <summary>
	/// The player's level and experience of each class, and the class's rank match state.
	/// </summary>
	public void SetClassPrm(JsonData classList, JsonData rankMatchList)
	{
		// The dictionary is replaced before the input is checked, so invalid input clears all
		// class levels instead of keeping the old ones.
		m_ClassPrmDic = new Dictionary<int, ClassCharaPrm>();
		if (classList == null || !classList.IsArray)
		{
			return;
		}
		for (int i = 0; i < classList.Count; i++)
		{
			var prm = new ClassCharaPrm(classList[i]);
			// When a class_id repeats, the last entry wins.
			m_ClassPrmDic[prm.class_id] = prm;
		}
		if (rankMatchList != null && rankMatchList.IsArray)
		{
			for (int i = 0; i < rankMatchList.Count; i++)
			{
				ClassCharaPrm prm;
				// Rank entries for classes that classList lacks are skipped. class_id must parse
				// as an int, or int.Parse throws.
				if (m_ClassPrmDic.TryGetValue(int.Parse(rankMatchList[i]["class_id"].ToString()), out prm))
				{
					prm.SetRankMatch(rankMatchList[i]);
				}
			}
		}
	}

	public ClassCharaPrm GetClassPrm(int classId)
	{
		ClassCharaPrm prm;
		return m_ClassPrmDic.TryGetValue(classId, out prm) ? prm : null;
	}

	public Dictionary<int, ClassCharaPrm> GetClassPrmDictionary()
	{
		// Returns the live dictionary, not a copy, so changes made through it are seen by
		// GetClassPrm.
		return m_ClassPrmDic;
	}

	#endregion

	#region デッキ

	public void SetSelectDeckId(int deckId) { m_SelectDeckId = deckId; }
	public int GetSelectDeckId() { return m_SelectDeckId; }
	public void SetSelectDeckFormat(Format format) { m_SelectDeckFormat = format; }
	public Format GetSelectDeckFormat() { return m_SelectDeckFormat; }
	public void SetSelectDefDeck(bool isDefDeck) { m_SelectDefDeck = isDefDeck; }
	public bool GetSelectDefDeck() { return m_SelectDefDeck; }
	public void SetSelectTrialDeck(bool isTrialDeck) { m_SelectTrialDeck = isTrialDeck; }
	public bool GetSelectTrialDeck() { return m_SelectTrialDeck; }
	public void SetIsPreBuildDeck(bool isPreBuildDeck) { IsPreBuildDeck = isPreBuildDeck; }

	/// <summary>
	/// The number of decks the player may keep; once fixed, only a fixing call changes it.
	/// </summary>
	public void SetDeckMaxCount(int count, bool isFixed)
	{
		// For example, after SetDeckMaxCount(5, true), BuildDeckData's (3, false) is ignored and 5
		// stays, while SetDeckMaxCount(8, true) replaces it.
		if (m_IsDeckMaxCountFixed && !isFixed)
		{
			return;
		}
		m_DeckMaxCount = count;
		m_IsDeckMaxCountFixed = isFixed;
	}

	public int GetDeckMaxCount() { return m_DeckMaxCount; }

	public void SetCurrentDeckData(IEnumerable<int> cardIds)
	{
		// The ids are copied into a new list, so later changes to the source don't reach the deck;
		// null gives an empty deck.
		m_CurrentDeckData = cardIds != null ? cardIds.ToList() : new List<int>();
	}

	public List<int> GetCurrentDeckData() { return m_CurrentDeckData; }

	public void SetCurrentEnemyDeckData(IEnumerable<int> cardIds)
	{
		m_CurrentEnemyDeckData = cardIds != null ? cardIds.ToList() : new List<int>();
	}

	public List<int> GetCurrentEnemyDeckData() { return m_CurrentEnemyDeckData; }

	/// <summary>
	/// The enemy plays an AI deck: its settings are kept and its cards come from the AI library; a
	/// character already set of the class stays.
	/// </summary>
	public void SetCurrentEnemyDeckDataFromAIDeck(int classId, int difficulty, int logicLevel, int maxLife, int deckId, int styleId, int emoteId, bool useInnerEmote = false)
	{
		// The class switches only when it differs, and a classId of 0 or less keeps the current
		// enemy.
		if (classId > 0 && classId != GetEnemyClassId())
		{
			SetEnemyClassId(classId);
		}
		m_EnemyAIDifficulty = difficulty;
		m_EnemyAILogicLevel = logicLevel;
		m_EnemyAIMaxLife = maxLife;
		m_EnemyAIDeckId = deckId;
		m_EnemyAIStyleId = styleId;
		m_EnemyAIEmoteId = emoteId;
		m_EnemyAIUseInnerEmote = useInnerEmote;
		// The AI deck is looked up under "ai/" by the master's file name for deckId. A deck not in
		// the library leaves the enemy with no cards.
		var deck = m_AIDataLibrary.SearchDeckData("ai/" + Data.Master.AIDeckFileNameList.GetFileName(deckId));
		SetCurrentEnemyDeckData(deck != null ? deck.CardIdList : new List<int>());
	}

	public void ResetEnemyData()
	{
		// The sleeve and the AI settings are left as they are; only the character, class override,
		// emotion set and cards are reset.
		m_EnemyCharaId = 0;
		m_EnemyClassIdOverride = -1;
		m_EnemyEmotionId = "";
		m_CurrentEnemyDeckData = new List<int>();
	}

	public void SetRecommendCachedDeckList(IDictionary<int, IList<int>> list)
	{
		// Null becomes an empty dictionary, so the field is never null.
		m_RecommendCachedDeckList = list ?? new Dictionary<int, IList<int>>();
	}

	public Dictionary<int, DeckData> GetRecommendDeckList() { return m_RecommendDeckDataDict; }

	// 選んだデッキにカードがない
	public bool IsSelectEmptyDeck() { return m_CurrentDeckData.Count == 0; }

	// デッキ選択の終わりの処理
	public deckSelectEnd GetDeckSelectData() { return m_DeckSelectEnd; }

	#endregion

	#region 所持カード

	public void SetUserOwnCardData(Dictionary<int, int> cardIdNumber)
	{
		// The dictionary is copied, so the caller may change theirs afterwards; a null argument
		// throws.
		m_UserOwnCardData = new Dictionary<int, int>(cardIdNumber);
	}

	/// <summary>
	/// The cards owned, by id; with the spot cards counted in when asked.
	/// </summary>
	public Dictionary<int, int> GetUserOwnCardData(bool isIncludingSpotCard)
	{
		if (!isIncludingSpotCard)
		{
			// Without spot cards this returns the stored dictionary itself; use
			// ClonePossessionCardDictionary for a copy.
			return m_UserOwnCardData;
		}
		var dic = new Dictionary<int, int>(m_UserOwnCardData);
		foreach (var pair in SpotCardData.GetAll())
		{
			int ownedCount;
			dic.TryGetValue(pair.Key, out ownedCount);
			// Spot counts are added to owned counts, e.g. 2 owned plus 1 spot gives 3. A card held
			// only as a spot card appears with its spot count.
			dic[pair.Key] = ownedCount + pair.Value;
		}
		return dic;
	}

	public Dictionary<int, int> ClonePossessionCardDictionary(bool isIncludingSpotCard)
	{
		return new Dictionary<int, int>(GetUserOwnCardData(isIncludingSpotCard));
	}

	public IList<int> GetPossessionCardIdList(bool isIncludingSpotCard)
	{
		// Cards with a count of zero or less are left out.
		return GetUserOwnCardData(isIncludingSpotCard).Where(pair => pair.Value > 0).Select(pair => pair.Key).ToList();
	}

	public int GetPossessionCardNum(int cardId, bool isIncludingSpotCard = false)
	{
		int ownedCount;
		// A card not in the table gives 0.
		GetUserOwnCardData(isIncludingSpotCard).TryGetValue(cardId, out ownedCount);
		return ownedCount;
	}

	/// <summary>
	/// The owned count of a card and of every card that shares its base card.
	/// </summary>
	public int GetPossessionBaseCardNum(int baseCardId, bool isIncludingSpotCard = false, CardMaster.CardMasterId cardMasterId = CardMaster.CardMasterId.Default)
	{
		var cardMaster = CardMaster.GetInstance(cardMasterId);
		int total = 0;
		// Every owned card is scanned, and those whose master entry names this base card are
		// summed. For example, two such cards held 2 and 1 give 3. Ids unknown to the card master
		// are skipped.
		foreach (var pair in GetUserOwnCardData(isIncludingSpotCard))
		{
			var param = cardMaster.GetCardParameterFromId(pair.Key);
			if (param != null && param.BaseCardId == baseCardId)
			{
				total += pair.Value;
			}
		}
		return total;
	}

	public void SetMaintenanceCardIds(JsonData cardIds)
	{
		// Cleared first, so invalid input means no card is under maintenance. Each entry must
		// parse as an int.
		m_MaintenanceCardIds = new HashSet<int>();
		if (cardIds == null || !cardIds.IsArray)
		{
			return;
		}
		for (int i = 0; i < cardIds.Count; i++)
		{
			m_MaintenanceCardIds.Add(int.Parse(cardIds[i].ToString()));
		}
	}

	public void SetMaintenanceCardIds(IEnumerable<int> cardIds)
	{
		// no list: no card is under maintenance
		m_MaintenanceCardIds = cardIds != null ? new HashSet<int>(cardIds) : new HashSet<int>();
	}

	public bool IsMaintenanceCard(int cardId)
	{
		return m_MaintenanceCardIds.Contains(cardId);
	}

	public void SetIsNewCard(int cardId, bool isNew)
	{
		if (isNew)
		{
			// Adding an id twice, or removing one that is absent, changes nothing.
			m_NewCardIds.Add(cardId);
		}
		else
		{
			m_NewCardIds.Remove(cardId);
		}
	}

	public bool IsNewCard(int cardId)
	{
		return m_NewCardIds.Contains(cardId);
	}

	#endregion

	#region ストーリー・クエスト

	public void SetStoryBgmID(string bgmId) { m_StoryBgmId = bgmId; }
	public string GetStoryBgmID() { return m_StoryBgmId; }
	public void SetSoroPlay3DFieldID(int fieldId) { m_SoroPlay3DFieldId = fieldId; }
	public int GetSoroPlay3DFieldID() { return m_SoroPlay3DFieldId; }
	public void SetQuestBattleData(QuestBattleData data) { QuestBattleData = data; }

	public void SetStoryAILogicAndDeckData(int enemyClassId, int aiId)
	{
		var setting = Data.Master.StoryAISettingList.GetSettingData(aiId);
		// Difficulty -1 and the current max life are passed through; the logic level, deck, style
		// and emotes come from the story AI settings row.
		SetCurrentEnemyDeckDataFromAIDeck(enemyClassId, -1, setting.LogicLevel, m_EnemyAIMaxLife, setting.DeckId, setting.StyleId, setting.EmoteId, setting.UseInnerEmote);
	}

	public void SetQuestAILogicAndDeckData(int enemyClassId, int aiId)
	{
		var setting = Data.Master.QuestAISettingList.GetSettingData(aiId);
		// The same as the story path, but reading the quest AI table.
		SetCurrentEnemyDeckDataFromAIDeck(enemyClassId, -1, setting.LogicLevel, m_EnemyAIMaxLife, setting.DeckId, setting.StyleId, setting.EmoteId, setting.UseInnerEmote);
	}

	public void SetSpecialBattleSetting(bool? playerPlayFirst, string playerAttachSkill, string enemyAttachSkill, int playerStartPP, int enemyStartPP, int playerStartLife, int enemyStartLife, string idOverrideInBattleLog, bool resultSkip)
	{
		SpecialBattleSettingInfo = new SpecialBattleSetting
		{
			PlayerPlayFirst = playerPlayFirst,
			PlayerAttachSkillText = playerAttachSkill,
			EnemyAttachSkillText = enemyAttachSkill,
			PlayerStartPp = playerStartPP,
			EnemyStartPp = enemyStartPP,
			PlayerStartLife = playerStartLife,
			EnemyStartLife = enemyStartLife,
			IdOverrideInBattleLogText = idOverrideInBattleLog,
			ResultSkip = resultSkip,
		};
		// The skip flag is mirrored here. ClearSpecialBattleSettingInfo leaves it set; only
		// ResetStorySpecialBattleResultSkipFlag turns it off.
		SkipStorySpecialBatlleResult = resultSkip;
	}

	public void ClearSpecialBattleSettingInfo()
	{
		SpecialBattleSettingInfo = null;
	}

	public void ResetStorySpecialBattleResultSkipFlag()
	{
		SkipStorySpecialBatlleResult = false;
	}

	#endregion

	#region 敵データ

	/// <summary>
	/// Loads the emotion table of the enemy's leader (its emotion set, or else its skin) unless
	/// it is loaded already.
	/// </summary>
	public void LoadEnemyClassData()
	{
		// Uses the same key rule as GetEnemyEmotionData, so the table loaded is the one that
		// lookup reads.
		string key = m_EnemyEmotionId != "" ? m_EnemyEmotionId : GetEnemySkinId().ToString();
		var names = new List<string>();
		Data.Master.GetEmotionTypePath(key, ref names);
		// The paths gathered for the key are loaded together with the key itself.
		Data.Master.DynamicLoadEmoteData(names, new List<string> { key });
	}

	/// <summary>
	/// Readies the enemy once its character and deck are set.
	/// </summary>
	public void LoadEnemy()
	{
		LoadEnemyClassData();
	}

	#endregion

	#region AI・復帰

	public void RegisterAllAIData()
	{
		// Fills the library that SetCurrentEnemyDeckDataFromAIDeck searches, so this must run
		// before AI enemy decks are set.
		m_AIDataLibrary.RegisterAll(Data.Master);
	}

	public void PrintAIDataLibraryOnlyDebug()
	{
		UnityEngine.Debug.Log("AI data: " + m_AIDataLibrary.Count);
	}

	public void SetRecoveryData(LitJson.JsonData data)
	{
		// GetRecoveryData and RecoveryData both read this same field.
		m_RecoveryData = data;
	}

	public LitJson.JsonData GetRecoveryData()
	{
		return m_RecoveryData;
	}

	public LitJson.JsonData RecoveryData
	{
		get { return m_RecoveryData; }
	}

	/// <summary>
	/// Keeps the single battle's recovery record before its file is deleted.
	/// </summary>
	public void CacheSingleRecovryData()
	{
		string path = Wizard.Battle.Recovery.OperationRecorderBase.RecordDirectoryPath + Wizard.Battle.Recovery.RecoveryRecordManagerBase.SingleRecoveryWrapper;
		// When no file exists, the earlier recovery data is kept rather than cleared.
		if (System.IO.File.Exists(path))
		{
			m_RecoveryData = Wizard.Battle.Recovery.RecoveryOperationInfo.ReadRecoveryFile(path);
		}
	}

	#endregion
}
