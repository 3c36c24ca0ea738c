/*
 * Runs the story chapter-select screen: a zoomable background map with chapter icons, a scrolling
 * list of chapter buttons with a sphere and gears beside it, and the dialogs that lead from a
 * chosen chapter to deck selection and then the scenario or tutorial battle scene. onOpen resets
 * state and starts Setup. Setup fetches story and deck data, or builds tutorial chapters, then
 * loads assets, builds the buttons and prepares either the new-chapter unlock sequence or the
 * opening zoom-in. After the fade-in, onMove runs every frame: it advances whichever timed state
 * machine is active, then keeps the selected chapter in line with the list's scroll position.
 * Static fields carry the chosen section, character, chapter, deck and unlock count across scene
 * changes, so the battle and scenario scenes, and the next visit to this screen, can read them.
 */
using zenvalor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Wizard;
using static Wizard.Master;
using Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase;

public class AreaSelectUI : UIBase
{
	/// <summary>
	/// Scale and local position that SetupBGStartMove gives the background root before the opening
	/// zoom-in. When the safe-area rate is below 1, the scale is first multiplied by the screen
	/// aspect ratio divided by 16:9.
	/// </summary>
	public static readonly Vector3 BG_SCALE_ZOOMOUT = new Vector3(0.28f, 0.28f, 0.28f);
	public static readonly Vector3 BG_POS_ZOOMOUT = new Vector3(-70f, -430f, 0f);

	/// <summary>
	/// Zoomed-in scale used by the opening tween, SetupUnlockChapter and mapMoveTarget.
	/// mapMoveTarget multiplies the negated icon coordinates by its x and y and adds the -400 Y
	/// offset, so the selected icon ends up near the root's origin.
	/// </summary>
	public static readonly Vector3 BG_SCALE_ZOOMIN = new Vector3(0.6f, 0.6f, 0.6f);
	public const float BG_POS_ZOOMIN_OFFSET_Y = -400f;

	/// <summary>
	/// Local X of RightPartsRoot when on screen (-25) and when moved off (800), used by
	/// _MoveToScreenRightPartsRoot.
	/// </summary>
	private const float CHAPTERLISTROOT_X_OUT = 800f;
	private const float CHAPTERLISTROOT_X_IN = -25f;

	public static readonly string CUESHEETNAME_MAP = "se_st_map";

	/// <summary>
	/// State and timer of the opening move. Each of its three timed phases lasts one second, so it
	/// ends about three seconds after StartBGStartMove. Until it reaches STATE_END, onMove skips
	/// map dragging, map tracking and scroll-driven selection.
	/// </summary>
	private AreaSelectUI.MAPMOVE_STATE mapFirstAnimeMoveScene;
	private float mapFirstAnimeTimer;
	private const float MAPMOVE_TIMER_IDLE = 1f;
	private const float MAPMOVE_TIMER_ZOOMIN = 1f;
	private const float MAPMOVE_TIMER_TOEND = 1f;

	/// <summary>
	/// State of the new-chapter unlock sequence. NewAreaTimer counts down inside each state, and
	/// the Is* flags below make each one-off step within a state run only once per pass.
	/// </summary>
	private AreaSelectUI.CHAPTERUNLOCK_STATE StateChapterUnlock;
	private float NewAreaTimer;
	private const float CLEAR_EFFECT_WAIT_SEC = 1.1f;
	private const float CLEAR_LABEL_DELAY_SEC = 0.4f;
	private const float NEWCHAPTER_FOCUS_SEC = 1f;
	private const float NEWCHAPTER_FOCUS_MAPICON_ENABLE_THRESHOLD = 0.55f;
	private const float MAPICON_EFFECTWAIT_SEC = 0.05f;
	private Wizard.ChapterSelectButton _clearEffectPlayingChapter;
	private bool IsClearLabelDisplayed;
	private bool IsNewMapIconOpened;
	private bool IsNewMapIconFocused;
	/// <summary>
	/// Number of chapter buttons built by SetupChapterList, which is one per open chapter.
	/// CheckUnlockChapter compares it with _currentNumberOfUnlockedChapters, and nowAreaAllNum - 1
	/// is the index of the newest button.
	/// </summary>
	private int nowAreaAllNum;
	private bool IsPlayingUnlockChapter;
	private GameObject _clearEffect;
	private GameObject _alreadyReadEffect;
	/// <summary>
	/// Asset paths of the two clear effects. LoadUnlockChapterResources fills it, CreateEffect
	/// hands it to both effects, and UnloadUnlockChapterResources in onClose removes the group and
	/// empties it.
	/// </summary>
	private List<string> _loadEffectResources = new List<string>();

	public enum AreaSelectMode
	{
		Tutorial,
		Story,
		TutorialReplay
	}

	/// <summary>
	/// True while the chapter list and side panels are shown. OnSwitchChapterSelect flips it, and
	/// while it is false the background map can be dragged instead.
	/// </summary>
	private bool IsChapterSelectEnable = true;

	/// <summary>
	/// Clip offset, position and base size for the chapter list panel. LimitAreaScroll grows the
	/// height by the number of buttons.
	/// </summary>
	private static readonly Vector2 CHAPTERLIST_PANEL_CLIPOFFSET = new Vector2(0f, -420f);
	private static readonly Vector2 CHAPTERLIST_PANEL_CLIPPOS = new Vector2(0f, 0f);
	private static readonly Vector2 CHAPTERLIST_PANEL_CLIPSIZE = new Vector2(1200f, 80f);

	[SerializeField]
	private iTween.EaseType BG_ZOOMIN_EASETYPE = iTween.EaseType.easeInOutCubic;

	[SerializeField]
	private GameObject PlayerIcon;
	private const float PLAYERICON_Y = -320f;

	[SerializeField]
	private AreaSelInfo ClearPresentInfo;

	[SerializeField]
	private UITexture SelectCharaTexture;

	[SerializeField]
	private ClassInfoParts SelectClassInfo;
	private const float CLASSTEXTURE_X_IN = 5f;
	private const float CLASSTEXTURE_X_OUT = 1024f;

	[SerializeField]
	private GameObject RightPartsRoot;
	private const float CHAPTERLIST_X_IN = -200f;
	private const float CHAPTERLIST_X_OUT = 300f;

	[SerializeField]
	private AreaSelectBG _BG = new AreaSelectBG();

	[SerializeField]
	private AreaSelectMapIcon _mapIcon = new AreaSelectMapIcon();
	private AreaSelectChapterEffect _chapterEffect = new AreaSelectChapterEffect();

	[SerializeField]
	private ChapterSelectButton _chapterSelectButtonOriginal;

	[SerializeField]
	private GameObject ChapterListRoot;

	[SerializeField]
	private UIScrollView ChapterListScrollView;
	[SerializeField]
	private SpringPanel ChapterListSpringPanel;

	private const int CHAPTERLISTICON_MAX = 5;

	/// <summary>
	/// Vertical spacing between chapter buttons. Button i is placed at y = -400 + i * 80, and
	/// onMove turns the list scroll back into an index by dividing by this value.
	/// </summary>
	public const float CHAPTERLISTICON_OFFSET_Y = 80f;
	public const int CHAPTERLISTICON_MARGIN = 50;

	/// <summary>
	/// Built only for open chapters, in ChapterDataList order, so its Count equals nowAreaAllNum
	/// after SetupChapterList.
	/// </summary>
	private List<ChapterSelectButton> _chapterSelectButtonList;
	public List<AreaSelectUI.ChapterData> ChapterDataList;

	public const int CHAPTERLIST_CAPACITY_DEFAULT = 8;
	public const float CHAPTERLIST_SCROLL_RADIUS = 200f;
	public const float CHAPTERLIST_SWITCH_SEC = 0.5f;

	/// <summary>
	/// Scroll Y seen last frame. UpdateChapterList recomputes the gear angles only when the scroll
	/// has moved.
	/// </summary>
	private float ChapterListScrollYPrev;
	private const int SORTINGORDER_EFFECT_OVER = 1;

	/// <summary>
	/// Sentinel meaning no unlock count has been recorded; CheckUnlockChapter compares
	/// _currentNumberOfUnlockedChapters against it.
	/// </summary>
	private const int CHAPTER_NUM_NULL = -1;

	private GameObject ChapterListTapEffectLocator;
	private Effect ChapterListTapEffect;
	private List<string> _resourcePathList = new List<string>();
	[SerializeField]
	private ChapterSelectSphere _chapterSelectSphere;
	[SerializeField]
	private GameObject _chapterListScrollCollision;
	[SerializeField]
	private GameObject _chapterEffectLocator;

	[SerializeField]
	private StorySummaryDialog _summaryDialogPrefab;

	[SerializeField]
	private StoryChapterSelectDialog _storyCharaSelectDialog;
	private Wizard.ScenarioSummary m_ScenarioSummary;

	/// <summary>
	/// Set to false in Setup before LoadAndSetupResourcesAsync starts and back to true at that
	/// coroutine's end. Setup waits on it.
	/// </summary>
	private bool IsLoadEnd = true;

	private Cute.NetworkManager NetworkManager;

	/// <summary>
	/// StartScenarioSummary clears this when it skips the summary dialog, so the voice-download
	/// prompt plays no second decide SE. OpenDeckSelect sets it back to true.
	/// </summary>
	private bool isNeedPlaySeOnEndScenarioSummary = true;

	/// <summary>
	/// Index of the selected chapter. It is used both for _chapterSelectButtonList and for
	/// ChapterDataList, and SelectChapter clamps it into ChapterDataList's range.
	/// </summary>
	private int SelectChapterIndex;

	private AreaSelectUI.ChapterData _selectChapterData;

	public const int TUTORIAL_SECTION_ID = 0;
	public const int NO_CHARA_ID = 0;
	public const int NO_CLASS_ID = 0;

	/// <summary>
	/// Equals int.MaxValue. Passed wherever a sub-chapter ID is expected, to request the scenario
	/// of every sub chapter at once.
	/// </summary>
	public const int SUB_CHAPTER_ALL = 2147483647;

	/// <summary>
	/// Chapter ID of the selection. GetSelectChapterData reads element _selectChapter - 1, so
	/// chapter 1 maps to list element 0.
	/// </summary>
	public static int _selectChapter { get; private set; }

	/// <summary>
	/// Null until a sub chapter is picked in StartSubChapterSelect. Setup and every SelectChapter
	/// reset it.
	/// </summary>
	public static int? SelectSubChapter { get; private set; }

	/// <summary>
	/// These read SelectStoryInfoData, so they throw NullReferenceException until
	/// SetSelectStoryData, a tap or CacheChapterParamForScenario has set it.
	/// </summary>
	public static int _selectStoryId {
		get {
			return SelectStoryInfoData.story_id;
		}
	}

	public static int _selectStoryEnemyCharaId {
		get {
			return SelectStoryInfoData._enemyCharaId;
		}
	}

	public static int _selectStoryEnemyAIId {
		get {
			return SelectStoryInfoData.enemy_ai_id;
		}
	}

	/// <summary>
	/// 0 when no character is selected. Otherwise it is the class_id of that character's
	/// parameters, and that class keys the scenario summaries and story-start IDs.
	/// </summary>
	public static int SelectStoryClassId
	{
		get
		{
			if (_selectCharaId != 0)
			{
				return GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(_selectCharaId).class_id;
			}
			else
			{
				return 0;
			}
		}
	}

	private AreaSelectUI.LoadStatusTutorialEffect _loadStatusTutorialEffect;

	private bool IsConnectStoryMasterEnd;

	private bool IsFadeInEnd;

	private bool IsSetupEnd;

	/// <summary>
	/// Count of open chapters before leaving this screen; -1 means unknown.
	/// CacheChapterParamForScenario records nowAreaAllNum, and SetRecoveryData restores it. If it
	/// was 3 and nowAreaAllNum is 4 on return, the unlock sequence runs. OnFadeInEnd resets it to
	/// -1 through ClearClassChapterNum.
	/// </summary>
	public static int _currentNumberOfUnlockedChapters = -1;

	public static int _nextChapter { get; private set; }

	public static string _chapterClearTextID {
		get {
			return SelectStoryInfoData.chapter_clear_text_id;
		}
	}

	public static int _selectSectionId = 1;

	public static int _selectCharaId = 0;

	public static int _selectStoryEnemyClassId = 10;
	public static int _selectStoryEnemyEmotionType = 0;
	public static int _selectStoryDeckId = 0;
	public static int _selectClassDeckId = 0;
	public static int _selectStoryEmotionType = 0;
	public static StoryType _selectStoryType = StoryType.BeforeBattle;
	public static bool _isUsingBattleSkip = false;

	/// <summary>
	/// True for chapter 1 of section 1. OnEndScenarioSummary then bypasses deck selection and uses
	/// the class's default deck.
	/// </summary>
	public static bool IsClassTutorial
	{
		get
		{
			return (_selectChapter == 1 && _selectSectionId == 1);
		}
	}

	/// <summary>
	/// Same test as IsClassTutorial. ChangeSceneForScenario uses it to choose the Prologue view
	/// over the Scenario view.
	/// </summary>
	public static bool IsPrologue
	{
		get
		{
			return (_selectChapter == 1 && _selectSectionId == 1);
		}
	}

	public static bool IsTutorialMode()
	{
		return AREASELECT_MODE == AreaSelectMode.Tutorial || AREASELECT_MODE == AreaSelectMode.TutorialReplay;
	}

	/// <summary>
	/// Section 0 and the class tutorial are never skippable. Otherwise it is the IsEnableSkip flag
	/// of the master entry for _selectSectionId, found with List.Find.
	/// </summary>
	private bool IsEnableSkipSection
	{
		get
		{
			if (_selectSectionId != 0 && !IsClassTutorial)
			{
				return Data.StorySection.DataList.Find((StorySectionData data) => data.Id == _selectSectionId).IsEnableSkip;
			}
			return false;
		}
	}

	/// <summary>
	/// Set in onFirstStart. It is true only in Tutorial mode.
	/// </summary>
	public bool IsUseChapterListClearedMask { get; private set; }
	public static bool _isExistStoryBattle = true;

	/// <summary>
	/// Player character ID saved by CheckAndOverrideCharaID before a story override replaces it. 0
	/// means nothing is saved, and CheckAndReturnCharaID restores the saved ID and clears it.
	/// </summary>
	public static int CHARA_ID_RESERVE = 0;
	public static AreaSelectMode AREASELECT_MODE = AreaSelectMode.Story;

	private TopBar _topBar;

	public static StoryInfoData SelectStoryInfoData { get; private set; }

	/// <summary>
	/// Feature switches set per AreaSelectMode in onFirstStart. They decide list scrolling, the
	/// tutorial tap hint, the clear-present panel and whether the sphere toggles the list.
	/// </summary>
	private bool IsUseChapterListScroll;
	private bool IsUseChapterListTapEffect;
	private bool IsUseClearPresentInfo;
	private bool IsUseChapterListSwitch;

	/// <summary>
	/// Whether the previous frame scrolled by mouse wheel. UpdateChapterList uses it to reset the
	/// sphere rotation on the first frame after wheel scrolling stops.
	/// </summary>
	private bool _usedScrollWheel;
	public static bool _isReqChapterClearPopup = false;
	private DisplayDeckListParamData _displayDeckListParamData;

	private const int REPLAY_CHAPTER_INDEX_DEFAULT = -1;
	/// <summary>
	/// Index of an already-played chapter that was started, kept across the scene change.
	/// SetupBGStartMove selects the chapter after it, then resets it to -1.
	/// </summary>
	private static int _replayChapterIndex = -1;

