/*
 * Loads and holds the game's master data: localized text dictionaries, CSV tables for cards,
 * cosmetics, ranks, battle info and AI, and the extra config tables, with lookups over them.
 * Refresh queues master asset paths into the shared Paths list and starts a group load whose
 * callback runs LoadCardData. LoadCardData parses the tables in a fixed order, then either loads
 * the AI CSVs through LoadAICsv or goes straight to LoadEmoteData. LoadEmoteData loads one emotion
 * CSV per class character; its callback parses them, removes both asset groups and sets
 * isMasterDataLoaded. Text getters return the key itself when a lookup misses.
 */
using Cute;
using DG.Tweening;
using Pvp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Wizard.CharaStatus;

namespace Wizard
{
	/// <summary>
	/// Most of the state is a set of tables that each StartLoad method rebuilds from scratch, so
	/// calling a loader again replaces the earlier table rather than merging into it. A few
	/// loaders, such as StartLoadTutorial, StartLoadTutorialAreaSelect and StartLoadSystemText, add
	/// to collections that already exist instead.
	/// </summary>
	public class Master
	{
		#region コンストラクタ

		/// <summary>
		/// Only these two collections are created here; every other table stays null until its
		/// loader runs. Starting with an empty ClassCharacterList lets LoadEmoteData and
		/// StartLoadEmoteData loop zero times on an unloaded instance. An empty
		/// UiDownloadAdditionFileInfoList makes IsUiDownloadAdditionFile return false instead of
		/// throwing.
		/// </summary>
		public Master()
		{
			UiDownloadAdditionFileInfoList = new List<Master.FileInfo>();
			// no characters until the master loads
			ClassCharacterList = new List<ClassCharacterMasterData>();
		}

		#endregion // コンストラクタ

		#region メンバ定義

		// 能動的にチェックする AI ファイル名テーブル
		private const string AI_DECK_FILELIST_NAME    = "ai_deck_filelist";  // デッキ AI ファイル名
		/// <summary>
		/// Each list name is used twice: bare in Refresh to queue its download path, and with an
		/// ai/ prefix when the matching StartLoad method reads the list itself.
		/// </summary>
		private const string AI_EMOTE_FILELIST_NAME   = "ai_emote_filelist"; // エモート AI ファイル名
		private const string AI_STYLE_FILELIST_NAME   = "ai_style_filelist"; // AI スタイル ファイル名
		private const string AI_COMMON_FILELIST_NAME  = "ai_common_list";    // 共通 AI ファイル名
		private const string AI_ALLY_COMMON_FILELIST_NAME = "ai_ally_common_list";    // 共通 AI ファイル名

		// マスタ読み込み完了フラグ
		public bool isMasterDataLoaded = false;

		// 情绪配置文件名
		private string emotionPath;

		// ダウンロード参照に追加するファイル情報リスト
		public List<FileInfo> UiDownloadAdditionFileInfoList { get; set; }

		// キャラ
		public List<ClassCharacterMasterData> ClassCharacterList { get; private set; }
		// パック関連
		public Dictionary<int, int> PackRarityEffectOverrideDic { get; private set; }
		/// <summary>
		/// Filled by StartLoadGachaMaskDark. The pack id in column 0 is the key, and the whole row
		/// goes to the mask constructor; a repeated pack id makes Dictionary.Add throw.
		/// </summary>
		public Dictionary<int, CardPackManager.GachaMaskDark> GachaMaskDarkDic { get; private set; }

		// スリーブ
		public Dictionary<int, SleeveSeries>   SleeveSeriesIdDic   { get; set; }
		public Dictionary<int, SleeveCategory> SleeveCategoryIdDic { get; set; }
		/// <summary>
		/// Built by StartLoadSleeve, which creates a new manager and adds one Sleeve per CSV row.
		/// Lookups over the sleeves belong to SleeveMgr itself.
		/// </summary>
		public SleeveMgr                       SleeveMgr           { get; private set; }

		// スキン
		public Dictionary<int, LeaderSkinSeries> LeaderSkinSeriesIdDic { get; set; }

		// ビルドデッキ
		public Dictionary<int, BuildDeckSeries>       BuildDeckSeriesIdDic   { get; set; }
		/// <summary>
		/// Groups build-deck card rows by their _id, with the rows in file order inside each list;
		/// see StartLoadBuildDeckCards.
		/// </summary>
		public Dictionary<int, List<BuildDeckCard>>   BuildDeckCardListDic   { get; set; }

		// 階級
		public List<Rank>	RankList			{ get; set; }

		// エンブレム
		public EmblemMgr                   EmblemMgr           { get; private set; }
		public Dictionary<int, EmblemCategory> EmblemCategoryIdDic { get; set; }

		// 称号
		public DegreeMgr              DegreeMgr          { get; private set; }
		public Dictionary<int, DegreeCategory> DegreeCategoryIdDic { get; set; }

		// 国リスト
		public List<Country> CountryList { get; set; }

		// アイテム
		public List<Item>		ItemList		{ get; set; }
		public List<GiftTransition> GiftTransitionList { get; set; }

		// バトルテーブル
		public List<BattleInformation>                BattleInfo          { get; set; }
		/// <summary>
		/// Maps a ChaosId to its list of class ids, one entry per row of battle/class_info_list. A
		/// repeated ChaosId makes LoadClassInfoList throw.
		/// </summary>
		public Dictionary<int, List<int>>             ClassInfomationOrder { get; set; }
		/// <summary>
		/// Unlike BattleInfo, this list is stored exactly as read from battle/fusion_info, with no
		/// priority filtering or sorting.
		/// </summary>
		public List<BattleInformation>                FusionBattleInfo    { get; set; }

		// バトル
		public List<string> WhenPlayEffectKeywordMaster { get; set; }

		// パズル
		public List<PuzzleQuestData>                PuzzleQuestDataList { get; private set; }

		// 解説
		public Dictionary<int, List<TutorialData>> TutorialDictionary { get; set; }
		public List<TutorialAreaSelect>            TutorialAreaSelectList { get; set; }

		// プラクティスAI変動表
		public List<AICardDataAsset>               AICommonDataList    { get; set; }
		/// <summary>
		/// Like AICommonDataList, this stays null until the first AI load. RegisterAICommonCsvPath
		/// and StartLoadAICommonData treat that null as the sign that the ally common files still
		/// have to be fetched and parsed.
		/// </summary>
		public List<AICardDataAsset>               AIAllyCommonDataList    { get; set; }
		/// <summary>
		/// Cache of deck AI rows keyed by the file name with its ai/ prefix. StartLoadAIDeckData
		/// creates it on first use, so each deck file is parsed at most once.
		/// </summary>
		public Dictionary<string, List<AICardDataAsset>> AIDeckDic         { get; set; }

		// AIスタイル変動表
		public List<AIPolicyDataAsset>                   AIStyleCommonDataList      { get; set; }
		/// <summary>
		/// Per-style AI rows keyed by the ai/-prefixed file name. StartLoadAIStyleData adds entries
		/// lazily, and nothing in this class removes them.
		/// </summary>
		public Dictionary<string, List<AIPolicyDataAsset>> AIStyleDic               { get; set; }

		// AIエモート変動表
		public Dictionary<string, List<AIEmoteDataAsset>>  AIEmoteDic                { get; set; }
		/// <summary>
		/// The outer key is a class character's skin_id as a string; the inner key is the emotion
		/// type cast from each row's emotion_id. Only the first row for each type is kept.
		/// StartLoadEmoteData rebuilds it, and DynamicLoadEmoteData extends it.
		/// </summary>
		public Dictionary<string, Dictionary<ClassCharaPrm.EmotionType, Emotion>> _emotionDic { get; set; }

		// 各種AI設定表
		public PracticeAISettingDataSet  PracticeAISettingList    { get; set; }
		public StoryAISettingDataSet     StoryAISettingList       { get; set; }
		/// <summary>
		/// Quest AI settings reuse the story data set type. They come from ai/quest_ai_setting and
		/// are read through Utility.ConvertCSV rather than ConvertCSV_Array.
		/// </summary>
		public StoryAISettingDataSet     QuestAISettingList       { get; set; }
		public RankMatchAISettingDataSet RankMatchAISettingList   { get; set; }

		// 共通AIファイル名一覧
		public List<string> AICommonFileNameList { get; set; }

		// 共通AIファイル名一覧
		public List<string> AIAllyCommonFileNameList { get; set; }

		// デッキAIファイル名テーブル
		public AIDeckFileNameList AIDeckFileNameList { get; set; }

		// エモートAIファイル名テーブル
		public AIEmoteFileNameList AIEmoteFileNameList { get; set; }

		// スタイルAIファイル名テーブル
		public AIStyleFileNameList AIStyleFileNameList { get; set; }

		// 解説保持リスト
		private IDictionary<string, string> TutorialDic { get; set; }

		// バトルのキーワード
		public IDictionary<string, string>	BattleKeyWordDic			{ get; private set; }
		/// <summary>
		/// These two replace tables are filled from comma-separated values by their StartLoad
		/// methods; the JSON keys themselves are dropped.
		/// </summary>
		public IDictionary<string, string>	BattleKeywordReplaceDic	{ get; private set; }
		public IDictionary<string, string>	CardFilterKeywordReplaceDic	{ get; private set; }
		/// <summary>
		/// Maps each Battle_keyword_Title_ key to its title text. It holds only the titles that
		/// were accepted into BattleKeyWordDic.
		/// </summary>
		public IDictionary<string, string>	BattleKeyWordTitleDic		{ get; private set; }

		// エモートワード
		public IDictionary<string, string>	EmoteWordDic	{ get; set; }

		// カード名
		private IDictionary<string, string>	CardNameDic					{ get; set; }

		// 種族名
		private IDictionary<string, string>	TribeNameDic				{ get; set; }

		// スキル説明
		private IDictionary<string, string>	SkillDescDic				{ get; set; }

		// フレーバーテキスト
		private IDictionary<string, string>	FlavourTextDic				{ get; set; }

		// 武具略
		private IDictionary<string, string> ItemTextDic					{ get; set; }
		/// <summary>
		/// Filled from text/arenatext. LoadCardData also merges the same file into the shared
		/// system text through StartLoadSystemText, so arena strings can be reached through
		/// GetArenaText and through system text.
		/// </summary>
		private IDictionary<string, string> ArenaTextDic				{ get; set; }

		// スリーブ
		public	IDictionary<string, string> SleeveTextDic				{ get; private set; }
		private IDictionary<string, string> SleeveSeriesTextDic			{ get; set; }
		private IDictionary<string, string> SleeveCategoryTextDic		{ get; set; }
		private IDictionary<string, string> SleeveProductTextDic		{ get; set; }

		// スキン
		 public	IDictionary<string, string> LeaderSkinProductTextDic	{ get; set; }
		private IDictionary<string, string> LeaderSkinSeriesTextDic		{ get; set; }

		// ビルドデッキ
		private IDictionary<string, string> BuildDeckProductTextDic		{ get; set; }
		private IDictionary<string, string> BuildDeckSeriesTextDic		{ get; set; }

		// ClassChara
		 public	IDictionary<string, string> ClassCharaTextDic			{ get; private set; }

		// エンブレム
		public	IDictionary<string, string> EmblemTextDic				{ get; private set; }
		private IDictionary<string, string> EmblemCategoryTextDic		{ get; set; }

		// 称号
		public	IDictionary<string, string> DegreeTextDic				{ get; private set; }
		private IDictionary<string, string> DegreeCategoryTextDic		{ get; set; }
		private IDictionary<string, string> DegreeAchievementTextDic	{ get; set; }

		// マスターランキングシーズン番号
		public IDictionary<int, string>	MasterRankingSeasonTextDic	{ get; set; }

		/// <summary>
		/// Built by StartLoadCardSetNameText from paired _long and _short keys. Setup runs once,
		/// after all names have been added.
		/// </summary>
		public CardSetNameMgr CardSetNameMgr { get; private set; }
		// カードのボイス一覧
		private IDictionary<string, string>	CardVoiceTextDic			{ get; set; }
		/// <summary>
		/// Column 0 of each row of card/card_detail_voice_ignore_master, in file order.
		/// </summary>
		public List<string> CardDetailVoiceIgnoreList { get; private set; }

		// バトルテストキーワード
		private IDictionary<string, string>	PracticeTextDic				{ get; set; }

		// ストーリー
		private IDictionary<string, string> StorySectionTitleTextDic	{ get; set; }

		// ソート順テーブル
		public IDictionary<int, List<int>> RelationCardSortDic { get; private set; }

		// カードフィルターキーワードテーブル
		public CardFilterKeyWordMaster CardFilterKeyWord { get; private set; }

		// fe17 : 运营活动聊天信息
		public List<NtShareChatMaster>                NtShareEventChatList                                         { get; set; }

		// fe17 : 运营活动界面设置
		public IDictionary<int, NtShareEventSettingMaster> NtShareEventSettingDic                                       { get; set; }

		// fe17 : 闯关失败条件
		public IDictionary<int, NtBattleFailConditionMaster> NtBattleFailConditionDic                                      { get; set; }

		// fe17 : 闯关失败条件 跳转的宝物
		public IDictionary<int, NtBattleFailJumpItemMaster> NtBattleFailJumpItemDic                                      { get; set; }

		// fe17 ： 第一次游戏的引导 dialogue
		public List<ZenvalorNewerGuideData>            newerGuideDatas                                             { get; set; }

		// fe17 ： CG
		public List<ZenvalorCGData>                    ntCGDatas                                                   { get; set; } = new List<ZenvalorCGData>();

		// BGM
		public List<ZenvalorBgmData>                   bgmDatas                                                    { get; set; }


		// 黒闪カード
		public Dictionary<int, List<int>> GleamingGemListMaster { get; set; }

		// 辉光水晶
		public Dictionary<int, List<int>> RadiantCrystalListMaster { get; set; }

		/// <summary>
		/// 晶
		/// </summary>
		public List<int> GetGleamingGemList(int classId)
		{
			// Returns the stored list itself, so callers share it with the master. A class id with
			// no row gives null, not an empty list. LoadCardData must already have set the
			// dictionary, otherwise ContainsKey is called on null and throws.
			if(GleamingGemListMaster.ContainsKey(classId))
				return GleamingGemListMaster[classId];

			return null;
		}