	/// <summary>
	/// Clears chapter, deck, character and both emotion selections. Section, class deck and enemy
	/// class keep their values.
	/// </summary>
	public static void ResetStoryParameters() {
		_selectChapter = 0;
		_selectStoryDeckId = 0;
		_selectCharaId = 0;
		_selectStoryEmotionType = 0;
		_selectStoryEnemyEmotionType = 0;
	}

	/// <summary>
	/// Copies the next chapter, character and chapter IDs out of the story data, so the static
	/// accessors and later lookups agree with it.
	/// </summary>
	public static void SetSelectStoryData(StoryInfoData inStoryData) {
		SelectStoryInfoData = inStoryData;
		_nextChapter = SelectStoryInfoData.next_chapter_id;
		_selectCharaId = SelectStoryInfoData.chara_id;
		_selectChapter = SelectStoryInfoData.chapter_id;
	}
	/// <summary>
	/// Rebuilds the static selection from a battle recovery record. An EmoteId such as "a_3" yields
	/// emotion 3 from the part after the first underscore, and int.Parse throws if that part is not
	/// numeric. The section comes back from the preference that CacheChapterParamForScenario saved.
	/// </summary>
	public static void SetRecoveryData(Wizard.Battle.Recovery.SetupConditionInfo setupInfo) {
		if (setupInfo.PlayerInfo.EmoteId.Contains("_")) {
			_selectStoryEmotionType = int.Parse(setupInfo.PlayerInfo.EmoteId.Split('_')[1]);
		}
		if (setupInfo.EnemyInfo.EmoteId.Contains("_")) {
			_selectStoryEnemyEmotionType = int.Parse(setupInfo.EnemyInfo.EmoteId.Split('_')[1]);
		}
		_selectStoryEnemyClassId = setupInfo.EnemyInfo.ClassId;

		_selectChapter = setupInfo.ScenarioCurrentChapterNumber;
		_nextChapter = setupInfo.ScenarioNextChapterNumber;
		_currentNumberOfUnlockedChapters = setupInfo.ScenarioNumberOfUnlockedChapters;
		_selectClassDeckId = setupInfo.ScenarioDeckClassId;

		Data.StoryInfo.IsPreBuildDeck = setupInfo.ScenarioDeckIsPreBuild;
		Data.StoryInfo.IsTrialDeck = setupInfo.ScenarioDeckIsTrial;
		Data.StoryInfo.IsStoryBattleDone = true;

		_selectStoryDeckId = setupInfo.ScenarioDeckNo;

		_selectSectionId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_STORY_SECTION_ID);

		StoryNextSceneSelector.ResetHistoryOfUsingPreBuildDeck();
	}

	/// <summary>
	/// Returns the selected chapter's data, using index _selectChapter - 1. When no screen instance
	/// exists, for example from another scene, it builds a fresh list through ChapterInfoCreater.
	/// </summary>
	public static ChapterData GetSelectChapterData()
	{
		if (GetInstance() == null)
		{
			ChapterInfoCreater creater = new ChapterInfoCreater();
			return creater.GetChapterData()[_selectChapter - 1];
		}
		return GetInstance().GetChapterDataList()[_selectChapter - 1];
	}

	public static bool CheckValidClearTextID()
	{
		return !string.IsNullOrEmpty(_chapterClearTextID);
	}

	/// <summary>
	/// Fetches the shared network manager only on first use; later calls keep the cached reference.
	/// </summary>
	private void SetNetworkManager()
	{
		if (NetworkManager == null)
		{
			NetworkManager = Cute.Toolbox.NetworkManager;
		}
	}

	public static AreaSelectUI GetInstance()
	{
		return AreaSelectUIInstance;
	}

	/// <summary>
	/// Set in onFirstStart and read through GetInstance. GetSelectChapterData takes its fallback
	/// path while it is null.
	/// </summary>
	public static AreaSelectUI AreaSelectUIInstance = null;

#region 開始時のマップ移動演出
	/// <summary>
	/// Marks the opening move as finished and stops any tween on the background root, so a reopened
	/// or closing screen does not resume a half-done zoom.
	/// </summary>
	private void InitBGStartMove()
	{
		this.mapFirstAnimeMoveScene = AreaSelectUI.MAPMOVE_STATE.STATE_END;
		this.mapFirstAnimeTimer = 0f;
		iTween.Stop(this._BG.GetBGRoot());
	}

	private void SetupBGStartMove()
	{
		// A replay index of -1, or one at or past the last open chapter, selects the newest
		// chapter. Otherwise the chapter after the replayed one is selected: replaying index 1 of
		// 4 buttons selects index 2. The index is then reset so this happens only once.
		if (_replayChapterIndex <= REPLAY_CHAPTER_INDEX_DEFAULT || _replayChapterIndex >= this.nowAreaAllNum - 1)
		{
			this.SelectChapter(this.nowAreaAllNum - 1, false, true, false);
		}
		else
		{
			this.SelectChapter(_replayChapterIndex + 1, false, true, false);
		}
		_replayChapterIndex = REPLAY_CHAPTER_INDEX_DEFAULT;

		// The right panel, clear-present panel and strategy buttons leave the screen at once;
		// UpdateBGStartMove slides them back in when the zoom-in ends.
		this._MoveToScreenRightPartsRoot(false, true);
		this.ClearPresentInfo.MoveToScreen(false, true);
		this._StrategyBtnsFadeCN(false, true);

		if (AspectCamera.SafeAreaRate < 1f)
		{
			// Widens the zoomed-out scale by the aspect ratio over 16:9. At 2400x1080 the rate is
			// 2.222 / 1.778 = 1.25, giving a scale of 0.35.
			float rate = (float)Screen.width / (float)Screen.height / (16f / 9f);
			this._BG.GetBGRoot().transform.localScale = BG_SCALE_ZOOMOUT * rate;
		}
		else
		{
			this._BG.GetBGRoot().transform.localScale = BG_SCALE_ZOOMOUT;
		}
		this._BG.GetBGRoot().transform.localPosition = BG_POS_ZOOMOUT;
		if (UIManager.IsIphoneX)
		{
			// With UIManager.IsIphoneX set, a fixed 0.35 scale replaces both of the scales set
			// above.
			this._BG.GetBGRoot().transform.localScale = new Vector3(0.35f, 0.35f, 1f);
		}
		this.SetPlayerIconVisible(false);
	}

	/// <summary>
	/// Called from OnFadeInEnd, so the first phase's one-second idle starts only once the screen is
	/// visible.
	/// </summary>
	private void StartBGStartMove()
	{
		this.mapFirstAnimeMoveScene = AreaSelectUI.MAPMOVE_STATE.STATE_IDLE;
		this.mapFirstAnimeTimer = 0f;
	}

	// 演出が終わっていればtrue
	private bool UpdateBGStartMove()
	{
		// Advances one phase per one-second timer. IDLE starts the scale and move tweens, ZOOM_IN
		// brings the UI parts in once those tweens end, TOEND keeps the map tracking the icon, and
		// END returns true. onMove stops its frame while this returns false.
		switch (this.mapFirstAnimeMoveScene)
		{
			case AreaSelectUI.MAPMOVE_STATE.STATE_IDLE:
				this.mapFirstAnimeTimer += Time.deltaTime;
				if (this.mapFirstAnimeTimer >= AreaSelectUI.MAPMOVE_TIMER_IDLE)
				{
					this.mapFirstAnimeTimer = 0f;
					this.mapFirstAnimeMoveScene = AreaSelectUI.MAPMOVE_STATE.STATE_ZOOM_IN;
					iTween.ScaleTo(this._BG.GetBGRoot(), iTween.Hash(
						"scale", BG_SCALE_ZOOMIN,
						"islocal", true,
						"time", AreaSelectUI.MAPMOVE_TIMER_ZOOMIN,
						"easetype", this.BG_ZOOMIN_EASETYPE
						));
					// Tween target for the root: the selected icon's position negated and scaled
					// by 0.6, with the extra -400 Y offset. This matches the target in
					// mapMoveTarget, so the later per-frame tracking starts already in place.
					Vector3 target = this._mapIcon.GetMapIconPos(this.SelectChapterIndex, true);
					iTween.MoveTo(this._BG.GetBGRoot(), iTween.Hash(
						"islocal", true,
						"x", BG_SCALE_ZOOMIN.x * (target.x * -1f),
						"y", BG_SCALE_ZOOMIN.y * (target.y * -1f) + BG_POS_ZOOMIN_OFFSET_Y,
						"time", AreaSelectUI.MAPMOVE_TIMER_ZOOMIN,
						"easetype", this.BG_ZOOMIN_EASETYPE
						));
				}
				break;

			case AreaSelectUI.MAPMOVE_STATE.STATE_ZOOM_IN:
				this.mapFirstAnimeTimer += Time.deltaTime;
				if (this.mapFirstAnimeTimer >= AreaSelectUI.MAPMOVE_TIMER_ZOOMIN)
				{
					this.mapFirstAnimeTimer = 0f;
					this.mapFirstAnimeMoveScene = AreaSelectUI.MAPMOVE_STATE.STATE_TOEND;
					// Shows the player icon and starts the map-icon effect only for chapters whose
					// icon is visible.
					this.SetPlayerIconVisible(this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon);
					if (this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon)
					{
						this._mapIcon.StartMapIconEffect(this.ChapterDataList[this.SelectChapterIndex].ClearState, this.SelectChapterIndex);
					}
					base.StartCoroutine(assetSetting());
					this._MoveToScreenRightPartsRoot(true, false);
					this._MoveToScreenSelectChara(true, false);
					this.ClearPresentInfo.MoveToScreen(true, false);
					this._StrategyBtnsFadeCN(true, false);
				}
				break;

			case AreaSelectUI.MAPMOVE_STATE.STATE_TOEND:
				this.mapFirstAnimeTimer += Time.deltaTime;
				// Calls MoveUpdate every frame with a 1.5-second ease, so the root settles on the
				// icon during this last phase.
				this.mapMoveTarget(1.5f);
				if (this.mapFirstAnimeTimer >= AreaSelectUI.MAPMOVE_TIMER_TOEND)
				{
					// StartEffectTap shows the tap hint only when the mode uses it, so in Story
					// mode this adds nothing.
					this.StartEffectTap();
					this.mapFirstAnimeTimer = 0f;
					this.mapFirstAnimeMoveScene = AreaSelectUI.MAPMOVE_STATE.STATE_END;
				}
				break;

			case AreaSelectUI.MAPMOVE_STATE.STATE_END:
				return true;
		}
		return false;
	}

	private bool _IsPlayingBGStartMove()
	{
		return this.mapFirstAnimeMoveScene != AreaSelectUI.MAPMOVE_STATE.STATE_END;
	}
#endregion

#region 新チャプター解放演出
	/// <summary>
	/// Returns the unlock sequence to STATE_NULL. Leaving any other state runs that state's exit,
	/// and leaving DISP_MAPICON runs OnUnlockChapterEnd.
	/// </summary>
	private void InitUnlockChapter()
	{
		this.ChangeStateUnlockChapter(AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_NULL);
		this.NewAreaTimer = 0f;
		this.SetPlayerIconVisible(false);
		this.IsPlayingUnlockChapter = false;
	}

	/// <summary>
	/// Loads both clear-effect assets as one group. After that, CreateEffect builds the effects and
	/// calls onFinish once both have their materials.
	/// </summary>
	private void LoadUnlockChapterResources(System.Action onFinish)
	{
		this._loadEffectResources.Clear();
		this._loadEffectResources.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath("cmn_ui_clear_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
		this._loadEffectResources.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath("cmn_ui_clear_2", Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
		Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(this._loadEffectResources, () =>
		{
			base.StartCoroutine(this.CreateEffect(onFinish));
		}, true);
	}

	/// <summary>
	/// Creates both clear effects under this object and waits for both material callbacks. Either
	/// effect may finish first, and onFinish runs only after both.
	/// </summary>
	private IEnumerator CreateEffect(System.Action onFinish)
	{
		bool isLoadClearEffect = false;
		this._clearEffect = EffectUtility.CreateEffect2D(new Effect2dCreateParam
		{
			Parent = this.gameObject,
			EffectName = "cmn_ui_clear_1",
			UnloadAssetList = this._loadEffectResources,
			MaterialSetEndCallback = () =>
			{
				isLoadClearEffect = true;
			}
		});

		bool isLoadAlreadyReadEffect = false;
		this._alreadyReadEffect = EffectUtility.CreateEffect2D(new Effect2dCreateParam
		{
			Parent = this.gameObject,
			EffectName = "cmn_ui_clear_2",
			UnloadAssetList = this._loadEffectResources,
			MaterialSetEndCallback = () =>
			{
				isLoadAlreadyReadEffect = true;
			}
		});

		while (!isLoadClearEffect || !isLoadAlreadyReadEffect)
		{
			yield return null;
		}

		Cute.EventExtension.Call(onFinish);
	}

	private void UnloadUnlockChapterResources()
	{
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._loadEffectResources);
		this._loadEffectResources.Clear();
	}

	private void UpdateUnlockChapter()
	{
		switch (this.StateChapterUnlock)
		{
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_EFFECT_CLEARLABEL:
				this.StateUnlockChapter_EffectClearLabel_Update();
				break;
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_FOCUS_NEWCHAPTER:
				this.StateUnlockChapter_FocusNewChapter_Update();
				break;
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_DISP_MAPICON:
				this.StateUnlockChapter_DispMapIcon_Update();
				break;
		}
	}

	/// <summary>
	/// False when no count was recorded, or when the chapter after the last-played one was already
	/// played. Otherwise true when more buttons exist now than before: with a recorded 3 and 4 open
	/// chapters it returns true.
	/// </summary>
	private bool CheckUnlockChapter()
	{
		if (CHAPTER_NUM_NULL == _currentNumberOfUnlockedChapters)
		{
			return false;
		}

		AreaSelectUI.ChapterData nextChapterData = this.ChapterDataList.Find(data => data.ChapterID == _nextChapter);
		if (nextChapterData != null && nextChapterData.IsPlayedChapter)
		{
			return false;
		}

		return this.nowAreaAllNum > _currentNumberOfUnlockedChapters;
	}

	/// <summary>
	/// Stages the map on the last chapter the player had before, which is the recorded count minus
	/// 1, zoomed in and centered on it. Before the sequence starts it also hides that button's
	/// clear label, the player icon, the back button and the newest chapter's icon.
	/// </summary>
	private void SetupUnlockChapter()
	{
		this.SelectChapter(_currentNumberOfUnlockedChapters - 1, false, true, false);
		this._MoveToScreenChapterList(true, true);
		this.UpdateChapterList(false);
		this._MoveToScreenSelectChara(true, true);
		this.ClearPresentInfo.MoveToScreen(true, true);
		this._BG.GetBGRoot().transform.localScale = BG_SCALE_ZOOMIN;
		this.mapMoveTarget(0f);
		this.SetPlayerIconVisible(false);
		this._chapterSelectButtonList[this.SelectChapterIndex].SetClearVisible(false);
		this._topBar.SetBackButtonEnable(false);
		// The newest icon stays hidden until StateUnlockChapter_FocusNewChapter_Update reveals it
		// partway through the camera move.
		this._mapIcon.SetActiveMapIcon(this.nowAreaAllNum - 1, false);
	}

	/// <summary>
	/// Called from OnFadeInEnd. Scrolling is locked, and IsPlayingUnlockChapter makes onMove,
	/// chapter taps and the sphere defer to UpdateUnlockChapter.
	/// </summary>
	private void StartUnlockChapter()
	{
		this.ChangeStateUnlockChapter(AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_EFFECT_CLEARLABEL);
		this.SetChapterScrollEnable(false);
		this.IsPlayingUnlockChapter = true;
	}

	/// <summary>
	/// Runs from the exit of STATE_DISP_MAPICON. It restores the player icon, scrolling and the
	/// back button that SetupUnlockChapter and StartUnlockChapter disabled.
	/// </summary>
	private void OnUnlockChapterEnd()
	{
		this.SetPlayerIconVisible(this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon);
		this.SetChapterScrollEnable(true);
		CheckPreBuildDeckConfirmDialog();
		this._topBar.SetBackButtonEnable(true);
		this.IsPlayingUnlockChapter = false;
	}

	/// <summary>
	/// Does nothing when the state is unchanged. Otherwise it runs the old state's exit, then the
	/// new state's enter, and assigns StateChapterUnlock last, so enter methods still see the old
	/// state in it.
	/// </summary>
	private void ChangeStateUnlockChapter(AreaSelectUI.CHAPTERUNLOCK_STATE newstate)
	{
		if (this.StateChapterUnlock == newstate)
		{
			return;
		}

		switch (this.StateChapterUnlock)
		{
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_EFFECT_CLEARLABEL:
				this.StateUnlockChapter_EffectClearLabel_Exit();
				break;
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_FOCUS_NEWCHAPTER:
				this.StateUnlockChapter_FocusNewChapter_Exit();
				break;
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_DISP_MAPICON:
				this.StateUnlockChapter_DispMapIcon_Exit();
				break;
		}

		switch (newstate)
		{
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_EFFECT_CLEARLABEL:
				this.StateUnlockChapter_EffectClearLabel_Enter();
				break;
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_FOCUS_NEWCHAPTER:
				this.StateUnlockChapter_FocusNewChapter_Enter();
				break;
			case AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_DISP_MAPICON:
				this.StateUnlockChapter_DispMapIcon_Enter();
				break;
		}

		this.StateChapterUnlock = newstate;
	}

	/// <summary>
	/// With no extra data the wait is 1.1 s. The label appears once the timer drops below 0.7 s,
	/// 0.4 s after the start, and the focus step follows when it passes 0. An effect delay of 0.5
	/// adds to the wait only, so the label still shows 0.4 s in and the focus step comes at 1.6 s.
	/// </summary>
	private void StateUnlockChapter_EffectClearLabel_Update()
	{
		this.NewAreaTimer -= Time.deltaTime;
		float waitSec = this._BG.ChapterExtraData == null ? CLEAR_EFFECT_WAIT_SEC : CLEAR_EFFECT_WAIT_SEC + this._BG.ChapterExtraData.FirstClearEffectDelayTime;
		if (!this.IsClearLabelDisplayed && this.NewAreaTimer < waitSec - CLEAR_LABEL_DELAY_SEC)
		{
			this._clearEffectPlayingChapter.OnFinishClearEffect();
			this.IsClearLabelDisplayed = true;
		}

		if (this.NewAreaTimer < 0f && !this.IsNewMapIconFocused)
		{
			this.IsNewMapIconFocused = true;
			// With a move delay, the extra texture switches now and MoveDelay changes state later.
			// IsNewMapIconFocused keeps this branch from running again while the timer stays
			// negative.
			if (this._BG.ChapterExtraData != null && this._BG.ChapterExtraData.FirstClearMoveDelayTime > 0f)
			{
				this._BG.SetExtraTexture(this._BG.BeforeChapterId + 1);
				base.StartCoroutine(this.MoveDelay());
				return;
			}
			this.ChangeStateUnlockChapter(AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_FOCUS_NEWCHAPTER);
		}
	}

	/// <summary>
	/// Waits the chapter's move delay, or none without extra data, before the camera moves to the
	/// new chapter.
	/// </summary>
	private IEnumerator MoveDelay()
	{
		yield return new WaitForSeconds(this._BG.ChapterExtraData == null ? 0f : this._BG.ChapterExtraData.FirstClearMoveDelayTime);
		this.ChangeStateUnlockChapter(AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_FOCUS_NEWCHAPTER);
	}

	/// <summary>
	/// Starts the background clear effect, updates the previous chapter's button and plays the
	/// clear SE and effect on its clear label. It returns early, before the timer is set, when no
	/// button exists at SelectChapterIndex.
	/// </summary>
	private void StateUnlockChapter_EffectClearLabel_Enter()
	{
		base.StartCoroutine(this._BG.SetClearEffect());
		if (this.SelectChapterIndex >= 0 && this.SelectChapterIndex < this._chapterSelectButtonList.Count)
		{
			this._clearEffectPlayingChapter = this._chapterSelectButtonList[this.SelectChapterIndex];
			this._chapterSelectButtonList[this.SelectChapterIndex].UpdateClearState(this.ChapterDataList[this.SelectChapterIndex].ClearState);
		}
		if (null == this._clearEffectPlayingChapter)
		{
			return;
		}

		this._chapterSelectButtonList[this.SelectChapterIndex].OnStartClearEffect();
		this.IsClearLabelDisplayed = false;
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MAP_CLEAR);

		// A chapter in the Cleared state gets the clear effect; an already-read one gets the
		// second effect. Either is reparented onto the button's clear label.
		GameObject effect = this.ChapterDataList[this.SelectChapterIndex].ClearState == AreaSelectUI.ChapterClearStatus.Cleared ? this._clearEffect : this._alreadyReadEffect;
		effect.transform.parent = this._clearEffectPlayingChapter.ClearLabelTransform;
		effect.transform.localPosition = Vector3.zero;
		effect.gameObject.SetActive(true);

		this.NewAreaTimer = this._BG.ChapterExtraData == null ? CLEAR_EFFECT_WAIT_SEC : CLEAR_EFFECT_WAIT_SEC + this._BG.ChapterExtraData.FirstClearEffectDelayTime;
	}

	private void StateUnlockChapter_EffectClearLabel_Exit()
	{
		this._clearEffectPlayingChapter = null;
	}

	/// <summary>
	/// Each frame tracks the newest chapter's icon with the chapter's move time, or 1 s without
	/// transition data.
	/// </summary>
	private void StateUnlockChapter_FocusNewChapter_Update()
	{
		this.mapMoveTarget(this._BG.TransitionChapterExtraData == null ? 1f : this._BG.TransitionChapterExtraData.ChapterMoveTime);

		// The timer starts at 1 s plus any move-out delay. The icon opens once the timer falls
		// below 0.55, about 0.45 s in without a delay. When the chapter hides its icon, it stays
		// inactive.
		if (!this.IsNewMapIconOpened && this.NewAreaTimer < NEWCHAPTER_FOCUS_MAPICON_ENABLE_THRESHOLD)
		{
			if (!this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon)
			{
				this._mapIcon.SetActiveMapIcon(this.SelectChapterIndex, false);
			}
			else
			{
				this._mapIcon.SetActiveMapIcon(this.SelectChapterIndex, true);
				Vector3 iconPos = this._mapIcon.GetMapIconPos(this.SelectChapterIndex, false);
				GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_MAP_CHAPTER_1, iconPos.x, iconPos.y);
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MAP_NEW_AREA_RELEASE);
			}
			this.IsNewMapIconOpened = true;
		}

		this.NewAreaTimer -= Time.deltaTime;
		if (this.NewAreaTimer < 0f)
		{
			this.ChangeStateUnlockChapter(AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_DISP_MAPICON);
		}
	}

	/// <summary>
	/// Selects the newest chapter with isFirstClear set, so the background can react to a first
	/// clear. The map-icon effect is held back here and started later in STATE_DISP_MAPICON.
	/// </summary>
	private void StateUnlockChapter_FocusNewChapter_Enter()
	{
		this.SelectChapter(this.nowAreaAllNum - 1, false, true, false, true);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MAP_CAMERA_MOVE);
		this.NewAreaTimer = this._BG.TransitionChapterExtraData == null ? NEWCHAPTER_FOCUS_SEC : NEWCHAPTER_FOCUS_SEC + this._BG.TransitionChapterExtraData.FirstClearMoveOutDelayTime;
		this.IsNewMapIconOpened = false;
	}

	private void StateUnlockChapter_FocusNewChapter_Exit()
	{
	}

	/// <summary>
	/// After the 0.05 s wait, starts the new chapter's icon effect as not cleared and ends the
	/// sequence. Leaving this state through ChangeStateUnlockChapter calls OnUnlockChapterEnd.
	/// </summary>
	private void StateUnlockChapter_DispMapIcon_Update()
	{
		this.NewAreaTimer -= Time.deltaTime;
		if (this.NewAreaTimer < 0f)
		{
			if (this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon)
			{
				this._mapIcon.StartMapIconEffect(AreaSelectUI.ChapterClearStatus.NotCleared, this.SelectChapterIndex);
			}
			this.ChangeStateUnlockChapter(AreaSelectUI.CHAPTERUNLOCK_STATE.STATE_NULL);
		}
	}

	private void StateUnlockChapter_DispMapIcon_Enter()
	{
		this.NewAreaTimer = MAPICON_EFFECTWAIT_SEC;
	}

	private void StateUnlockChapter_DispMapIcon_Exit()
	{
		this.OnUnlockChapterEnd();
	}