		/// <summary>
		/// 辉光水晶
		/// </summary>
		public List<int> GetRadiantCrystalList(int classId)
		{
			// Same lookup as GetGleamingGemList, over the radiant crystal table. An unknown class
			// id gives null.
			if(RadiantCrystalListMaster.ContainsKey(classId))
				return RadiantCrystalListMaster[classId];

			return null;
		}

		// 物品的配置内容表
		public IDictionary<int, ZenvalorItemData>    ZenvalorItemDic				{ get; set; }
		// 物品的文本配置表
		public IDictionary<string,string>		ZenvalorItemTextDic			{ get; private set; }

		// 任务系统指引的csv Dictionary
		public IDictionary<int,ZenvalorMissionGuideData> ZenvalorMissionGuideDic			{ get;set; }
		/// <summary>
		/// Text used while mission guide rows are built. StartLoadNtMissionMasterText replaces it,
		/// so that call must come before the dictionary loader reads it.
		/// </summary>
		public IDictionary<string,string> ZenvalorMissionTextDic	{ get; private set; }

		// 跳转系统的配置数据文件
		public List<ZenvalorJumpTipsData>				ZenvalorJumpTipsList 	{ get; set; }
		/// <summary>
		/// StartLoadNtJumpTipsMasterText replaces this just before StartLoadNtJumpTips builds
		/// ZenvalorJumpTipsList with it.
		/// </summary>
		public IDictionary<string,string>				ZenvalorJumpTipsTextDic	{ get; private set; }

		// 简单的特效
		public IDictionary<int, ZenvalorSimpleEffect>		ZenvalorSimlpeEffectDic	{get; set; }

		// 新手指引的配置文本
		public IDictionary<int, ZenvalorTutorialData>	ZenvalorTutorialDic		{ get; set; }
		/// <summary>
		/// Tutorial text handed to the loader that builds ZenvalorTutorialDic;
		/// StartLoadNtTutorialText sets it.
		/// </summary>
		public IDictionary<string,string> 				ZenvalorTutorialTextDic	{ get; set; }

		// 分享配置文件
		public IDictionary<int, ZenvalorShareConfig>	ZenvalorShareConfigDic	{ get; set; }
		/// <summary>
		/// Share text handed to the loader that builds ZenvalorShareConfigDic;
		/// StartLoadNtShareConfigText sets it.
		/// </summary>
		public IDictionary<string, string>			ZenvalorShareConfigTextDic	{ get; set; }

		// 皮肤表
		public IDictionary<int, ZenvalorSkinData>    SkinDataDic { get; private set; }

		// 卡片换皮
		public IDictionary<int, int>                   CardShortIdDic          { get; private set; }

		// 表情的内容
		public IDictionary<long,ZenvalorEmotionData>		ZenvalorEmotionData 		{ get; private set; }

		// 加载界面的提示数据
		public IDictionary<int, ZenvalorLoadingTipData> ZenvalorLoadingTipsDic { get; set; }
		/// <summary>
		/// Both PreInitialize and LoadEmoteData reach StartLoadLoadingTipsConfig. Each call
		/// replaces this dictionary and ZenvalorLoadingTipsDic, so the later call's data is what
		/// stays.
		/// </summary>
		public IDictionary<string, string> ZenvalorLoadingTipsTextDic { get; private set; }

		// 兑换系统 fe55
		public IDictionary<int, ZenvalorExchangeData>		ZenvalorExchangeData 		{ get; private set; }

		/// <summary>
		/// 情绪内容填写
		/// </summary>
		public IDictionary<string, string> ZenvalorEmotionConfigTextDic { get; set; }

		// 称号
		public NtHonourMgr              NtHonourMgr          { get; private set; }

		/// <summary>
		/// Path group shared by Refresh and LoadEmoteData. Refresh appends every master path and
		/// hands the list to the group load. The emotion callback in LoadEmoteData later passes the
		/// same list to RemoveAssetGroup. Refresh appends without clearing, so the list also holds
		/// whatever earlier calls added.
		/// </summary>
		private List<string> Paths = new List<string>();


		#endregion // メンバ定義

		#region Refresh Load