#endregion

	public override void onFirstStart()
	{
		// デフォルトの表示をOFFに
		this._chapterSelectButtonOriginal.gameObject.SetActive(false);
		bool addTopBar = false;

		// Tutorial shows a fixed list with the cleared mask and tap hint, and no top bar. Story
		// scrolls, shows the clear-present panel and lets the sphere toggle the list.
		// TutorialReplay scrolls and toggles without the present panel.
		switch (AREASELECT_MODE)
		{
			case AreaSelectMode.Tutorial:
				this.IsUseChapterListScroll = false;
				this.IsUseChapterListClearedMask = true;
				this.IsUseChapterListTapEffect = true;
				this.IsUseClearPresentInfo = false;
				this.IsUseChapterListSwitch = false;

				addTopBar = false;
				break;

			case AreaSelectMode.Story:
				this.IsUseChapterListScroll = true;
				this.IsUseChapterListClearedMask = false;
				this.IsUseChapterListTapEffect = false;
				this.IsUseClearPresentInfo = true;
				this.IsUseChapterListSwitch = true;

				// トップバーを作成
				addTopBar = true;
				break;

			case AreaSelectMode.TutorialReplay:
				this.IsUseChapterListScroll = true;
				this.IsUseChapterListClearedMask = false;
				this.IsUseChapterListTapEffect = false;
				this.IsUseClearPresentInfo = false;
				this.IsUseChapterListSwitch = true;

				addTopBar = true;
				break;
		}

		UIManager.GetInstance().createInSceneLoading(false, false, true);

		// Publishes this instance for GetInstance before anything else can query it.
		AreaSelectUIInstance = this;

		SystemText Text = Data.SystemText;

		this.CN_Chapter_Summary_title.text = Text.Get("Nt_Story_001");
		if (this.Label_Skip_cn != null) {
			this.Label_Skip_cn.text = Data.SystemText.Get("Nt_Story_006");
		}
		if (this.Label_Movie_Subtitle_cn != null) {
			this.Label_Movie_Subtitle_cn.text = Data.SystemText.Get("OtherConfig_0064");
		}


		this.CN_Strategy_PicBtn_Label.text = Text.Get("Nt_Story_002");
		this.CN_Strategy_VideoBtn_Label.text = Text.Get("Nt_Story_003");
		this.CN_StrategyBtns.gameObject.SetActive(false);


		//初始化时自动跳过也存储成了用户习惯
		KeyValuePair<string, bool> prefsKey = PlayerPrefsWrapper.IS_SKIP_CLEARED_STORY_BATTLE;
		// The skip-battle toggle starts from the saved preference, and each change writes the
		// preference back and plays an on or off SE. OnEndScenarioSummary reads the same
		// preference.
		this.CN_Skip_Toggle.Set(PlayerPrefsWrapper.GetBool(prefsKey));
		EventDelegate.Add(this.CN_Skip_Toggle.onChange, delegate ()
		{
			PlayerPrefsWrapper.SetBool(prefsKey, this.CN_Skip_Toggle.value);
			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
			soundMgr.PlaySe(this.CN_Skip_Toggle.value ? Se.TYPE.SYS_BTN_ON : Se.TYPE.SYS_BTN_OFF);
		});
		this.CN_Movie_Subtitle_Toggle.Set(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.MOVIE_SUBTITLES));
		EventDelegate.Add(this.CN_Movie_Subtitle_Toggle.onChange, delegate ()
		{
			PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.MOVIE_SUBTITLES, this.CN_Movie_Subtitle_Toggle.value);
			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
			soundMgr.PlaySe(this.CN_Movie_Subtitle_Toggle.value ? Se.TYPE.SYS_BTN_ON : Se.TYPE.SYS_BTN_OFF);
		});

		// The info panel starts in the freshman-tutorial position. Sections without leader select
		// hide the button and force the panel out.
		bool mNtInfoInOut = NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.STORY);
		bool noBattle = false;

		if (AREASELECT_MODE != AreaSelectMode.Tutorial && AREASELECT_MODE != AreaSelectMode.TutorialReplay)
		{
			StorySectionData storySectionData = Data.StorySection.DataList.Find(data => data.Id == _selectSectionId);
			if (storySectionData != null && !storySectionData.IsLeaderSelect)
			{
				noBattle = true;
			}
		}
		if (noBattle)
		{
			this.CN_BtnInfoInOut.SetActive(false);
			mNtInfoInOut = false;
		}
		else
		{
			this.CN_BtnInfoInOut.SetActive(true);
		}
		this.setChangeNtInfoInOut(mNtInfoInOut);


      // The back button returns to the story list, or to class selection when a Story-mode
      // character is chosen.
      if (addTopBar)
		{
			UIManager.ViewScene leftButtonMoveName = UIManager.ViewScene.StorySelectPage;
			if (AREASELECT_MODE == AreaSelectMode.Story && _selectCharaId != 0)
			{
				leftButtonMoveName = UIManager.ViewScene.ClassSelectionPage;
			}

			// トップバー
			UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam
			{
				OnChange = () => this._isBackTransitionStarted = true
			};
			// The OnChange callback sets _isBackTransitionStarted once the back transition begins,
			// and DelayedCall checks that flag before running its callback.
			this._topBar = UIManager.GetInstance().CreateTopBar(this.gameObject, Text.Get("Story_0002"), leftButtonMoveName, false, changeViewSceneParam);

			UIPanel topbarpanel = this._topBar.GetComponent<UIPanel>();
			// Raises the top bar panel's sorting order to 1.
			if (null != topbarpanel)
			{
				topbarpanel.sortingOrder = AreaSelectUI.SORTINGORDER_EFFECT_OVER;
			}
		}

		this.ClearPresentInfo.gameObject.SetActive(this.IsUseClearPresentInfo);

		// The sphere toggles the list only in modes that allow switching; in Tutorial mode it gets
		// no click handler.
		if(this.IsUseChapterListSwitch)
		{
			this._chapterSelectSphere.OnClick = delegate()
			{
				this.OnSwitchChapterSelect();
			};
		}

		// Cleared on every open; SetRecoveryData sets it to true when rebuilding from a battle
		// record.
		Data.StoryInfo.IsStoryBattleDone = false;
		base.onFirstStart();
	}

	/// <summary>
	/// Releases what this screen loaded: effects, asset groups, the map cue sheet, the background
	/// and the summary. It then resets both state machines, so the next open starts from STATE_END
	/// and STATE_NULL.
	/// </summary>
	protected override void onClose()
	{
		this.SelectCharaTexture.material = null;
		GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_MAP_PLAYERICON, this.PlayerIcon);
		this._mapIcon.Term();
		this._chapterEffect.UnLoadEffect();
		this._chapterEffect.Term();

		StopEffectTap();

		// The common tutorial effects are disposed only if their load finished. A screen that
		// never used the tap hint stays NotLoad and skips this step.
		if (AreaSelectUI.LoadStatusTutorialEffect.Loaded == this._loadStatusTutorialEffect)
		{
			GameMgr.GetIns().GetEffectMgr().DisposeLatestMadeEffects();
			this._loadStatusTutorialEffect = AreaSelectUI.LoadStatusTutorialEffect.NotLoad;
		}
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._resourcePathList);
		this._resourcePathList.Clear();

		GameMgr.GetIns().GetSoundMgr().UnloadSe(CUESHEETNAME_MAP);

		UnloadUnlockChapterResources();

		this._BG.UnLoadBG();
		this._BG.Term();

		if (this.m_ScenarioSummary != null)
		{
			this.m_ScenarioSummary.Dispose();
		}

		this.ClearPresentInfo.ReleaseClearPresent();

		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(Cute.Toolbox.ResourcesManager.CardListAssetPathList);
		Cute.Toolbox.ResourcesManager.CardListAssetPathList.Clear();

		this.InitBGStartMove();
		this.InitUnlockChapter();

		//SceneChange
		base.onClose();
	}

	//タップされた時
	private void OnTouchChapterListTutorial(int chapterindex)
	{
		// A second tap on the selected chapter opens the summary and removes the tap hint. A tap
		// on another chapter moves the selection only in TutorialReplay, so in plain Tutorial it
		// does nothing.
		if (chapterindex == this.SelectChapterIndex)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			this.StartScenarioSummary(SelectStoryClassId, _selectCharaId, _selectChapter);
			this.StopEffectTap();
		}
		else
		{
			// 教程replay中
			if (AREASELECT_MODE == AreaSelectMode.TutorialReplay)
			{
				this.SelectChapter(chapterindex, true, true);
			}
		}
	}

	/// <summary>
	/// Steps 1 and 11 go to the Scenario view. Step 21 goes to the battle with the tutorial battle
	/// manager and card introduction, unless TutorialReplay with battle skip sends it to Scenario
	/// instead. Any other step changes no scene.
	/// </summary>
	private void ChangeSceneTutorialBattle(int tutorialStep)
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		dataMgr.m_BattleType = DataMgr.BattleType.Story;
		dataMgr.SetPlayerSleeveId(3000011L);
		dataMgr.SetEnemySleeveId(3000011L);

		UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
		changeViewSceneParam.IsShow_CardIntroduction = false;
		changeViewSceneParam.IsDestroy_AllDialog = false;


		switch (tutorialStep)
		{
			case 1:
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Scenario, changeViewSceneParam, null);
				break;
			case 11:
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Scenario, changeViewSceneParam, null);
				break;
			case 21:
				if (_isUsingBattleSkip && AREASELECT_MODE == AreaSelectMode.TutorialReplay)
				{
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Scenario, changeViewSceneParam, null);
					break;
				}

				// カード紹介
				changeViewSceneParam.IsShow_CardIntroduction = true;
				GameMgr.GetIns().SetBattleMgr(
					new Wizard.Battle.Tutorial.Tutorial3BattleMgr(
						new Wizard.BattleMgr.WithMulliganTutorialBattleMgrContentsCreator(
							new Wizard.Battle.Recovery.NullRecoveryRecordManager()
							)
						)
					);
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle, changeViewSceneParam, null);
				break;
		}

	}

	/// <summary>
	/// Switches the scroll view only when its state differs, and forwards the flag to every
	/// existing button. A null list or button is passed over.
	/// </summary>
	private void SetChapterScrollEnable(bool isEnable)
	{
		if(null != this.ChapterListScrollView && this.ChapterListScrollView.enabled != isEnable)
		{
			this.ChapterListScrollView.enabled = isEnable;
		}

		if(null != this._chapterSelectButtonList)
		{
			foreach(ChapterSelectButton button in this._chapterSelectButtonList)
			{
				if(null != button)
				{
					button.SetScrollEnable(isEnable);
				}
			}
		}
	}


	//デッキ選択後チャプター開始のメイン
	//チャプター選択時
	private void OnTouchChapterList(int chapterindex)
	{
		// Taps are ignored during the unlock sequence. A tap on the selected chapter reloads its
		// story data, then opens the sub-chapter dialog if it has sub chapters, otherwise the
		// summary. A tap on another chapter selects it with SE and recalculates the scroll.
		if(this.IsPlayingUnlockChapter)
		{
			return;
		}

		if(chapterindex == SelectChapterIndex)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			SelectStoryInfoData = AreaSelectUtility.GetStoryDetailData(_selectCharaId, _selectChapter);
			if (SelectStoryInfoData.ExistsSubChapter())
			{
				StartSubChapterSelect();
			}
			else
			{
				StartScenarioSummary(SelectStoryClassId, _selectCharaId, _selectChapter);
			}
		}
		else
		{
			SelectChapter(chapterindex, true, true);
		}
	}

	/// <summary>
	/// Loads the chosen deck into the data manager. The character override runs after the skin is
	/// applied, so a story override replaces the skin's character.
	/// </summary>
	private void SetupDeckPlayer(DeckData deck)
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();

		dataMgr.SetSelectDefDeck(deck.IsDefaultDeck());
		dataMgr.SetPlayerCharaIdBySkinId(deck.GetSkinId(false));
		dataMgr.SetCurrentDeckData(deck.GetCardIdList());
		dataMgr.SetPlayerSleeveId(deck.GetDeckSleeveID());
		CheckAndOverrideCharaID(true, deck.GetDeckClassID());
		dataMgr.Load();
	}

	/// <summary>
	/// Only chapters with a battle set up the story CPU: enemy character, AI logic and deck.
	/// </summary>
	private void SetupDeckEnemy()
	{
		if ( !SelectStoryInfoData._isExistBattle )
		{
			return;
		}
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();

		dataMgr.SetEnemyCharaId(_selectStoryEnemyCharaId);
		// ストーリー専用のCPUデータをロードする
		dataMgr.SetStoryAILogicAndDeckData(
			_selectStoryEnemyClassId,
			_selectStoryEnemyAIId
			);
		dataMgr.SetEnemySleeveId(3000011L);
		dataMgr.LoadEnemyClassData();
	}

	/// <summary>
	/// CacheChapterParamForScenario must run first, because it reloads SelectStoryInfoData, which
	/// the enemy setup and the field and BGM overrides read.
	/// </summary>
	private void DecideDeckAndStartStory(DeckData deck, bool isBattleEnd)
	{
		CacheChapterParamForScenario(deck);
		SetupDeckPlayer(deck);
		SetupDeckEnemy();

		// NOTE: CacheChapterParamForScenario, SetupDeckPlayer より後でなければならない
		Data.StoryInfo.IsPreBuildDeck = deck.IsDeckAttributeMatch(DeckAttributeType.BuildDeck);
		Data.StoryInfo.IsTrialDeck = deck.IsDeckAttributeMatch(DeckAttributeType.TrialDeck);
		StoryNextSceneSelector.ResetHistoryOfUsingPreBuildDeck();

		CheckAndOverride3dBattleFieldID();
		CheckAndOverrideBgmID();

		// Remembers a replayed chapter so that, on return, SetupBGStartMove selects the chapter
		// after it.
		if ( this.ChapterDataList[this.SelectChapterIndex].IsPlayedChapter)
		{
			_replayChapterIndex = this.SelectChapterIndex;
		}

		ConnectStoryStart();


	}

	/// <summary>
	/// If the story maps the deck's class to a non-zero character, that character becomes the
	/// player's. With isReserve set, the previous ID is first kept in CHARA_ID_RESERVE for
	/// CheckAndReturnCharaID. A missing or zero entry changes nothing.
	/// </summary>
	public static void CheckAndOverrideCharaID(bool isReserve, int classId)
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		Dictionary<int, int> check_dec = SelectStoryInfoData.chara_id_override;
		if (check_dec.ContainsKey(classId) && check_dec[classId] != 0)
		{
			if (isReserve)
			{
				CHARA_ID_RESERVE = dataMgr.GetPlayerCharaId();
			}
			dataMgr.SetPlayerCharaId(check_dec[classId]);
		}
	}

	/// <summary>
	/// The override is keyed by the selected deck class. A missing or zero entry falls back to the
	/// story's own 3D field ID.
	/// </summary>
	public static void CheckAndOverride3dBattleFieldID()
	{
		int check = _selectClassDeckId;
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		Dictionary<int, int> check_dic = SelectStoryInfoData.battle3dfield_id_override;
		if (check_dic.ContainsKey(check) && check_dic[check] != 0)
		{
			dataMgr.SetSoroPlay3DFieldID(check_dic[check]);
		}
		else
		{
			dataMgr.SetSoroPlay3DFieldID(SelectStoryInfoData.battle3dfield_id);
		}
	}

	/// <summary>
	/// Keyed by deck class like the field override, but the string "NONE" marks no override, and
	/// the story's BGM is used then.
	/// </summary>
	public static void CheckAndOverrideBgmID()
	{
		int check = _selectClassDeckId;
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		Dictionary<int, string> check_dic = SelectStoryInfoData.bgm_id_override;
		if (check_dic.ContainsKey(check) && check_dic[check] != "NONE")
		{
			dataMgr.SetStoryBgmID(check_dic[check]);
		}
		else
		{
			dataMgr.SetStoryBgmID(SelectStoryInfoData.bgm_id);
		}
	}

	/// <summary>
	/// Restores the character saved by CheckAndOverrideCharaID and clears the reservation, so a
	/// second call does nothing.
	/// </summary>
	public static void CheckAndReturnCharaID()
	{
		if (CHARA_ID_RESERVE != 0)
		{
			GameMgr.GetIns().GetDataMgr().SetPlayerCharaId(CHARA_ID_RESERVE);
			CHARA_ID_RESERVE = 0;
		}
	}

	/// <summary>
	/// Shows a blocking loading overlay and sends the story-start request for the selected class,
	/// chapter, sub chapter and deck. On success OnStoryBattleRequestFinished changes scene; on
	/// failure the shared handlers take over.
	/// </summary>
	private void ConnectStoryStart()
	{
		if (NetworkManager == null)
		{
			NetworkManager = Cute.Toolbox.NetworkManager;
		}
		ToolboxGame.UIManager.createInSceneLoading(true, false, true);
		// The story IDs include SelectSubChapter, so a pick of SUB_CHAPTER_ALL or of one sub
		// chapter decides which stories start.
		StoryStartTask task = new StoryStartTask(Data.StorySection.IsLimitedStory);
		task.SetParameter(
			AreaSelectUtility.GetChapterStartStoryIds(SelectStoryClassId, _selectChapter, SelectSubChapter),
			_selectStoryDeckId
			);
		base.StartCoroutine(NetworkManager.Connect(task, new Action<Cute.NetworkTask.ResultCode>(this.OnStoryBattleRequestFinished), new Action<Cute.NetworkTask.ResultCode>(BaseTask.OnRequestFailed), new Action<int>(BaseTask.OnFailedErrorCode), true, false, true, true));
	}

	/// <summary>
	/// Changes scene before closing the overlay, so no input reaches this screen in between.
	/// </summary>
	private void OnStoryBattleRequestFinished(Cute.NetworkTask.ResultCode successcode)
	{
		ChangeSceneForScenario();
		ToolboxGame.UIManager.closeInSceneLoading(true);
	}

	/// <summary>
	/// Opens an XL dialog listing sub chapters. Picking one, or the all option, closes the dialog,
	/// stores the choice in SelectSubChapter and opens that summary.
	/// </summary>
	private void StartSubChapterSelect()
	{
		DialogBase dia = UIManager.GetInstance().CreateDialogClose(false);
		dia.SetSize(DialogBase.Size.XL);

		//★sto066★
		dia.SetTitleLabel(Data.SystemText.Get("Story_0073"));

		dia.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

		GameObject content = UnityEngine.Object.Instantiate(_storyCharaSelectDialog.gameObject);

		content.GetComponent<StoryChapterSelectDialog>().Initialize(m_ScenarioSummary, SelectStoryInfoData,
			delegate (StoryInfoData.SubChapterData s)
			{
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                dia.Close();
				SelectSubChapter = s.SubChapterId;
				StartScenarioSummary(SelectStoryClassId, _selectCharaId, _selectChapter, SelectSubChapter);
			},
			delegate ()
			{
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                dia.Close();
				SelectSubChapter = SUB_CHAPTER_ALL;
				StartScenarioSummary(SelectStoryClassId, _selectCharaId, _selectChapter, SUB_CHAPTER_ALL);
			});

		dia.SetObj(content);
	}

	//sumarryDialog表示前
	private void StartScenarioSummary(int classID, int charaID, int chapterID, int? subChapterID = default(int?))
	{
		// Does nothing if the summary has no entry for this class, chapter and sub chapter.
		// Tutorial modes and sections without battle show a summary dialog first; other sections
		// go straight to OnEndScenarioSummary.
		Wizard.ScenarioSummary.Data dt = m_ScenarioSummary.GetData(classID, chapterID, subChapterID);
		if (dt == null)
		{
			return;
		}

		bool noBattle = false;
		// A section whose master entry lacks leader select counts as a no-battle section and gets
		// the dialog path, as in tutorials.
		if (AREASELECT_MODE != AreaSelectMode.Tutorial && AREASELECT_MODE != AreaSelectMode.TutorialReplay)
		{
			StorySectionData storySectionData = Data.StorySection.DataList.Find(data => data.Id == _selectSectionId);
			if (storySectionData != null && !storySectionData.IsLeaderSelect)
			{
				noBattle = true;
			}
		}
		// Battle logs from these paths record enemy class 0 and story 0.
		if (AREASELECT_MODE == AreaSelectMode.Tutorial || AREASELECT_MODE == AreaSelectMode.TutorialReplay || noBattle)
		{
			NtBattleLog nBattleLog = NtLogManager.GetInstance().getBattleLog();
			if (nBattleLog != null)
			{
				nBattleLog.cpu_enemy_class_id = 0;
				nBattleLog.storyId = 0;
			}

			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(Data.SystemText.Get("Story_0028"));
			dialog.onPushButton1 = delegate ()
			{
				// Section ID 0, the tutorial value cast to int, with chapter 1 plays without
				// voice; every other chapter plays with it.
				if (_selectSectionId == (int)AreaSelectMode.Tutorial && _selectChapter == 1)
				{
					ScenarioUI.IsPlayVoice = false;
				}
				else
				{
					ScenarioUI.IsPlayVoice = true;
				}

				//デッキ開始
				OnEndScenarioSummary();
			};
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText(Data.SystemText.Get("Dia_ChapterSelect_001_Button"), null, null, null);
			// The OK button plays no SE of its own, because OnEndScenarioSummary plays the decide
			// or transition SE.
			dialog.ClickSe_Btn1 = Se.TYPE.NONE;
			string teiki = dt.PastSummary;
			// The skip button shows for every TutorialReplay chapter, or for a chapter with a
			// story battle that is cleared or belongs to a skippable section.
			bool isShowSkipButton = false;
			if (AREASELECT_MODE == AreaSelectMode.TutorialReplay)
			{
				isShowSkipButton = true;
			}
			if (_selectChapterData.IsCleared || IsEnableSkipSection)
			{
				if (_selectChapterData._isExistStoryBattle)
				{
					isShowSkipButton = true;
				}
			}

			GameObject content = UnityEngine.Object.Instantiate(_summaryDialogPrefab.gameObject);

			StoryInfoData storyInfo = AreaSelectUtility.GetStoryDetailData(charaID, chapterID);
			// The deck class list is passed only for battle chapters with no fixed character
			// outside TutorialReplay.
			if (storyInfo != null && storyInfo._isExistBattle && storyInfo.chara_id == NO_CHARA_ID && AREASELECT_MODE != AreaSelectMode.TutorialReplay)
			{
				content.GetComponent<StorySummaryDialog>().SetSummary(teiki, isShowSkipButton, _selectChapterData.ShowSubtitles, storyInfo.AvailableDeckClassList);
			}
			else
			{
				content.GetComponent<StorySummaryDialog>().SetSummary(teiki, isShowSkipButton, _selectChapterData.ShowSubtitles);
			}

			dialog.SetObj(content);

		}
		else
		{
			if (_selectSectionId == (int)AreaSelectMode.Tutorial && _selectChapter == 1)
			{
				ScenarioUI.IsPlayVoice = false;
			}
			else
			{
				ScenarioUI.IsPlayVoice = true;
			}
			// This path opens no dialog, so OnEndScenarioSummary should not add a second decide SE
			// before the voice prompt.
			isNeedPlaySeOnEndScenarioSummary = false;
			OnEndScenarioSummary();
		}
	}

	/// <summary>
	/// Reloads the story data and stops if none exists. Otherwise it stores section and story in
	/// preferences and records the open chapter count for the next unlock check. It also picks
	/// emotions for the deck's class and stores the next chapter, enemy class and deck ID.
	/// </summary>
	private void CacheChapterParamForScenario(DeckData deck)
	{
		SelectStoryInfoData = AreaSelectUtility.GetStoryDetailData(_selectCharaId, _selectChapter);

		if (SelectStoryInfoData == null)
		{
			return;
		}

		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_STORY_SECTION_ID, _selectSectionId);
		PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_STORY_ID, _selectStoryId);
		_currentNumberOfUnlockedChapters = nowAreaAllNum;

		CHARA_ID_RESERVE = 0;
		// Emotions are overridden only when both maps have entries. A class missing from a map
		// sets that emotion to 0, because TryGetValue writes the default on a miss.
		if (SelectStoryInfoData.player_emotion_override.Count > 0 && SelectStoryInfoData.enemy_emotion_override.Count > 0)
		{
			SelectStoryInfoData.player_emotion_override.TryGetValue(deck.GetDeckClassID(), out _selectStoryEmotionType);
			SelectStoryInfoData.enemy_emotion_override.TryGetValue(deck.GetDeckClassID(), out _selectStoryEnemyEmotionType);
		}
		_nextChapter = SelectStoryInfoData.next_chapter_id;
		_selectStoryEnemyClassId = SelectStoryInfoData._enemyClassId;
		_selectStoryDeckId = deck.GetDeckID();
	}

	/// <summary>
	/// Marks the battle type as Story and destroys this view when switching to the prologue or the
	/// scenario.
	/// </summary>
	private void ChangeSceneForScenario()
	{
		GameMgr gameMgr = GameMgr.GetIns();
		gameMgr.GetDataMgr().m_BattleType = DataMgr.BattleType.Story;

		UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
		changeViewSceneParam.IsDestroy_CurrentView = true;
		if (IsPrologue)
		{
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Prologue, changeViewSceneParam, null);
		}
		else
		{
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Scenario, changeViewSceneParam, null);
		}
	}

	/// <summary>
	/// Opens the story deck list limited to the chapter's deck classes. A picked deck sets the
	/// current format, unless it is Format.Max, and the selected deck class, then goes through the
	/// confirm action to DecideDeckAndStartStory.
	/// </summary>
	private void OpenDeckSelect()
	{
		StoryInfoData storyDetailData = AreaSelectUtility.GetStoryDetailData(_selectCharaId, _selectChapter);
		System.Collections.Generic.List<int> ableDeckClassIdList = storyDetailData.AvailableDeckClassList;

		Action<DialogBase, DeckData> onSelectDeck = delegate (DialogBase dialogDeckList, DeckData deck)
		{
			if (deck.Format != Wizard.Format.Max)
			{
				Data.CurrentFormat = deck.Format;
			}
			_selectClassDeckId = deck.GetDeckClassID();

			// A recommended deck that cannot be used yet opens the copy dialog and stops there.
			if (deck.IsRecommendDeck() && !zenvalor.NtRecommendDeckOpenType.CanUseRecommend())
			{
				UIManager.GetInstance().CreateRecommendCopyDialog(deck, null, null);
				return;
			}
			else
			{
				//PreBuildDeckはDecideDeckAndStartStory内で保存しているので、ここでは保存しない
				deckSelectEnd.OnSelectDeckWithConfirmAction(dialogDeckList, deck, DecideDeckAndStartStory, null, null);
			}
		};
		this.CreateDeckSelectForStory(onSelectDeck, storyDetailData.story_id, ableDeckClassIdList, storyDetailData.DictDeckSkinIdOverride, true, true, false);

		isNeedPlaySeOnEndScenarioSummary = true;
	}

	private static bool LastDeckIsPreBuildDeck
	{
		get
		{
			return PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_SELECT_IS_BUILD_DECK) != 0;
		}
	}

	/// <summary>
	/// When the last pick was a pre-built deck, pages forward to the first page holding a pre-built
	/// deck with the saved ID. If none matches, the page stays as it is.
	/// </summary>
	private static void CustomizeDeckSelectAfterLoad(DeckListMenuUI deckList)
	{
		if (PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_SELECT_IS_BUILD_DECK) == 0)
		{
			return;
		}

		int lastDeckId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_SELECT_STORY_PRE_BUILD_DECK);

		for (int page = 0; page < deckList.PageCount; ++page)
		{
			foreach (DeckData deck in deckList.GetPageData(page).DeckList)
			{
				if (deck.IsDeckAttributeMatch(DeckAttributeType.BuildDeck) && deck.GetDeckID() == lastDeckId)
				{
					deckList.ChangePage(page, true);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Requests the story deck list, then builds the dialog with the last-used format. Unusable
	/// custom decks are swapped for the task's original data before onSelectDeck sees them, and
	/// other unusable decks are passed on unchanged.
	/// </summary>
	private void CreateDeckSelectForStory(System.Action<DialogBase, DeckData> onSelectDeck, int storyNo, List<int> ableDeckClassIdList, Dictionary<int, int> dictDeckSkinIdOverride, bool isVisibleCreateNewDeckButton, bool isActiveIncompleteDeck, bool isVisibleLastDeck = false)
	{
		StoryDeckListTask task = new StoryDeckListTask(dictDeckSkinIdOverride, Data.StorySection.IsLimitedStory);
		task.SetParameter(
			storyNo,
			ableDeckClassIdList
			);
		UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
			task,
			(Cute.NetworkTask.ResultCode result) =>
			{
				DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters parameters =
				new DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters(
					task.DisplayDeckListParamData,
					Data.SystemText.Get("Story_0018"),
					isVisibleCreateNewDeckButton,
					(dialogDeckList, deck) =>
						{
							if (deck.IsUsable(false))
							{
								onSelectDeck(dialogDeckList, deck);
							}
							else
							{
								if (deck.IsDeckAttributeMatch(DeckAttributeType.CustomDeck))
								{
									deck = task.GetOriginalCustomDeckData(deck.Format, deck.GetDeckID());
								}
								onSelectDeck(dialogDeckList, deck);
							}
						},
					true,
					true,
					true,
					ableDeckClassIdList,
					null,
					isActiveIncompleteDeck,
					true,
					DeckListUtility.DeckListHeader,
					CustomizeDeckSelectAfterLoad,
					true,
					isVisibleLastDeck,
					null);
				DeckListDialogWithChangeFormatCategoryUI.Create(
					(Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_SELECT_DECK_FORMAT),
					parameters);
			},
			null,
			null,
			true,
			false,
			true,
			true
			));
	}

	/// <summary>
	/// Battle skip needs a cleared or skippable chapter and the skip preference. Non-tutorial
	/// sections with a battle and no skip go to deck selection. Every other case starts directly
	/// after the voice-download check.
	/// </summary>
	private void OnEndScenarioSummary()
	{
		_isUsingBattleSkip = (_selectChapterData.IsCleared || IsEnableSkipSection) && PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.IS_SKIP_CLEARED_STORY_BATTLE);
		_selectStoryType = StoryType.BeforeBattle;
		SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
		if (_selectSectionId != 0&& !IsClassTutorial && _isExistStoryBattle && !_isUsingBattleSkip)
		{
			soundMgr.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			OpenDeckSelect();
		}
		else
		{
			DeckData defaultDeck = null;
			if (AREASELECT_MODE == AreaSelectMode.Story)
			{

				var cid = 0;
				// Class tutorial and battle-less chapters use the story class, or 1 when none is
				// set, in Unlimited format. With a skip, the first allowed deck class is used.
				// Otherwise cid stays 0.
				if (IsClassTutorial || !_isExistStoryBattle)
				{
					cid = SelectStoryClassId != 0 ? SelectStoryClassId : 1;
					_selectClassDeckId = SelectStoryClassId;
					GameMgr.GetIns().GetDataMgr().SetSelectDeckFormat(Format.Unlimited);
				}
				else if (_isUsingBattleSkip)
				{
					// Throws if the story data is missing or the chapter allows no deck class,
					// because index 0 is read directly.
					var sid = AreaSelectUtility.GetStoryDetailData( _selectCharaId, _selectChapter).AvailableDeckClassList[0];
					cid = sid;
					_selectClassDeckId = sid;
				}

				// Finds the default deck whose ID is cid + 90, so class 3 picks deck 93. The list
				// comes from Setup's DeckInfoTask, and First throws InvalidOperationException when
				// no deck matches.
				defaultDeck=_displayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck, Format.All).First(deck => deck.GetDeckID() == cid + 90);
				
			}
			//sumarry对话框ok按钮 function
			System.Action changeScene = delegate ()
			{
				// Runs after the voice check. Tutorial uses the user's current step, Story starts
				// with the default deck, and TutorialReplay stores the chapter's step as the
				// replay step and remembers the chapter index.
				switch (AREASELECT_MODE)
				{
				case AreaSelectMode.Tutorial:
					//SceneChange
					ChangeSceneTutorialBattle(Data.Load.data._userTutorial.tutorial_step);
					break;
				case AreaSelectMode.Story:
					//SceneChange
					DecideDeckAndStartStory(defaultDeck, false);

					//SceneChange
					break;
				case AreaSelectMode.TutorialReplay:
					//ストーリーから呼び出したリプレイ時の処理
					Data.Load.data._userTutorial.tutorial_replay_step = _selectChapterData.TutorialStep;
					_replayChapterIndex = this.SelectChapterIndex;

					//SceneChange
					ChangeSceneTutorialBattle(Data.Load.data._userTutorial.tutorial_replay_step);
					break;
				}
			};

			// With no voice to fetch, it changes scene at once. Otherwise a dialog shows the
			// download size, and changeScene runs only when the player confirms.
			Action onTemporaryVoiceDownloadListFinish = delegate ()
			{
				if (!ScenarioUI.IsNeedTemporaryVoiceDownload())
				{
					soundMgr.PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
					changeScene();
				}
				else
				{
					if (isNeedPlaySeOnEndScenarioSummary)
					{
						soundMgr.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
					}

					Wizard.SystemText Text = Wizard.Data.SystemText;

					var voiceDownload = UIManager.GetInstance().CreateDialogClose(false);
					voiceDownload.SetTitleLabel(Text.Get("Story_0069"));
					voiceDownload.SetText("", false);
					ScenarioUI.NtAddPartWithToggle(voiceDownload,
						Text.Get("Story_0065", new string[] { ScenarioUI.GetTemporaryVoiceDownloadSizeText() }),
						DialogBase.Size.S);
					voiceDownload.SetScrollViewActive(false);
					voiceDownload.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
					voiceDownload.SetButtonText(Text.Get("Story_0068"), null, null, null);
					voiceDownload.onPushButton1 = delegate ()
					{
						changeScene();
					};
					voiceDownload.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
				}
			};

			StartCoroutine(ScenarioUI.CreateTemporaryVoiceDownloadList(onTemporaryVoiceDownloadListFinish));
		}
	}

	/// <summary>
	/// Restores the tutorial tap hint. Outside tutorials, a chapter with sub chapters goes back to
	/// the sub-chapter picker.
	/// </summary>
	private void OnCancelScenarioSummary()
	{
		if(this.IsUseChapterListTapEffect)
		{
			this.StartEffectTap();
		}
		if(!IsTutorialMode() && SelectStoryInfoData.ExistsSubChapter())
		{
			StartSubChapterSelect();
		}
	}

	//Tap effectかける エフェクトつき表示作成してるとこ
	private void StartEffectTap()
	{
		// At most one hint runs at a time, and it is placed on the last button's locator, which is
		// the newest open chapter.
		if (false == this.IsUseChapterListTapEffect)
		{
			return;
		}
		if (null != this.ChapterListTapEffect)
		{
			return;
		}

		this.ChapterListTapEffectLocator = this._chapterSelectButtonList[this._chapterSelectButtonList.Count - 1].TapEffectLocator;
		this.ChapterListTapEffect = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, this.ChapterListTapEffectLocator);
	}

	//Tap effect消す 
	private void StopEffectTap()
	{
		// Does nothing when no hint is placed. Otherwise it stops the hint and clears both
		// references, so StartEffectTap can place it again.
		if (null == this.ChapterListTapEffectLocator)
		{
			return;
		}

		GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, this.ChapterListTapEffectLocator);
		this.ChapterListTapEffectLocator = null;
		this.ChapterListTapEffect = null;
	}



	//チャプターリストScrollバーの挙動をLimitしてるだけ
	private void LimitAreaScroll()
	{
		// The clip height grows by two icon spacings per button: 5 buttons give 80 + 5 * 2 * 80 =
		// 880.
		int listcount = this._chapterSelectButtonList.Count;
		UIPanel panel = this.ChapterListScrollView.transform.GetComponent<UIPanel>();
		panel.clipOffset = CHAPTERLIST_PANEL_CLIPOFFSET;
		panel.baseClipRegion = new Vector4(CHAPTERLIST_PANEL_CLIPPOS.x, CHAPTERLIST_PANEL_CLIPPOS.y, CHAPTERLIST_PANEL_CLIPSIZE.x, CHAPTERLIST_PANEL_CLIPSIZE.y + listcount * 2 * CHAPTERLISTICON_OFFSET_Y);
	}
//自：左の球体クリック時実行
	private void OnSwitchChapterSelect()
	{
		// Ignored during the unlock sequence and the opening move. Otherwise the list, scrolling
		// and player icon are toggled together, and map dragging goes the other way when the
		// chapter allows it.
		if(this.IsPlayingUnlockChapter)
		{
			return;
		}

		if(this._IsPlayingBGStartMove())
		{
			return;
		}

		this.IsChapterSelectEnable = !this.IsChapterSelectEnable;
		this.SetChapterSelectEnable(this.IsChapterSelectEnable, true);
		this.SetChapterScrollEnable(this.IsChapterSelectEnable);
		this.SetPlayerIconVisible(this.IsChapterSelectEnable && this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon);
		this._BG.SetBGDragEnable(!this.IsChapterSelectEnable && this.ChapterDataList[this.SelectChapterIndex].IsEnableDragMapBG);

		if(this.IsChapterSelectEnable && this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon)
		{
			this._mapIcon.StartMapIconEffect(this.ChapterDataList[this.SelectChapterIndex].ClearState, this.SelectChapterIndex);
		}else{
			this._mapIcon.StopMapIconEffect();
		}
	}

#region スケジューラ的処理. 時差実行したりバッチを入れ替えたり
	/// <summary>
	/// Waits, then runs the callback unless the back transition has begun, so a callback does not
	/// reach a screen that is being left.
	/// </summary>
	private IEnumerator DelayedCall(float time, System.Action callback)
	{
		yield return new WaitForSeconds(time);

		if(this._isBackTransitionStarted)
		{
			yield break;
		}

		Cute.EventExtension.Call(callback);
	}