		/// <summary>
		/// Entry point for a master load. It only queues paths and starts the group load; all
		/// parsing happens later in LoadCardData, which the group load's callback calls with the
		/// same aiLoadInfo. The names here are bare asset names, while LoadCardData reads the same
		/// assets with folder prefixes such as text/ or ai/.
		/// </summary>
		public void Refresh(AICsvLoadingInfo aiLoadInfo)
		{
			// The order of this list does not set the parse order; LoadCardData and LoadEmoteData
			// decide that with their own call sequences.
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nttutorialtext", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("tutorial_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("tutorial_areaselect_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("story_tutorial_master", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("cardnametext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("tribenametext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("skilldesctext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("flavourtext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("sleevenametext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("sleeveseriestext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("sleevecategorytext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("builddeckproducttext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("builddeckseriestext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("sleeveproducttext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("leaderskinproducttext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("leaderskinseriestext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("classcharanametext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("emblemtext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("emblemcategorytext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("degreetext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("degreecategorytext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("degreeachievementtext", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("masterrankingseasontext", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("battlekeyword", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("battlekeywordreplace", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("cardfilterkeywordreplace", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("emotetext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("itemtext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("arenatext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("cardsetnametext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("cardvoicetext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("practicetext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("countrytext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("storysectiontitletext", ResourcesManager.AssetLoadPathType.Master, false));

			// その他マップ
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("card_detail_voice_ignore_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("relationcardsort", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("class_chara_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("pack_rarity_effect_override", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("gacha_mask_dark", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("build_deck_package_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("build_deck_series_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("sleeve_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("sleeve_series_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("sleeve_category_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("leader_skin_series_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("emblem_data", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("emblem_category_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("degree_data", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("degree_category_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("country_data", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("rank_data", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("item_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("gift_transition", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("battle_info", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("fusion_info", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("puzzle_data", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("class_info_list", ResourcesManager.AssetLoadPathType.Master, false));
			// color_code is requested from the MasterEtc location rather than Master. Nothing in
			// this class parses it directly; LoadCardData calls ColorCode.BuildData once the group
			// callback is running.
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("color_code", ResourcesManager.AssetLoadPathType.MasterEtc, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("card_filter_keyword_master", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("when_play_effect_keyword_master", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("gleaming_gem_list", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("radiant_crystal_list", ResourcesManager.AssetLoadPathType.Master, false));

			// Text
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("battlelogtext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("battlekeywordcategory", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("battleinfotext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("fusioninfotext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("arenatext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("firsttipstext", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("chaostext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("puzzletext", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("ai_style_common", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("practice_ai_setting", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("story_ai_setting", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("quest_ai_setting", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("rm_ai_setting", ResourcesManager.AssetLoadPathType.Master, false));

			// The five AI name-list files are queued here so that LoadCardData can read them. The
			// individual AI CSVs they name are fetched later, on demand, through the LoadAICsv
			// family.
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(AI_DECK_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(AI_COMMON_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(AI_ALLY_COMMON_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(AI_EMOTE_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(AI_STYLE_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("stage_choice_id_list", ResourcesManager.AssetLoadPathType.Master, false));

			// 卡片换皮Csv 写在这里是为了方便该了csv 地址
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("card_master_short_id", ResourcesManager.AssetLoadPathType.Master, false));
			// 闲置界面换皮文本，写在这里是为了改csv方便
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("leader_skin_cv_text_id", ResourcesManager.AssetLoadPathType.Master, false));
			// loading界面的tipsId
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_loading_tips", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_loading_tips_master", ResourcesManager.AssetLoadPathType.Master, false));

			// 账号注册信息
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(SignAppearInfo.configName, ResourcesManager.AssetLoadPathType.Master, false));
			// 电话前缀号 fe38
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(AreaCodeInfo.configName, ResourcesManager.AssetLoadPathType.Master, false));

			// 性别信息表 fe25
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(NtSexInfo.configName, ResourcesManager.AssetLoadPathType.Master, false));

			// 物品表 fe48
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(NtShopItemInfo.configName, ResourcesManager.AssetLoadPathType.Master, false));

			// zenvalor 专用
			// 物品表
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_itemmaster", ResourcesManager.AssetLoadPathType.Master, false));
			// 跳转系统
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_jump_tipsmaster", ResourcesManager.AssetLoadPathType.Master, false));
			// 任务指引
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_mission_task_guidemaster", ResourcesManager.AssetLoadPathType.Master, false));
			// 新手引导
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_firsttipsmaster", ResourcesManager.AssetLoadPathType.Master, false));
			// 分享表
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_share_configmaster", ResourcesManager.AssetLoadPathType.Master, false));
			// 闯关失败条件配置
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_battle_fail_conditions", ResourcesManager.AssetLoadPathType.Master, false));
			// 闯关失败条件的跳转
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_battle_fail_jumpitem", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_mission_task_guide", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_item", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_jump_tips", ResourcesManager.AssetLoadPathType.Master, false));

			// 分享
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_share_config", ResourcesManager.AssetLoadPathType.Master, false));
			// 简单特效
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_simple_effect", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_firsttips_master", ResourcesManager.AssetLoadPathType.Master, false));

			// 情绪功能
			emotionPath = "nt_stamp_master";
			// emotionPath is kept in a field so that LoadEmoteData can build the zenvalor/ path
			// for the stamp config. If Refresh has not run, that concatenation yields only the
			// prefix.
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath(emotionPath, ResourcesManager.AssetLoadPathType.Master, false));

			// 兑换系统 fe55
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("exchange_info", ResourcesManager.AssetLoadPathType.Master, false));

			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_stampmaster", ResourcesManager.AssetLoadPathType.Master, false));

			// 运营的配置表
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("ntshare_event_chat", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("ntshare_event_viewsetting", ResourcesManager.AssetLoadPathType.Master, false));

			// 新手引导
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("tutorial_plus_front", ResourcesManager.AssetLoadPathType.Master, false));

			// 称号
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_honour", ResourcesManager.AssetLoadPathType.Master, false));
			// CG / BGM
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_bg_modify", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_bgm", ResourcesManager.AssetLoadPathType.Master, false));

			// The callback is the only route into LoadCardData from here. LoadEmoteData later
			// removes this same Paths group, so the assets queued above are released only after
			// the emotion CSVs are parsed.
			Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(
				Paths,
				() =>
				{
					// aiLoadInfo is passed through unchanged. A null value means LoadCardData
					// skips the AI CSV step.
					LoadCardData(aiLoadInfo);
				}, true);
		}

		// 加载卡片数据
		private void LoadCardData(AICsvLoadingInfo aiLoadInfo)
		{
			// 解説配置表をロード
			StartLoadTutorialText(Toolbox.ResourcesManager.GetAssetTypePath("text/nttutorialtext", ResourcesManager.AssetLoadPathType.Master));
			// The tutorial text dictionary must be filled first, because StartLoadTutorial
			// translates popup_title and text1 to text3 through GetTutorialText while it reads
			// each row.
			StartLoadTutorial(Toolbox.ResourcesManager.GetAssetTypePath("tutorial/tutorial_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadTutorialAreaSelect(Toolbox.ResourcesManager.GetAssetTypePath("tutorial/tutorial_areaselect_master", ResourcesManager.AssetLoadPathType.Master));
			// Story tutorials go through the same loader. It appends into TutorialDictionary
			// instead of replacing it, so a row whose tutorial_id was already seen joins the
			// existing list.
			StartLoadTutorial(Toolbox.ResourcesManager.GetAssetTypePath("tutorial/story_tutorial_master", ResourcesManager.AssetLoadPathType.Master));
			
			// テキストロード
			StartLoadCardNameText(Toolbox.ResourcesManager.GetAssetTypePath("text/cardnametext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadTribeNameText(Toolbox.ResourcesManager.GetAssetTypePath("text/tribenametext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSkillDescText(Toolbox.ResourcesManager.GetAssetTypePath("text/skilldesctext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadFlavourText(Toolbox.ResourcesManager.GetAssetTypePath("text/flavourtext", ResourcesManager.AssetLoadPathType.Master));
			
			StartLoadSleeveText(Toolbox.ResourcesManager.GetAssetTypePath("text/sleevenametext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSleeveSeriesText(Toolbox.ResourcesManager.GetAssetTypePath("text/sleeveseriestext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSleeveCategoryText(Toolbox.ResourcesManager.GetAssetTypePath("text/sleevecategorytext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSleeveProductText(Toolbox.ResourcesManager.GetAssetTypePath("text/sleeveproducttext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadLeaderSkinProductText(Toolbox.ResourcesManager.GetAssetTypePath("text/leaderskinproducttext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadLeaderSkinSeriesText(Toolbox.ResourcesManager.GetAssetTypePath("text/leaderskinseriestext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadBuildDeckProductText(Toolbox.ResourcesManager.GetAssetTypePath("text/builddeckproducttext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadBuildDeckSeriesText(Toolbox.ResourcesManager.GetAssetTypePath("text/builddeckseriestext", ResourcesManager.AssetLoadPathType.Master));
			
			StartLoadClassCharaText(Toolbox.ResourcesManager.GetAssetTypePath("text/classcharanametext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadEmblemText(Toolbox.ResourcesManager.GetAssetTypePath("text/emblemtext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadEmblemCategoryText(Toolbox.ResourcesManager.GetAssetTypePath("text/emblemcategorytext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadDegreeText(Toolbox.ResourcesManager.GetAssetTypePath("text/degreetext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadDegreeCategoryText(Toolbox.ResourcesManager.GetAssetTypePath("text/degreecategorytext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadDegreeAchievementText(Toolbox.ResourcesManager.GetAssetTypePath("text/degreeachievementtext", ResourcesManager.AssetLoadPathType.Master));
			
			StartLoadMasterRankingSeazonText(Toolbox.ResourcesManager.GetAssetTypePath("text/masterrankingseasontext", ResourcesManager.AssetLoadPathType.Master));
			
			StartLoadBattleKeyWordText(Toolbox.ResourcesManager.GetAssetTypePath("text/battlekeyword", ResourcesManager.AssetLoadPathType.Master));
			StartLoadBattleKeyWordReplaceText(Toolbox.ResourcesManager.GetAssetTypePath("text/battlekeywordreplace", ResourcesManager.AssetLoadPathType.Master));
			StartLoadCardFilterKeyWordReplaceText(Toolbox.ResourcesManager.GetAssetTypePath("text/cardfilterkeywordreplace", ResourcesManager.AssetLoadPathType.Master));
			StartLoadEmoteMasterText(Toolbox.ResourcesManager.GetAssetTypePath("text/emotetext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadItemMasterText(Toolbox.ResourcesManager.GetAssetTypePath("text/itemtext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadArenaMasterText(Toolbox.ResourcesManager.GetAssetTypePath("text/arenatext", ResourcesManager.AssetLoadPathType.Master));
			// Card set names also feed the shared system text dictionary with every key that has
			// neither a _long nor a _short suffix. This happens before the StartLoadSystemText
			// calls below merge more files into that dictionary.
			StartLoadCardSetNameText(Toolbox.ResourcesManager.GetAssetTypePath("text/cardsetnametext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadCardVoiceText(Toolbox.ResourcesManager.GetAssetTypePath("text/cardvoicetext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadPracticeText(Toolbox.ResourcesManager.GetAssetTypePath("text/practicetext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadStorySectionTitleText(Toolbox.ResourcesManager.GetAssetTypePath("text/storysectiontitletext", ResourcesManager.AssetLoadPathType.Master));
			
			// These calls merge into Data.SystemText.TextDictionary, using its region code, rather
			// than into a table of this class. How repeated keys are handled there is up to
			// LocalizeJson.Parse.
			StartLoadSystemText(Toolbox.ResourcesManager.GetAssetTypePath("text/battlelogtext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSystemText(Toolbox.ResourcesManager.GetAssetTypePath("text/battlekeywordcategory", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSystemText(Toolbox.ResourcesManager.GetAssetTypePath("text/battleinfotext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSystemText(Toolbox.ResourcesManager.GetAssetTypePath("text/fusioninfotext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSystemText(Toolbox.ResourcesManager.GetAssetTypePath("text/arenatext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSystemText(Toolbox.ResourcesManager.GetAssetTypePath("text/firsttipstext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSystemText(Toolbox.ResourcesManager.GetAssetTypePath("text/chaostext", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSystemText(Toolbox.ResourcesManager.GetAssetTypePath("text/puzzletext", ResourcesManager.AssetLoadPathType.Master));

			// その他マップ
			StartLoadCardDetailVoiceIgnoreData(Toolbox.ResourcesManager.GetAssetTypePath("card/card_detail_voice_ignore_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadRelationCardSort(Toolbox.ResourcesManager.GetAssetTypePath("card/relationcardsort", ResourcesManager.AssetLoadPathType.Master));
			// Class characters must load here, before LoadEmoteData, because that method builds
			// one emotion CSV path per entry in ClassCharacterList. This loader also reads the
			// player's acquired skin list.
			StartLoadClassCharacter(Toolbox.ResourcesManager.GetAssetTypePath("chara/class_chara_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadPackRarityEffectOverride(Toolbox.ResourcesManager.GetAssetTypePath("pack/pack_rarity_effect_override", ResourcesManager.AssetLoadPathType.Master));
			StartLoadGachaMaskDark(Toolbox.ResourcesManager.GetAssetTypePath("pack/gacha_mask_dark", ResourcesManager.AssetLoadPathType.Master));
			StartLoadBuildDeckCards(Toolbox.ResourcesManager.GetAssetTypePath("builddeck/build_deck_package_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadBuildDeckSeries(Toolbox.ResourcesManager.GetAssetTypePath("builddeck/build_deck_series_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSleeve(Toolbox.ResourcesManager.GetAssetTypePath("sleeve/sleeve_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSleeveSeries(Toolbox.ResourcesManager.GetAssetTypePath("sleeve/sleeve_series_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSleeveCategory(Toolbox.ResourcesManager.GetAssetTypePath("sleeve/sleeve_category_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadSkinSeries(Toolbox.ResourcesManager.GetAssetTypePath("skin/leader_skin_series_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadEmblem(Toolbox.ResourcesManager.GetAssetTypePath("emblem/emblem_data", ResourcesManager.AssetLoadPathType.Master));
			StartLoadEmblemCategory(Toolbox.ResourcesManager.GetAssetTypePath("emblem/emblem_category_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadDegree(Toolbox.ResourcesManager.GetAssetTypePath("degree/degree_data", ResourcesManager.AssetLoadPathType.Master));
			StartLoadDegreeCategory(Toolbox.ResourcesManager.GetAssetTypePath("degree/degree_category_master", ResourcesManager.AssetLoadPathType.Master));
			StartLoadCountry(Toolbox.ResourcesManager.GetAssetTypePath("etc/country_data", ResourcesManager.AssetLoadPathType.Master));
			StartLoadRank(Toolbox.ResourcesManager.GetAssetTypePath("rank/rank_data", ResourcesManager.AssetLoadPathType.Master));
			StartLoadItem(Toolbox.ResourcesManager.GetAssetTypePath("item/item_master", ResourcesManager.AssetLoadPathType.Master));
			// LoadList fills each row through ReadFromCsv.ReadCsvColumns. The gift transition
			// table is kept as a plain list in file order.
			GiftTransitionList		= LoadList<GiftTransition>(GetFilename("item/gift_transition"));
			// バトルテーブルロード
			StartLoadBattleInfo();
			LoadClassInfoList();
			FusionBattleInfo	= LoadList<BattleInformation>(GetFilename("battle/fusion_info"));
			// Only the first column of each keyword row is kept.
			WhenPlayEffectKeywordMaster = LoadStringList(GetFilename("battle/when_play_effect_keyword_master"));

			PuzzleQuestDataList		= LoadList<PuzzleQuestData>(GetFilename("battle/puzzle_data"));

			StartLoadCardFilterKeyword(Toolbox.ResourcesManager.GetAssetTypePath("card/card_filter_keyword_master", ResourcesManager.AssetLoadPathType.Master));

			// Runs inside the group-load callback chain, after the color_code path queued by
			// Refresh was part of that group; the parsing itself lives in ColorCode.
			ColorCode.BuildData();

			StartLoadAIStyleCommonParam(Toolbox.ResourcesManager.GetAssetTypePath("ai/ai_style_common", ResourcesManager.AssetLoadPathType.Master));
			StartLoadPracticeAISettingData(Toolbox.ResourcesManager.GetAssetTypePath("ai/practice_ai_setting", ResourcesManager.AssetLoadPathType.Master));
			StartLoadStoryAISettingData(Toolbox.ResourcesManager.GetAssetTypePath("ai/story_ai_setting", ResourcesManager.AssetLoadPathType.Master));
			StartLoadQuestAISettingData(Toolbox.ResourcesManager.GetAssetTypePath("ai/quest_ai_setting", ResourcesManager.AssetLoadPathType.Master));
			StartLoadRankMatchAISettingData(Toolbox.ResourcesManager.GetAssetTypePath("ai/rm_ai_setting", ResourcesManager.AssetLoadPathType.Master));

			// The name lists must load before LoadAICsv below. Both the path registration and the
			// common-data parse read AICommonFileNameList, AIAllyCommonFileNameList and the deck,
			// style and emote name tables.
			StartLoadAICommonFileNameList();
			StartLoadAIAllyCommonFileNameList();
			StargLoadAIDeckFileNameList();
			StartLoadAIStyleFileNameList();
			StartLoadAIEmoteFileNameList();

			// A missing asset gives an empty dictionary rather than null, so GetGleamingGemList
			// and GetRadiantCrystalList can call ContainsKey once this has run.
			GleamingGemListMaster = StartLoadGofCards(GetFilename("battle/gleaming_gem_list"));
			RadiantCrystalListMaster = StartLoadGofCards(GetFilename("battle/radiant_crystal_list"));

			// With AI info, emotion loading waits until the AI CSV group has loaded, been parsed
			// and been registered with DataMgr. Without it, emotion loading starts at once.
			if(aiLoadInfo != null)
			{
				LoadAICsv(aiLoadInfo, () =>
				{
					LoadEmoteData();
				});
			}
			else
			{
				LoadEmoteData();
			}
		}

		#endregion // Refresh

		#region バトルテーブルロード

		/// <summary>
		/// それぞれのデータのバトルテーブルロードを行う
		/// </summary>
		private void StartLoadBattleInfo()
		{

			// 元データの取得
			var csvBattleInfo = LoadList<BattleInformation>(GetFilename("battle/battle_info"));
			// 設定通りになっているかチェックを行って、正常なデータを抽出する
			var validatedBattleInfo = csvBattleInfo.Where(x=>x.Priority != -1).ToList();
			// Drops every entry whose priority appears more than once, keeping neither copy. For
			// priorities 3, -1, 1, 3, 2 the first filter leaves 3, 1, 3, 2, this filter leaves 1,
			// 2, and the sort below stores them as 1, 2. The inner Where scans the whole list for
			// each entry, so the cost grows with the square of the row count.
			validatedBattleInfo = validatedBattleInfo.Where(x=>validatedBattleInfo.Where(y=>x.Priority == y.Priority).Count() == 1).ToList();
			// 設定した優先度順に並び替える
			BattleInfo				= validatedBattleInfo.OrderBy(x => x.Priority).ToList();
		}

		// クラス情報のリストロード
		private void LoadClassInfoList()
		{
			// The dictionary is recreated on each call. Add throws if two rows share a ChaosId, so
			// ChaosIds in this table have to be unique.
			ClassInfomationOrder = new Dictionary<int, List<int>>();
			var data = LoadList<ClassInfomationOrder>(GetFilename("battle/class_info_list"));
			for(int i = 0; i < data.Count; i++)
			{
				ClassInfomationOrder.Add(data[i].ChaosId, data[i].ClassIds);
			}
		}

		/// <summary>
		/// 情绪csv表资源载入~埋点位置
		/// </summary>
		public void LoadEmoteData()
		{
			// Two parallel lists are built. One holds the paths for the group load; the other
			// holds bare CSV names for StartLoadEmoteData, which pairs name i with
			// ClassCharacterList[i]. Both come from this one loop, so their order matches the
			// character list.
			var emotionCsvDownLoadPath = new List<string>();
			var emotionCsvLoadPath = new List<String>();

			// 遍历
			for (int i = 0; i < ClassCharacterList.Count; i++)
			{
				int key = ClassCharacterList[i].skin_id;

				// For a character whose skin_id is 42 the name is emote_chara_42. Characters that
				// share a skin id produce the same name twice.
				string csvName 	= string.Format("emote_chara_{0}",key);
				string ddd = Toolbox.ResourcesManager.GetAssetTypePath(csvName, ResourcesManager.AssetLoadPathType.CharaMaster, false);
				emotionCsvDownLoadPath.Add(ddd);
				emotionCsvLoadPath.Add(csvName);
			}

			// The callback parses the emotion CSVs, removes both the emotion group and the master
			// Paths group, and only then sets isMasterDataLoaded. The flag therefore means that
			// the emotion data is in place.
			Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(emotionCsvDownLoadPath,
				() =>
				{
					// 下载完成加载
					StartLoadEmoteData(emotionCsvLoadPath);
					Toolbox.ResourcesManager.RemoveAssetGroup(emotionCsvDownLoadPath);
					// fe40
					Toolbox.ResourcesManager.RemoveAssetGroup(Paths);

					// This is the only place in this class that sets the flag to true; nothing
					// here resets it.
					isMasterDataLoaded = true;
				}, true);

			// The config loads from here on are called directly by this method, not from the
			// callback above. Each reads its asset through LoadObject straight away.
			StartLoadCardShortIDConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/card_master_short_id",ResourcesManager.AssetLoadPathType.Master));
			// 任务系统
			StartLoadMissionGuideConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_mission_task_guide", ResourcesManager.AssetLoadPathType.Master));
			// 物品配置表
			StartLoadNtItemConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_item", ResourcesManager.AssetLoadPathType.Master));
			// 跳转指引配置表
			StartLoadNtJumpTips(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_jump_tips", ResourcesManager.AssetLoadPathType.Master));
			// 新手指引配置表
			StartLoadNtTutorialDict(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_firsttips_master", ResourcesManager.AssetLoadPathType.Master));
			// 分享配置表
			StartLoadNtShareConfigtDict(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_share_config", ResourcesManager.AssetLoadPathType.Master));
			// 特效表
			StartLoadNtSimpleEffect(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_simple_effect", ResourcesManager.AssetLoadPathType.Master));

			/* --------------------------------------------------- 闯关部分 ----------------------------------------------------------*/
			StartLoadNtBattleFailConditionConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_battle_fail_conditions", ResourcesManager.AssetLoadPathType.Master));
			StartLoadNtBattleFailJumpConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_battle_fail_jumpitem", ResourcesManager.AssetLoadPathType.Master));

			// 新手加载界面数据提示表
			StartLoadLoadingTipsConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_loading_tips", ResourcesManager.AssetLoadPathType.Master),
				Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_loading_tips_master", ResourcesManager.AssetLoadPathType.Master));

			StartLoadSkinConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/leader_skin_cv_text_id", ResourcesManager.AssetLoadPathType.Master));

			// 运营的dialogue活动 插入的地方
			SignAppearManager.GetInstance();

			// loading 加载一些配置文件的
			AreaCodeInfo.StartLoadAreaCode();
			// These helper types load their own tables. Refresh queued their paths through each
			// type's configName.
			NtSexInfo.StartLoadSexInfo();
			NtShopItemInfo.StartLoadNtShopItemInfo();

			// 情绪
			string stampPath = "zenvalor/"+ emotionPath;
			// stampPath depends on emotionPath, which Refresh sets.
			StartLoadEmotionConfig(Toolbox.ResourcesManager.GetAssetTypePath(stampPath, ResourcesManager.AssetLoadPathType.Master));
			//兑换
			StartLoadExchangeConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/exchange_info", ResourcesManager.AssetLoadPathType.Master));

			// The stamp master text dictionary is separate from ZenvalorEmotionData and is built
			// by StartLoadEmotionConfigText.
			StartLoadEmotionMasterConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_stampmaster", ResourcesManager.AssetLoadPathType.Master));

			// 运营活动
			StartLoadNtShareEventChatMasterConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/ntshare_event_chat", ResourcesManager.AssetLoadPathType.Master));
			StartLoadNtShareEventSettingMasterConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/ntshare_event_viewsetting", ResourcesManager.AssetLoadPathType.Master));

			// 新手引导 向导
			StartLoadNtNewerGuideConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/tutorial_plus_front", ResourcesManager.AssetLoadPathType.Master));

			// 称号
			StartLoadNtHonour(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_honour", ResourcesManager.AssetLoadPathType.Master));
			StartLoadNtBgm(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_bgm", ResourcesManager.AssetLoadPathType.Master));
			// ntCGDatas starts as an empty list from its initializer; this call replaces it.
			StartLoadNtCG(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_cg", ResourcesManager.AssetLoadPathType.Master));
		}
		#endregion // バトルテーブルロード
		#region ロード

		// 卡片详细界面 需要忽略的语音 bind
		public void StartLoadCardDetailVoiceIgnoreData(string fileName)
		{
			// The list is replaced on each call. Only column 0 of each row is kept; later columns
			// are ignored.
			this.CardDetailVoiceIgnoreList = new List<string>();

			// 変換するテキストデータをロード
			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			for (var index = 0; index < Utility.ConvertCSV_Array(csv.ToString()).Count; index++) {
				this.CardDetailVoiceIgnoreList.Add(Utility.ConvertCSV_Array(csv.ToString())[index][0]);
			}
		}
		// 関連カードリストのソート
		public void StartLoadRelationCardSort(string fileName)
		{
			// Each row is a key in column 0 and a colon-separated list of ints in column 1, so a
			// row of 100 and 3:1:2 becomes 100 -> [3, 1, 2]. int.Parse throws on any non-numeric
			// piece, and Add throws on a repeated key.
			this.RelationCardSortDic = new Dictionary<int, List<int>>();
			
			// 変換するテキストデータをロード
			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			for (var index = 0; index < Utility.ConvertCSV_Array(csv.ToString()).Count; index++) {

				var key = int.Parse(Utility.ConvertCSV_Array(csv.ToString())[index][0]);
				var sortList = new List<int>();
				foreach(var c in Utility.ConvertCSV_Array(csv.ToString())[index][1].Split(':').ToList())
				{
					sortList.Add(int.Parse(c));
				}
				this.RelationCardSortDic.Add(key, sortList);
			}
		}
		// 解説のテキスト
		public void StartLoadTutorialText(string fileName)
		{
			this.TutorialDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.TutorialDic, fileName);
		}
		// カード名のテキスト
		public void StartLoadCardNameText(string fileName)
		{
			this.CardNameDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.CardNameDic, fileName);
		}
		/// <summary>
		/// Pairs each title entry with its description entry. If tmp holds Battle_keyword_Title_5
		/// -&gt; Guard and Battle_keyword_5 -&gt; Blocks attacks, the title key maps to
		/// Battle_keyword_5. BattleKeyWordDic then gets Guard -&gt; Blocks attacks, and
		/// BattleKeyWordTitleDic gets Battle_keyword_Title_5 -&gt; Guard.
		/// </summary>
		public void StartLoadBattleKeyWordText(string fileName)
		{
			IDictionary<string, string> tmp = new Dictionary<string, string>();
			this.LoadLocalizeJsonAndParse(tmp, fileName);

			this.BattleKeyWordTitleDic = new Dictionary<string, string>();
			// Title lookups ignore case, so Guard and guard count as the same keyword.
			this.BattleKeyWordDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach(KeyValuePair<string, string> kvp in tmp)
			{
				string key = kvp.Key.Replace("Battle_keyword_Title_", "Battle_keyword_");
				// Replace leaves non-title keys unchanged, and that is how description entries are
				// skipped here. Descriptions are only read through tmp[key].
				if(key == kvp.Key)
				{
					continue;
				}
				string title = kvp.Value;
				// The indexer throws KeyNotFoundException when a title has no matching description
				// entry.
				string description = tmp[key];
				// When two titles collide, ignoring case, the first one read wins, and the later
				// title key gets no entry in BattleKeyWordTitleDic.
				if(!this.BattleKeyWordDic.ContainsKey(title))
				{
					this.BattleKeyWordDic.Add(title, description);
					this.BattleKeyWordTitleDic.Add(kvp.Key, title);
				}
			}
		}
		public void StartLoadBattleKeyWordReplaceText(string filename)
		{
			IDictionary<string, string> tmp = new Dictionary<string, string>();
			this.LoadLocalizeJsonAndParse(tmp, filename);

			char[] separator = new char[]{ ',' };
			BattleKeywordReplaceDic = new Dictionary<string, string>(tmp.Count);
			foreach(string value in tmp.Values)
			{
				if(!string.IsNullOrEmpty(value))
				{
					// Each non-empty value is split on commas into a source and a replacement, so
					// a value of x,y adds x -> y. A value with no comma makes split[1] throw.
					// Anything after a second comma is dropped. A repeated source makes Add throw.
					string[] split = value.Split(separator);
					BattleKeywordReplaceDic.Add(split[0], split[1]);
				}
			}
		}
		/// <summary>
		/// Same format and rules as StartLoadBattleKeyWordReplaceText, writing to
		/// CardFilterKeywordReplaceDic instead.
		/// </summary>
		public void StartLoadCardFilterKeyWordReplaceText(string filename)
		{
			IDictionary<string, string> tmp = new Dictionary<string, string>();
			this.LoadLocalizeJsonAndParse(tmp, filename);

			char[] separator = new char[]{ ',' };
			CardFilterKeywordReplaceDic = new Dictionary<string, string>(tmp.Count);
			foreach(string value in tmp.Values)
			{
				if(!string.IsNullOrEmpty(value))
				{
					string[] split = value.Split(separator);
					CardFilterKeywordReplaceDic.Add(split[0], split[1]);
				}
			}
		}
		// エモートワードのテキスト
		public void StartLoadEmoteMasterText(string fileName)
		{
			this.EmoteWordDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.EmoteWordDic, fileName);
		}
		// 武具のテキスト
		public void StartLoadItemMasterText(string fileName)
		{
			this.ItemTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.ItemTextDic, fileName);
		}
		public void StartLoadArenaMasterText(string fileName)
		{
			this.ArenaTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.ArenaTextDic, fileName);
		}
		// 種族名のテキスト
		public void StartLoadTribeNameText(string fileName)
		{
			this.TribeNameDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.TribeNameDic, fileName);
		}
		// スキル説明のテキスト
		public void StartLoadSkillDescText(string fileName)
		{
			this.SkillDescDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.SkillDescDic, fileName);
		}
		// フレーバーテキストのテキスト
		public void StartLoadFlavourText(string fileName)
		{
			this.FlavourTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.FlavourTextDic, fileName);
		}
		// スリーブのテキスト
		public void StartLoadSleeveText(string fileName)
		{
			this.SleeveTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.SleeveTextDic, fileName);
		}
		public void StartLoadSleeveSeriesText(string fileName)
		{
			this.SleeveSeriesTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.SleeveSeriesTextDic, fileName);
		}
		public void StartLoadSleeveCategoryText(string fileName)
		{
			this.SleeveCategoryTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.SleeveCategoryTextDic, fileName);
		}
		public void StartLoadSleeveProductText(string fileName)
		{
			this.SleeveProductTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.SleeveProductTextDic, fileName);
		}
		// スキンのテキスト
		public void StartLoadLeaderSkinProductText(string fileName)
		{
			this.LeaderSkinProductTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.LeaderSkinProductTextDic, fileName);
		}
		public void StartLoadLeaderSkinSeriesText(string fileName)
		{
			this.LeaderSkinSeriesTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.LeaderSkinSeriesTextDic, fileName);
		}
		// ビルドデッキ
		public void StartLoadBuildDeckSeriesText(string fileName)
		{
			this.BuildDeckSeriesTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.BuildDeckSeriesTextDic, fileName);
		}
		public void StartLoadBuildDeckProductText(string fileName)
		{
			this.BuildDeckProductTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.BuildDeckProductTextDic, fileName);
		}

		// ClassChara
		public void StartLoadClassCharaText(string fileName)
		{
			this.ClassCharaTextDic = new Dictionary<string, string>();
			
			this.LoadLocalizeJsonAndParse(this.ClassCharaTextDic, fileName);
		}
		// エンブレムのテキスト
		private void StartLoadEmblemText(string fileName)
		{
			this.EmblemTextDic = new Dictionary<string, string>();

			// Emblem text is parsed with isTrimKey true, unlike most text loaders here. What the
			// trimming does is up to LocalizeJson.Parse.
			this.LoadLocalizeJsonAndParse(this.EmblemTextDic, fileName, true);
		}
		public void StartLoadEmblemCategoryText(string fileName)
		{
			this.EmblemCategoryTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.EmblemCategoryTextDic, fileName);
		}
		// 称号のテキスト
		private void StartLoadDegreeText(string fileName)
		{
			this.DegreeTextDic = new Dictionary<string, string>();

			// Degree text, like emblem text, is parsed with isTrimKey true.
			this.LoadLocalizeJsonAndParse(this.DegreeTextDic, fileName, true);
		}
		public void StartLoadDegreeCategoryText(string fileName)
		{
			this.DegreeCategoryTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.DegreeCategoryTextDic, fileName);
		}
		public void StartLoadDegreeAchievementText(string fileName)
		{
			this.DegreeAchievementTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.DegreeAchievementTextDic, fileName);
		}

		// マスターランキングシーズンテキスト
		private void StartLoadMasterRankingSeazonText(string fileName)
		{
			// Keys are parsed as ints after the JSON is read with isTrimKey true, and a
			// non-numeric key throws FormatException. The int-keyed result feeds
			// GetMasterRankingSeasonText.
			this.MasterRankingSeasonTextDic = new Dictionary<int, string>();

			IDictionary<string, string> dic = new Dictionary<string, string>();
			this.LoadLocalizeJsonAndParse(dic, fileName, true);
			foreach(KeyValuePair <string, string>kvp in dic)
			{
				this.MasterRankingSeasonTextDic.Add(int.Parse(kvp.Key), kvp.Value);
			}
		}
		// カードセット名のテキスト
		private void StartLoadCardSetNameText(string fileName)
		{
			// Splits one JSON file three ways by key suffix. For set_1_long -> Full Name and
			// set_1_short -> Short, both go under set_1 and become one CardSetName. A key like
			// set_title, with neither suffix, goes to the shared system text instead.
			Dictionary<string, string> tmp = new Dictionary<string, string>();
			this.LoadLocalizeJsonAndParse(tmp, fileName, true);

			const string KEY_END_FORMAT_LONG = "_long";
			const string KEY_END_FORMAT_SHORT = "_short";

			Dictionary<string, string> dictionaryLong = new Dictionary<string, string>();
			Dictionary<string, string> dictionaryShort = new Dictionary<string, string>();
			foreach (var kvp in tmp)
			{
				var key = kvp.Key;
				var endFormat = string.Empty;
				Dictionary<string, string> targetDictionary = null;
				if (key.EndsWith(KEY_END_FORMAT_LONG))
				{
					endFormat = KEY_END_FORMAT_LONG;
					targetDictionary = dictionaryLong;
				}
				else if (key.EndsWith(KEY_END_FORMAT_SHORT))
				{
					endFormat = KEY_END_FORMAT_SHORT;
					targetDictionary = dictionaryShort;
				}
				else
				{
					// Dictionary.Add on the shared system text throws if that key is already
					// there.
					Data.SystemText.TextDictionary.Add(kvp.Key, kvp.Value);
					continue;
				}

				// Remove cuts the suffix length off the end. set_1_long has 10 characters;
				// removing from index 10 - 5 = 5 leaves set_1.
				targetDictionary.Add(key.Remove(key.Length - endFormat.Length), kvp.Value);
			}
			this.CardSetNameMgr = new CardSetNameMgr();
			foreach (var key in dictionaryLong.Keys)
			{
				// Only long names drive this loop. dictionaryShort[key] throws if a long name has
				// no short partner, and short names without a long partner are ignored.
				this.CardSetNameMgr.Add(new CardSetName(key, dictionaryLong[key], dictionaryShort[key]));
			}
			this.CardSetNameMgr.Setup();
		}
		// カードのボイス一覧
		public void StartLoadCardVoiceText(string fileName)
		{
			this.CardVoiceTextDic = new Dictionary<string, string>();
			
			this.LoadLocalizeJsonAndParse(this.CardVoiceTextDic, fileName);
		}
		// バトルテストのテキスト
		public void StartLoadPracticeText(string fileName)
		{
			this.PracticeTextDic = new Dictionary<string, string>();
			
			this.LoadLocalizeJsonAndParse(this.PracticeTextDic, fileName);
		}
		public void StartLoadStorySectionTitleText(string fileName)
		{
			this.StorySectionTitleTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.StorySectionTitleTextDic, fileName);
		}
		// システム用パラメータ
		private void StartLoadSystemText(string fileName)
		{
			// Writes straight into Data.SystemText.TextDictionary with that class's region code,
			// so system text from several files ends up in one shared dictionary.
			this.LoadLocalizeJsonAndParseWithRegion(Data.SystemText.TextDictionary, Data.SystemText.RegionCode, fileName);
		}

		/// <summary>
		/// Uses the current system region and passes isTrimKey through unchanged.
		/// </summary>
		public void LoadLocalizeJsonAndParse(IDictionary<string, string> dic, string fileName, bool isTrimKey = false)
		{
			this.LoadLocalizeJsonAndParseWithRegion(dic, Data.SystemText.RegionCode, fileName, isTrimKey);
		}

		/// <summary>
		/// A null asset, or one that is not a TextAsset, leaves dic untouched. Callers that created
		/// an empty dictionary just keep it empty, and their getters fall back to returning the
		/// key.
		/// </summary>
		public void LoadLocalizeJsonAndParseWithRegion(IDictionary<string, string> dic, string region, string fileName, bool isTrimKey = false)
		{
			// 変換するテキストデータをロード
			TextAsset jsonDatabase = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			if(jsonDatabase != null)
			{
				LocalizeJson.Parse(dic, region, jsonDatabase.ToString(), isTrimKey);
			}
		}

		/// <summary>
		/// Returns the stored value, or the key's own text when the key is absent, so a card name
		/// key card_7 with no entry is shown as card_7. A null dictionary throws, so the matching
		/// loader must have run first.
		/// </summary>
		public string GetText<Type>(Type key, IDictionary<Type, string> dic)
		{
			string value;
			if(dic.TryGetValue(key, out value))
			{
				return value;
			}
			else
			{
				return key.ToString();
			}
		}
		public string GetTutorialText(string key)	{ return this.GetText(key, this.TutorialDic); }
		public string GetEmoteWordText(string key)	{ return this.GetText(key, this.EmoteWordDic); }
		public string GetCardNameText(string key)	{ return this.GetText(key, this.CardNameDic); }
		public string GetTribeNameText(string key)	{ return this.GetText(key, this.TribeNameDic); }
		public string GetSkillDescText(string key)	{ return this.GetText(key, this.SkillDescDic); }
		public string GetFlavourText(string key)	{ return this.GetText(key, this.FlavourTextDic); }
		public string GetItemText(string key)	{ return this.GetText(key, this.ItemTextDic); }
		public string GetArenaText(string key)	{ return this.GetText(key, this.ArenaTextDic); }
		public string GetSleeveText(string key)	{ return this.GetText(key, this.SleeveTextDic); }
		public string GetSleeveSeriesText(string key)	{ return this.GetText(key, this.SleeveSeriesTextDic); }
		public string GetSleeveCategoryText(string key)	{ return this.GetText(key, this.SleeveCategoryTextDic); }
		public string GetSleeveProductText(string key)	{ return this.GetText(key, this.SleeveProductTextDic); }
		public string GetLeaderSkinProductText(string key)	{ return this.GetText(key, this.LeaderSkinProductTextDic); }
		public string GetLeaderSkinSeriesText(string key)	{ return this.GetText(key, this.LeaderSkinSeriesTextDic); }
		public string GetBuildDeckProductText(string key)	{ return this.GetText(key, this.BuildDeckProductTextDic); }
		public string GetBuildDeckSeriesText(string key)	{ return this.GetText(key, this.BuildDeckSeriesTextDic); }
		public string GetClassCharaText(string key)	{ return this.GetText(key, this.ClassCharaTextDic); }
		public string GetEmblemText(string key)	{ return this.GetText(key, this.EmblemTextDic); }
		public string GetEmblemCategoryText(string key)	{ return this.GetText(key, this.EmblemCategoryTextDic); }
		public string GetDegreeText(string key)	{ return this.GetText(key, this.DegreeTextDic); }
		public string GetDegreeCategoryText(string key)	{ return this.GetText(key, this.DegreeCategoryTextDic); }
		public string GetDegreeAchievementText(string key)	{ return this.GetText(key, this.DegreeAchievementTextDic); }
		/// <summary>
		/// Int keys come back as their decimal string, for example 12 when season 12 has no text.
		/// </summary>
		public string GetMasterRankingSeasonText(int key) { return this.GetText(key, this.MasterRankingSeasonTextDic); }
		public string GetCardVoiceText(string key)	{ return this.GetText(key, this.CardVoiceTextDic); }
		public string GetPracticeText(string key)	{ return this.GetText(key, this.PracticeTextDic); }
		public string GetStorySectionTitleText(string key)	{ return this.GetText(key, this.StorySectionTitleTextDic); }

		// チュートリアルロード
		public void StartLoadTutorial(string fileName)
		{
			List<TutorialData> tmpList = new List<TutorialData>();
			
			// 変換するテキストデータをロード
			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			for (var index = 0; index < Utility.ConvertCSV_Array(csv.ToString()).Count; index++) {
				tmpList.Add(new TutorialData(Utility.ConvertCSV_Array(csv.ToString())[index]));
			}
			
			// The dictionary is created once and then shared across calls, which is how
			// tutorial_master and story_tutorial_master end up in one table.
			if(this.TutorialDictionary == null)
			{
				this.TutorialDictionary = new Dictionary<int, List<TutorialData>>();
			}
			
			for(int i = 0; i < tmpList.Count; i++)
			{
				int tutorialId = tmpList[i].tutorial_id;
				if(!this.TutorialDictionary.ContainsKey(tutorialId))
				{
					this.TutorialDictionary.Add(tutorialId, new List<TutorialData>());
				}
				// 翻訳
				if (!string.IsNullOrEmpty(tmpList[i].popup_title))
				{
					// Only non-empty fields are translated. A key missing from TutorialDic stays
					// as the key itself, through GetText.
					tmpList[i].popup_title = GetTutorialText(tmpList[i].popup_title);
				}
				if (!string.IsNullOrEmpty(tmpList[i].text1))
				{
					tmpList[i].text1 = GetTutorialText(tmpList[i].text1);
				}
				if (!string.IsNullOrEmpty(tmpList[i].text2))
				{
					tmpList[i].text2 = GetTutorialText(tmpList[i].text2);
				}
				if (!string.IsNullOrEmpty(tmpList[i].text3))
				{
					tmpList[i].text3 = GetTutorialText(tmpList[i].text3);
				}
				// Rows are appended in file order. Each tutorial_id's list keeps the order in
				// which its rows appear, with the second file's rows after the first's.
				this.TutorialDictionary[tutorialId].Add(tmpList[i]);
			}
		}

		// チュートリアルエリア選択ロード
		public void StartLoadTutorialAreaSelect(string fileName)
		{
			// 変換するテキストデータをロード
			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			var list = Utility.ConvertCSV_Array(csv.ToString());
			// As with TutorialDictionary, the list is created only once, so each call appends the
			// file's rows after any already present.
			if(this.TutorialAreaSelectList == null)
			{
				this.TutorialAreaSelectList = new List<TutorialAreaSelect>();
			}
			foreach(var tmp in list)
			{
				this.TutorialAreaSelectList.Add(new TutorialAreaSelect(tmp));
			}
		}

		// キャラクターロード
		public void StartLoadClassCharacter(string fileName)
		{
			// The list is replaced, so entries from an earlier load disappear. LoadEmoteData later
			// iterates this list.
			ClassCharacterList = new List<ClassCharacterMasterData>();

			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (string[] data in Utility.ConvertCSV_Array(csv.ToString()))
			{
				ClassCharacterList.Add(new ClassCharacterMasterData(data));
			}

			// The acquired-skin pass goes through DataMgr rather than the new list, so character
			// parameters must already be resolvable by skin id here. Ids that resolve to null are
			// skipped.
			var skinList = Data.Load.data.AcquiredSkinList;
			foreach (int id in skinList)
			{
				var charaTmp = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(id);
				if (charaTmp != null)
				{
					charaTmp.Acquired();
					charaTmp.UnsetNew();
				}
			}
		}

		// パック レアリティに対するエフェクト のオーバーライド
		public void StartLoadPackRarityEffectOverride(string fileName)
		{
			// Column 0 is the pack id and column 1 its override value, both parsed with int.Parse;
			// a repeated pack id throws on Add.
			var data = Utility.ConvertCSV_Array(((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString());
			this.PackRarityEffectOverrideDic = new Dictionary<int, int>();
			foreach (var columns in data)
			{
				var packId = int.Parse(columns[0]);
				var overridevalue = int.Parse(columns[1]);
				this.PackRarityEffectOverrideDic.Add(packId, overridevalue);
			}
		}

		// 影用マスク
		public void StartLoadGachaMaskDark(string filename)
		{
			var data = Utility.ConvertCSV_Array(((TextAsset)Toolbox.ResourcesManager.LoadObject(filename, true)).ToString());
			this.GachaMaskDarkDic = new Dictionary<int, CardPackManager.GachaMaskDark>(data.Count);
			foreach (var columns in data)
			{
				var packId = int.Parse(columns[0]);
				var mask = new CardPackManager.GachaMaskDark(columns);
				this.GachaMaskDarkDic.Add(packId, mask);
			}
		}

		// ビルドデッキ Package のロード
		public void StartLoadBuildDeckCards(string fileName)
		{
			var tmpList = new List<BuildDeckCard>();
			var data = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				tmpList.Add(new BuildDeckCard(columns));
			}
			
			BuildDeckCardListDic = new Dictionary<int, List<BuildDeckCard>>();
			// Groups rows by _id in one pass: rows with _id 5, 5, 7 give 5 -> [row0, row1] and 7
			// -> [row2].
			for (int i = 0; i < tmpList.Count; i++)
			{
				var seriesId = tmpList[i]._id;
				List<BuildDeckCard> cardList = null;
				if (!BuildDeckCardListDic.ContainsKey(seriesId))
				{
					cardList = new List<BuildDeckCard>();
					BuildDeckCardListDic.Add(seriesId, cardList);
				}
				else
				{
					cardList = BuildDeckCardListDic[seriesId];
				}
				cardList.Add(tmpList[i]);
			}
		}
		// ビルドデッキ Series のロード
		public void StartLoadBuildDeckSeries(string fileName)
		{
			var tmpList = new List<BuildDeckSeries>();
			var data = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				tmpList.Add(new BuildDeckSeries(columns));
			}
			// Series ids must be unique, because Add throws on a repeat.
			BuildDeckSeriesIdDic = new Dictionary<int, BuildDeckSeries>(tmpList.Count);
			for (int i = 0; i < tmpList.Count; i++)
			{
				BuildDeckSeriesIdDic.Add(tmpList[i].Id, tmpList[i]);
			}
		}
		// スリーブロード
		public void StartLoadSleeve(string fileName)
		{
			// A fresh manager replaces the previous one, and each row becomes one Sleeve.
			this.SleeveMgr = new SleeveMgr();
			foreach (string[] columns in Utility.ConvertCSV_Array(((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString()))
			{
				this.SleeveMgr.Add(new Sleeve(columns));
			}
		}
		// SleeveSeriesロード
		public void StartLoadSleeveSeries(string fileName)
		{
			List<SleeveSeries> tmpList = new List<SleeveSeries>();
			
			// 変換するテキストデータをロード
			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString())) {
				tmpList.Add(new SleeveSeries((string[])myLine));
			}
			
			this.SleeveSeriesIdDic = new Dictionary<int, SleeveSeries>(tmpList.Count);
			for(int i = 0; i < tmpList.Count; i++)
			{
				this.SleeveSeriesIdDic.Add(tmpList[i].Id, tmpList[i]);
			}
		}
		// SleeveCategoryロード
		public void StartLoadSleeveCategory(string fileName)
		{
			List<SleeveCategory> tmpList = new List<SleeveCategory>();
			
			// 変換するテキストデータをロード
			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString())) {
				tmpList.Add(new SleeveCategory((string[])myLine));
			}
			
			this.SleeveCategoryIdDic = new Dictionary<int, SleeveCategory>(tmpList.Count);
			for(int i = 0; i < tmpList.Count; i++)
			{
				this.SleeveCategoryIdDic.Add(tmpList[i].Id, tmpList[i]);
			}
		}
		// SkinSeriesロード
		public void StartLoadSkinSeries(string fileName)
		{
			var tmpList = new List<LeaderSkinSeries>();

			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString()))
			{
				tmpList.Add(new LeaderSkinSeries((string[])myLine));
			}

			// As with sleeve series and categories, a repeated Id makes Add throw.
			this.LeaderSkinSeriesIdDic = new Dictionary<int, LeaderSkinSeries>(tmpList.Count);
			for(int i = 0; i < tmpList.Count; i++)
			{
				this.LeaderSkinSeriesIdDic.Add(tmpList[i].Id, tmpList[i]);
			}
		}

		// エンブレム
		public void StartLoadEmblem(string fileName)
		{
			// The emblem manager is replaced, then filled with one Emblem per row.
			this.EmblemMgr = new EmblemMgr();
			foreach (string[] columns in Utility.ConvertCSV_Array(((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString()))
			{
				this.EmblemMgr.Add(new Emblem(columns));
			}
		}
		
		// EmblemCategoryロード
		public void StartLoadEmblemCategory(string fileName)
		{
			List<EmblemCategory> tmpList = new List<EmblemCategory>();
			
			// 変換するテキストデータをロード
			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString())) {
				tmpList.Add(new EmblemCategory((string[])myLine));
			}
			
			this.EmblemCategoryIdDic = new Dictionary<int, EmblemCategory>(tmpList.Count);
			for(int i = 0, nLogin = tmpList.Count; i < nLogin; ++i)
			{
				this.EmblemCategoryIdDic.Add(tmpList[i].Id, tmpList[i]);
			}
		}

		// 称号
		public void StartLoadDegree(string fileName)
		{
			// The degree manager is replaced, then filled with one Degree per row.
			this.DegreeMgr = new DegreeMgr();
			foreach (string[] columns in Utility.ConvertCSV_Array(((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString()))
			{
				this.DegreeMgr.Add(new Degree(columns));
			}
		}

		// DegreeCategoryロード
		public void StartLoadDegreeCategory(string fileName)
		{
			var tmpList = new List<DegreeCategory>();
			
			// 変換するテキストデータをロード
			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString()))
			{
				tmpList.Add(new DegreeCategory((string[])myLine));
			}
			
			this.DegreeCategoryIdDic = new Dictionary<int, DegreeCategory>(tmpList.Count);
			for(int i = 0, nLogin = tmpList.Count; i < nLogin; ++i)
			{
				this.DegreeCategoryIdDic.Add(tmpList[i].Id, tmpList[i]);
			}
		}

		// CountryList ロード
		public void StartLoadCountry(string fileName)
		{
			// 国名はテキストデータから
			string countryTextPath = Toolbox.ResourcesManager.GetAssetTypePath("text/countrytext", ResourcesManager.AssetLoadPathType.Master);
			// Country names come from text/countrytext. They are parsed into a local dictionary
			// that every Country receives, and this class does not keep that text.
			IDictionary<string, string> countryText = new Dictionary<string, string>();
			LoadLocalizeJsonAndParse(countryText, countryTextPath);

			this.CountryList = new List<Country>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				this.CountryList.Add(new Country(columns, countryText));
			}
		}

		/// <summary>
		/// list must be the names LoadEmoteData built, index-aligned with ClassCharacterList; a
		/// shorter list throws when indexed. _emotionDic is replaced on every call.
		/// </summary>
		public void StartLoadEmoteData(List<string> list)
		{
			// 先存到dic里面
			this._emotionDic = new Dictionary<string, Dictionary<ClassCharaPrm.EmotionType, Emotion>>();
			// 对ClassCharacterList进行遍历
			for (int i = 0; i < this.ClassCharacterList.Count; i++)
			{
				// 先skin id把
				int key = this.ClassCharacterList[i].skin_id;

				// emotionDic 存放了key为skin_Id的csv文件
				if(!this._emotionDic.ContainsKey(key.ToString()))
				{
					// A skin id that is already present is skipped, so when two characters share a
					// skin only the first file is read. A null asset leaves that skin without an
					// entry.
					var emotionCsv = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(
						list[i],ResourcesManager.AssetLoadPathType.CharaMaster), true) as TextAsset;

					if (emotionCsv != null) {
						var EmotionListsetData = Utility.ConvertCSV_Array (emotionCsv.ToString());

						// 遍历
						Dictionary<ClassCharaPrm.EmotionType, Emotion> perSkinEmotion = new Dictionary<ClassCharaPrm.EmotionType, Emotion> ();
						foreach (var c in EmotionListsetData) {
							var tmp = new Emotion (c);

							// The numeric emotion_id is cast straight to EmotionType, and for a
							// repeated type the first row is kept. With rows of ids 1, 2, 1, the
							// dictionary ends with types 1 and 2 taken from the first two rows.
							ClassCharaPrm.EmotionType emotionType = (ClassCharaPrm.EmotionType)tmp.emotion_id;
							if (!perSkinEmotion.ContainsKey (emotionType)) {
								perSkinEmotion.Add (emotionType, tmp);
							}
						}

						_emotionDic.Add (key.ToString (), perSkinEmotion);

						// resource 回收
						emotionCsv = null;
					}
				}
			}
		}
		/// <summary>
		/// 动态加载资源
		/// </summary>
		/// <param name="loadPathList">List.</param>
		public void DynamicLoadEmoteData(List<string> loadPathList, List<string> keyList)
		{
			// loadPathList[i] and keyList[i] must describe the same skin. Keys already in
			// _emotionDic are skipped, so calling again for skins already loaded does nothing.
			// _emotionDic must already exist, which StartLoadEmoteData ensures.
			for (int i = 0; i < loadPathList.Count; i++)
			{
				// 如果enotionDic 没有存放的时候
				if(!this._emotionDic.ContainsKey(keyList[i]))
				{
					var emotionCsv = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(
						loadPathList[i],ResourcesManager.AssetLoadPathType.CharaMaster), true) as TextAsset;

					if (emotionCsv != null) {
						var EmotionListsetData = Utility.ConvertCSV_Array (emotionCsv.ToString());

						// 遍历
						Dictionary<ClassCharaPrm.EmotionType, Emotion> perSkinEmotion = new Dictionary<ClassCharaPrm.EmotionType, Emotion> ();
						foreach (var c in EmotionListsetData) {
							var tmp = new Emotion (c);

							ClassCharaPrm.EmotionType emotionType = (ClassCharaPrm.EmotionType)tmp.emotion_id;
							if (!perSkinEmotion.ContainsKey (emotionType)) {
								perSkinEmotion.Add (emotionType, tmp);
							}
						}

						_emotionDic.Add (keyList[i], perSkinEmotion);

						// resource 回收
						emotionCsv = null;
					}
				}
			}
		}
		/// <summary>
		/// Mirrors the pair of lists LoadEmoteData builds: it appends the bare CSV name to
		/// emotionCsvLoadPath and returns the path. A caller can collect the paths for a group load
		/// and later pass the names to DynamicLoadEmoteData. With id 42 it appends emote_chara_42.
		/// </summary>
		public string GetEmotionTypePath(string emotionId, ref List<String> emotionCsvLoadPath)
		{
			string csvName 	= string.Format("emote_chara_{0}",emotionId);
			string ddd = Toolbox.ResourcesManager.GetAssetTypePath(csvName, ResourcesManager.AssetLoadPathType.CharaMaster,false);
			emotionCsvLoadPath.Add(csvName);
			return ddd;
		}

		// ItemList ロード
		public void StartLoadItem(string fileName)
		{
			// The item list is replaced, then filled with one Item per row in file order.
			this.ItemList = new List<Item>();
			
			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				this.ItemList.Add(new Item(columns));
			}
		}

		/// <summary>
		/// Generic loader for types that read their own columns. Each row gets a fresh T from the
		/// parameterless constructor, then ReadCsvColumns fills it, and rows keep file order.
		/// </summary>
		private List<T> LoadList<T>(string filename)
			where T : ReadFromCsv, new()
		{
			var tmpList = new List<T>();
			
			// 変換するテキストデータをロード
			var csv = Toolbox.ResourcesManager.LoadObject(filename, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString())) {
				var csvRow = new T();
				csvRow.ReadCsvColumns(myLine);
				tmpList.Add(csvRow);
			}
			return tmpList;
		}

		/// <summary>
		/// Shorthand for a Master-type asset path that uses GetAssetTypePath's default final
		/// argument.
		/// </summary>
		private string GetFilename(string data)
		{
			return Toolbox.ResourcesManager.GetAssetTypePath(data, ResourcesManager.AssetLoadPathType.Master);
		}

		/// <summary>
		/// Keeps column 0 of every row, in order.
		/// </summary>
		List<string> LoadStringList(string filename)
		{
			List<string> tmp = new List<string>();
			
			// 変換するテキストデータをロード
			var csv = Toolbox.ResourcesManager.LoadObject (filename, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString()))
			{
				tmp.Add(myLine[0]);
			}

			return tmp;
		}

		// loadList ロード
		public void StartLoadRank(string fileName)
		{
			var tmpList = new List<Rank>();
			
			// 変換するテキストデータをロード
			var csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString()))
			{
				tmpList.Add(new Rank(myLine));
			}
		    RankList           = tmpList;
		}

		// カードフィルターキーワードロード
		public void StartLoadCardFilterKeyword(string fileName)
		{
			// Each row is handed whole to CardFilterKeyWordMaster.Add, which decides how its
			// columns are used.
			CardFilterKeyWord = new CardFilterKeyWordMaster();

			TextAsset csv = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			foreach (var myLine in Utility.ConvertCSV_Array(csv.ToString()))
			{
				CardFilterKeyWord.Add(myLine);
			}
		}

		// プラクティスAI共通ロード
		public void StartLoadAICommonData(string[] fileList)
		{
			// All listed common files are parsed into one list, in name-list order. Each name gets
			// the ai/ prefix before its path is resolved.
			this.AICommonDataList = new List<AICardDataAsset>();

			foreach(string fileName in fileList)
			{
				string tmp = "ai/" + fileName;
				string path = Toolbox.ResourcesManager.GetAssetTypePath(tmp, ResourcesManager.AssetLoadPathType.Master);

				var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(path, true)).ToString();
				foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
				{
					this.AICommonDataList.Add(new AICardDataAsset(columns));
				}
			}
		}

		public void StartLoadAIAllyCommonData(string[] fileList)
		{
			// Same steps as StartLoadAICommonData, for the ally common files.
			this.AIAllyCommonDataList = new List<AICardDataAsset>();

			foreach(string fileName in fileList)
			{
				string tmp = "ai/" + fileName;
				string path = Toolbox.ResourcesManager.GetAssetTypePath(tmp, ResourcesManager.AssetLoadPathType.Master);

				var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(path, true)).ToString();
				foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
				{
					this.AIAllyCommonDataList.Add(new AICardDataAsset(columns));
				}
			}
		}

		// プラクティスAI デッキアイテムロード
		public void StartLoadAIDeckData(int deckID)
		{
			// Creates the cache on first use, then returns early when the ai/-prefixed file is
			// already cached, so each deck file is parsed at most once per instance.
			if(this.AIDeckDic == null)
			{
				this.AIDeckDic = new Dictionary<string, List<AICardDataAsset>>();
			}

			string fileName = "ai/" + this.AIDeckFileNameList.GetFileName(deckID);
			if (this.AIDeckDic.ContainsKey(fileName)) {
				return;
			}
			this.LoadAIDeckData(fileName);
		}

		private void LoadAIDeckData(string fileName)
		{
			string path = Toolbox.ResourcesManager.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.Master);
			var aiDataList = new List<AICardDataAsset>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(path, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				aiDataList.Add(new AICardDataAsset(columns));
			}

			// Add is reached only after the ContainsKey check in StartLoadAIDeckData, so the key
			// is new at this point.
			this.AIDeckDic.Add(fileName, aiDataList);
		}

		// プラクティスAI スタイル変動ロード
		public void StartLoadAIStyleCommonParam(string fileName)
		{
			this.AIStyleCommonDataList = new List<AIPolicyDataAsset>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				this.AIStyleCommonDataList.Add(new AIPolicyDataAsset(columns));
			}
		}
		// プラクティスAI スタイルロード
		public void StartLoadAIStyleData(int styleID)
		{
			if(this.AIStyleDic == null)
			{
				this.AIStyleDic = new Dictionary<string, List<AIPolicyDataAsset>>();
			}

			string fileName = this.AIStyleFileNameList.GetFileName(styleID);
			// A style id with no file name, null or empty, loads nothing. Otherwise the file is
			// parsed once and cached under its ai/-prefixed name.
			if (fileName == null || fileName == "") {
				return;
			}

			fileName = "ai/" + fileName;
			if (this.AIStyleDic.ContainsKey(fileName)) {
				return;
			}
			this.LoadAIStyleData(fileName);
		}

		private void LoadAIStyleData(string fileName)
		{
			string path = Toolbox.ResourcesManager.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.Master);
			var aiDataList = new List<AIPolicyDataAsset>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(path, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				aiDataList.Add(new AIPolicyDataAsset(columns));
			}

			this.AIStyleDic.Add(fileName, aiDataList);
		}

		public void StartLoadPracticeAISettingData(string fileName)
		{
			// Each row becomes one PracticeAISettingData, added to a fresh set.
			this.PracticeAISettingList = new PracticeAISettingDataSet();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				this.PracticeAISettingList.AddData(new PracticeAISettingData(columns));
			}
		}

		// ストーリーAIロード
		public void StartLoadStoryAISettingData(string fileName)
		{
			this.StoryAISettingList = new StoryAISettingDataSet();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				this.StoryAISettingList.AddData(new StoryAISettingData(columns));
			}
		}
		// クエスト／AIロード
		public void StartLoadQuestAISettingData(string fileName)
		{
			this.QuestAISettingList = new StoryAISettingDataSet();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			// Quest and rank match settings go through Utility.ConvertCSV, whose rows are
			// ArrayLists; ToArray(typeof(string)) turns each row into the string[] the data
			// constructors take.
			foreach (var myLine in Utility.ConvertCSV(data.ToString()))
			{
				var columns = (string[])((ArrayList)myLine).ToArray(typeof(string));
				this.QuestAISettingList.AddData(new StoryAISettingData(columns));
			}
		}
		// ランクマッチAIロード
		public void StartLoadRankMatchAISettingData(string fileName)
		{
			this.RankMatchAISettingList = new RankMatchAISettingDataSet();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var myLine in Utility.ConvertCSV(data.ToString()))
			{
				var columns = (string[])((ArrayList)myLine).ToArray(typeof(string));
				this.RankMatchAISettingList.AddData(new RankMatchAISettingData(columns));
			}
		}

		// プラクティスAI エモートロード
		public void StartLoadAIEmoteData(int emoteID)
		{
			if(this.AIEmoteDic == null)
			{
				this.AIEmoteDic = new Dictionary<string, List<AIEmoteDataAsset>>();
			}

			// Same early returns as the style loader: an empty name loads nothing, and a cached
			// ai/-prefixed name is not read again.
			string fileName = this.AIEmoteFileNameList.GetFileName(emoteID);
			if (fileName == null || fileName == "") {
				return;
			}

			fileName = "ai/" + fileName;
			if (this.AIEmoteDic.ContainsKey(fileName)) {
				return;
			}
			this.LoadAIEmoteData(fileName);
		}

		private void LoadAIEmoteData(string fileName)
		{
			string path = Toolbox.ResourcesManager.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.Master);
			var aiDataList = new List<AIEmoteDataAsset>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(path, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString()))
			{
				aiDataList.Add(new AIEmoteDataAsset(columns));
			}

			this.AIEmoteDic.Add(fileName, aiDataList);
		}

		private void StargLoadAIDeckFileNameList()
		{
			string path = Toolbox.ResourcesManager.GetAssetTypePath("ai/" + AI_DECK_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master);
			TextAsset textAsset = Toolbox.ResourcesManager.LoadObject(path, true) as TextAsset;
			// The whole parsed CSV goes to the AIDeckFileNameList constructor, and that table
			// resolves deck ids to file names for StartLoadAIDeckData and
			// RegisterAIDeckCsvFilePath.
			this.AIDeckFileNameList = new AIDeckFileNameList(Utility.ConvertCSV_Array(textAsset.ToString()));
		}

		private void RegisterAIDeckCsvFilePath(List<string> aiPaths, int deckID)
		{
			string fileName = this.AIDeckFileNameList.GetFileName(deckID);
			// The deck file's path is queued unless AIDeckDic exists and already holds that name
			// as a key.
			if (this.AIDeckDic == null || !this.AIDeckDic.ContainsKey(fileName))
			{
				aiPaths.Add(Toolbox.ResourcesManager.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.Master, false));
			}
		}

		private void StartLoadAICommonFileNameList()
		{
			// Column 0 of each row is a file name. RegisterAICommonCsvFilePaths and
			// StartLoadAICommonData both read the resulting list.
			string path = Toolbox.ResourcesManager.GetAssetTypePath("ai/" + AI_COMMON_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master);

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(path, true)).ToString();
			var commonList = Utility.ConvertCSV_Array(data.ToString());
			this.AICommonFileNameList = new List<string>();
			foreach (var columns in commonList) {
				var fileName = columns[0];
				this.AICommonFileNameList.Add(fileName);
			}
		}

		private void RegisterAICommonCsvFilePaths(List<string> aiPaths)
		{
			for (int index = 0; index < this.AICommonFileNameList.Count; index++)
			{
				// Paths use the bare names with the final argument false, matching how Refresh
				// queues master files.
				aiPaths.Add(Toolbox.ResourcesManager.GetAssetTypePath(this.AICommonFileNameList[index], ResourcesManager.AssetLoadPathType.Master, false));
			}
		}

		// 同盟 -- 共通
		private void StartLoadAIAllyCommonFileNameList()
		{
			string path = Toolbox.ResourcesManager.GetAssetTypePath("ai/" + AI_ALLY_COMMON_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master);

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(path, true)).ToString();
			var commonList = Utility.ConvertCSV_Array(data.ToString());
			this.AIAllyCommonFileNameList = new List<string>();
			foreach (var columns in commonList) {
				var fileName = columns[0];
				this.AIAllyCommonFileNameList.Add(fileName);
			}
		}

		// 同盟 -- 共通
		private void RegisterAIAllyCommonCsvFilePaths(List<string> aiPaths)
		{
			for (int index = 0; index < this.AIAllyCommonFileNameList.Count; index++)
			{
				aiPaths.Add(Toolbox.ResourcesManager.GetAssetTypePath(this.AIAllyCommonFileNameList[index], ResourcesManager.AssetLoadPathType.Master, false));
			}
		}

		private void StartLoadAIEmoteFileNameList()
		{
			string path = Toolbox.ResourcesManager.GetAssetTypePath("ai/" + AI_EMOTE_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master);
			TextAsset textAsset = Toolbox.ResourcesManager.LoadObject(path, true) as TextAsset;
			this.AIEmoteFileNameList = new AIEmoteFileNameList(Utility.ConvertCSV_Array(textAsset.ToString()));
		}

		private void RegisterAIEmoteCsvFilePath(List<string> aiPaths, int emoteID)
		{
			string fileName = this.AIEmoteFileNameList.GetFileName(emoteID);
			// An emote id with no file name adds no path.
			if (fileName == null || fileName == "") {
				return;
			}

			if (this.AIEmoteDic == null || !this.AIEmoteDic.ContainsKey(fileName))
			{
				aiPaths.Add(Toolbox.ResourcesManager.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.Master, false));
			}
		}

		private void StartLoadAIStyleFileNameList()
		{
			string path = Toolbox.ResourcesManager.GetAssetTypePath("ai/" + AI_STYLE_FILELIST_NAME, ResourcesManager.AssetLoadPathType.Master);
			TextAsset textAsset = Toolbox.ResourcesManager.LoadObject(path, true) as TextAsset;
			this.AIStyleFileNameList = new AIStyleFileNameList(Utility.ConvertCSV_Array(textAsset.ToString()));
		}

		private void RegisterAIStyleCsvFilePath(List<string> aiPaths, int styleID)
		{
			string fileName = this.AIStyleFileNameList.GetFileName(styleID);
			if (fileName == null || fileName == "") {
				return;
			}

			if (this.AIStyleDic == null || !this.AIStyleDic.ContainsKey(fileName))
			{
				aiPaths.Add(Toolbox.ResourcesManager.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.Master, false));
			}
		}

		/// <summary>
		/// Loads only the shared AI tables. Paths are queued only while the common data lists are
		/// still null, so on later calls the group may be empty. The callback still parses,
		/// skipping whatever exists, then re-registers all AI data with DataMgr, removes the group
		/// and runs callBack.
		/// </summary>
		public void LoadAICommonCsv(Action callBack)
		{
			List<string> aiPaths = new List<string>();
			RegisterAICommonCsvPath(aiPaths);

			Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(aiPaths, () =>
			{
				this.StartLoadAICommonData();
				GameMgr.GetIns().GetDataMgr().RegisterAllAIData();

				Toolbox.ResourcesManager.RemoveAssetGroup(aiPaths);

				if(callBack != null)
					callBack();
			}, true);
		}

		/// <summary>
		/// Puts the common files and one setup's deck, style and emote files into a single group.
		/// The callback parses them in that order and registers all AI data with DataMgr, then
		/// releases the group and calls callBack. LoadCardData passes LoadEmoteData as that
		/// callback.
		/// </summary>
		public void LoadAICsv(AICsvLoadingInfo info, Action callBack)
		{

			List<string> aiPaths = new List<string>();
			RegisterAICommonCsvPath(aiPaths);
			RegisterAIIndividualCsvPath(aiPaths, info);

			Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(aiPaths, () =>
			{
				this.StartLoadAICommonData();
				this.StartLoadAIIndividualData(info);
				GameMgr.GetIns().GetDataMgr().RegisterAllAIData();

				Toolbox.ResourcesManager.RemoveAssetGroup(aiPaths);

				if(callBack != null)
					callBack();
			}, true);
		}

		/// <summary>
		/// Same as LoadAICsv for several AI setups at once: every info adds its files to one group,
		/// and after the group loads each info's data is parsed in list order.
		/// </summary>
		public void LoadAICsvList(List<AICsvLoadingInfo> infoList, Action callBack)
		{
			List<string> aiPaths = new List<string>();
			RegisterAICommonCsvPath(aiPaths);

			for (int i = 0; i < infoList.Count; i++)
			{
				var info = infoList[i];
				RegisterAIIndividualCsvPath(aiPaths, info);
			}

			Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(aiPaths, () =>
			{
				this.StartLoadAICommonData();
				for (int i = 0; i < infoList.Count; i++)
				{
					var info = infoList [i];
					StartLoadAIIndividualData(info);
				}
				GameMgr.GetIns().GetDataMgr().RegisterAllAIData();

				Toolbox.ResourcesManager.RemoveAssetGroup(aiPaths);

				if(callBack != null)
					callBack();
			}, true);
		}

		/// <summary>
		/// A null data list marks that data as not yet loaded. Once StartLoadAICommonData has
		/// filled a list, later calls queue nothing for those common files.
		/// </summary>
		private void RegisterAICommonCsvPath(List<string> aiPaths)
		{
			if (this.AICommonDataList == null) {
				this.RegisterAICommonCsvFilePaths (aiPaths);
			}
			if (this.AIAllyCommonDataList == null) {
				this.RegisterAIAllyCommonCsvFilePaths (aiPaths);
			}
		}

		private void RegisterAIIndividualCsvPath(List<string> aiPaths, AICsvLoadingInfo info)
		{
			// A negative DeckId means there is no deck file. Style and emote are always checked,
			// but each skips itself when its id has no file name.
			if (info.DeckId >= 0) {
				this.RegisterAIDeckCsvFilePath (aiPaths, info.DeckId);
			}
			this.RegisterAIStyleCsvFilePath (aiPaths, info.StyleId);
			this.RegisterAIEmoteCsvFilePath (aiPaths, info.EmoteId);
		}

		private void StartLoadAICommonData()
		{
			// Same null checks as RegisterAICommonCsvPath, so each common list is parsed once per
			// instance.
			if (this.AICommonDataList == null) {
				this.StartLoadAICommonData (this.AICommonFileNameList.ToArray ());
			}
			if (this.AIAllyCommonDataList == null) {
				this.StartLoadAIAllyCommonData (this.AIAllyCommonFileNameList.ToArray ());
			}
		}

		private void StartLoadAIIndividualData(AICsvLoadingInfo info)
		{
			// Mirrors RegisterAIIndividualCsvPath: the deck only when DeckId is zero or more, then
			// emote and style, each of which returns early if it is cached or has no file name.
			if (info.DeckId >= 0) {
				this.StartLoadAIDeckData (info.DeckId);
			}
			this.StartLoadAIEmoteData (info.EmoteId);
			this.StartLoadAIStyleData (info.StyleId);
		}

		// UI再ダウンロード用参照追加ファイルのリスト作成。
		private static List<FileInfo> CreateFileInfoList(string loadName)
		{
			// Empty text gives an empty list; otherwise column 0 of each row becomes a FileInfo.
			// ConvertCSV_Array receives false as its second argument here, unlike the other CSV
			// reads in this class.
			List<FileInfo> fileList = new List<FileInfo>();
			string text = ((TextAsset)Toolbox.ResourcesManager.LoadObject(loadName, true)).ToString();
			if (string.IsNullOrEmpty(text))
			{
				return fileList;
			}
			foreach (string[] line in Utility.ConvertCSV_Array(text, false))
			{
				fileList.Add(new FileInfo(line[0]));
			}
			return fileList;
		}

		// UI再ダウンロード用参照追加ファイルのリスト作成。
		public void CreateUiDownloadAdditionFileInfoList(string loadName)
		{
			// The whole list is replaced, so lookups afterwards see only this file's entries.
			UiDownloadAdditionFileInfoList = CreateFileInfoList(loadName);
		}

		// 対象ファイルが存在するか確認する。
		private static bool IsExistFile(List<FileInfo> fileInfoList, string fileName, bool isToLower, out string filePath)
		{
			// With isToLower true, the name is lowercased once and compared with each entry's
			// LowerName, so Icon.PNG finds an entry made from ui\img\icon.png and returns
			// ui/img/icon.png. With false, only an exact Name match counts and targetName is not
			// used. The first match wins, and filePath is null when nothing matches.
			string targetName = isToLower ? fileName.ToLower() : string.Empty;
			for (var index = 0; index < fileInfoList.Count; index++)
			{
				var file = fileInfoList[index];
				if ((isToLower && file.LowerName == targetName) || (!isToLower && file.Name == fileName))
				{
					filePath = file.Path;
					return true;
				}
			}
			filePath = null;
			return false;
		}

		// 対象ファイルが UI 再ダウンロード用のファイルか確認する。
		public bool IsUiDownloadAdditionFile(string fileName, bool isToLower, out string filePath)
		{
			// Searches UiDownloadAdditionFileInfoList, which is empty until
			// CreateUiDownloadAdditionFileInfoList runs.
			return IsExistFile(UiDownloadAdditionFileInfoList, fileName, isToLower, out filePath);
		}

		// Gof
		public Dictionary<int, List<int>> StartLoadGofCards(string fileName)
		{
			// Reads rows of a class id and a colon-separated card id list, so 3 and 101:102 give 3
			// -> [101, 102]. Rows whose first column is not an int are skipped, and a later row
			// for the same id replaces the earlier list. A non-numeric card id makes Int32.Parse
			// throw.
			Dictionary<int, List<int>> dic = new Dictionary<int, List<int>>();
			TextAsset csv = Toolbox.ResourcesManager.LoadObject (fileName, true) as TextAsset;
			if(csv == null) return dic;

			foreach (var line in Utility.ConvertCSV_Array(((TextAsset)csv).ToString()))
			{
				int key = 0;
				if(Int32.TryParse(line[0], out key))
				{
					var cidsStrArray = line[1].Split(':');
					dic[key] = cidsStrArray.Select(str => Int32.Parse(str)).ToList();
				}
			}
			csv = null;
			return dic;
		}

		#endregion Load

		#region カスタム

		// CSV 行が有効なデータか判定する
		public bool isUsableCsvData(string[] Csv)
		{
			// Returns true only for a row whose first column is non-empty and does not start with
			// #. Rows such as [#note, 1] or [, 1] are rejected, while [12, 1] is accepted. A null
			// or zero-length row is rejected too.
			bool ret = false;

			if (null == Csv || Csv.Length <= 0) return ret;

			string key = Csv [0];

			// キーが空の場合は情報として何も記載がないので弾く
			if (key.CompareTo("") != 0)
			{
				// キーが#で始まっている場合はコメントとして扱う
				if (key [0] != '#')
				{
					ret = true;
				}
			}

			return ret;
		}

		// 任务指引
		public void StartLoadMissionGuide(string fileName)
		{
			// The mission text must load first, because the common dictionary loader is handed
			// ZenvalorMissionTextDic.
			StartLoadNtMissionMasterText(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_mission_task_guidemaster", ResourcesManager.AssetLoadPathType.Master));
			// Same steps as StartLoadMissionGuideConfig; both rebuild ZenvalorMissionGuideDic from
			// scratch.
			this.ZenvalorMissionGuideDic = new Dictionary<int, ZenvalorMissionGuideData>();
			ZenvalorLoadCsvData.GetInst().StartToLoadCommonDict<ZenvalorMissionGuideData>(fileName, ZenvalorMissionGuideDic, ZenvalorMissionTextDic);
		}

		public void StartLoadCardShortIDConfig(string fileName)
		{
			// 先存放中的csv
			TextAsset csv = Toolbox.ResourcesManager.LoadObject (fileName, true) as TextAsset;
			// Each row is a key then a value, both parsed with int.Parse. A later row for the same
			// key overwrites the earlier value instead of throwing.
			CardShortIdDic = new Dictionary<int, int>();

			foreach (var myLine in Utility.ConvertCSV(csv.ToString()))
			{
				string[] tmp = (string[])((ArrayList) myLine).ToArray(typeof(string));
				int key = int.Parse(tmp[0]);
				int value = int.Parse(tmp[1]);
				// 存中的dic
				if (this.CardShortIdDic.ContainsKey(key))
				{
					this.CardShortIdDic[key] = value;
				}
				else
				{
					this.CardShortIdDic.Add(key, value);
				}
			}
		}

		// 加载界面提示的文本
		public void StartLoadLoadingTipsMasterText(string fileName)
		{
			this.ZenvalorLoadingTipsTextDic= new Dictionary<string, string>();

			// Loaded without key trimming; GetText-style fallbacks do not apply here, because the
			// dictionary is handed to the tips loader.
			this.LoadLocalizeJsonAndParse(this.ZenvalorLoadingTipsTextDic, fileName, false);
		}

		public void StartLoadMissionGuideConfig(string fileName)
		{
			// Text first, because the dictionary loader reads ZenvalorMissionTextDic as it builds
			// entries.
			StartLoadNtMissionMasterText(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_mission_task_guidemaster", ResourcesManager.AssetLoadPathType.Master));
			this.ZenvalorMissionGuideDic = new Dictionary<int, ZenvalorMissionGuideData>();
			ZenvalorLoadCsvData.GetInst().StartToLoadCommonDict<ZenvalorMissionGuideData>(fileName, ZenvalorMissionGuideDic, ZenvalorMissionTextDic);
		}

		public void StartLoadNtItemConfig(string fileName)
		{
			// The item text is loaded first, because the common loader receives
			// ZenvalorItemTextDic as its text source.
			StartLoadNtItemMasterText(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_itemmaster", ResourcesManager.AssetLoadPathType.Master));

			this.ZenvalorItemDic = new Dictionary<int, ZenvalorItemData>();
			ZenvalorLoadCsvData.GetInst().StartToLoadCommonDict<ZenvalorItemData>(fileName, ZenvalorItemDic, ZenvalorItemTextDic);
		}

		public void StartLoadNtJumpTips(string fileName)
		{
			StartLoadNtJumpTipsMasterText(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_jump_tipsmaster", ResourcesManager.AssetLoadPathType.Master));

			this.ZenvalorJumpTipsList = new List<ZenvalorJumpTipsData>();
			// List counterpart of StartToLoadCommonDict, fed with the jump-tips text loaded just
			// above.
			ZenvalorLoadCsvData.GetInst().StatToLoadCommonList<ZenvalorJumpTipsData>(fileName, ZenvalorJumpTipsList, ZenvalorJumpTipsTextDic);
		}
		// Text文件获取
		public void StartLoadNtItemMasterText(string fileName)
		{
			this.ZenvalorItemTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.ZenvalorItemTextDic, fileName, false);
		}
		// JumpTips
		public void StartLoadNtJumpTipsMasterText(string fileName)
		{
			this.ZenvalorJumpTipsTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.ZenvalorJumpTipsTextDic, fileName, false);
		}
		// 任务指引	Text文件获取
		public void StartLoadNtMissionMasterText(string fileName)
		{
			this.ZenvalorMissionTextDic = new Dictionary<string, string>();

			this.LoadLocalizeJsonAndParse(this.ZenvalorMissionTextDic, fileName, false);
		}

		//	Tutorial
		public void StartLoadNtTutorialDict(string fileName)
		{
			// Text first, because ZenvalorTutorialTextDic is passed to the dictionary loader on
			// the next lines.
			StartLoadNtTutorialText(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_firsttipsmaster", ResourcesManager.AssetLoadPathType.Master));

			ZenvalorTutorialDic = new Dictionary<int, ZenvalorTutorialData>();
			ZenvalorLoadCsvData.GetInst().StartToLoadCommonDict<ZenvalorTutorialData>(fileName, ZenvalorTutorialDic, ZenvalorTutorialTextDic);
		}

		// Tutorial Text
		public void StartLoadNtTutorialText(string fileName)
		{
			this.ZenvalorTutorialTextDic = new Dictionary<string, string>();
			this.LoadLocalizeJsonAndParse(this.ZenvalorTutorialTextDic, fileName, false);
		}

		public void StartLoadNtShareConfigtDict(string fileName)
		{
			// Text first, because ZenvalorShareConfigTextDic is passed to the dictionary loader on
			// the next lines.
			StartLoadNtShareConfigText(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_share_configmaster", ResourcesManager.AssetLoadPathType.Master));

			ZenvalorShareConfigDic = new Dictionary<int, ZenvalorShareConfig>();
			ZenvalorLoadCsvData.GetInst().StartToLoadCommonDict<ZenvalorShareConfig>(fileName, ZenvalorShareConfigDic, ZenvalorShareConfigTextDic);
		}
		// share config
		public void StartLoadNtShareConfigText(string fileName)
		{
			this.ZenvalorShareConfigTextDic = new Dictionary<string, string>();
			this.LoadLocalizeJsonAndParse(this.ZenvalorShareConfigTextDic, fileName, false);
		}

		public void StartLoadNtSimpleEffect(string fileName)
		{
			this.ZenvalorSimlpeEffectDic = new Dictionary<int, ZenvalorSimpleEffect>();
			// No text dictionary is passed, so the loader builds the effects from the CSV alone.
			ZenvalorLoadCsvData.GetInst().StartToLoadCommonDict<ZenvalorSimpleEffect>(fileName, ZenvalorSimlpeEffectDic, null);
		}

		//加载闯关失败条件文件  根据id筛选
		public void StartLoadNtBattleFailConditionConfig(string fileName)
		{
			// Only rows accepted by isUsableCsvData are parsed, keyed by each condition's id; a
			// repeated id throws on Add.
			NtBattleFailConditionDic = new Dictionary<int, NtBattleFailConditionMaster>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var myLine in Utility.ConvertCSV(data.ToString()))
			{
				string[] parameter = (string[])((ArrayList) myLine).ToArray(typeof(string));

				if (isUsableCsvData (parameter))
				{
					var mission = new NtBattleFailConditionMaster (parameter);
					if (null != mission) this.NtBattleFailConditionDic.Add (mission.id, mission);
				}
			}
		}
		//加载闯关失败条件对应的宝物设置文件 根据id筛选
		public void StartLoadNtBattleFailJumpConfig(string fileName)
		{
			// Same row filtering and keying as the fail-condition loader, keyed by each jump
			// item's id.
			NtBattleFailJumpItemDic = new Dictionary<int, NtBattleFailJumpItemMaster>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var myLine in Utility.ConvertCSV(data.ToString()))
			{
				string[] parameter = (string[])((ArrayList) myLine).ToArray(typeof(string));

				if (isUsableCsvData (parameter))
				{
					var mission = new NtBattleFailJumpItemMaster (parameter);
					if (null != mission) this.NtBattleFailJumpItemDic.Add (mission.id, mission);
				}
			}
		}

		public void StartLoadSkinConfig(string fileName)
		{
			TextAsset csv = Toolbox.ResourcesManager.LoadObject (fileName, true) as TextAsset;
			// Rows are keyed by skin_id, and a later row replaces an earlier one with the same id.
			SkinDataDic = new Dictionary<int, ZenvalorSkinData>();

			foreach (var myLine in Utility.ConvertCSV(csv.ToString()))
			{
				ZenvalorSkinData tmp = new ZenvalorSkinData((string[]) ((ArrayList) myLine).ToArray(typeof(string)));

				int key = tmp.skin_id;
				if (this.SkinDataDic.ContainsKey(key))
				{
					this.SkinDataDic[key] = tmp;
				}
				else
				{
					this.SkinDataDic.Add(key, tmp);
				}
			}
		}

		// 表情配置表
		public void StartLoadEmotionConfig(string fileName)
		{
			TextAsset csv = Toolbox.ResourcesManager.LoadObject (fileName, true) as TextAsset;
			// Keyed by the long stamp_id; as with skins, the last row for an id wins.
			ZenvalorEmotionData = new Dictionary<long, ZenvalorEmotionData>();

			foreach (var myLine in Utility.ConvertCSV(csv.ToString()))
			{
				ZenvalorEmotionData tmp = new ZenvalorEmotionData((string[]) ((ArrayList) myLine).ToArray(typeof(string)));

				long key = tmp.stamp_id;
				if (this.ZenvalorEmotionData.ContainsKey(key))
				{
					this.ZenvalorEmotionData[key] = tmp;
				}
				else
				{
					this.ZenvalorEmotionData.Add(key, tmp);
				}
			}
		}

		public void StartLoadEmotionMasterConfig(string fileName)
		{
			// Delegates to StartLoadEmotionConfigText with the same path.
			StartLoadEmotionConfigText(fileName);
		}

		public void StartLoadEmotionConfigText(string fileName)
		{
			ZenvalorEmotionConfigTextDic = new Dictionary<string, string>();
			this.LoadLocalizeJsonAndParse(this.ZenvalorEmotionConfigTextDic, fileName, false);
		}

		// chat信息
		public void StartLoadNtShareEventChatMasterConfig(string fileName)
		{
			// Usable rows are kept in file order. Nothing is keyed, so duplicate rows stay.
			NtShareEventChatList = new List<NtShareChatMaster>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var myLine in Utility.ConvertCSV(data.ToString()))
			{
				string[] parameter = (string[])((ArrayList) myLine).ToArray(typeof(string));

				if (isUsableCsvData (parameter))
				{
					NtShareEventChatList.Add (new NtShareChatMaster (parameter));
				}
			}
		}

		//运营活动
		public void StartLoadNtShareEventSettingMasterConfig(string fileName)
		{
			// Usable rows are keyed by activity_id, and a repeated activity id throws on Add.
			NtShareEventSettingDic = new Dictionary<int, NtShareEventSettingMaster>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var myLine in Utility.ConvertCSV(data.ToString()))
			{
				string[] parameter = (string[])((ArrayList) myLine).ToArray(typeof(string));

				if (isUsableCsvData (parameter))
				{
					var cfg = new NtShareEventSettingMaster (parameter);
					if (null != cfg)
						this.NtShareEventSettingDic.Add (cfg.activity_id, cfg);
				}
			}
		}

		// 新手引导
		public void StartLoadNtNewerGuideConfig(string fileName)
		{
			// Every row becomes one guide entry in file order, with no usable-row filter.
			this.newerGuideDatas = new List<ZenvalorNewerGuideData>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var myLine in Utility.ConvertCSV_Array(data.ToString()))
			{
				this.newerGuideDatas.Add(new ZenvalorNewerGuideData(myLine));
			}
		}

		// 称号
		public void StartLoadNtHonour(string fileName)
		{
			// A fresh honour manager is filled with one NtHonour per row.
			this.NtHonourMgr = new NtHonourMgr();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString())) {
				var honour = new NtHonour (columns);
				this.NtHonourMgr.Add(honour);
			}
		}

		// CG
		public void StartLoadNtCG(string fileName)
		{
			this.ntCGDatas = new List<ZenvalorCGData>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString())) {
				this.ntCGDatas.Add(new ZenvalorCGData(columns));
			}
		}

		// bgm
		public void StartLoadNtBgm(string fileName)
		{
			// Every row becomes one BGM entry in file order.
			this.bgmDatas = new List<ZenvalorBgmData>();

			var data = ((TextAsset)Toolbox.ResourcesManager.LoadObject(fileName, true)).ToString();
			foreach (var columns in Utility.ConvertCSV_Array(data.ToString())) {
				var honour = new ZenvalorBgmData (columns);
				this.bgmDatas.Add(honour);
			}
		}

		// 兑换 fe55
		public void StartLoadExchangeConfig(string fileName)
		{
			var data = Toolbox.ResourcesManager.LoadObject(fileName, true) as TextAsset;
			// Keyed by exchange_id; a later row with the same id replaces the earlier one.
			ZenvalorExchangeData = new Dictionary<int, ZenvalorExchangeData>();

			foreach (var myLine in Utility.ConvertCSV(data.ToString()))
			{
				ZenvalorExchangeData tmp = new ZenvalorExchangeData((string[]) ((ArrayList) myLine).ToArray(typeof(string)));

				int key = tmp.exchange_id;
				if (this.ZenvalorExchangeData.ContainsKey(key))
				{
					this.ZenvalorExchangeData[key] = tmp;
				}
				else
				{
					this.ZenvalorExchangeData.Add(key, tmp);
				}
			}
		}
		#endregion	// カスタム


		/// <summary>
		/// Coroutine that asks AssetManager to cache the two loading-tip assets and yields until
		/// both cache callbacks have fired, then runs callback. The local Paths hides the field of
		/// the same name, so this group is separate from the one Refresh builds.
		/// </summary>
		public System.Collections.IEnumerator TryLoadPersistant(Action callback)
		{
			List<string> Paths = new List<string>();
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_loading_tips", ResourcesManager.AssetLoadPathType.Master, false));
			Paths.Add(Toolbox.ResourcesManager.GetAssetTypePath("nt_loading_tips_master", ResourcesManager.AssetLoadPathType.Master, false));

			bool isDone = false;
			// count is shared by both callbacks. isDone turns true when count reaches the number
			// of paths, here 2.
			int count = 0;
			for(int i = 0, n = Paths.Count; i < n; ++i)
			{
				Toolbox.AssetManager.CachePersistantAssetBeforeManifestLoad(Paths[i], () =>
				{
					count++;
					if(count >= Paths.Count)
					{
						isDone = true;
					}
				});
			}
			// CSVの読み込み完了を待機する
			while(!isDone)
			{
				// Waits one frame per pass. There is no timeout, so a cache callback that never
				// fires keeps the coroutine here.
				yield return 0;
			}

			if (callback != null)
				callback ();

			yield return null;
		}

		/// <summary>
		/// Reads the loading-tip assets directly, outside the group load that Refresh starts. The
		/// result of the first LoadObject is discarded; StartLoadLoadingTipsConfig reads that
		/// config asset again.
		/// </summary>
		public void PreInitialize()
		{
			// 筹备的初始值
			Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_loading_tips", ResourcesManager.AssetLoadPathType.Master), true);
			var text = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_loading_tips_master", ResourcesManager.AssetLoadPathType.Master), true) as TextAsset;
			// Without the text asset, no loading tips are built and ZenvalorLoadingTipsDic keeps
			// its previous value.
			if(text != null)
			{
				StartLoadLoadingTipsConfig(Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/nt_loading_tips", ResourcesManager.AssetLoadPathType.Master),
					Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/text/nt_loading_tips_master", ResourcesManager.AssetLoadPathType.Master));
			}
		}

		// 加载界面提示的数据
		public void StartLoadLoadingTipsConfig(string configName, string textName)
		{
			// The text comes first, because the tips dictionary loader is handed
			// ZenvalorLoadingTipsTextDic.
			StartLoadLoadingTipsMasterText(textName);
			this.ZenvalorLoadingTipsDic = new Dictionary<int, ZenvalorLoadingTipData>();
			ZenvalorLoadCsvData.GetInst().StartToLoadCommonDict<ZenvalorLoadingTipData>(configName, ZenvalorLoadingTipsDic, ZenvalorLoadingTipsTextDic);
		}




		/// <summary>
		/// Normalises a path to forward slashes and splits out its file name: a\b\C.png gives Path
		/// a/b/C.png, Name C.png and LowerName c.png. A path with no slash keeps the whole string
		/// as Name.
		/// </summary>
		public class FileInfo
		{
			const string DELIMITER = "/";

			public string Path { get; private set; }
			public string Name { get; private set; }
			public string LowerName { get; private set; }

			public FileInfo(string path)
			{
				this.Path = path.Replace("\\", DELIMITER);
				this.Name = this.Path;
				int index = this.Name.LastIndexOf(DELIMITER);
				if (index >= 0)
				{
					this.Name = this.Name.Remove(0, index + 1);
				}
				this.LowerName = this.Name.ToLower();
			}
		}

		/// <summary>
		/// Immutable ids for one AI setup. A DeckId below zero means no deck file. StyleId and
		/// EmoteId are resolved through the name tables and skipped when they map to no file.
		/// </summary>
		public class AICsvLoadingInfo
		{
			public int DeckId { get; private set; }
			public int StyleId { get; private set; }
			public int EmoteId { get; private set; }

			public AICsvLoadingInfo(int deckId, int styleId, int emoteId)
			{
				this.DeckId = deckId;
				this.StyleId = styleId;
				this.EmoteId = emoteId;
			}
		}

		/// <summary>
		/// Contract used by LoadList: implementers need a parameterless constructor and fill
		/// themselves from the columns of one CSV row.
		/// </summary>
		public interface ReadFromCsv {
			void ReadCsvColumns(string[] columns);
		}
	}
}