#endregion

#region パーツを画面内外に移動する(各パーツ用). 詳しくは下の関数
	// Chara情報画面、Limit表示画面、右パーツの移動
	private void _MoveToScreenRightPartsRoot(bool isIn, bool isImmediate)
	{
		// Marquees are off during the slide and come back only for the selected chapter on
		// arrival. Scrolling is re-enabled after the slide time, or at once when immediate, and
		// only if the mode scrolls.
		float time = isImmediate ? 0f : 0.5f;
		if(isIn)
		{
			this.SetChapterListMarqueeDisable();
		}
		this.MoveToScreenObj(this.RightPartsRoot, isIn ? AreaSelectUI.CHAPTERLISTROOT_X_IN : AreaSelectUI.CHAPTERLISTROOT_X_OUT, time, delegate()
		{
			if(isIn)
			{
				this.SetSelectedChapterMarqueeEnable();
			}
		});
		if(isIn)
		{
			if(isImmediate)
			{
				// 即時
				this.SetChapterScrollEnable(this.IsUseChapterListScroll);
			}else{
				// ちょっと遅れてから有効
				base.StartCoroutine(this.MoveToScreenRightCallBack(time));
			}
		}
	}

	/// <summary>
	/// Enables scrolling once the right panel's slide has had time to finish.
	/// </summary>
	private IEnumerator MoveToScreenRightCallBack(float time)
	{
		yield return new WaitForSeconds(time);
		this.SetChapterScrollEnable(this.IsUseChapterListScroll);
	}
	// チャプターリスト(中央右)の移動
	private void _MoveToScreenChapterList(bool isIn, bool isImmediate)
	{
		// Slides the chapter list between -200 and 300 local X, turning marquees off during the
		// move as for the right panel.
		if(isIn)
		{
			this.SetChapterListMarqueeDisable();
		}
		this.MoveToScreenObj(this.ChapterListRoot, isIn ? AreaSelectUI.CHAPTERLIST_X_IN : AreaSelectUI.CHAPTERLIST_X_OUT, isImmediate ? 0f : 0.5f, delegate()
		{
			if(isIn)
			{
				this.SetSelectedChapterMarqueeEnable();
			}
		});
	}

	// ジョブ画像と右側基本情報の移動
	private void _MoveToScreenSelectChara(bool isIn, bool isImmediate)
	{
		this.MoveToScreenObj(this.SelectCharaTexture.gameObject, isIn ? CLASSTEXTURE_X_IN : CLASSTEXTURE_X_OUT, isImmediate ? 0f : 0.5f, null);
	}

	// オブジェクトのローカルXの移動: 時間0なら即時、それ以外はその時間をかけて動かし、終わったらonEnd
	private void MoveToScreenObj(GameObject target, float localPosX, float time, Action onEnd)
	{
		// A time near 0 places the object and runs onEnd at once. Otherwise an iTween move runs,
		// and a coroutine calls onEnd after the same time, independent of the tween.
		if (Mathf.Approximately(time, 0f))
		{
			Vector3 localPos = target.transform.localPosition;
			localPos.x = localPosX;
			target.transform.localPosition = localPos;
			if (onEnd != null)
			{
				onEnd();
			}
			return;
		}
		iTween.MoveTo(target, iTween.Hash("islocal", true, "x", localPosX, "time", time));
		if (onEnd != null)
		{
			base.StartCoroutine(this.CallAfterMove(time, onEnd));
		}
	}

	private IEnumerator CallAfterMove(float time, Action onEnd)
	{
		yield return new WaitForSeconds(time);
		onEnd();
	}
#endregion

#region 詳しくは各UIパーツの移動をさせてる関数
	// ★sto005★
	// 歯車の移動回転
	private void _RotateGearCN( bool isIn, bool isImmediate )
	{
		// Gears turn to 60 degrees when shown and back to 0 when hidden; gear 0 turns the opposite
		// way from the other three.
		float angle = 0f;
		if( isIn )
		{
			angle = 60f;
		}

		// iTweenの回転は0-360度で、
		// それ以上回ると再び0度から回転するのを利用して滑らかな回転を実現する

		iTween.Stop( this.CN_Gear_Rotate0 );
		iTween.Stop( this.CN_Gear_Rotate1 );
		iTween.Stop( this.CN_Gear_Rotate2 );
		iTween.Stop( this.CN_Gear_Rotate3 );
		iTween.RotateTo( this.CN_Gear_Rotate0, iTween.Hash(
			"z", -angle,
			"time", isImmediate ? 0f : 0.5f,
			"easetype", iTween.EaseType.easeOutQuad
			) );
		iTween.RotateTo( this.CN_Gear_Rotate1, iTween.Hash(
			"z", angle,
			"time", isImmediate ? 0f : 0.5f,
			"easetype", iTween.EaseType.easeOutQuad
			) );
		iTween.RotateTo( this.CN_Gear_Rotate2, iTween.Hash(
			"z", angle,
			"time", isImmediate ? 0f : 0.5f,
			"easetype", iTween.EaseType.easeOutQuad
			) );
		iTween.RotateTo( this.CN_Gear_Rotate3, iTween.Hash(
			"z", angle,
			"time", isImmediate ? 0f : 0.5f,
			"easetype", iTween.EaseType.easeOutQuad
			) );
	}

	// ★sto004★
	// 攻略チャートと攻略動画の表示、非表示
	private void _StrategyBtnsFadeCN( bool isIn, bool isImmediate )
	{
		// Fades the strategy buttons only while they are active, stopping any earlier fade first.
		if( (this.CN_StrategyBtns != null)
			&& this.CN_StrategyBtns.activeSelf )
		{
			// アルファ値をTweenで澱みなく変化させるためにarguments構成
			float time = isImmediate ? 0f : 0.2f;
			iTween.Stop ( this.CN_StrategyBtns );
			float fromValue = 1f;
			float toValue = 0f;
			if( isIn )
			{
				fromValue = 0f;
				toValue = 1f;
			}
			// iTween calls OnUpdateTweenStrategyBtnsFade by name on this object, so renaming that
			// method stops the fade from being applied.
			iTween.ValueTo( this.CN_StrategyBtns, iTween.Hash(
				"from", fromValue,
				"to", toValue,
				"time", time,
				"onupdate", "OnUpdateTweenStrategyBtnsFade",
				"onupdatetarget", base.gameObject
				) );
		}
	}

	private void OnUpdateTweenStrategyBtnsFade( float value )
	{
		// Applies the tweened value as the alpha of every child sprite and keeps their colors.
		UISprite[] array = this.CN_StrategyBtns.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in array )
		{
			sprite.color = new Color( sprite.color.r, sprite.color.g, sprite.color.b, value );
		}
	}
#endregion

	// ★sto007★
	// 左側Gearの表示、非表示の設定
//CN押し戻し部分
	private void SetChapterSelectEnable(bool enable, bool isplayse)
	{
		// Slides list, character art and present panel in or out over 0.5 s, turns the gears,
		// fades the strategy buttons, swaps the scroll collider and map dragging, and updates the
		// sphere, playing an on or off SE if asked.
		this.IsChapterSelectEnable = enable;
		this._chapterSelectSphere.UpdateChapterSelectStatus(this.IsChapterSelectEnable, this.IsUseChapterListSwitch);
		this._MoveToScreenChapterList(enable, false);
		this._MoveToScreenSelectChara(enable, false);
		this.ClearPresentInfo.MoveToScreen(enable, false);
		this._RotateGearCN( enable, false );
		this._StrategyBtnsFadeCN( enable, false );
		this._chapterListScrollCollision.SetActive(enable);
		this._BG.SetBGDragEnable(!enable);
		if(isplayse)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(enable ? Se.TYPE.SYS_BTN_ON : Se.TYPE.SYS_BTN_OFF);
		}
	}

	private void SetChapterListMarqueeDisable()
	{
		if(null == this._chapterSelectButtonList)
		{
			return;
		}

		foreach(ChapterSelectButton button in this._chapterSelectButtonList)
		{
			button.SetMarqueeEnable(false);
		}
	}

	/// <summary>
	/// Re-enables the marquee only for the selected button. It assumes SelectChapterIndex is a
	/// valid index into the button list.
	/// </summary>
	private void SetSelectedChapterMarqueeEnable()
	{
		if(null == this._chapterSelectButtonList)
		{
			return;
		}

		int index = this.SelectChapterIndex;

		this._chapterSelectButtonList[index].SetMarqueeEnable(true);
	}
//UIマネージャVIewScene切り替え
	protected override void onOpen()
	{
		// Tutorial step 100 leaves at once for MyPage. Otherwise touches are blocked until
		// OnFadeInEnd, both state machines and parts are reset, the list is shown with scrolling
		// off, and Setup starts.
		base.onOpen();
		//デバッグフルオープンストーリーの最終チャプタービュー対応
		if (AREASELECT_MODE == AreaSelectMode.Tutorial && Data.Load.data._userTutorial.tutorial_step == 100)
		{
			UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
			changeViewSceneParam.IsDestroy_CurrentView = true;
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, changeViewSceneParam, null);
			return;
		}
		UIManager.GetInstance().OpenNotTouch();
		this.InitBGStartMove();
		this.InitUnlockChapter();
				//CN押し戻し部分
		this.SetChapterSelectEnable(true, false);
		this.SetChapterScrollEnable(false);
		this._mapIcon.Init();
		this._BG.Init(this);
		this._chapterEffect.Init(this, this.transform);
		this.SetPlayerIconVisible(false);
		this.PlayerIcon.transform.localPosition = new Vector3(0f, AreaSelectUI.PLAYERICON_Y, 0f);

		base.StartCoroutine(this.Setup());
	}




	private IEnumerator Setup()
	{
		// Loads everything in order: chapter data, assets and list buttons, then the unlock or
		// opening staging. IsSetupEnd and IsFadeInEnd keep onMove idle until the view scene has
		// faded in.
		this.IsSetupEnd = false;

		SelectSubChapter = null;

		this.SetNetworkManager();

		// Tutorial modes build chapters from the tutorial master and use a fixed character ID.
		if (IsTutorialMode())
		{
			this.SetupChapterDataListTutorial();
			_selectCharaId = 500008;
		}
		else
		{
			// 選択されたCharaData取得
			this.IsConnectStoryMasterEnd = false;
			// Waits for the story info request to finish before reading Data.StoryInfo below.
			StoryInfoTask storyInfoTask = new StoryInfoTask(Data.StorySection.IsLimitedStory);
			storyInfoTask.SetParameter(_selectSectionId, _selectCharaId);
			base.StartCoroutine(this.NetworkManager.Connect(storyInfoTask, new System.Action<Cute.NetworkTask.ResultCode>(this.OnRequestFinished1), new System.Action<Cute.NetworkTask.ResultCode>(BaseTask.OnRequestFailed), new System.Action<int>(BaseTask.OnFailedErrorCode), true, false, true, true));
			while (!this.IsConnectStoryMasterEnd)
			{
				yield return null;
			}

			// AIマスターの読み込み
			{
				bool isAIMasterDataLoaded = false;

				// ストーリーAIマスターを読み込む
				var loaderList = new List<AICsvLoadingInfo>();
				// Loads the AI data of every battle chapter. Once loaded, each chapter is checked
				// for maintenance cards, and the loop below waits for that callback.
				for (int i = 0; i < Data.StoryInfo.DataList.Count; ++i)
				{
					StoryInfoData storyInfo = Data.StoryInfo.DataList[i];
					if (storyInfo._isExistBattle)
					{
						StoryAISettingData storyAiSetting = Data.Master.StoryAISettingList.GetSettingData(storyInfo.enemy_ai_id);
						loaderList.Add(new AICsvLoadingInfo(storyAiSetting.DeckId, storyAiSetting.StyleId, storyAiSetting.EmoteId));
					}
				}

				if (loaderList.Count > 0)
				{
					Data.Master.LoadAICsvList(loaderList,
						delegate ()
						{
							for (int i = 0; i < Data.StoryInfo.DataList.Count; ++i)
							{
								StoryInfoData storyInfo = Data.StoryInfo.DataList[i];
								this.CheckStoryMaintenanceCard(storyInfo);
							}

							isAIMasterDataLoaded = true;
						});
				}
				else
				{
					isAIMasterDataLoaded = true;
				}

				while (!isAIMasterDataLoaded)
				{
					yield return null;
				}
			}

			// Fetches every deck format. OnEndScenarioSummary reads the result stored in
			// _displayDeckListParamData, and the loop below waits for success.
			DeckInfoTask deckInfoTask = new DeckInfoTask();
			deckInfoTask.SetParameter(Format.All);
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
				deckInfoTask,
				(Cute.NetworkTask.ResultCode result) =>
				{
					_displayDeckListParamData = deckInfoTask.DisplayDeckListParamData;
				},
				null,
				null,
				true,
				false,
				true,
				true
				));
			while (!deckInfoTask.IsResultSuccess)
			{
				yield return null;
			}

			this.SetupChapterDataList();
		}
		base.StartCoroutine(assetSetting());

		this.IsLoadEnd = false;

		base.StartCoroutine(this.LoadAndSetupResourcesAsync());
		this._BG.LoadBG(Wizard.Data.StorySection.GetSectionData(_selectSectionId));

//チャプター選択エフェクト
		this._chapterEffect.LoadEffect(this.ChapterDataList);
		if(this.IsUseClearPresentInfo)
		{
			this.ClearPresentInfo.LoadClearPresent(this.ChapterDataList);
		}

		// Waits for this screen's resources, the present panel, the background and the chapter
		// effects, since the buttons and icons below need all of them.
		while(!this.IsLoadEnd || !this.ClearPresentInfo.GetLoadEnd() || !this._BG.GetLoadEnd() || !this._chapterEffect.GetLoadEnd())
		{
			yield return null;
		}

		this.SetupChapterList();
		this._mapIcon.SetupMapIcon(this.ChapterDataList);


		// The unlock check must follow SetupChapterList, because it reads the nowAreaAllNum that
		// SetupChapterList counts.
		if(this.CheckUnlockChapter())
		{
			this.SetupUnlockChapter();
		}
		else
		{
			this.SetupBGStartMove();
		}

		this.ClearPresentInfo.SetClearPresent(this.ChapterDataList[this.SelectChapterIndex]);
		this._BG.SetActiveBGEffect(true);

		this.IsFadeInEnd = false;

		// Signals the view scene as ready; OnFadeInEnd starts the timed sequence once the fade
		// ends.
		UIManager.GetInstance().OnReadyViewScene(true, null, this.OnFadeInEnd);

		this._BG.SetupEnd();

		this.IsSetupEnd = true;
	}

	private IEnumerator LoadAndSetupResourcesAsync()
	{
		// Loads the character art, sub-chapter buttons and chapter headers, plus the tutorial
		// effects if needed, the map SE and the scenario summary, then sets the art and the class
		// panel. IsLoadEnd becomes true only after all of that.
		string strCharaID = _selectCharaId.ToString();

		this._resourcePathList.Clear();
		this._resourcePathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(strCharaID, Cute.ResourcesManager.AssetLoadPathType.ClassCharaStory, false));
		if (!IsTutorialMode())
		{
			this.LoadSubChapterResource(_selectSectionId, this.ChapterDataList);
		}
		foreach (ChapterData chapterData in this.ChapterDataList)
		{
			this._resourcePathList.Add(ChapterSelectButton.GetHeaderPath(chapterData));
		}

		if(this.IsUseChapterListTapEffect)
		{
			this._loadStatusTutorialEffect = AreaSelectUI.LoadStatusTutorialEffect.Loading;
			GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/EffectTutorialData", false, false, false, delegate
			{
				this._loadStatusTutorialEffect = AreaSelectUI.LoadStatusTutorialEffect.Loaded;
			});
		}
		GameMgr.GetIns().GetSoundMgr().LoadSe(CUESHEETNAME_MAP, null);

		this.m_ScenarioSummary = new Wizard.ScenarioSummary(_selectSectionId);

		// The clear effects are loaded only after the main asset group finishes.
		yield return base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(this._resourcePathList));

		bool isLoadedClearEffect = false;
		LoadUnlockChapterResources(() =>
		{
			isLoadedClearEffect = true;
		});


		// Waits for the summary data, a tutorial effect load still running, and the clear effects.
		while (!this.m_ScenarioSummary.IsValid || AreaSelectUI.LoadStatusTutorialEffect.Loading == this._loadStatusTutorialEffect || !isLoadedClearEffect)
		{
			yield return null;
		}

		string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(strCharaID, Cute.ResourcesManager.AssetLoadPathType.ClassCharaStory, true);
		Texture charaTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(path);
		this.SelectCharaTexture.mainTexture = charaTexture;

		// Without a character the class panel shows the section name, or an empty name if the
		// section is not in the master.
		if (_selectCharaId != 0)
		{
			this.SelectClassInfo.InitByCharaId(_selectCharaId);
		}
		else
		{
			StorySectionData data = Data.StorySection.DataList.Find(section => section.Id == _selectSectionId);
			string targetSectionName = data != null ? data.Name : string.Empty;
			this.SelectClassInfo.InitBySectionName(targetSectionName);
		}

		this.IsLoadEnd = true;
	}

	private void LoadSubChapterResource(int sectionId, List<ChapterData> chapterDatas)
	{
		// Resets the deck class and story type first, because both take part in building the file
		// names below.
		_selectClassDeckId = 0;
		_selectStoryType = StoryType.BeforeBattle;
		Cute.ResourcesManager resourcesManager = Cute.Toolbox.ResourcesManager;
		foreach (ChapterData data in chapterDatas)
		{
			StoryInfoData info = AreaSelectUtility.GetStoryDetailData(_selectCharaId, data.ChapterID);
			if (info != null && info.ExistsSubChapter())
			{
				// Each chapter with sub chapters gets an all-chapters button built with
				// SUB_CHAPTER_ALL, plus one per sub chapter. Each name adds "_off" and "_on"
				// texture paths, and the base name is stored on the data for later lookup.
				string filename = AreaSelectUtility.ChapterSelectBtnPathPrefix + "_" + ScenarioUI.GetScenarioFileBaseName(sectionId, SelectStoryClassId, data.ChapterID, SUB_CHAPTER_ALL, _selectStoryType);
				this._resourcePathList.Add(resourcesManager.GetAssetTypePath(string.Format("{0}_off", filename), Cute.ResourcesManager.AssetLoadPathType.StorySubChapterBtnTexture, false));
				this._resourcePathList.Add(resourcesManager.GetAssetTypePath(string.Format("{0}_on", filename), Cute.ResourcesManager.AssetLoadPathType.StorySubChapterBtnTexture, false));
				info.AllReadButtonPath = filename;

				foreach (StoryInfoData.SubChapterData sub in info.SubChapterDatas)
				{
					filename = AreaSelectUtility.ChapterSelectBtnPathPrefix + "_" + ScenarioUI.GetScenarioFileBaseName(sectionId, SelectStoryClassId, data.ChapterID, sub.SubChapterId, _selectStoryType);
					this._resourcePathList.Add(resourcesManager.GetAssetTypePath(string.Format("{0}_off", filename), Cute.ResourcesManager.AssetLoadPathType.StorySubChapterBtnTexture, false));
					this._resourcePathList.Add(resourcesManager.GetAssetTypePath(string.Format("{0}_on", filename), Cute.ResourcesManager.AssetLoadPathType.StorySubChapterBtnTexture, false));
					sub.BtnLoadPath = filename;
				}
			}
		}
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	/// <summary>
	/// Does nothing until setup and fade-in end. The unlock sequence takes over while it plays, and
	/// the opening move blocks the rest until it finishes.
	/// </summary>
	public override void onMove()
	{
		//CN押し戻し部分
		if(!this.IsSetupEnd || !this.IsFadeInEnd)
		{
			this.SetChapterListMarqueeDisable();
			return;
		}

		if(this.IsPlayingUnlockChapter)
		{
			this.UpdateUnlockChapter();
			this.UpdateChapterList();
			return;
		}

		this.UpdateChapterList();

		// Until the opening move ends, only the list buttons are updated each frame.
		if(!this.UpdateBGStartMove())
		{
			return;
		}

		this.UpdateTamaArrow();

		// While dragging is enabled the player drags the map; otherwise the map eases toward the
		// selected icon.
		if(this._BG.IsBGDragEnable())
		{
			this._BG.UpdateBGDrag();
		}
		else
		{
			this.mapMoveTarget(this._BG.TransitionChapterExtraData == null ?
				1.5f :
				this._BG.TransitionChapterExtraData.ChapterMoveTime);
		}

		this._mapIcon.UpdateMapIconEffectPos(this.SelectChapterIndex);

		// Turns list scroll into an index: y = 290 gives (450 - 290) / 80 = 2. Integer division
		// truncates toward zero, so y = 500 also gives 0, and the result is clamped to the button
		// range.
		float touchscroll = this.ChapterListScrollView.transform.localPosition.y;
		//上から読み込んでるだけ
		int index = (450 - (int)touchscroll) / (int)AreaSelectUI.CHAPTERLISTICON_OFFSET_Y;
		if(index < 0)
		{
			index = 0;
		}else if(index >= this._chapterSelectButtonList.Count)
		{
			index = this._chapterSelectButtonList.Count - 1;
		}
		if(index != this.SelectChapterIndex)
		{
			this.SelectChapter(index, true);
		}

		base.onMove();
	}

//チャプター移動時
	private void SelectChapter(int newIndex, bool isplayse = false, bool iscalcscroll = false, bool ismapiconeffectenable = true, bool isFirstClear = false)
	{
		// An out-of-range index falls back to 0, so -1 selects the first chapter. The static
		// chapter ID and battle flag follow the new selection, and any sub-chapter pick is
		// cleared.
		this.SelectChapterIndex = newIndex;
		if(this.SelectChapterIndex < 0 || this.SelectChapterIndex >= this.ChapterDataList.Count)
		{
			this.SelectChapterIndex = 0;
		}
		this._selectChapterData = this.ChapterDataList[this.SelectChapterIndex];
		_selectChapter = this._selectChapterData.ChapterID;
		SelectSubChapter = null;
		_isExistStoryBattle = this._selectChapterData._isExistStoryBattle;
		this._BG.OnChangeSelectChapter(this._selectChapterData, isFirstClear);

		this._mapIcon.StopMapIconEffect();
		if(ismapiconeffectenable && this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon)
		{
			this._mapIcon.StartMapIconEffect(this.ChapterDataList[this.SelectChapterIndex].ClearState, this.SelectChapterIndex);
		}
		this.SetPlayerIconVisible(this.ChapterDataList[this.SelectChapterIndex].IsVisibleMapIcon);
		this.SwitchChapterEffectVisible();
		this.ClearPresentInfo.SetClearPresent(this.ChapterDataList[this.SelectChapterIndex]);

		// Outside tutorials the summary text, the skip toggle and its label, and the subtitle
		// toggle follow the chapter, and the toggles are laid out again.
		if (AREASELECT_MODE != AreaSelectMode.Tutorial && AREASELECT_MODE != AreaSelectMode.TutorialReplay)
		{
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();

			Wizard.ScenarioSummary.Data dt = m_ScenarioSummary.GetData(SelectStoryClassId,
				this.ChapterDataList[this.SelectChapterIndex].ChapterID, null);
			if (dt != null)
			{
				CN_Chapter_Summary_Desc.text = dt.PastSummary; // 設定
			}

			bool tmpIsSkipToggleEnable = this.ChapterDataList[this.SelectChapterIndex].IsCleared || this.IsEnableSkipSection;
			// Toggle有効か
			MonoUtils.SetActive(CN_Skip_Toggle, tmpIsSkipToggleEnable);
			Label_Skip_cn.gameObject.SetActive(tmpIsSkipToggleEnable);

			MonoUtils.SetActive(CN_Movie_Subtitle_Toggle, this._selectChapterData.ShowSubtitles);
			this.setNtTogglePos();
		}

		if(isplayse)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SCROLL);
		}

		// Scrolls the list to the selection: index 2 gives 400 - 2 * 80 = 240, which onMove maps
		// back to 2. The spring panel is stopped so it does not pull the list away.
		if(iscalcscroll)
		{
			//CN押し戻し部分
			// 上から読み込んでる
			float calcscrollval = 400f - this.SelectChapterIndex * AreaSelectUI.CHAPTERLISTICON_OFFSET_Y;
			Vector3 chaptersct_scroll = this.ChapterListScrollView.transform.position;
			chaptersct_scroll.y = calcscrollval;
			this.ChapterListScrollView.transform.localPosition = chaptersct_scroll;
			this.ChapterListScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0f, -calcscrollval);

			if(null == this.ChapterListSpringPanel)
			{
				this.ChapterListSpringPanel = this.ChapterListScrollView.GetComponent<SpringPanel>();
			}
			if(null != this.ChapterListSpringPanel)
			{
				this.ChapterListSpringPanel.target = Vector3.zero;
				this.ChapterListSpringPanel.strength = 0f;
				this.ChapterListSpringPanel.onFinished = null;
				this.ChapterListSpringPanel.enabled = false;
			}
		}

		{
			// The sphere's up arrow is enabled except on the last button, and its down arrow
			// except on the first; both stay off when there is one button or no scrolling.
			bool isscrollup = this.IsUseChapterListScroll && this._chapterSelectButtonList.Count > 1 && this.SelectChapterIndex < (this._chapterSelectButtonList.Count - 1);
			bool isscrolldown = this.IsUseChapterListScroll && this._chapterSelectButtonList.Count > 1 && this.SelectChapterIndex > 0;
			this._chapterSelectSphere.IsScrollUpEnable = isscrollup;
			this._chapterSelectSphere.IsScrollDownEnable = isscrolldown;
			this._chapterSelectSphere.OnSelectChapter(this.IsChapterSelectEnable);
		}
	}



	/// <summary>
	/// The sphere arrows are updated only while the chapter list is shown.
	/// </summary>
	private void UpdateTamaArrow()
	{
		if(false == this.IsChapterSelectEnable)
		{
			return;
		}

		this._chapterSelectSphere.UpdateArrowAlpha();
		
	}

	//画面内に入った場合stateで吹き出し出す
	private void UpdateChapterList(bool isinterpscale = true)
	{
		//吹き出しの書き込み　消すとUIが読み込まれない
		for (int i = 0; i < this._chapterSelectButtonList.Count; ++i)
		{
			// Buttons are refreshed every frame, even during the opening move.
			ChapterSelectButton button = this._chapterSelectButtonList[i];
			if (null != button)
			{
				button.UpdateSelectStatus(this.SelectChapterIndex, i, this, isinterpscale, this.ChapterListScrollView);
			}
		}

		//画面最初に映す前return
		if(this.mapFirstAnimeMoveScene < AreaSelectUI.MAPMOVE_STATE.STATE_END)
		{
			// This comparison relies on STATE_END being the last value of MAPMOVE_STATE.
			return;
		}

		bool isscrolldrag = false;
		float scroll = this.ChapterListScrollView.transform.localPosition.y;
		if(this.ChapterListScrollYPrev != scroll)
		{
			this.ChapterListScrollYPrev = scroll;

			//上から読み込んでるだけ
			scroll = 450 - (int)scroll;
			// A wheel scroll without the mouse button counts as a drag only for a negative wheel
			// delta.
			isscrolldrag = !Input.GetMouseButton(0) && Input.mouseScrollDelta.y < 0f;
			if(Input.GetMouseButton(0) || isscrolldrag)
			{
				this._chapterSelectSphere.UpdateRotationOnScroll(scroll, this._chapterSelectButtonList.Count);
			}
			float angle = 0f;
			// Gear angle from scroll: 5 buttons with y = 240 give 450 - 240 = 210, then 400 - 50 -
			// 210 = 140, divided by 7 gives 20, negated gives -20. Gear 0 turns to 20 and the
			// others to -20.
			angle = this._chapterSelectButtonList.Count * CHAPTERLISTICON_OFFSET_Y - CHAPTERLISTICON_MARGIN - scroll;
			angle /= 7f;
			angle *= -1;
			iTween.RotateUpdate(this.CN_Gear_Rotate0, new Vector3(0f, 0f, -angle), 0.1f);
			iTween.RotateUpdate(this.CN_Gear_Rotate1, new Vector3(0f, 0f, angle), 0.1f);
			iTween.RotateUpdate(this.CN_Gear_Rotate2, new Vector3(0f, 0f, angle), 0.1f);
			iTween.RotateUpdate(this.CN_Gear_Rotate3, new Vector3(0f, 0f, angle), 0.1f);
		}

		// The sphere tilt resets on mouse release, or on the first frame after wheel scrolling
		// stops.
		if(Input.GetMouseButtonUp(0) || (!isscrolldrag && this._usedScrollWheel))
		{
			this._chapterSelectSphere.ResetRotationOnScroll();
		}

		this._usedScrollWheel = isscrolldrag;
	}


	private void OnRequestFinished1(Cute.NetworkTask.ResultCode successcode)
	{
		IsConnectStoryMasterEnd = true;
	}

	/// <summary>
	/// Unblocks touches, then runs the unlock sequence or the opening move that Setup staged.
	/// Clearing the unlock count afterwards keeps the sequence from repeating on the next visit.
	/// </summary>
	private void OnFadeInEnd()
	{
		UIManager.GetInstance().offNotTouch();

		if(this.CheckUnlockChapter())
		{
			this.StartUnlockChapter();
		}
		else
		{
			this.StartBGStartMove();
			CheckPreBuildDeckConfirmDialog();
		}

		ClearClassChapterNum();

		this.IsFadeInEnd = true;
	}

	public static void CheckPreBuildDeckConfirmDialog()
	{
	}


	private static void ShowBuildDeckBuyConfirmDialog(int currentCount, int maxCount)
	{
		var productId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID);

		if (currentCount >= maxCount)
		{
			return;
		}

		SystemText Text = Data.SystemText;

		string message = Text.Get("Story_0057");	// 上限に達していない場合
		if (currentCount > 0)
		{
			message = Text.Get("Story_0058");		// 下限に達しているが所持している場合
		}

		DialogBase dialog = UIManager.GetInstance().CreateConfirmationDialog(message, "", null, "");
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dialog.SetTitleLabel(Text.Get("Story_0056"));
		dialog.SetButtonText(Text.Get("Shop_0095"), Text.Get("Common_0005"), null, null);
		dialog.onPushButton1 = delegate()
		{
			BuildDeckPurchasePage.BuildDeckConfirmDialogShow(productId);
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.BuildDeckPurchasePage);
			UIManager.GetInstance()._Footer.UpdateCurrentIndex(5);
		};
	}



	// クエストのシーンから来たら行う、ローカル変数のリセット
	public static void ClearClassChapterNum()
	{
		// Sets the unlock count back to -1, so CheckUnlockChapter returns false until a new count
		// is recorded.
		_currentNumberOfUnlockedChapters = -1;
	}


	private void SetupChapterDataList()
	{
		// Takes the chapter list from ChapterInfoCreater, the same source GetSelectChapterData
		// uses without an instance.
		ChapterInfoCreater creater = new ChapterInfoCreater();
		this.ChapterDataList = creater.GetChapterData();
	}

	private void SetupChapterDataListTutorial()
	{
		// Builds one entry per tutorial master row, with position, background, subtitles and step
		// taken from the row.
		this.ChapterDataList = new List<AreaSelectUI.ChapterData>(AreaSelectUI.CHAPTERLIST_CAPACITY_DEFAULT);

		AreaSelectUI.ChapterData chapterData = null;
		TutorialAreaSelect areaselect = null;

		for(int i = 0; i < Data.Master.TutorialAreaSelectList.Count; ++i)
		{

			areaselect = Data.Master.TutorialAreaSelectList[i];

			chapterData = new AreaSelectUI.ChapterData();
			chapterData.ChapterID = areaselect.ChapterId;
			chapterData.ChapterBGID= int.Parse(areaselect._bg_file_name);
			chapterData.MapIconPos.x = areaselect._x_coordinate;
			chapterData.MapIconPos.y = areaselect._y_coordinate;
			chapterData.ShowSubtitles = (areaselect._show_subtitles == 1);
			chapterData.ChapterEffectPath = "";
			chapterData.Reward = null;
			chapterData.IsUnderMaintenance = false;
			chapterData.TutorialStep = areaselect._tutorialStep;

			// A chapter is open once the user's step reaches its step, and cleared once it passes
			// it: at step 11, a chapter with step 11 is open but not cleared.
			chapterData.IsOpen = Data.Load.data._userTutorial.tutorial_step >= areaselect._tutorialStep;
			if(Data.Load.data._userTutorial.tutorial_step > areaselect._tutorialStep)
			{
				chapterData.ClearState = AreaSelectUI.ChapterClearStatus.Cleared;
			}else{
				chapterData.ClearState = AreaSelectUI.ChapterClearStatus.NotCleared;
			}

			this.ChapterDataList.Add(chapterData);
		}
	}

	/// <summary>
	/// Rebuilds the button list from scratch, destroying old buttons first, and counts the open
	/// chapters into nowAreaAllNum.
	/// </summary>
	private void SetupChapterList()
	{
		//CN押し戻し部分
		if(null == this.ChapterDataList)
		{
			return;
		}

		if(null != this._chapterSelectButtonList)
		{
			for(int i = 0; i < this._chapterSelectButtonList.Count; ++i)
			{
				UnityEngine.Object.Destroy(this._chapterSelectButtonList[i].gameObject);
			}
		}

		this._chapterSelectButtonList = new List<ChapterSelectButton>(AreaSelectUI.CHAPTERLIST_CAPACITY_DEFAULT);
		this.nowAreaAllNum = 0;
		for (int i = 0; i < this.ChapterDataList.Count; ++i)
		{
			//チャプターリストScrollViewの中をInstantiate
			if (this.ChapterDataList[i].IsOpen)
			{
				ChapterSelectButton newbutton = UnityEngine.Object.Instantiate(this._chapterSelectButtonOriginal);
				newbutton.gameObject.SetActive(true);
				newbutton.transform.parent = this.ChapterListScrollView.transform;
				// Placed by its index in ChapterDataList: i = 3 gives -400 + 3 * 80 = -160.
				newbutton.transform.localPosition = new Vector3(0f, AreaSelectUI.BG_POS_ZOOMIN_OFFSET_Y + i * AreaSelectUI.CHAPTERLISTICON_OFFSET_Y, 0f);
				newbutton.transform.localScale = Vector3.one;
				newbutton.name = "chapterlist_" + i.ToString("00");
				newbutton.SetChapterData(this.ChapterDataList[i], this, this.ChapterListScrollView);
				// Copied per iteration because a for-loop variable is shared by all iterations;
				// capturing i would make every button report the final value.
				int index = i;
				newbutton.OnClick = delegate ()
				{
					switch (AREASELECT_MODE)
					{
					case AreaSelectMode.Tutorial:
						OnTouchChapterListTutorial(index);
						break;
					case AreaSelectMode.TutorialReplay:
						OnTouchChapterListTutorial(index);
						break;
					case AreaSelectMode.Story:
						OnTouchChapterList(index);
						break;
					}
				};

				this._chapterSelectButtonList.Add(newbutton);

				this.nowAreaAllNum++;
			}
		}

		// Sets the clip region for the new count, then resets the scroll position.
		this.LimitAreaScroll();

		this.ChapterListScrollView.ResetPosition();
	}

	public List<AreaSelectUI.ChapterData> GetChapterDataList()
	{
		return this.ChapterDataList;
	}

//チャプター移動時最終地点に移動
	private void mapMoveTarget(float time)
	{
		// Eases the root over time so the icon centers on the view: an icon at (200, 100) puts the
		// root at (-120, -460).
		Vector3 target = this._mapIcon.GetMapIconPos(this.SelectChapterIndex, true);

		iTween.MoveUpdate(this._BG.GetBGRoot(), iTween.Hash(
			"islocal", true,
			"x", BG_SCALE_ZOOMIN.x * (target.x * -1f),
			"y", BG_SCALE_ZOOMIN.y * (target.y * -1f) + BG_POS_ZOOMIN_OFFSET_Y, 
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
			));
	}

	/// <summary>
	/// The player icon is an effect buffed onto PlayerIcon; hiding it stops the effect.
	/// </summary>
	private void SetPlayerIconVisible(bool isvisible)
	{
		if(isvisible)
		{
			GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_MAP_PLAYERICON, this.PlayerIcon);
		}else{
			GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_MAP_PLAYERICON, this.PlayerIcon);
		}
	}

	private void SwitchChapterEffectVisible()
	{
		// Restarts the chapter effect only when the path changes, so moving between chapters with
		// the same effect leaves it running.
		if(this._chapterEffect.GetPlayingEffect() == this.ChapterDataList[this.SelectChapterIndex].ChapterEffectPath)
		{
			return;
		}

		this._chapterEffect.StopEffect();
		this._chapterEffect.PlayEffect(this.ChapterDataList[this.SelectChapterIndex].ChapterEffectPath, this._chapterEffectLocator.transform.localPosition);
	}
	#region プロパティ

	public string GetChapterTitleStory(int classID, int chapterID)
	{
		// Returns an empty string before the summary is created.
		if (this.m_ScenarioSummary == null)
		{
			return "";
		}
		return this.m_ScenarioSummary.GetData(classID, chapterID, null).Title;
	}

	/// <summary>
	/// Display and progress data for one chapter. Icon visibility and map dragging default to true.
	/// </summary>
	public class ChapterData
	{
		public int ChapterID;

		public Vector2 MapIconPos;

		public int ChapterBGID;

		public string ChapterEffectPath;

		public bool IsOpen;

		public StoryInfoData.StoryReward[] Reward;

		public bool IsUnderMaintenance;

		public AreaSelectUI.ChapterClearStatus ClearState { get; set; }

		public bool IsAlreadyRead { get { return this.ClearState == ChapterClearStatus.AlreadyRead; } }

		public bool IsCleared { get { return this.ClearState == ChapterClearStatus.Cleared; } }

		/// <summary>
		/// True for a read or cleared chapter. CheckUnlockChapter and DecideDeckAndStartStory rely
		/// on it.
		/// </summary>
		public bool IsPlayedChapter { get { return this.IsAlreadyRead || this.IsCleared; } }

		public bool IsVisibleMapIcon = true;

		public bool IsEnableDragMapBG = true;

		public bool _isExistStoryBattle;

		public bool ShowSubtitles;

		public int TutorialStep;
	}
	#endregion

	#region キャラチェ最新情報を受け取る処理

	/// <summary>
	/// Flags a battle chapter as under maintenance when any card in its CPU deck is, and stops at
	/// the first match.
	/// </summary>
	private void CheckStoryMaintenanceCard( StoryInfoData storyInfoData )
	{
		if ( !storyInfoData._isExistBattle )
		{
			return;
		}

		int deckId = Data.Master.StoryAISettingList.GetSettingData( storyInfoData.enemy_ai_id ).DeckId;


		Wizard.AIDeckData deckData = GameMgr.GetIns().GetDataMgr().m_AIDataLibrary.SearchDeckData( "ai/" + Data.Master.AIDeckFileNameList.GetFileName( deckId ) );

		Dictionary<int, Wizard.AICardData> cardDic = deckData.CardDic;
		foreach ( KeyValuePair<int, Wizard.AICardData> pair in cardDic )
		{
			int cardId = pair.Key;
			if ( GameMgr.GetIns().GetDataMgr().IsMaintenanceCard( cardId ) )
			{
				storyInfoData.IsMaintenanceChapter = true;
				return;
			}
		}


	}
	#endregion
	#region サブ画面も含めて連続して動くパーツ系

	// Strategy Chart 開く(画像)
	public void OnClickStrategyPic( GameObject btn )
	{
	}

	// Strategy Chart 開く(動画)
	public void OnClickStrategyVideo( GameObject btn )
	{
	}

	// 説明文、右上についてるやつを押すとでてくるもの
	public void OnClickChangeNtInfoInOut( GameObject btn )
	{
		// Slides the info panel in or out over 0.3 s and saves the new state as the story freshman
		// flag.
		GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );

		this.NtInfoInOut_IsIn = !this.NtInfoInOut_IsIn;
		
		iTween.MoveTo(this.CN_InfoInOut, iTween.Hash(
			"islocal", true,
			"x", this.NtInfoInOut_IsIn ? this.NtInfoIn_x : this.NtInfoOut_x,
			"time", 0.3f
			));
		if(this.NtInfoInOut_IsIn)
		{
			NtFreshManTutorial.GetInstance().ToggleFreshman(NtFreshManTutorial.FreshManType.STORY, true);
		}else{
			NtFreshManTutorial.GetInstance().ToggleFreshman(NtFreshManTutorial.FreshManType.STORY, false);
		}
		
		GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
	}

	/// <summary>
	/// Places the info panel at once, without a tween or SE, for the initial state.
	/// </summary>
	public void setChangeNtInfoInOut(bool state)
	{
		this.NtInfoInOut_IsIn = state;
		Vector3 pos = this.CN_InfoInOut.transform.localPosition;
		if (this.NtInfoInOut_IsIn)
		{
			pos.x = this.NtInfoIn_x;
		}
		else
		{
			pos.x = this.NtInfoOut_x;
		}
		this.CN_InfoInOut.transform.localPosition = pos;
	}

	/// <summary>
	/// With the UIManager.IsIphoneX flag set, the right and strategy anchors are offset by 40
	/// pixels and a safe-area panel is parented under the background root.
	/// </summary>
	private void Awake()
	{
		if (Cute.Certification.IsBanshuOpen && null != this.SelectCharaTexture)
		{
			this.SelectCharaTexture.gameObject.SetActive(false);
		}

		if (UIManager.IsIphoneX)
		{
			UIAnchor rightAnchor = this.RightPartsRoot.transform.parent.GetComponent<UIAnchor>();
			if (null != rightAnchor)
			{
				rightAnchor.pixelOffset = new Vector2(-40f, 0f);
				rightAnchor.enabled = true;
			}

			UIAnchor strategyAnchor = this.CN_StrategyBtns.transform.parent.GetComponent<UIAnchor>();
			if (null != strategyAnchor)
			{
				strategyAnchor.pixelOffset = new Vector2(40f, 0f);
				strategyAnchor.enabled = true;
			}

			GameObject safeAreaPanel = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefab/IPhoneAreaSelectSafeAreaPanel")) as GameObject;
			safeAreaPanel.transform.parent = this._BG.GetBGRoot().transform;
			MonoUtils.Reset(safeAreaPanel.transform);
		}
	}

	// 表示中のトグルを並べ直す
	private void setNtTogglePos()
	{
		// One visible toggle is centered at x 139. Two visible toggles sit at 66 and 221 in
		// skip-then-subtitle order, and with none nothing moves.
		float[] posXList = new float[] { 66f, 221f };
		List<GameObject> activeToggles = new List<GameObject>();
		if (this.CN_Skip_Toggle.gameObject.activeSelf)
		{
			activeToggles.Add(this.CN_Skip_Toggle.gameObject);
		}
		if (this.CN_Movie_Subtitle_Toggle.gameObject.activeSelf)
		{
			activeToggles.Add(this.CN_Movie_Subtitle_Toggle.gameObject);
		}

		if (activeToggles.Count == 1)
		{
			Vector3 pos = activeToggles[0].transform.localPosition;
			pos.x = 139f;
			activeToggles[0].transform.localPosition = pos;
		}
		if (activeToggles.Count == 2)
		{
			for (int i = 0; i < activeToggles.Count; ++i)
			{
				Vector3 pos = activeToggles[i].transform.localPosition;
				pos.x = posXList[i];
				activeToggles[i].transform.localPosition = pos;
			}
		}
	}
	#endregion

	[SerializeField]
	private GameObject CN_Gear_Rotate0;
	[SerializeField]
	private GameObject CN_Gear_Rotate1;
	[SerializeField]
	private GameObject CN_Gear_Rotate2;
	[SerializeField]
	private GameObject CN_Gear_Rotate3;

	[SerializeField]
	private UILabel CN_Chapter_Summary_title;

	[SerializeField]
	private UILabel CN_Chapter_Summary_Desc;

	[SerializeField]
	private GameObject CN_StrategyBtns;
	[SerializeField]
	private UILabel CN_Strategy_PicBtn_Label;
	[SerializeField]
	private UILabel CN_Strategy_VideoBtn_Label;

	[SerializeField]
	private UIToggle CN_Skip_Toggle;
	[SerializeField]
	private UILabel Label_Skip_cn;
	[SerializeField]
	private UIToggle CN_Movie_Subtitle_Toggle;
	[SerializeField]
	private UILabel Label_Movie_Subtitle_cn;

	[SerializeField]
	private GameObject CN_InfoInOut;
	[SerializeField]
	private GameObject CN_BtnInfoInOut;

	/// <summary>
	/// Unlock sequence states in the order they run. STATE_NULL means idle.
	/// </summary>
	private enum CHAPTERUNLOCK_STATE
	{
		STATE_NULL,
		STATE_EFFECT_CLEARLABEL,
		STATE_FOCUS_NEWCHAPTER,
		STATE_DISP_MAPICON
	}

	public enum ChapterClearStatus
	{
		NotCleared,
		AlreadyRead,
		Cleared
	}

	private enum LoadStatusTutorialEffect
	{
		NotLoad,
		Loading,
		Loaded
	}

	/// <summary>
	/// Opening-move phases in order. UpdateChapterList compares with &lt; against STATE_END, so
	/// that value must stay last.
	/// </summary>
	private enum MAPMOVE_STATE
	{
		STATE_IDLE,
		STATE_ZOOM_IN,
		STATE_TOEND,
		STATE_END
	}

	/// <summary>
	/// Set once the top bar's back transition begins; DelayedCall reads it.
	/// </summary>
	private bool _isBackTransitionStarted;

	public bool NtInfoInOut_IsIn = true;
	/// <summary>
	/// Local X of the info panel when shown and when hidden.
	/// </summary>
	private float NtInfoIn_x = -24;
	private float NtInfoOut_x = -451;

	/// <summary>
	/// BeforeBattle starts at 1. LoadSubChapterResource and OnEndScenarioSummary reset the
	/// selection to it.
	/// </summary>
	public enum StoryType
	{
		BeforeBattle = 1,
		AfterBattle,
	}
}
