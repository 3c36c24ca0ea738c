/*
 * Runs the post-battle result screen. StartUI collects play statistics, queues result art and
 * voices, and chooses a next-scene selector, result reporter and animation handler by battle type;
 * then ResultSetupEnd runs. Unless the battle is only being watched, ResultSetupEnd starts
 * GetServerData, which reports the result, fills gauges and labels, and hands control to the
 * handler's animation agent. The class-experience and activity gauges use iTween value tweens that
 * call methods here by name, so _beforeClassExp, _classExpList and addNum must be set first. A
 * carousel of statistics and result pages switches by arrow or drag, guarded by isChangingPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.UI;

/// <summary>
/// Start records layout positions and then deactivates the object; StartUI reactivates it and
/// returns early on later calls, because IsResultOn is set to true on the first call and nothing in
/// this class clears it afterwards.
/// </summary>
public class BattleResultUIController : MonoBehaviour {
	/// <summary>戦闘結果UIのprefabパス</summary>
	public const string BattleResultObjectPass                = "Prefab/UI/BattleResult/BattleResultUI";
	/// <summary>ランク戦戦闘結果UIのprefabパス</summary>
	public const string RankMatchBattleResultObjectPass       = "Prefab/UI/BattleResult/RankMatchBattleResultUI";
	/// <summary>クエスト戦闘結果UIのprefabパス</summary>
	public const string QuestBattleResultObjectPass           = "Prefab/UI/BattleResult/QuestBattleResultUI";
	/// <summary>コロシアム戦戦闘結果UIのprefabパス</summary>
	public const string ColosseumBattleResultObjectPass       = "Prefab/UI/BattleResult/ColosseumBattleResultUI";
	/// <summary>NGUI2D上に表示する「＋」「-」文字列</summary>
	public const string PLUS_STRING = "+";
	/// <summary>NGUI2D上に表示するゲージアップ時間（秒）</summary>
	public const float GAUGEUP_DURATION = 0.5f;
	/// <summary>NGUI2D上に表示するゲージアップのディレイ（秒）</summary>
	public const float GAUGEUP_DELAY = 0.5f;
	/// <summary>NGUI2D上に表示するゲージアップラベルの表示にかかる時間（秒）</summary>
	public const float GAUGEUP_LABEL_DURATION = 0.3f;
	/// <summary>NGUI2D上に表示するゲージアップラベルが動く距離</summary>
	public const float GAUGEUP_LABEL_MOVE_DISTANCE = 10;
	/// <summary>NGUI2D上に表示するゲージアップラベルの消失にかかる時間（秒）</summary>
	public const float GAUGEUP_LABEL_DISAPPEAR_DURATION = 0.5f;
	/// <summary>NGUI2D上に表示するゲージアップラベルの消失にかかるディレイ（秒）</summary>
	public const float GAUGEUP_LABEL_DISAPPEAR_DELAY = 0.5f;
	/// <summary>NGUI2D上に表示する「＋」の開始色</summary>
	public static readonly Color PLUS_START_COLOR = new Color32(0xFF, 0xC0, 0x00, 0x00);
	/// <summary>NGUI2D上に表示する「＋」の終了色</summary>
	public static readonly Color PLUS_END_COLOR = new Color32(0xFF, 0xC0, 0x00, 0xFF);
	/// <summary>NGUI2D上に表示する「ー」の開始色</summary>
	public static readonly Color MINUS_START_COLOR = new Color32(0x80, 0xC0, 0xFF, 0x00);

	/// <summary>ランク戦戦闘結果UI</summary>
	[SerializeField]
	public RankMatchBattleResult RankMatchBattleResultObject = null;
	/// <summary>クエスト戦戦闘結果UI</summary>
	[SerializeField]
	public QuestBattleResult QuestBattleResultObject = null;
	/// <summary>バトルパス戦闘結果表示用パネル</summary>
	[SerializeField]
	private GameObject _battlePassResultPanel = null;
	/// <summary>プレハブ生成への親</summary>
	[SerializeField]
	private Transform _acncorNoneRoot = null;
	/// <summary>ランク系スプライト</summary>
	[SerializeField]
	private UISprite _backGroundWithRank = null;
	/// <summary>ノーランク系スプライト</summary>
	[SerializeField]
	private UISprite _backGroundNotNeedRank = null;

	[Header("共通")]
	/// <summary>メインのパネル</summary>
	[SerializeField]
	public UIPanel       MainPanel = null;
	/// <summary>クラスキャラの画像</summary>
	[SerializeField]
	public NguiObjs      ClassCharObj = null;
	/// <summary>背景</summary>
	[SerializeField]
	public UITexture     Bg = null;
	/// <summary>円形エフェクト(小)</summary>
	[SerializeField]
	public UISprite      ArcaneIn = null;
	/// <summary>円形エフェクト(大)</summary>
	[SerializeField]
	public UISprite      ArcaneOut = null;
	/// <summary>Result文字</summary>
	[SerializeField]
	public UISprite      ResultTitle = null;

	[Header("クラス情報")]
	/// <summary>クラス関係の情報表示</summary>
	[SerializeField]
	public GameObject    ClassInfo = null;
	/// <summary>クラス情報の表示物</summary>
	[SerializeField]
	private ClassInfoParts _classInfoParts = null;
	/// <summary>クラスLvの表示画像</summary>
	[SerializeField]
	private UITexture    ClassLvImg = null;
	/// <summary>クラスLvの表示</summary>
	[SerializeField]
	private UILabel      ClassLvLabel = null;
	/// <summary>クラス経験値ゲージのバー</summary>
	[SerializeField]
	private UIGauge      ClassGaugeBar = null;
	/// <summary>クラス経験値ゲージのエフェクト</summary>
	[SerializeField]
	private ParticleSystem ClassGaugeEfc = null;
	/// <summary>増減値ラベル</summary>
	[SerializeField]
	public UILabel      ClassExpAddLabel = null;
	/// <summary>次レベルまでのタイトルラベル</summary>
	[SerializeField]
	private UILabel      ClassExpNextTitle = null;
	/// <summary>次レベルまでのラベル</summary>
	[SerializeField]
	private UILabel      ClassExpNextLabel = null;

	[Header("下部ボタン")]
	/// <summary>ボタンとログのアンカー</summary>
	[SerializeField]
	public UIAnchor      AnchorBottom = null;
	/// <summary>ボタンの大元のグリッド</summary>
	[SerializeField]
	public UIGrid        ButtonGrid = null;
	/// <summary>Missionのボタン</summary>
	[SerializeField]
	public NguiObjs      MissionBtnObj = null;
	/// <summary>Homeのボタン</summary>
	[SerializeField]
	public NguiObjs      HomeBtnObj = null;
	/// <summary>Retryのボタン</summary>
	[SerializeField]
	public NguiObjs      RetryBtnObj = null;
	/// <summary>Reportのボタン</summary>
	[SerializeField]
	public NguiObjs      ReportBtnObj = null;

	[Header("タイトル画像")]
	/// <summary>タイトル画像全体の親</summary>
	[SerializeField]
	private GameObject _titleRoot = null;
	/// <summary>WIN時のタイトル画像</summary>
	[SerializeField]
	public UISprite      TitleWin = null;
	/// <summary>LOSE時のタイトル画像</summary>
	[SerializeField]
	public UISprite      TitleLose = null;
	/// <summary>DRAW時のタイトル画像</summary>
	[SerializeField]
	public UISprite      TitleDraw = null;
	/// <summary>START時のタイトル画像</summary>
	[SerializeField]
	public UISprite      TitleMatch = null;

	[Header("通知表示")]
	/// <summary>特殊表示部分の親</summary>
	[SerializeField]
	public NguiObjs      ResultInfo = null;

	/// <summary>エフェクト・アニメーション類の親</summary>
	[SerializeField]
	private GameObject _notificationAnimationParent = null;
	/// <summary>アニメーション類のPrefab</summary>
	[SerializeField]
	private NotificatonAnimation _notificationAnimationPrefab = null;

	/// <summary>ミッションBaseメニュー </summary>
	[SerializeField]
	private GameObject m_MissionBase = null;

	/// <summary> クラス経験値リスト </summary>
	readonly IList<int> _classExpList = new List<int>(); 	//!< クラス経験値リスト
	/// <summary> 現在のクラスレベル</summary>
	private int _classLv = 0;								//!< 現在のクラスレベル
	/// <summary> 戦闘前のクラスレベル</summary>
	private int _classLvPrev = 0;							//!< 戦闘前のクラスレベル
	/// <summary> クラスの総経験値 </summary>
	private int _classLvMax = 0;							//!< クラスの総経験値
	/// <summary> 現在のクラスの総経験値 </summary>
	private int _classExp = 0;								//!< 現在のクラスの総経験値
	/// <summary> 現在のレベルでの獲得経験値 </summary>
	private int _nowClassExp = 0;							//!< 現在のレベルでの獲得経験値
	/// <summary> 次のレベルに必要な獲得経験値 </summary>
	private int _nextClassExp = 0;							//!< 次のレベルに必要な獲得経験値
	/// <summary> 戦闘前の経験値 </summary>
	private int _beforeClassExp = 0;						//!< 戦闘前の経験値
	/// <summary>チュートリアルリザルトか?</summary>
	private bool _isResultTutorial = false;
	/// <summary>特殊デッキを使っているか?</summary>
	private bool _isUsingSpecialDeck = false;
	/// <summary>特殊デッキで使ったクラスID</summary>
	private int _usingSpecialDeckClassId = 0;

	/// <summary>次シーンへ遷移を制御するクラス</summary>
	private INextSceneSelector _nextSceneSelector = null;

	/// <summary>結果報告を受け持つクラス</summary>
	[NonSerialized]
	public IBattleResultReporter resultReporter = null;
	/// <summary>結果アニメーションを受け持つクラス</summary>
	private IResultAnimationHandler resultAnimationHandler = null;

	/// <summary>ミッション表示の幅</summary>
	public const int MISSION_SPRITE_WIDTH = 800;
	/// <summary>ミッション一覧の余白</summary>
	private const int MISSION_MARGIN = 24;
	/// <summary>メンテ情報のキー</summary>
	private const string MAINTENANCE_TIME_KEY = "maintenance_time";
	/// <summary>経験値を反映するクラスID</summary>
	private int _selectedClassId;
	/// <summary>通知アニメーション</summary>
	private NotificatonAnimation _notificationAnimation;

	[SerializeField]
	private GameObject _missionSelect;
	[SerializeField]
	private GameObject _retrySelect;
	[SerializeField]
	private GameObject _homeSelect;
	private const int MISSION_SELECT = 0;
	private const int RETRY_SELECT = 1;
	private const int HOME_SELECT = 2;

	[SerializeField]
	private UISprite ResultLeftLine;
	[SerializeField]
	public UISprite ResultRightLine;

	public GameObject ObjCheerActivity;
	public UITexture TexActivityReward;
	public UILabel TxtActivityNum;
	public UILabel TxtActivityDes;

	/// <summary>背景のドラッグ判定用ボタン</summary>
	[SerializeField]
	public UIButton BgBtn;

	/// <summary>
	/// Activity gauge widgets. StartUI fills them only when a rank battle's finish data carries
	/// nt_activity_data; otherwise NtActivityInfo is hidden and the rank block keeps its original
	/// position.
	/// </summary>
	[Header("国服活动结算")]
	[SerializeField]
	public GameObject NtActivityInfo;
	[SerializeField]
	private UITexture NtActivityIcon;
	[SerializeField]
	private GameObject NtActivityGaugeParent;
	[SerializeField]
	private UISprite NtActivityGaugeBar;
	[SerializeField]
	private ParticleSystem NtActivityGaugeEfc;
	[SerializeField]
	private UILabel NtUpTitle;
	[SerializeField]
	private UILabel NtOwnLabel;
	[SerializeField]
	public UILabel NtAddLabel;
	[SerializeField]
	private UILabel NtMaxLabel;
	/// <summary>
	/// Set only for rank battles in StartUI; null means no activity gauge. SetNtActivityExp
	/// dereferences it, but it first returns early for any other battle type.
	/// </summary>
	private NtActivityData activityData;
	private ZenvalorItemData ntItemData;
	/// <summary>
	/// Activity count before this battle; SetNtActivityExp adds the tweened gain to it, so the
	/// gauge starts from this value rather than from zero.
	/// </summary>
	private int beforeNum;
	/// <summary>
	/// Position of the rank block captured in Start, restored through DefaultPosDict["RankInfo"]
	/// when there is no activity data to make room for.
	/// </summary>
	private Vector3 rankOriginalPos;
	private UIWidget ntActivityWidget;
	/// <summary>
	/// Gain that AddNtActivityExp tweens from 0 to this value; zero makes StartUI show a full bar
	/// with the label "(--)".
	/// </summary>
	public int addNum;

	/// <summary>ミッション一覧のダイアログ</summary>
	public DialogBase _missionDialog;
	/// <summary>報酬獲得処理待ちか</summary>
	[NonSerialized]
	public bool IsRewardWait;

	[SerializeField]
	private BattleStatisticsPanel _statisticPanel;
	[SerializeField]
	private GameObject _rightArr;
	[SerializeField]
	public GameObject _leftArr;
	[SerializeField]
	public UIButton _cardEdit;
	[SerializeField]
	private UISprite _winStreak;
	[SerializeField]
	private UILabel _winStreakLabel;
	[SerializeField]
	public UIButton _replayBtn;
	[SerializeField]
	private UIButton _shareBtn;
	[SerializeField]
	private UILabel _winRateLabel;
	[SerializeField]
	private UILabel _winRateTitleLabel;
	/// <summary>
	/// _isFadeInStatistics is true while Co_FadeInStatistics runs and makes OnUpdateArrowAlpha
	/// drive the right arrow instead of the left; _isShowStatistics chooses the share text in
	/// OnShareBattleSuccess.
	/// </summary>
	private bool _isFadeInStatistics;
	private bool _isFadeOutStatistics;
	private bool _isShowStatistics;

	[SerializeField]
	protected UIPanel _battleFailedPanel;
	[SerializeField]
	protected GameObject _pagerPrefab;
	[SerializeField]
	protected GameObject[] _pagerBaseObjectArr;
	/// <summary>
	/// Index into pageCollection. initPageSetting starts it on the last page, and pagePreNext
	/// clamps it to 0 through totalPage - 1.
	/// </summary>
	private int currentPage;
	/// <summary>
	/// One list of marker sprites per pager base object, each indexed by page; pagerUpDate assumes
	/// every list has totalPage entries.
	/// </summary>
	private List<UISprite>[] _pagerSpriteListArr;
	/// <summary>
	/// True for the whole 1.4 s of StartShowPage; the arrow handlers and the drag handler ignore
	/// input while it is set, so overlapping transitions cannot start.
	/// </summary>
	private bool isChangingPage;
	[SerializeField]
	protected BattleFailedNtPanel _battleFailedNewPanel;

	[SerializeField]
	private UIButton _btnReport;
	[SerializeField]
	private GameObject NtReport;
	private int report_id;
	private string report_name;

	/// <summary>
	/// Built by initPageSetting: [STATIC, RESULT] for battle types that show statistics, otherwise
	/// just [RESULT].
	/// </summary>
	private List<BattleResultPage> pageCollection;
	/// <summary>
	/// Battle types for which runBattleFinishEndCoNt may show the new-player tip panel after a
	/// loss; initPageSetting adds only RankBattle.
	/// </summary>
	private List<DataMgr.BattleType> battleTypeHasBattleFailedPageList;
	/// <summary>
	/// Set on drag start so that OnBGBtnDrag accumulates dragDelta only for drags that began on the
	/// background button.
	/// </summary>
	private bool startDrag;
	/// <summary>ページ送りとみなすドラッグ量</summary>
	private const float threshold = 100f;
	/// <summary>
	/// Widgets cached in Start so that the by-name alpha callbacks of iTween can fade the class,
	/// rank and activity blocks during page changes.
	/// </summary>
	private UIWidget _classWidget;
	private UIWidget _rankWidget;
	private UISprite _rightArrowSpr;
	private UISprite _leftArrowSpr;
	public PlayCardData PlayerStatisticsData;
	public PlayCardData EnemyStatisticsData;
	private bool _isFadeInLeftArr;
	private bool _isFadeInRightArr;
	/// <summary>
	/// Keyboard focus inside the mission dialog; None means nothing is selected yet, so Enter does
	/// nothing until an arrow key is pressed.
	/// </summary>
	private MenuDialogSelect _menuDialogSelect = MenuDialogSelect.None;
	/// <summary>
	/// Placeholder until initPageSetting sets it to the real number of pages, either 1 or 2.
	/// </summary>
	private int totalPage = 3;
	/// <summary>
	/// Accumulated drag offset, reset to zero on every drag end whether or not a page change
	/// happened.
	/// </summary>
	private Vector2 dragDelta = Vector2.zero;

	/// <summary>特殊メッセージ（ローカライズすべき）</summary>
	string _resultTypeMsg = "";
	/// <summary>「＋」「-」付きの値</summary>
	public int AddClassExp { get; private set; }
	/// <summary>リザルト結果のおまけメッセージの表示フラグ</summary>
	public bool ResultMsgWindowFlag { get; private set; }
	/// <summary>リザルト結果のおまけメッセージの表示フラグでレポートボタンも</summary>
	public bool ResultMsgReportBtnFlag { get; private set; }
	/// <summary>膠着結果かどうかの区分</summary>
	public bool IsDraw { get; private set; }
	/// <summary>勝利かどうかの区分</summary>
	public bool IsWin { get; set; }
	/// <summary>リザルト表示が完了している</summary>
	public bool IsResultOn { get; private set; }
	/// <summary>結果報告を受け持つクラスを返します</summary>
	public IBattleResultReporter ResultReporter {
		get {
			return this.resultReporter;
		}
	}

	/// <summary>リザルト終了イベント</summary>
	public event Action OnResultFinish;

	/// <summary>ミッション情報を表示するオブジェクト</summary>
	private IList<NguiObjs> _missionLogList = new List<NguiObjs>();
	/// <summary> リザルト画像読み込みリスト </summary>
	private List<string> _resultAssetList = new List<string>();

	/// <summary>
	/// Resting local positions recorded in Start and StartUI. ResultSetupEnd and the page
	/// transitions move widgets relative to these entries, so each key must be written before it is
	/// read.
	/// </summary>
	public IDictionary<string, Vector3> DefaultPosDict = new Dictionary<string, Vector3>();

	/// <summary>
	/// Local position the rank block uses when the activity gauge is shown next to it; stored as
	/// DefaultPosDict["RankInfo"] in StartUI.
	/// </summary>
	private Vector3 rankMoveToPos = new Vector3(68.8f, 11.0f, 0.0f);

	#region private methods
	/// <summary>
	/// Tears down what the result screen started: it returns the HUD to the home scene, stops the
	/// three result background effects, and frees the animation handler and any rank-winner reward
	/// object.
	/// </summary>
	private void OnDestroy()
	{
		VideoHostingUtil.SetHUDScene(VideoHostingUtil.HUDScene.Home);

		// エフェクトを停止
		GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_RESULT_BACK_1);	// リザルト-ロゴ
		GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_RESULT_BACK_2);	// リザルト-キラキラ
		GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_RESULT_BACK_3);	// リザルト-キラキラ

		// The handler exists only if StartUI got past asset loading, so it is null-checked here.
		if (this.resultAnimationHandler != null) {
			this.resultAnimationHandler.Destroy();
		}
		// The reward object lives on the game manager, so it is removed and cleared here to keep
		// it from outliving the screen.
		if (GameMgr.GetIns()._rankWinnerReward != null) {
			GameMgr.GetIns()._rankWinnerReward.RemoveObject();
			GameMgr.GetIns()._rankWinnerReward = null;
		}
	}

	// Use this for initialization
	void Start() {
		// iPhone X layouts shift the character art to a fixed x of -258 before the default
		// position is recorded, so every later animation uses the shifted spot.
		if (UIManager.IsIphoneX) {
			ClassCharObj.transform.localPosition = new Vector3(-258.0f, ClassCharObj.transform.localPosition.y, ClassCharObj.transform.localPosition.z);
		}
		// Title images are enabled here, and ResultSetupEnd later sets the title alphas.
		this._titleRoot.SetActive(true);

		// Cleared here so that the first StartUI call passes its guard.
		this.IsResultOn = false;

		// These positions must be captured before ResultSetupEnd offsets the widgets off screen;
		// afterwards they are the targets the widgets return to.
		this.DefaultPosDict["ClassCharObj"] = ClassCharObj.transform.localPosition;
		this.DefaultPosDict["ResultTitle"] = ResultTitle.transform.localPosition;
		this.DefaultPosDict["ClassInfo"] = ClassInfo.transform.localPosition;
		this.DefaultPosDict["ButtonGrid"] = ButtonGrid.transform.localPosition;

		// The main panel and match title start fully transparent and are faded in later by
		// animation code.
		MainPanel.alpha = 0.0f;
		TitleMatch.alpha = 0.0f;

		// Registers the battle jingle cue sheet; StartUI registers it again before the result
		// plays.
		Cute.Toolbox.AudioManager.AddCueSheet(
		   "bgm_btl_jingle",
		   "bgm_btl_jingle.acb", "b/",
		   "bgm_btl_jingle.awb"
		);
		this.ButtonGrid.gameObject.SetActive(false);

		this.IsDraw = false;
		// The controller stays inactive until StartUI runs. Start has already run by this point,
		// so the later reactivation does not repeat this setup.
		this.gameObject.SetActive(false);

		// NtActivityInfo's default position is recorded only when a rank result object exists,
		// which matches the single place in ResultSetupEnd that reads it.
		if (this.RankMatchBattleResultObject != null)
		{
			this.DefaultPosDict["NtActivityInfo"] = this.NtActivityInfo.transform.localPosition;
			this.rankOriginalPos = this.RankMatchBattleResultObject.RankInfo.transform.localPosition;
			this.RankMatchBattleResultObject.Init();
		}
		if (this.QuestBattleResultObject != null)
		{
			this.QuestBattleResultObject.Init();
		}
		// The background button listens for drags to turn pages; the three handlers share
		// startDrag and dragDelta.
		UIEventListener.Get(this.BgBtn.gameObject).onDragStart = this.OnBgBtnDragStart;
		UIEventListener.Get(this.BgBtn.gameObject).onDragEnd = this.OnBgBtnDragEnd;
		UIEventListener.Get(this.BgBtn.gameObject).onDrag = this.OnBGBtnDrag;
        // The report button is wired only in network battles and shown only when its open flag is
        // enabled; offline battles always hide it.
        if (GameMgr.GetIns().IsNetworkBattle) {
            UIEventListener.Get(this._btnReport.gameObject).onClick = ClickReportBtn;
            UIManager.GetInstance().AttachAtlas(this.gameObject, true);
            _btnReport.gameObject.SetActive(Zenvalor.OpenFlagMgr.IsEnabled (Zenvalor.OpenFlagType.REPORT_FLAG));
        } else {
            _btnReport.gameObject.SetActive(false);
        }

		// Arrows and buttons are wired once here; each later click goes through the same page
		// guard in the arrow handlers.
		UIEventListener.Get(this._rightArr).onClick = this.OnRightArrowClick;
		UIEventListener.Get(this._leftArr).onClick = this.OnLeftArrowClick;
		this._cardEdit.onClick.Add(new EventDelegate(this.OnCardEditClick));
		this._replayBtn.onClick.Add(new EventDelegate(this.OnReplayClick));
		this._shareBtn.onClick.Add(new EventDelegate(this.OnShareClick));

		// Widgets are cached for the fade callbacks; _rankWidget stays null when there is no rank
		// result object, and OnUpdateRankInfo checks for that.
		this._classWidget = this.ClassInfo.GetComponent<UIWidget>();
		if (this.RankMatchBattleResultObject != null)
		{
			this._rankWidget = this.RankMatchBattleResultObject.RankInfo.GetComponent<UIWidget>();
		}
		this.ntActivityWidget = this.NtActivityInfo.GetComponent<UIWidget>();

		// On iPhone X the top-right anchor is offset 50 pixels inward and then enabled so that it
		// applies the offset.
		if (UIManager.IsIphoneX)
		{
			UIAnchor anchorTopRight = this.transform.Find("AnchorTR").GetComponent<UIAnchor>();
			anchorTopRight.pixelOffset = new Vector2(-50f, 0f);
			anchorTopRight.enabled = true;
		}
	}

	/// <summary>リザルト画面を表示開始する</summary>
	/// <param name="win">勝利かどうか</param>
	/// <param name="battleCamera">戦闘カメラ</param>
	public void StartUI(bool win, BattleCamera battleCamera)
	{
		// Any open web view dialog is closed before the result UI appears over it.
		UIManager.GetInstance().WebViewHelper.CloseWebViewDialog(true);
		this.gameObject.SetActive(true);

		// A second call only reactivates the object; all setup below runs once per controller.
		if (this.IsResultOn)
		{
			return;
		}
		this.IsResultOn = true;

		// Statistics are collected from the battle managers now, while the battle players still
		// exist, and are later passed to the statistics panel.
		this.CollectBattleData();
		this._isShowStatistics = false;
		this._rightArr.SetActive(false);
		this._statisticPanel.SetStatus(false);
		MonoUtils.SetActive(this._replayBtn, true);
		this._cardEdit.transform.Find("GreyBG").gameObject.SetActive(true);

		// Win and loss choose different sprite names for the arrow backgrounds and the top lines.
		var spriteName = win ? "nt_arrow_bg_yellow" : "nt_arrow_bg_blue";
		this._rightArr.transform.Find("Inner").GetComponent<UISprite>().spriteName = spriteName;
		this._leftArr.transform.Find("Inner").GetComponent<UISprite>().spriteName = spriteName;

		Cute.Toolbox.AudioManager.AddCueSheet(
			"bgm_btl_jingle",
			"bgm_btl_jingle.acb", "b/",
			"bgm_btl_jingle.awb"
		);

		VideoHostingUtil.SetHUDScene(VideoHostingUtil.HUDScene.BattleResult);

		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		int SkinId = (int)dataMgr.GetPlayerSkinId();

		// Outside the tutorial, the win or lose character art and matching emotion voice are
		// queued for loading. A puzzle quest's clear voice replaces the default win voice when its
		// ID is not empty.
		if (!BattleManagerBase.IsTutorial)
		{
			if (win)
			{
				_resultAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(SkinId.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBaseWin, false));

				var voice = dataMgr.GetPlayerEmotionData()[ClassCharaPrm.EmotionType.WIN].voice_id;
				if (BattleManagerBase.GetIns().IsPuzzleMgr)
				{
					var puzzle = BattleManagerBase.GetIns() as PuzzleBattleManager;
					var id = puzzle.PuzzleQuestData.ClearVoiceId;
					if (!string.IsNullOrEmpty(id)) {
						voice = id;
					}
				}

				_resultAssetList.Add("v/vo_" + voice + ".acb");
			}
			else 
			{
				_resultAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(SkinId.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBaseLose, false));
				_resultAssetList.Add("v/vo_" + dataMgr.GetPlayerEmotionData()[ClassCharaPrm.EmotionType.LOSE].voice_id + ".acb");
			}
		}
		// The player's current rank icon is queued only for battle types that use formats.
		if (dataMgr.IsFormatEnableBattleType())
		{
			var rankLevel = PlayerStaticData.UserRankCurrentFormat();
			_resultAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(rankLevel.ToString("00"),Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, false));
		}

		var lineName = win ? "result_top_win_line" : "result_top_lose_line";
		this.ResultLeftLine.spriteName = this.ResultRightLine.spriteName = lineName; 

		// Gauge particle objects are collected so that SetUIParticleShader can prepare them for
		// the UI before any gauge plays.
		var effList = new List<GameObject>();
		effList.Add(this.ClassGaugeEfc.gameObject);

		if (this.RankMatchBattleResultObject != null)
		{
			effList.Add(this.RankMatchBattleResultObject.RankGaugeEfc.gameObject);
		}

		if (this.QuestBattleResultObject != null)
		{
			effList.Add(this.QuestBattleResultObject.QuestPointGaugeEffect.gameObject);
		}

		effList.Add(this.NtActivityGaugeEfc.gameObject);

		// 国服活动报告结果
		var activity = NtActivityManager.GetInstance();
		// Runs only when the rank-finish currency rose. Example: before 120 and after 150 gives
		// the text "120" followed by a coloured "+30".
		if (activity.RankBattleFinishCurrency_before < activity.RankBattleFinishCurrency_after) {
			var data = ShopCommonUtility.GetItemDataByType(activity.RankBattleFinishCurrency_type, activity.RankBattleFinishCurrency_id);
			if (data != null) {
				string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(data.thumbnail_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem, false);
				_resultAssetList.Add(path);
			}
			long currencyGain = activity.RankBattleFinishCurrency_after - activity.RankBattleFinishCurrency_before;
			TxtActivityNum.text = activity.RankBattleFinishCurrency_before.ToString() + "[21FB2CFF]+" + currencyGain.ToString() + "[-]";
			TxtActivityDes.text = Wizard.Data.SystemText.Get("Nt_Activity_014", new string[]{ activity.RankBattleFinishCampName });
		}

		// For rank and free battles, the opponent's and the player's rank icons are queued so the
		// result pages can show them without loading later.
		if (GameMgr.GetIns().GetNetworkUserInfoData() != null) {
			if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.RankBattle || GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.FreeBattle) {
				int opponentRankLevel = GameMgr.GetIns().GetNetworkUserInfoData().GetOpponentRank();
				_resultAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(opponentRankLevel.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, false));

				int nowRankLevel = GameMgr.GetIns().GetNetworkUserInfoData().GetSelfRank();
				_resultAssetList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(nowRankLevel.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_L, false));
			}
		}

		// Only rank battles read activity data; other types keep whatever activityData already
		// holds, which is null on a fresh controller.
		if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.RankBattle)
		{
			this.activityData = Wizard.Data.RankMatchFinish.data.nt_activity_data;
		}

		if (activityData != null)
		{
			beforeNum = activityData.before_today_sakura_number;
			addNum = activityData.reward_number;
			// With zero gain the bar is shown full and the label reads "(--)". Otherwise the bar
			// starts at before / max; for example, 3 of 10 gives 0.3.
			var isZero = addNum == 0;
			ntItemData = ShopCommonUtility.GetItemDataByType(activityData.reward_type, activityData.reward_detail_id);
			if (ntItemData != null)
			{
				string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(ntItemData.thumbnail_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem, false);
				_resultAssetList.Add(path);
			}

			if (isZero)
			{
				NtActivityGaugeBar.fillAmount = 1f;
				NtAddLabel.text = "(--)";
			}
			else
			{
				this.NtActivityGaugeBar.fillAmount = (float)beforeNum / (float)activityData.max_sakura_number;
			} 

			this.NtMaxLabel.text = Wizard.Data.SystemText.Get("Nt_Activity_020", new string[]{activityData.max_sakura_number.ToString()});
			this.NtOwnLabel.text = Wizard.Data.SystemText.Get("Nt_Activity_019", new string[]{activityData.before_today_sakura_number.ToString()});
			// The rank block's resting position depends on whether the activity gauge shares its
			// space; ResultSetupEnd and the page fades read this entry.
			this.DefaultPosDict["RankInfo"] = this.rankMoveToPos;
			this.NtActivityInfo.SetActive(true);
		}
		else
		{
			this.DefaultPosDict["RankInfo"] = this.rankOriginalPos;
			this.NtActivityInfo.SetActive(false);
		}

		// Three steps run in order: set the particle shaders, then load the common effect data,
		// then load every queued asset. Handler selection runs only in the final callback, once
		// all art can be loaded synchronously.
		GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(effList, () => {
			GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/EffectResultData", true, false, true, () => {
				Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(_resultAssetList, () => {
					// Loaded paths are added to the battle asset list so that they are released
					// with the other battle assets.
					Cute.Toolbox.ResourcesManager.BattleListAssetPathList.AddRange(_resultAssetList);
					this.IsWin = win;
					this._statisticPanel.Setup(this.PlayerStatisticsData, this.EnemyStatisticsData, win);
					this._statisticPanel.SetStatus(false);
					var battleType = dataMgr.m_BattleType;

					// Tutorial battles, and story replays started from the tutorial replay mode,
					// use the tutorial selector, reporter and animation handler and skip the class
					// art and deck setup below.
					if (BattleManagerBase.IsTutorial || 
						(AreaSelectUI.AREASELECT_MODE == AreaSelectUI.AreaSelectMode.TutorialReplay && battleType == DataMgr.BattleType.Story)) {
						this._isResultTutorial = true;
						this._nextSceneSelector = new TutorialNextSceneSelector(this);
						this.resultReporter = new TutorialResultReporter();
						this.resultAnimationHandler = new TutorialResultAnimationHandler(battleCamera);

						initPageSetting();
					} else {
						// Character art and the class level icon are now loaded synchronously from
						// the assets fetched above.
						if (this.IsWin) {
							this.ClassCharObj.textures[0].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(SkinId.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBaseWin, true), true) as Texture;
                        } else {
							this.ClassCharObj.textures[0].mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(SkinId.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBaseLose, true), true) as Texture;
						}
						this._classInfoParts.InitByCharaPrm(dataMgr.GetPlayerCharaData(), -1, dataMgr.GetPlayerClassId());
						this.ClassLvImg.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(dataMgr.GetPlayerClassId().ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaIconLevel, true), true) as Texture;

						ObjCheerActivity.SetActive(false);

						// TwoPick uses a drafted deck, so its class ID comes from the draft info
						// or, if that is missing, from the recovery info; GetServerData uses it to
						// pick whose experience to show.
						if (battleType == DataMgr.BattleType.TwoPick) {
							this._isUsingSpecialDeck = true;
							if (Wizard.Data.TwoPickInfo.deckInfo != null)
							{
								this._usingSpecialDeckClassId = Wizard.Data.TwoPickInfo.deckInfo.classId;
							}
							else
							{
								this._usingSpecialDeckClassId = Wizard.Data.BattleRecoveryInfo.chara_id;
							}
						} else if (battleType == DataMgr.BattleType.Story && Wizard.Data.StoryInfo.DataList.Count <= 0) {
							AreaSelectUI._selectSectionId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_STORY_SECTION_ID);

							int selectStoryId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_STORY_ID);
							ScenarioUI.IsPlayVoice = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.IS_PLAY_STORY_VOICE);
							StorySectionTask sectionTask = new StorySectionTask(Wizard.Data.StorySection.IsLimitedStory);
							sectionTask.SetParameter(true);
							StartCoroutine(Cute.Toolbox.NetworkManager.Connect(sectionTask, (Cute.NetworkTask.ResultCode sectionResult) => {
								StoryInfoTask infoTask = new StoryInfoTask(Wizard.Data.StorySection.IsLimitedStory);
								infoTask.SetParameter(AreaSelectUI._selectSectionId, AreaSelectUI._selectCharaId);
								StartCoroutine(Cute.Toolbox.NetworkManager.Connect(infoTask, (Cute.NetworkTask.ResultCode infoResult) => {
									AreaSelectUI.SetSelectStoryData(Wizard.Data.StoryInfo.DataList.Find((StoryInfoData data) => {
										return data.story_id == selectStoryId;
									}));
									AreaSelectUI.CheckAndOverride3dBattleFieldID();
									AreaSelectUI.CheckAndOverrideBgmID();
									// Handlers are chosen only after both requests succeed, so
									// that SetResultFunc and ResultSetupEnd see the restored story
									// data.
									this.SetResultFunc(battleCamera);
									this.ResultSetupEnd();
								}, Wizard.BaseTask.OnRequestFailed, Wizard.BaseTask.OnFailedErrorCode));
							}));

							initPageSetting();
							// Returning here keeps the shared ResultSetupEnd call below from
							// running before the network callbacks have chosen the handlers.
							return; // ← ここだけ特別扱い
						}
						this.SetResultFunc(battleCamera);
						this.initPageSetting();
					}

					// Shared end of the tutorial path and the normal path; _nextSceneSelector has
					// been assigned by one of them.
					this.ResultSetupEnd();
				}, true);
			});
		}, true);
	}

	/// <summary>リザルト関数設定</summary>
	private void SetResultFunc(BattleCamera battleCamera) {
		// リプレイを再生
		if (GameMgr.GetIns().IsReplayBattle) {
			// Replays bypass the battle type and always use the room-match reporter and animation,
			// with a selector that does not move to another scene.
			this._nextSceneSelector = new NullNextSceneSelector(this);
			this.resultReporter = new RoomMatchResultReporter();
			this.resultAnimationHandler = new RoomMatchResultAnimationHandler(battleCamera);
			return;
		}

		// Each battle type gets a matching set of selector, reporter and animation handler; the
		// Colosseum variants share one set, and TwoPick and Sealed share another.
		var battleType = GameMgr.GetIns().GetDataMgr().m_BattleType;
		switch (battleType) {
		case DataMgr.BattleType.FreeBattle: 
			this._nextSceneSelector = new NetworkMatchNextSceneSelector(this);
			this.resultReporter = new FreeMatchResultReporter();
			this.resultAnimationHandler = new FreeMatchResultAnimationHandler(battleCamera);
			break;
		case DataMgr.BattleType.RankBattle: 
			this._nextSceneSelector = new NetworkMatchNextSceneSelector(this);
			this.resultReporter = new RankMatchResultReporter();
			this.resultAnimationHandler = new RankMatchResultAnimationHandler(battleCamera);
			// Rank battles also show the cheer activity panel and its reward icon when the
			// rank-finish currency rose.
			var manager = NtActivityManager.GetInstance();
			if (manager.RankBattleFinishCurrency_before < manager.RankBattleFinishCurrency_after) {
				ObjCheerActivity.SetActive(true);
				var data = ShopCommonUtility.GetItemDataByType(manager.RankBattleFinishCurrency_type, manager.RankBattleFinishCurrency_id);
				if (data != null) {
					string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(data.thumbnail_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem, true);
					TexActivityReward.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(path, true) as Texture;
				}
			}
			break;
		case DataMgr.BattleType.Practice: 
			this._nextSceneSelector = new PracticeNextSceneSelector(this);
			this.resultReporter = new PracticeResultReporter();
			this.resultAnimationHandler = new PracticeResultAnimationHandler(battleCamera);
			break;
		case DataMgr.BattleType.ColosseumNormal:
		case DataMgr.BattleType.ColosseumTwoPick:
		case DataMgr.BattleType.ColosseumHof: 
		case DataMgr.BattleType.ColosseumWindFall: 
			this._nextSceneSelector = new ArenaNextSceneSelector(this);
			this.resultReporter = new ColosseumResultReporter();
			this.resultAnimationHandler = new ColosseumResultAnimationHandler(battleCamera);
			break;
		case DataMgr.BattleType.TwoPick: 
		case DataMgr.BattleType.Sealed: 
			this._nextSceneSelector = new ArenaNextSceneSelector(this);
			this.resultReporter = new ArenaResultReporter();
			this.resultAnimationHandler = new ArenaResultAnimationHandler(battleCamera);
			break;
		case DataMgr.BattleType.RoomBattle:
		case DataMgr.BattleType.RoomTwoPick:
		case DataMgr.BattleType.TwoPickBackdraft: 
			// 本来ならルーム用の次シーン遷移クラスを作成する。
			this._nextSceneSelector = new NullNextSceneSelector(this);
			this.resultReporter = new RoomMatchResultReporter();
			this.resultAnimationHandler = new RoomMatchResultAnimationHandler(battleCamera);
			break;
		case DataMgr.BattleType.Story: 
			this._nextSceneSelector = new StoryNextSceneSelector(this);
			this.resultReporter = new StoryResultReporter();
			this.resultAnimationHandler = new StoryResultAnimationHandler(battleCamera);
			break;
		case DataMgr.BattleType.Quest:
			this._nextSceneSelector = new QuestNextSceneSelector(this);
			this.resultReporter = new QuestResultReporter();
			this.resultAnimationHandler = new QuestResultAnimationHandler(battleCamera);
			break;
		// Gathering types assign nothing here, so all three fields keep their earlier values.
		case DataMgr.BattleType.Gathering: break;
		case DataMgr.BattleType.GatheringMatch: break;
		}

		// A lost puzzle battle swaps in the selector that does not change scene, overriding
		// whatever the battle type chose.
		if (BattleManagerBase.GetIns().IsPuzzleMgr && !this.IsWin) {
			this._nextSceneSelector = new NullNextSceneSelector(this);
		}
	}

	/// <summary>リザルト表示の初期化を終了した</summary>
	private void ResultSetupEnd() {
		// The selector is set up first with the win flag and this object, before any widget is
		// moved.
		_nextSceneSelector.Setup(IsWin, this.gameObject);

		// Widgets are pushed off screen relative to their recorded resting positions: character
		// 1200 right, title 500 up, class info 2000 left and buttons 200 down.
		this.ClassCharObj.transform.localPosition   = (this.DefaultPosDict["ClassCharObj"]) + (Vector3.right * 1200f);
		this.ResultTitle.transform.localPosition    = (this.DefaultPosDict["ResultTitle"]) + (Vector3.up * 500f);
		this.ClassInfo.transform.localPosition      = (this.DefaultPosDict["ClassInfo"]) + (Vector3.left * 2000f);
		this.ButtonGrid.transform.localPosition     = (this.DefaultPosDict["ButtonGrid"]) + (Vector3.down * 200f);

		// Mission log entries stay hidden until the animation shows them.
		for (int i = 0; i < this._missionLogList.Count; i++) {
			this._missionLogList[i].gameObject.SetActive(false);
		}
		this.ClassCharObj.gameObject.SetActive(true);
		this.ResultTitle.gameObject.SetActive(true);
		this.ClassInfo.gameObject.SetActive(true);
		this.ButtonGrid.gameObject.SetActive(true);

		// アニメーション初期化
		this.ArcaneIn.transform.localScale = Vector3.one * 0.01f;
		// Arcane effects start at 1% scale and fully transparent, ready to be grown in.
		this.ArcaneOut.transform.localScale = Vector3.one * 0.01f;
		this.ArcaneIn.alpha = 0.0f;
		this.ArcaneOut.alpha = 0.0f;
		this.ClassExpAddLabel.alpha = 0.0f;
		this.ResultInfo.labels[0].alpha = 0.0f;
		this.ResultInfo.sprites[0].alpha = 0.0f;
		// The button grid is told to reposition because its children may have been toggled.
		this.ButtonGrid.repositionNow = true;

		// クラス経験値のタイトル
		this.ClassExpNextTitle.text = Wizard.Data.SystemText.Get("Battle_0205");

		#region レート系

		// The format shown defaults to the current one, switches to the high-rank format when the
		// data manager asks for it, and PreRotation is shown as Rotation.
		var showDefaultFormat = Wizard.Data.CurrentFormat;
		if(GameMgr.GetIns().GetDataMgr().IsDipslayHighRankFormat())
		{
			showDefaultFormat = Wizard.PlayerStaticData.HighRankFormat();
		}
		if (showDefaultFormat == Wizard.Format.PreRotation)
		{
			showDefaultFormat = Wizard.Format.Rotation;
		}

		// WatchBattle対応
		if (GameMgr.GetIns().IsWatchBattle)
		{
			// A watched battle has nothing to report, so the reporter is destroyed and the
			// animation starts at once with no server data.
			this.SetDeckEditShowStatus(CardEditType.Hide, false, false);
			this.resultReporter.Destroy();
			StartCoroutine(this.resultAnimationHandler.m_resultAnimationAgent.RunUI(this, this._nextSceneSelector, this.IsWin));
		}
		else
		{
			// Otherwise the server report and the data refresh run first; GetServerData starts the
			// animation when they finish.
			StartCoroutine(GetServerData());
		}

		#endregion

		// The activity block is also pushed 2000 left of its resting position, and its title is
		// set only when activity data exists.
		if (this.RankMatchBattleResultObject != null)
		{
			this.RankMatchBattleResultObject.ResultSetupEnd(showDefaultFormat);
			this.NtActivityInfo.transform.localPosition = (this.DefaultPosDict["NtActivityInfo"]) + (Vector3.left * 2000f);
			if (this.activityData != null)
			{
				this.NtUpTitle.text = Wizard.Data.SystemText.Get("Nt_Activity_018");
			}
		}
		if (this.QuestBattleResultObject != null)
		{
			this.QuestBattleResultObject.ResultSetupEnd(showDefaultFormat);
		}
	}

	/// <summary>バトルパスのゲージ上昇</summary>		
	public void SetBattlePassGauge(Action completeAction)
	{
		// Any missing prerequisite invokes completeAction at once: no panel prefab, the preference
		// turned off, or no report data. The caller's sequence therefore always continues.
		if (_battlePassResultPanel == null || !PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.BATTLE_PASS_SHOW_RESULT) || !resultReporter.IsDataExist)
		{
			completeAction.Invoke();
			return;
		}
		// The gauge runs only when the finish response carries battle_pass_gauge_info.
		var response = resultReporter.GetFinishResponseData();
		if (response != null && response["data"].Keys.Contains("battle_pass_gauge_info"))
		{
			BattlePassGaugeInfo info = new BattlePassGaugeInfo(response["data"]["battle_pass_gauge_info"]);

			// If the points were at maximum both before and after the battle, nothing changes, so
			// no panel is made.
			if (info.IsMaxPoint && info.IsBeforeMaxPoint)
			{
				completeAction.Invoke();
				return;
			}

			// The panel is created under the anchor-less root, and its point-up animation invokes
			// completeAction when it finishes.
			BattlePassResultPanel panel = MonoBehaviour.Instantiate(_battlePassResultPanel, _acncorNoneRoot).GetComponent<BattlePassResultPanel>();
			panel.Initialize(info);
			panel.SetPointupAnimation(completeAction);
			return;
		}
		else
		{
			completeAction.Invoke();
			return;
		}
	}

	/// <summary>ミッションの一覧を表示する</summary>
	public void CreateMissionList() {
		// Builds a closable medium dialog holding one mission window per user mission, stacked in
		// a single-column table inside the dialog's scroll view.
		var sysText = Wizard.Data.SystemText;
		var dialog = UIManager.GetInstance().CreateDialogClose();
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(sysText.Get("Mission_0003")); // ミッション
		dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

		// Existing scroll content is cleared, and 24-pixel side margins are set on the panel
		// anchors.
		NGUITools.DestroyChildren(dialog.ScrollView.transform);
		dialog.ScrollView.panel.leftAnchor.absolute = MISSION_MARGIN;
		dialog.ScrollView.panel.rightAnchor.absolute = -24;

		GameObject root = new GameObject("table");
		dialog.ScrollView.contentPivot = UIWidget.Pivot.Top;
		dialog.AttachToScrollView(root.transform);
		UITable table = root.AddComponent<UITable>();
		table.columns = 1;
		table.keepWithinPanel = true;
		table.cellAlignment = UIWidget.Pivot.Center;
		table.pivot = UIWidget.Pivot.Center;

		// One ResourceHandler on this object is shared by every mission window for its loads.
		ResourceHandler handler = NGUITools.AddMissingComponent<ResourceHandler>(this.gameObject);
		var userMissionListCount = Wizard.Data.MissionInfo.data.user_mission_list.Count;
		for (int i = 0; i < Wizard.Data.MissionInfo.data.user_mission_list.Count; i++) {
			UserMission mission = Wizard.Data.MissionInfo.data.user_mission_list[i];
			var window = GameObject.Instantiate(this.m_MissionBase);
			window.transform.parent = table.transform;
			window.transform.localPosition = Vector3.zero;
			window.transform.localScale = Vector3.one;
			window.SetActive(true);
			window.GetComponent<UISprite>().width = MISSION_SPRITE_WIDTH;
			AchievementWindowBase windowBase = window.GetComponent<AchievementWindowBase>();
			// The fourth argument is true for every window except the last.
			windowBase.SetMission(mission, handler, false, i != userMissionListCount - 1, false);
			windowBase.SetGuideBtnPosX(300f);
		}
		// Storing the dialog makes Update begin routing keyboard input to it through
		// MenuDialogUpdate.
		this._missionDialog = dialog;

		// ゲームセンターにあるコードをコピーしても上からリストが埋まる保障がない。
		// なのでここの行数が大きくなった場合は再考する必要がありそう。
		StartCoroutine(ResetMissionScrollPos(dialog.ScrollView));

		// ローディングCLOSE
		// ※UserMission.SetMission で ローディングON
		UIManager.GetInstance().closeInSceneCenterLoading(true, false);
	}

	/// <summary>一覧の位置をリセットする</summary>
	private IEnumerator ResetMissionScrollPos(UIScrollView scroll) {
		// The scroll position is reset after 0.1 s, once the table has had time to lay out its
		// children.
		yield return new WaitForSeconds(0.1f);
		scroll.ResetPosition();
	}

	/// <summary>サーバからの情報で更新する</summary>
	private IEnumerator GetServerData() {
		// 結果報告
		LocalLog.SendClientInfoTraceLog(() => {
			// The report is sent inside the trace-log callback; the loop below polls IsEnd once
			// per frame until the response arrives.
			this.resultReporter.Report(this.IsWin);
		});

		// レスポンスが完了するのを待つ。
		while (!resultReporter.IsEnd) {
			yield return null;
		}

		// レスポンスを受け取れなかったら通知
		if (!this.resultReporter.IsDataExist) {
			// Without response data, an error popup that leads back to the title is shown and the
			// coroutine stops, so the result animation never starts.
			Cute.Toolbox.NetworkManager.NetworkUI.OpenGoToTitleErrorPopUp(Wizard.Data.SystemText.Get( "ErrorHeader_3502" ), Wizard.Data.SystemText.Get( "Error_3502" ), "");
			yield break;
		}

		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();

		if (this.RankMatchBattleResultObject != null)
		{
			// Rank data fills the rank block first; the statistics panel then receives the
			// pre-battle rank.
			RankMatchBattleResultObject.GetServerData(resultReporter);
			this._statisticPanel.UpdateRank(this.RankMatchBattleResultObject.BeforeRankLv, true);
			this._winRateTitleLabel.text = Wizard.Data.SystemText.Get("Nt_Battle_043");
			// A negative win rate shows a placeholder text. Otherwise the rate is shown as a
			// percentage with two decimals; for example, 0.5234 gives "52.34%".
			if (PlayerStaticData.UserRankCardDeckWinRate < 0f)
			{
				_winRateLabel.text = Wizard.Data.SystemText.Get("Nt_Battle_033");
			}
			else
			{
				_winRateLabel.text = string.Format("{0}%",(PlayerStaticData.UserRankCardDeckWinRate * 100).ToString("f2"));
			}
			if (activityData != null && ntItemData != null)
			{
				NtActivityIcon.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<UnityEngine.Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(ntItemData.thumbnail_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem, true), true);
			}
		}

		if (this.QuestBattleResultObject != null)
		{
			this.QuestBattleResultObject.GetServerData(resultReporter);
		}

		// Colosseum battles use the background without a rank display.
		if(dataMgr.IsColosseumBattleType())
		{
			this.SetBackGroundNeedBattlePoint(false);
		}

		// Free battles overwrite the win-rate title and value with the free-match deck rate.
		if(GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.FreeBattle)
		{
			this._winRateTitleLabel.text = Wizard.Data.SystemText.Get("Nt_Battle_044");
			if (PlayerStaticData.UserFreeCardDeckWinRate < 0f)
			{
				_winRateLabel.text = Wizard.Data.SystemText.Get("Nt_Battle_033");
			}
			else
			{
				_winRateLabel.text = string.Format("{0}%",(PlayerStaticData.UserFreeCardDeckWinRate * 100).ToString("f2"));
			}
		}

		// DBのレコードは消しておく
		GameMgr.GetIns().GetDataMgr().CacheSingleRecovryData();
        // The single recovery record is cached and the recovery file deleted, so the finished
        // battle is not offered for resumption.
        Wizard.Battle.Recovery.RecoveryRecordManagerBase.DeleteRecoveryFile();

		// クラス経験値を加算
		AddClassExp = resultReporter.ClassExp;
		// The rank object's win count drives the streak badge; battles without one pass 0, which
		// hides it.
		if (this.RankMatchBattleResultObject != null)
		{
			var winCount = this.RankMatchBattleResultObject.WinCount;
			UpdateWinCount(winCount);
			this.RankMatchBattleResultObject.WinsObj.gameObject.SetActive(false);
		}
		else
		{
			UpdateWinCount(0);
		}
		// The reporter is destroyed once AddClassExp and the win count have been read from it.
		this.resultReporter.Destroy();

		// Outside the tutorial, the class whose experience is shown is the drafted class when a
		// special deck was used and its ID is known, otherwise the player's class. _beforeClassExp
		// is read for that class.
		if (!this._isResultTutorial)
		{
			if(this._isUsingSpecialDeck)
			{
				this._selectedClassId = (this._usingSpecialDeckClassId != 0) ? this._usingSpecialDeckClassId : dataMgr.GetPlayerClassId();
			}
			else
			{
				this._selectedClassId = dataMgr.GetPlayerClassId();
			}
			this._beforeClassExp = dataMgr.GetClassPrm(this._selectedClassId).GetClassCharaExp();
		}

		// The experience table is rebuilt from the load data on every call, and its length becomes
		// the level cap.
		_classExpList.Clear();
		for (int i = 0; i < Wizard.Data.Load.data._classCharaExpList.Count; i++) {
			this._classExpList.Add(Wizard.Data.Load.data._classCharaExpList[i].necessary_exp);
		}
		this._classLvMax = this._classExpList.Count;
		// Showing gain 0 without level-up checks draws the pre-battle state; recording that level
		// in _classLvPrev means only levels reached during the tween trigger level-up effects.
		this.SetClassExp(0, false);
		this._classLvPrev = this._classLv;

		// Puzzle battles load their quest resources before the animation starts, and add them to
		// the battle asset list.
		if (BattleManagerBase.GetIns().IsPuzzleMgr) {

			List<string> puzzleResourceList = new List<string>();
			PuzzleQuestSelectDialog.CollectResourcePath(puzzleResourceList, Wizard.Data.QuestFinish.data.PuzzleQuest);

			// バトル画像の読み込み
			yield return Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(puzzleResourceList, () => {
				Cute.Toolbox.ResourcesManager.BattleListAssetPathList.AddRange(puzzleResourceList);
			}, true);
		}
		SetDeckEditShowStatus(CardEditType.Hide, false, false);
		// The animation agent takes over from here and calls back into this controller, for
		// example SettingAddClassExpTextAnimation and PrepareAchievementLog.
		StartCoroutine(this.resultAnimationHandler.m_resultAnimationAgent.RunUI(this, this._nextSceneSelector, this.IsWin));
	}

	/// <summary>リザルトに並ぶアチーブメントメッセージを準備する</summary>
	public void PrepareAchievementLog() {
		// Watched battles have no finish response, so no log is built.
		if (GameMgr.GetIns().IsWatchBattle)
		{
			return;
		}
		
		// Messages are queued in a fixed order: maintenance notice, gathering match message,
		// achieved missions, then achievements.
		List<NotificatonAnimation.Param> paramList = new List<NotificatonAnimation.Param>();

		// メンテ情報
		JsonData response = resultReporter.GetFinishResponseData();
		if (response != null && response["data"].Keys.Contains(MAINTENANCE_TIME_KEY)) {
			// The maintenance time comes from the server as a CST string; it is converted to UTC
			// and then shown as local time inside a system text.
			var t = Cute.TimeUtil.CstToUtc(response["data"][MAINTENANCE_TIME_KEY].ToString());
			paramList.Add(new NotificatonAnimation.Param(NotificatonAnimation.Param.Type.MaintenanceOnResult,
				Data.SystemText.Get("System_0044", new string[]{ ConvertTime.ToLocal(t, ConvertTime.FORMAT.TIME_DATE_LONG) })));
		}

		//ギャザリング情報
		if (response != null && response["data"].Keys.Contains("gathering_notification"))
		{
			// The gathering notice is queued only when its message is present and not empty.
			string matchMessage = response["data"]["gathering_notification"].GetValueOrDefault("matching_established_message", string.Empty);
			if (!string.IsNullOrEmpty(matchMessage))
			{
				paramList.Add(new NotificatonAnimation.Param(NotificatonAnimation.Param.Type.GatheringMatching, matchMessage));
			}
		}


		// ミッション
		for (int i = 0; i < resultReporter.UserMission.Count; i++) {
			paramList.Add(new NotificatonAnimation.Param(NotificatonAnimation.Param.Type.Result, resultReporter.UserMission[i].achieved_message));
		}

		// アチーブメント
		for (int i = 0; i < resultReporter.UserAchievement.Count; i++) {
			paramList.Add(new NotificatonAnimation.Param(NotificatonAnimation.Param.Type.Result, resultReporter.UserAchievement[i].achieved_message));
		}

		// ShowAchieveLog replaces any earlier notification object before playing this list.
		StartCoroutine(ShowAchieveLog(paramList));
    }

	/// <summary>報酬獲得処理完了待ち</summary>
	public void RewardCheck() {
		// Clears the wait flag that signals reward processing has finished.
		this.IsRewardWait = false;
	}

	/// <summary>リザルト終了通知イベントを呼び出す</summary>
	public void FinishResult() {
		// Raises OnResultFinish; the extension call is used instead of invoking the event
		// directly.
		Cute.EventExtension.Call(this.OnResultFinish);
	}

	/// <summary>
	/// Tweens the gain from 0 to AddClassExp over 0.5 s after a 0.5 s delay; iTween calls
	/// StartClassExp, UpdateClassExp and CompleteClassExp by name, so renaming them silently breaks
	/// the gauge. At the same time, the gain label fades in and rises 10 units into place.
	/// </summary>
	public void SettingAddClassExpTextAnimation()
	{
		// ゲージのアニメーション
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0,
			"to", this.AddClassExp,
			"time", GAUGEUP_DURATION,
			"delay", GAUGEUP_DELAY,
			"onstart", "StartClassExp",
			"onupdate", "UpdateClassExp",
			"oncomplete", "CompleteClassExp",
			"easetype", iTween.EaseType.easeOutQuad
		));

		// 各アニメーション
		var isPlus = 0 <= AddClassExp;
		// Non-negative gains get an explicit plus sign; negative numbers already carry their own
		// minus.
		this.ClassExpAddLabel.text = (isPlus ? PLUS_STRING : string.Empty) + AddClassExp;
		this.ClassExpAddLabel.color = isPlus ? PLUS_START_COLOR : MINUS_START_COLOR;
		TweenAlpha.Begin(this.ClassExpAddLabel.gameObject, GAUGEUP_LABEL_DURATION, 1f);
		// MoveFrom starts the label 10 units lower and eases it back up to its current position.
		iTween.MoveFrom(
			this.ClassExpAddLabel.gameObject,
			iTween.Hash(
				"y", this.ClassExpAddLabel.transform.localPosition.y - GAUGEUP_LABEL_MOVE_DISTANCE,
				"time", GAUGEUP_LABEL_DURATION,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutExpo
			)
		);
	}

	/// <summary>
	/// Tween start callback: it shows and plays the gauge particles.
	/// </summary>
	private void StartClassExp()
	{
		this.ClassGaugeEfc.gameObject.SetActive(true);
		this.ClassGaugeEfc.Play();
	}
	/// <summary>
	/// Tween update callback: iTween passes the current integer value, which SetClassExp treats as
	/// the gain shown so far.
	/// </summary>
	private void UpdateClassExp(int num)
	{
		this.SetClassExp(num, true);
	}

	/// <summary>クラス経験値加算表示及び取得情報を反映する</summary>
	/// <param name="num">経験値数値</param>
	/// <param name="isLvUpCheck">レベルアップのチェックをするか</param>
	public void SetClassExp(int num, bool isLvUpCheck) 
	{
		// Total experience shown is the pre-battle total plus the gain so far; level and progress
		// are derived from the table. Example with table [100,200,300] and total 250: level 2, 150
		// into the level, 50 to the next, bar 0.75.
		this._classExp     = this._beforeClassExp + num;
		this._classLv      = GetClassLv(this._classExp);
		this._nowClassExp  = GetClassExpNow(this._classExp);
		// At the level cap the remainder can be negative, so it is clamped; for example, total
		// 1000 on the table above gives level 3, 400 into the level, and 0 to the next.
		this._nextClassExp = Mathf.Max(0, this._classExpList[this._classLv - 1] - this._nowClassExp);
		this.ClassLvLabel.text     = this._classLv.ToString();
		this.ClassExpNextLabel.text = this._nextClassExp.ToString();
		// The label counts down the gain still to be added. With AddClassExp 30 and num 10 it
		// reads "+20". A negative gain of -20 at num -5 reads "-15".
		if (0 <= this.AddClassExp)
		{
			this.ClassExpAddLabel.text = (0 <= this.AddClassExp - num ? "+" : "") + (this.AddClassExp - num).ToString();
		}
		else
		{
			this.ClassExpAddLabel.text = (this.AddClassExp - num).ToString();
		}
		// The bar shows progress within the level capped at 1; a negative table entry makes it
		// full.
		this.ClassGaugeBar.Value = 0 <= this._classExpList[this._classLv-1] ? Mathf.Min((float)this._nowClassExp / (float)this._classExpList[this._classLv-1], 1) : 1f;
		
		// Level-up effects fire only during the tween and only for a level above _classLvPrev.
		// Updating _classLvPrev then makes each new level fire once, even if the tween skips
		// several levels.
		if (isLvUpCheck && this._classLv > this._classLvPrev) {
			UnisdkMgr.GetInstance().OnLevelUp(); 
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_LEVELUP);
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_LVUP_1, this.ClassLvImg.transform.position);
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_GAUGE_1, this.ClassGaugeBar.GetTransformGaugeStartEdge().position);
			this._classLvPrev = this._classLv;
		}
	}

	/// <summary>
	/// Tween complete callback: it stops the particles, fades the gain label out after a 0.5 s
	/// delay, and stores the final level and experience.
	/// </summary>
	private void CompleteClassExp() {
		this.ClassGaugeEfc.Stop();
		TweenAlpha.Begin(this.ClassExpAddLabel.gameObject, GAUGEUP_LABEL_DISAPPEAR_DURATION, 0f).delay = GAUGEUP_LABEL_DISAPPEAR_DELAY;
		// Called after the tween so that the server's values replace the client-side estimate.
		this.SetClassLvAndExp();
	}

	/// <summary>
	/// Writes the server-reported level and experience into the selected class's parameters.
	/// </summary>
	public void SetClassLvAndExp()
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		// Free, rank, story, practice, room and quest battles read the level and experience from
		// their finish data. Any other type keeps the values last computed by SetClassExp.
		switch(GameMgr.GetIns().GetDataMgr().m_BattleType)
		{
		case DataMgr.BattleType.FreeBattle:
			_classLv  = Wizard.Data.FreeMatchFinish.data.class_chara_level;
			_classExp = Wizard.Data.FreeMatchFinish.data.class_chara_experience;
			break;
		case DataMgr.BattleType.RankBattle:
			_classLv  = Wizard.Data.RankMatchFinish.data.class_chara_level;
			_classExp = Wizard.Data.RankMatchFinish.data.class_chara_experience;
			break;
		case DataMgr.BattleType.Story:
			_classLv = Wizard.Data.StoryFinish.data.class_chara_level;
			_classExp = Wizard.Data.StoryFinish.data.class_chara_experience;
			break;
		case DataMgr.BattleType.Practice:
			_classLv = Wizard.Data.PracticeFinish.data.class_chara_level;
			_classExp = Wizard.Data.PracticeFinish.data.class_chara_experience;
			break;
		// Room battles read the free-match finish data.
		case DataMgr.BattleType.RoomBattle:
			_classLv = Wizard.Data.FreeMatchFinish.data.class_chara_level;
			_classExp = Wizard.Data.FreeMatchFinish.data.class_chara_experience;
			break;
		case DataMgr.BattleType.Quest:
			_classLv = Wizard.Data.QuestFinish.data.class_chara_level;
			_classExp = Wizard.Data.QuestFinish.data.class_chara_experience;
			break;
		// TwoPick keeps the tweened values computed locally.
		case DataMgr.BattleType.TwoPick:
			break;
		}
		// The class chosen in GetServerData is updated here, so for TwoPick that is the drafted
		// class when its ID is known.
		ClassCharaPrm characterParam = dataMgr.GetClassPrm(this._selectedClassId);
		characterParam.SetClassCharaLv(_classLv);
		characterParam.SetClassCharaExp(_classExp);
	}

	/// <summary>クラスレベルを判定する</summary>
	/// <param name="num">経験値</param>
	private int GetClassLv(int num) 
	{
		// Walks the cumulative thresholds, adding one level for each threshold the total reaches.
		// With [100,200,300], a total of 99 stays at level 1 and exactly 100 reaches level 2.
		int lv = 1;
		int exp = 0;
		for (int i = 0; i < this._classExpList.Count; i++) {
			exp += this._classExpList[i];
			if (num < exp) {
				break;
			}
			lv++;
		}
		// The result is clamped to the table length, so a total past the last threshold still maps
		// to the cap.
		return Mathf.Min(lv, this._classLvMax);
	}

	/// <summary>現在で獲得している経験値を算出する</summary>
	/// <param name="num">経験値</param>
	private int GetClassExpNow(int num)
	{
		// Subtracts each level's requirement while the remainder covers it; the remainder is the
		// experience inside the current level. At the cap the full surplus remains, which
		// SetClassExp clamps.
		int exp = num;
		for (int i = 0; i < this._classExpList.Count; i++) {
			if (exp < this._classExpList[i]) {
				break;
			}
			exp -= this._classExpList[i];
		}
		return exp;
	}

	/// <summary>アチーブメントログを表示する</summary>
	private IEnumerator ShowAchieveLog(List<NotificatonAnimation.Param> paramList) {
		// Any earlier notification object is destroyed first, so only one log sequence plays at a
		// time.
		if(this._notificationAnimation != null) {
			Destroy(this._notificationAnimation.gameObject);
			this._notificationAnimation = null;
		}

		// The prefab is instantiated under the notification parent, and the coroutine waits until
		// Exec has played every entry.
		this._notificationAnimation = NGUITools.AddChild(this._notificationAnimationParent, this._notificationAnimationPrefab.gameObject).GetComponent<NotificatonAnimation>();
		yield return StartCoroutine(this._notificationAnimation.Exec(paramList));
    }

	/// <summary>リザルトで特殊表示するメッセージを保持する</summary>
	/// <param name="text">表示するメッセージ（ローカライズ）</param>
	public void SetSpecialResultTypeText(string text)
	{
		// Stores the message and sets the flag that the animation reads before calling
		// ShowSpecialResultInfo.
		this._resultTypeMsg = text;
		this.ResultMsgWindowFlag = true;
	}

	/// <summary>リザルトで膠着だと保持する</summary>
	public void SetBattleFinishConsistency()
	{
		// Marks the result as a stalemate and also asks for the report button with the message
		// window.
		this.IsDraw = true;
		this.ResultMsgReportBtnFlag = true;
	}

	/// <summary>特殊メッセージ表示する演出</summary>
	public IEnumerator ShowSpecialResultInfo()
	{
		// The label starts transparent 200 units to the right, and the frame starts as a thin
		// horizontal strip.
		this.ResultInfo.labels[0].text = this._resultTypeMsg;
		this.ResultInfo.labels[0].alpha = 0.0f;
		this.ResultInfo.sprites[0].alpha = 0.0f;
		this.ResultInfo.labels[0].transform.localPosition = Vector3.right * 200f;
		this.ResultInfo.sprites[0].transform.localScale = new Vector3(0.01f, 0.1f, 1f);
		// The frame fades in and widens to full width in 0.2 s, then grows to full height over 0.5
		// s with an overshoot.
		TweenAlpha.Begin(this.ResultInfo.sprites[0].gameObject, 0.2f, 1f);
		iTween.ScaleTo(this.ResultInfo.sprites[0].gameObject, iTween.Hash("scale", new Vector3(1.0f, 0.1f, 1f), "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
		iTween.ScaleTo(this.ResultInfo.sprites[0].gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "delay", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutBack));
		// After 0.5 s the text fades in and slides to the centre, then is held for 2 s.
		yield return new WaitForSeconds(0.5f);
		TweenAlpha.Begin(this.ResultInfo.labels[0].gameObject, 0.2f, 1f);
		iTween.MoveTo(this.ResultInfo.labels[0].gameObject, iTween.Hash("position", Vector3.zero, "time", GAUGEUP_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		yield return new WaitForSeconds(2.0f);

		// Exit tweens start without being waited for, so the coroutine ends about 2.5 s after it
		// began while the frame and text are still leaving.
		TweenAlpha.Begin(this.ResultInfo.sprites[0].gameObject, 0.1f, 0.0f).delay = 0.2f;
		TweenAlpha.Begin(this.ResultInfo.labels[0].gameObject, 0.1f, 0.0f).delay = 0.2f;
		iTween.ScaleTo(this.ResultInfo.sprites[0].gameObject, iTween.Hash("scale", new Vector3(1.0f, 0.1f, 1.0f), "time", GAUGEUP_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
		iTween.MoveTo(this.ResultInfo.labels[0].gameObject, iTween.Hash("position", Vector3.left * 200.0f, "time", GAUGEUP_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
	}

	/// <summary>リカバリー対応</summary>
	public void Recovery()
	{
		// ゲージのリカバリー
		this.ClassInfo.SetActive(false);
		// Toggling ClassInfo off and on reruns its children's disable and enable handlers, so the
		// gauge redraws after a recovery.
		this.ClassInfo.SetActive(true);
	}

	/// <summary>
	/// Plays the match title: it shrinks from 10× to 0.8× in 0.2 s, fires the match effect, drifts
	/// toward 1.1× for 2.5 s, then fades and grows back to 10× in 0.3 s. The total is about 3 s.
	/// </summary>
	public IEnumerator RunMatch()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RANK_UP_MACH_BEGIN);
		TweenAlpha.Begin(this.TitleMatch.gameObject, 0.2f, 1f);
		// GAUGEUP_LABEL_MOVE_DISTANCE (10) is used here as a scale factor, not as a distance.
		this.TitleMatch.transform.localScale = Vector3.one * GAUGEUP_LABEL_MOVE_DISTANCE;
		iTween.ScaleTo(this.TitleMatch.gameObject, iTween.Hash("scale", Vector3.one * 0.8f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad));
		yield return new WaitForSeconds(0.2f);
		GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_MATCH_1, Vector3.back);
		this.TitleMatch.transform.localScale = Vector3.one;
		// This 3 s tween is cut short after 2.5 s by the exit scale below.
		iTween.ScaleTo(this.TitleMatch.gameObject, iTween.Hash("scale", Vector3.one * 1.1f, "time", 3f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(2.5f);
		TweenAlpha.Begin(this.TitleMatch.gameObject, GAUGEUP_LABEL_DURATION, 0.0f);
		iTween.ScaleTo(this.TitleMatch.gameObject, iTween.Hash("scale", Vector3.one * GAUGEUP_LABEL_MOVE_DISTANCE, "time", GAUGEUP_LABEL_DURATION, "easetype", iTween.EaseType.easeInExpo));
		yield return new WaitForSeconds(GAUGEUP_LABEL_DURATION);
	}
	#endregion

	// 入力をチェックする
	void Update() 
	{
		// Keyboard input is polled every frame only while a mission dialog is stored.
		if (this._missionDialog != null) {
			MenuDialogUpdate(this._missionDialog);
		}
	}

	/// <summary>ローカルダイアログ用の入力チェック</summary>
	private void MenuDialogUpdate(DialogBase dialog) {
		// Cancel closes the dialog at any time; Enter closes it only after an arrow key has chosen
		// a button. Both paths close without a selection.
		InputMgr input = GameMgr.GetIns().GetInputMgr();
		if (input.IsKeyboardCancel()) {
			this._missionDialog.CloseWithoutSelect();
			this._menuDialogSelect = MenuDialogSelect.None;
		}

		bool isChanged = false;
		if (input.IsKeyboardLeftArrow() || input.IsKeyboardRightArrow()) {
			// Left and right toggle between the first button and close; from None, the first press
			// selects the first button.
			this._menuDialogSelect = (this._menuDialogSelect == MenuDialogSelect.Button1) ? MenuDialogSelect.ButtonClose : MenuDialogSelect.Button1;
			isChanged = true;
		}

		// Both highlights are refreshed together so that exactly one button appears selected.
		if (isChanged) {
			dialog.KeyboardSelectButton(DialogBase.KeyboardDialogSelect.Button1, this._menuDialogSelect == MenuDialogSelect.Button1);
			dialog.KeyboardSelectButton(DialogBase.KeyboardDialogSelect.CloseButton, this._menuDialogSelect == MenuDialogSelect.ButtonClose);
		}

		if (input.IsKeyboardEnter() && (this._menuDialogSelect != MenuDialogSelect.None)) {
			this._missionDialog.CloseWithoutSelect();
			this._menuDialogSelect = MenuDialogSelect.None;
		}
	}
	/// <summary>メニューダイアログ用の入力判定</summary>
	private enum MenuDialogSelect 
	{
		/// <summary>
		/// Values mirror the two dialog buttons; None keeps Enter inactive.
		/// </summary>
		None = -1, 				//!< 選択未確定
		Button1 = 0,			//!< ボタン選択(トップ画面へ戻る)
		ButtonClose = 1,		//!< ボタン選択(閉じる)
	}

	/// <summary>ランク戦のときでも表示する必要のない場合の背景</summary>
	public void SetBackGroundNeedBattlePoint(bool needBattlePoint)
	{
		// Exactly one of the two backgrounds is active at a time.
		this._backGroundWithRank.gameObject.SetActive(needBattlePoint);
		this._backGroundNotNeedRank.gameObject.SetActive(!needBattlePoint);
	}

	// 国服活动回顾
	public void AddNtActivityExp()
	{
		// ゲージのアニメーション
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0,
			"to", this.addNum,
			"time", GAUGEUP_DURATION,
			"delay", GAUGEUP_DELAY,
			"onstart", "StartNtActivityExp",
			"onupdate", "UpdateNtActivityExp",
			"oncomplete", "CompleteNtActivityExp",
			"easetype", iTween.EaseType.easeOutQuad
		));

		// The label first shows the full gain; SetNtActivityExp then counts it down as the tween
		// runs, which uses the same by-name callbacks and timing as the class gauge.
		this.NtAddLabel.text = "(+"+this.addNum.ToString() + ")";
	}

	/// <summary>
	/// Tween start callback for the activity gauge: it shows and plays its particles.
	/// </summary>
	private void StartNtActivityExp()
	{
		this.NtActivityGaugeEfc.gameObject.SetActive(true);
		this.NtActivityGaugeEfc.Play();
	}

	/// <summary>
	/// Tween update callback; the integer value is the part of addNum applied so far.
	/// </summary>
	private void UpdateNtActivityExp(int num)
	{
		this.SetNtActivityExp(num);
	}

	/// <summary>
	/// Tween complete callback: it only stops the particles, since the final values are already
	/// shown.
	/// </summary>
	private void CompleteNtActivityExp() {
		this.NtActivityGaugeEfc.Stop();
	}

	/// <summary>
	/// Draws the activity gauge for a gain so far of num. Example: before 3, gain 2, max 10 at num
	/// 1 gives label "(+1)", own count 4 and bar 0.4.
	/// </summary>
	public void SetNtActivityExp(int num, bool checkLvUp = false)
	{
		// Only rank battles have activity data, so other types return before activityData is read.
		if (GameMgr.GetIns().GetDataMgr().m_BattleType != DataMgr.BattleType.RankBattle)
		{
			return;
		}

		// Once the whole gain is applied, the label switches to "(--)".
		this.NtAddLabel.text = (addNum - num) > 0 ? ("(+" + (addNum - num).ToString() + ")") : "(--)";
		int ownNumber = this.beforeNum + num;
		this.NtOwnLabel.text = Wizard.Data.SystemText.Get("Nt_Activity_019", new string[]{ownNumber.ToString()});
		// The bar is capped at full even when the count passes the daily maximum.
		this.NtActivityGaugeBar.fillAmount = Mathf.Min((float)ownNumber / (float)activityData.max_sakura_number, 1f);
		// Particles follow the bar's fill edge: bar position plus its width times the fill amount.
		NtActivityGaugeEfc.transform.localPosition = NtActivityGaugeBar.transform.localPosition + Vector3.right * (float)NtActivityGaugeBar.width * NtActivityGaugeBar.fillAmount;

	}

	/// <summary>
	/// By-name alpha callback used by the page transitions to fade the activity block.
	/// </summary>
	private void UpdateNtActivityInfo(float num)
	{
		this.ntActivityWidget.alpha = num;
	}

	/// <summary>
	/// Asks for an app rating only in network battles, at specific milestones; the rating is
	/// requested at most once per call.
	/// </summary>
	public void AskForAppRate(DataMgr.BattleType type)
	{
		if (GameMgr.GetIns().IsNetworkBattle)
		{
			bool shouldAskRate = false;
			if (type == DataMgr.BattleType.RankBattle && this.RankMatchBattleResultObject != null)
			{
				// Without a promotion series before or now, a rank increase over the pre-battle
				// rank asks only when the rank level is now 9 or 17.
				if (!this.RankMatchBattleResultObject.IsPromoPrev && !this.RankMatchBattleResultObject.IsPromoNow && PlayerStaticData.UserRankCurrentFormat() > this.RankMatchBattleResultObject.BeforeRankLv)
				{
					if (this.RankMatchBattleResultObject._rankLv == 9 || this.RankMatchBattleResultObject._rankLv == 17)
					{
						shouldAskRate = true;
					}
				}
				if (this.RankMatchBattleResultObject.IsPromoPrev)
				{
					// When a promotion series was in progress, the rank entry for the pre-battle
					// rank is looked up (list index BeforeRankLv - 1), and the request is made
					// once the promotion wins reach its required count.
					RankInfo rankInfo = Wizard.Data.Load.data.RankInfoList[this.RankMatchBattleResultObject.BeforeRankLv - 1];
					if (PlayerStaticData.UserPromotionWinCount >= rankInfo.necessary_win)
					{
						shouldAskRate = true;
					}
				}
			}
			else if (type == DataMgr.BattleType.TwoPick && this.RankMatchBattleResultObject != null && this.RankMatchBattleResultObject.WinCount == 5)
			{
				// TwoPick asks when the rank object's win count is exactly 5.
				shouldAskRate = true;
			}
			if (shouldAskRate)
			{
				GameMgr.GetIns().GetAppRater().CallRater();
			}
		}
	}

	/// <summary>
	/// Hides the streak badge and its label regardless of battle type.
	/// </summary>
	public void HideWinCountComponent ()
	{
		MonoUtils.SetActive (this._winStreak, false);
		MonoUtils.SetActive (this._winStreakLabel, false);
	}

	/// <summary>
	/// Shows the streak only for two or more wins; TwoPick always hides it.
	/// </summary>
	void UpdateWinCount(int cnt)
	{
		if (GameMgr.GetIns ().GetDataMgr ().m_BattleType == DataMgr.BattleType.TwoPick)
		{
			MonoUtils.SetActive (this._winStreak, false);
			MonoUtils.SetActive (this._winStreakLabel, false);
			return;
		}

		if(cnt > 1)
		{
			this._winStreakLabel.text = cnt.ToString();
			MonoUtils.SetActive (this._winStreakLabel, true);
			MonoUtils.SetActive (this._winStreak, true);
		}
		else
		{
			MonoUtils.SetActive (this._winStreak, false);
			MonoUtils.SetActive (this._winStreakLabel, false);
		}
	}

	/// <summary>
	/// Registers the battle for replay sharing; the share dialog opens from the network callback.
	/// </summary>
	void OnShareClick()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		ReplayShareTask task = new ReplayShareTask();
		task.SetParameter(ToolboxGame.RealTimeNetworkAgent.GetBattleId());
		UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, OnShareBattleSuccess));
	}

	void OnShareBattleSuccess(Cute.NetworkTask.ResultCode code)
	{
		NgShareParams shareParams = new NgShareParams();
		shareParams.mQrType = Zenvalor.QRCodeMgr.QRType.Replay;
		// A watched battle shares with the watched player's viewer ID; otherwise the player's own
		// viewer ID is used, along with the battle ID.
		shareParams.qrCodeUrlParams = new object[] { GameMgr.GetIns().IsWatchBattle ? GameMgr.GetIns().GetNetworkUserInfoData().GetSelfViewerId() : PlayerStaticData.UserViewerID, ToolboxGame.RealTimeNetworkAgent.GetBattleId() };
		shareParams.mWaterPrint = ShareConst.ShareWaterPrint.None;

		// The share text depends on whether the statistics page is currently shown.
		if (_isShowStatistics) {
			shareParams.ShareConfigId = NgShareConfigTextId.BattleResultStatics;
		}
		else {
			shareParams.ShareConfigId = NgShareConfigTextId.BattleResult;
		}

		NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
    }

    /// <summary>
    /// Fetches replay info first, then opens the replay dialog from the callback.
    /// </summary>
    void OnReplayClick()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		ReplayInfoTask task = new ReplayInfoTask();
		task.SetParameter();
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (Cute.NetworkTask.ResultCode r) => {
			ReplayDialog.Create();
		}));
	}

	/// <summary>
	/// Drag start, drag and drag end cooperate through startDrag and dragDelta to detect a page
	/// swipe.
	/// </summary>
	void OnBgBtnDragStart(GameObject go)
	{
		this.startDrag = true;
	}

	/// <summary>
	/// Deltas are summed only after a drag start, so stray drag events do not count.
	/// </summary>
	void OnBGBtnDrag(GameObject go, Vector2 delta)
	{
		if (this.startDrag)
		{
			this.dragDelta += delta;
		}
	}

	void OnBgBtnDragEnd(GameObject go)
	{
		this.startDrag = false;
		// Only the horizontal size matters, not its sign: more than 100 units on the first page
		// moves right, on the last page moves left. With two pages, any long swipe toggles.
		if (Mathf.Abs(this.dragDelta.x) > threshold && !isChangingPage)
		{
			if (currentPage == 0) // 最初
			{
				this.OnRightArrowClick(null);
			}
			else if (currentPage >= totalPage - 1) // 最後
			{
				this.OnLeftArrowClick(null);
			}
		}
		this.dragDelta = Vector2.zero;
	}

	/// <summary>
	/// Opens deck editing for the deck just used. It refuses with a warning for default or prebuilt
	/// decks and with a message for recommended decks, otherwise it ends the battle scene and
	/// changes view.
	/// </summary>
	void OnCardEditClick()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);

		// Shared warning dialog shown when there is no editable deck.
		System.Action showNoneWarning = () => {
			var dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetText(Wizard.Data.SystemText.Get("Nt_Battle_034"));
			dialog.SetTitleLabel(string.Empty);
			dialog.SetTextAlignment(NGUIText.Alignment.Center);
		};

		if (GameMgr.GetIns().GetDataMgr().GetSelectDefDeck() || GameMgr.GetIns().GetDataMgr().IsPreBuildDeck)
		{
			showNoneWarning();
			return;
		}

		DeckData deckdata = null;
		DeckData neightborDeckdata = null;
		DeckData finalDeck = null;
		if (GameMgr.GetIns() != null && GameMgr.GetIns().GetDataMgr() != null)
		{
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			// Story and practice look up the selected deck in its saved format first and in the
			// current format second, and reset story parameters and AI difficulty. Other types
			// reverse that order.
			if (dataMgr.m_BattleType == DataMgr.BattleType.Story || dataMgr.m_BattleType == DataMgr.BattleType.Practice)
			{
				deckdata = GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData.GetDeckByAttribute(DeckAttributeType.CustomDeck, dataMgr.GetSelectDeckId(), dataMgr.GetSelectDeckFormat());
				neightborDeckdata = GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData.GetDeckByAttribute(DeckAttributeType.CustomDeck, dataMgr.GetSelectDeckId(), Data.CurrentFormat);
                AreaSelectUI.ResetStoryParameters();
                GameMgr.GetIns().GetDataMgr().m_EnemyAIDifficulty      = 0;
            }
            else
            {
				deckdata = GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData.GetDeckByAttribute(DeckAttributeType.CustomDeck, dataMgr.GetSelectDeckId(), Data.CurrentFormat);
				neightborDeckdata = GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData.GetDeckByAttribute(DeckAttributeType.CustomDeck, dataMgr.GetSelectDeckId(), dataMgr.GetSelectDeckFormat());
            }
        }

		// If the first deck exists and has cards, it is edited in the current format, unless it is
		// a recommended deck.
		if (deckdata != null && !deckdata.IsNoCard())
		{
			if (deckdata.IsRecommendDeck())
			{
				var dialog = UIManager.GetInstance().CreateDialogClose();
				dialog.SetText(Wizard.Data.SystemText.Get("Nt_CardList_015"));
				dialog.SetTitleLabel(string.Empty);
				dialog.SetTextAlignment(NGUIText.Alignment.Center);
				return;
			}
			DeckListUI.ntSetFormat(Data.CurrentFormat);
			Wizard.DeckCardEdit.DeckCardEditUI.SetDeckEditParameter(deckdata, null, true);
			finalDeck = deckdata;
		}
		else
		{
			// Otherwise the second deck is tried. If it has no cards, the editor is set to the
			// current format and an empty edit proceeds, but a missing second deck stops with the
			// warning.
			if (neightborDeckdata != null && neightborDeckdata.IsRecommendDeck())
			{
				var dialog = UIManager.GetInstance().CreateDialogClose();
				dialog.SetText(Wizard.Data.SystemText.Get("Nt_CardList_015"));
				dialog.SetTitleLabel(string.Empty);
				dialog.SetTextAlignment(NGUIText.Alignment.Center);
				return;
			}
			DeckListUI.ntSetFormat(Data.CurrentFormat);
			if (neightborDeckdata != null && !neightborDeckdata.IsNoCard())
			{
				Wizard.DeckCardEdit.DeckCardEditUI.SetDeckEditParameter(neightborDeckdata, null, true);
			}
			else
			{
				Wizard.DeckCardEdit.DeckCardEditUI.EditDeckFormat = Data.CurrentFormat;
				if (neightborDeckdata == null)
				{
					showNoneWarning();
					return;
				}
			}
			// finalDeck keeps the first lookup here, even when the second deck is being edited.
			finalDeck = deckdata;
		}
		// The scene change waits for the battle-end callback. Free and rank battles with a custom
		// deck that is not a default or build deck get a retry hook on the deck edit scene.
		GameMgr.GetIns().GetBattleCtrl().BattleEndOCFast(delegate {
			DataMgr dataMgrr = GameMgr.GetIns().GetDataMgr();
			if ((dataMgrr.m_BattleType == DataMgr.BattleType.FreeBattle || dataMgrr.m_BattleType == DataMgr.BattleType.RankBattle) && finalDeck != null && !finalDeck.IsDefaultDeck() && !finalDeck.IsDeckAttributeMatch(DeckAttributeType.BuildDeck))
			{
				UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
				param.OnChange = deckSelectEnd.SetBattleRetryForDeckCardEdit;
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit, param);
				return;
			}
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit);
		});
	}

	/// <summary>
	/// The click sound plays even when the click is ignored because a page change is running or the
	/// arrow is hidden.
	/// </summary>
	void OnRightArrowClick(GameObject obj)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		if (this.isChangingPage)
		{
			return;
		}
		if (!this._rightArr.activeInHierarchy)
		{
			return;
		}
		// The transition, markers and arrows update only if pagePreNext actually moved; at the
		// last page the clamp leaves it unchanged.
		var oldpage = currentPage;
		this.pagePreNext(false);
		if (oldpage != currentPage)
		{
			StartCoroutine(this.StartShowPage(oldpage));
			this.pagerUpDate();
			this.updateArrow(true, 0.7f);
		}

		//国服活动数值动态展示：
		if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.RankBattle) {
			// Rank battles re-show the cheer activity panel when currency rose; the left arrow
			// hides it again.
			var manager = NtActivityManager.GetInstance();
			if (manager.RankBattleFinishCurrency_before < manager.RankBattleFinishCurrency_after) {
				this.ObjCheerActivity.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Mirror of OnRightArrowClick, moving one page back.
	/// </summary>
	void OnLeftArrowClick(GameObject obj)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		if (this.isChangingPage)
		{
			return;
		}
		if (!this._leftArr.activeInHierarchy)
		{
			return;
		}
		var oldpage = currentPage;
		this.pagePreNext(true);
		if (oldpage != currentPage)
		{
			StartCoroutine(this.StartShowPage(oldpage));
			this.pagerUpDate();
			this.updateArrow(true, 0.7f);
		}

		//国服活动动画效果：
		this.ObjCheerActivity.SetActive(false);
	}

	/// <summary>
	/// Sets the deck-edit button state; the greyed background is hidden for ShowCardEdit and shown
	/// for ShowAll. The replay button follows isShowReplay.
	/// </summary>
	public void SetDeckEditShowStatus(CardEditType type, bool isShowShareBtn = true, bool isShowReplay = false, bool isShowNavigator = false)
	{
		switch (type)
		{
		case CardEditType.Hide:
			MonoUtils.SetActive(this._cardEdit, false);
			break;
		case CardEditType.ShowCardEdit:
			MonoUtils.SetActive(this._cardEdit, true);
			this._cardEdit.transform.Find("GreyBG").gameObject.SetActive(false);
			break;
		case CardEditType.ShowAll:
			MonoUtils.SetActive(this._cardEdit, true);
			this._cardEdit.transform.Find("GreyBG").gameObject.SetActive(true);
			break;
		}

		MonoUtils.SetActive(this._replayBtn, isShowReplay);

		// The share button also follows isShowReplay, but only when sharing is open; otherwise it
		// is hidden.
		if (NgShareMgr.IsOpenShare())
		{
			MonoUtils.SetActive(this._shareBtn, isShowReplay);
		}
		else
		{
			MonoUtils.SetActive(this._shareBtn, false);
		}
	}

	/// <summary>
	/// Arrows are worth showing only when there is more than one page.
	/// </summary>
	public bool GetIsShowNavigator()
	{
		if (totalPage > 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// By-name alpha callback from iTween for the class info block.
	/// </summary>
	private void OnUpdateClassInfo(float val)
	{
		this._classWidget.alpha = val;
	}

	/// <summary>
	/// The rank widget is null without a rank result object, so the fade skips it.
	/// </summary>
	private void OnUpdateRankInfo(float val)
	{
		if (this._rankWidget != null)
		{
			this._rankWidget.alpha = val;
		}
	}

	/// <summary>
	/// While statistics fade in, the value drives the right arrow, otherwise the left; each sprite
	/// is fetched on first use and cached.
	/// </summary>
	void OnUpdateArrowAlpha(float val)
	{
		if (this._isFadeInStatistics)
		{
			if (this._rightArrowSpr == null)
			{
				this._rightArrowSpr = this._rightArr.GetComponent<UISprite>();
			}
			this._rightArrowSpr.alpha = val;
			return;
		}
		if (this._leftArrowSpr == null)
		{
			this._leftArrowSpr = this._leftArr.GetComponent<UISprite>();
		}
		this._leftArrowSpr.alpha = val;
	}

	void setArrowAlpha(GameObject obj, float val) {
		obj.GetComponent<UISprite>().alpha = val;
	}
	/// <summary>
	/// After 0.7 s shows the new-player loss panel and lets its own arrows turn the pages.
	/// </summary>
	IEnumerator BattleFinishEndCo()
	{
		yield return new WaitForSeconds(0.7f);
		this._battleFailedNewPanel.gameObject.SetActive(true);
		this._battleFailedNewPanel.ShowPanel(true);
		this._battleFailedNewPanel.SetArrowClick(OnLeftArrowClick, OnRightArrowClick);
	}

	/// <summary>
	/// Page change in two phases: the old page leaves, 0.7 s pass, the new page enters, and another
	/// 0.7 s pass. isChangingPage blocks input for the full 1.4 s.
	/// </summary>
	private IEnumerator StartShowPage(int oldpage)
	{
		this.isChangingPage = true;

		BattleResultPage page = this.pageCollection[oldpage];
		switch (page)
		{
		case BattleResultPage.STATIC:
			this._statisticPanel.FadeOut();
			break;
		case BattleResultPage.BATTLE_FAILED:
			this._battleFailedPanel.alpha = 0;
			this._battleFailedPanel.gameObject.SetActive(false);
			break;
		case BattleResultPage.RESULT:
			this.ClassCharObj.transform.localPosition = this.DefaultPosDict["ClassCharObj"];
			// Leaving the result page slides the character 1200 right and fades class, rank and
			// activity blocks to 0 over 0.5 s.
			iTween.MoveTo(this.ClassCharObj.gameObject, iTween.Hash("position", (this.DefaultPosDict["ClassCharObj"] + (Vector3.right * 1200f)), "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", "OnUpdateClassInfo", "easetype", iTween.EaseType.easeOutExpo));
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", "OnUpdateRankInfo", "easetype", iTween.EaseType.easeOutExpo));
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", "UpdateNtActivityInfo", "easetype", iTween.EaseType.easeOutExpo));
			if (this.QuestBattleResultObject != null)
			{
				this.QuestBattleResultObject._questPointInfo.SetActive(false);
			}
			break;
		}

		// The wait lets the exit tweens (0.5 s plus 0.1 s delay) finish before the next page
		// appears.
		yield return new WaitForSeconds(0.7f);

		var current = this.pageCollection[this.currentPage];
		switch (current)
		{
		case BattleResultPage.STATIC:
			this._statisticPanel.FadeIn();
			break;
		case BattleResultPage.BATTLE_FAILED:
			this._battleFailedPanel.gameObject.SetActive(true);
			this._battleFailedPanel.alpha = 0;
			// The failed panel is reset to transparent and then faded in through
			// OnUpdateBattleFaildPanel.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateBattleFaildPanel", "easetype", iTween.EaseType.easeOutExpo));
			break;
		case BattleResultPage.RESULT:
			// Entering the result page reverses the exit: the character starts 1200 right and
			// slides back while the blocks fade to 1.
			this.ClassCharObj.transform.localPosition = this.DefaultPosDict["ClassCharObj"] + Vector3.right * 1200f;
			iTween.MoveTo(this.ClassCharObj.gameObject, iTween.Hash("position", this.DefaultPosDict["ClassCharObj"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateClassInfo", "easetype", iTween.EaseType.easeOutExpo));
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateRankInfo", "easetype", iTween.EaseType.easeOutExpo));
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "UpdateNtActivityInfo", "easetype", iTween.EaseType.easeOutExpo));
			if(this.QuestBattleResultObject != null)
			{
				this.QuestBattleResultObject._questPointInfo.SetActive(true);
			}
			break;
		}

		yield return new WaitForSeconds(0.7f);
		this.isChangingPage = false;
	}

	/// <summary>
	/// Swaps the result page out for statistics, with the same timings as StartShowPage; the
	/// one-frame wait defers the swap to the next frame.
	/// </summary>
	IEnumerator Co_FadeInStatistics()
	{
		yield return null;

		// The flag routes OnUpdateArrowAlpha to the right arrow for the length of the swap.
		this._isFadeInStatistics = true;

		this.ClassCharObj.transform.localPosition = this.DefaultPosDict["ClassCharObj"];
		iTween.MoveTo(this.ClassCharObj.gameObject, iTween.Hash("position", (this.DefaultPosDict["ClassCharObj"] + (Vector3.right * 1200f)), "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", "OnUpdateClassInfo", "easetype", iTween.EaseType.easeOutExpo));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", "OnUpdateRankInfo", "easetype", iTween.EaseType.easeOutExpo));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", "UpdateNtActivityInfo", "easetype", iTween.EaseType.easeOutExpo));

		yield return new WaitForSeconds(0.7f);

		this._statisticPanel.FadeIn();
		yield return new WaitForSeconds(0.7f);

		this._isFadeInStatistics = false;
		this._isShowStatistics = true;
	}

	/// <summary>
	/// Reverse of Co_FadeInStatistics: statistics fade out, then after 0.7 s the result widgets
	/// return; the flags clear after another 0.7 s.
	/// </summary>
	IEnumerator Co_FadeOutStatistics()
	{
		this._isFadeOutStatistics = true;

		this._statisticPanel.FadeOut();

		yield return new WaitForSeconds(0.7f);

		this.ClassCharObj.transform.localPosition = this.DefaultPosDict["ClassCharObj"] + Vector3.right * 1200f;
		iTween.MoveTo(this.ClassCharObj.gameObject, iTween.Hash("position", this.DefaultPosDict["ClassCharObj"], "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateClassInfo", "easetype", iTween.EaseType.easeOutExpo));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateRankInfo", "easetype", iTween.EaseType.easeOutExpo));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "UpdateNtActivityInfo", "easetype", iTween.EaseType.easeOutExpo));
		yield return new WaitForSeconds(0.7f);

		this._isFadeOutStatistics = false;
		this._isShowStatistics = false;
	}

	/// <summary>
	/// Builds statistics from both sides' views, passing the player and then the enemy as the
	/// subject with the other as opponent.
	/// </summary>
	public void CollectBattleData()
	{
		var p1 = BattleManagerBase.GetIns().BattlePlayer;
		var p2 = BattleManagerBase.GetIns().BattleEnemy;

		this.PlayerStatisticsData = new PlayCardData();
		this.PlayerStatisticsData.ParseCardPack(p1, p2);

		this.EnemyStatisticsData = new PlayCardData();
		this.EnemyStatisticsData.ParseCardPack(p2, p1);
	}

	/// <summary>
	/// Decides which pages exist, starts on the last one (the result page), and creates the
	/// markers. Both arrows stay hidden until runBattleFinishEndCoNt shows them.
	/// </summary>
	private void initPageSetting()
	{
		this._battleFailedPanel.gameObject.SetActive(false);
		this._battleFailedNewPanel.gameObject.SetActive(false);

		// 水晶破壊シーンが有効になるタイプを設定
		this.battleTypeHasBattleFailedPageList = new List<DataMgr.BattleType>();
		// Only rank battles can show the loss tip panel.
		this.battleTypeHasBattleFailedPageList.Add(DataMgr.BattleType.RankBattle);

		// シーンが有効になるタイプを設定
		var effectiveType = false;
		var dataMgr = GameMgr.GetIns().GetDataMgr();
		// Free, rank, TwoPick, practice and the two Colosseum types get a statistics page before
		// the result page.
		switch (dataMgr.m_BattleType)
		{
		case DataMgr.BattleType.FreeBattle:
		case DataMgr.BattleType.RankBattle:
		case DataMgr.BattleType.TwoPick:
		case DataMgr.BattleType.Practice:
		case DataMgr.BattleType.ColosseumNormal:
		case DataMgr.BattleType.ColosseumTwoPick:
			effectiveType = true;
			break;
		default:
			effectiveType = false;
			break;
		}

		this.pageCollection = new List<BattleResultPage>();
		if (effectiveType)
		{
			this.pageCollection.Add(BattleResultPage.STATIC);
		}
		this.pageCollection.Add(BattleResultPage.RESULT);

		// 初期位置設定
		this.currentPage = this.pageCollection.Count - 1;
		// For example, two pages give currentPage 1 and totalPage 2, while one page gives 0 and 1.
		this.totalPage = this.pageCollection.Count;

		// ページャー生成
		this.createPagePoints();
		// The markers must be created before pagerUpDate indexes into them.
		this.pagerUpDate();

		this._leftArr.SetActive(false);
		this._rightArr.SetActive(false);
	}

	/// <summary>
	/// ページャーのPoint作成
	/// </summary>
	private void createPagePoints()
	{
		// Creates totalPage markers under each pager base, names each by its page index, and
		// enables the base's grid to lay them out.
		_pagerSpriteListArr = new List<UISprite>[_pagerBaseObjectArr.Length];
		for (int i = 0; i < _pagerBaseObjectArr.Length; i++) {
			for (int j = 0; j < totalPage; j++) {

				GameObject pagerObject = (GameObject)Instantiate(_pagerPrefab);
				pagerObject.transform.SetParent(_pagerBaseObjectArr[i].transform);
				pagerObject.transform.localScale = Vector3.one;
				pagerObject.transform.localPosition = Vector3.zero;

				pagerObject.name = j.ToString();

				if (this._pagerSpriteListArr[i] == null) {
					_pagerSpriteListArr[i] = new List<UISprite>();
				}
				_pagerSpriteListArr[i].Add(pagerObject.GetComponent<UISprite>());
			}
			_pagerBaseObjectArr[i].GetComponent<UIGrid>().enabled = true;
		}

	}

	/// <summary>
	/// ページャーの状態更新
	/// </summary>
	private void pagerUpDate()
	{
		// Turns on only the marker of currentPage on every pager base; a single page leaves the
		// markers unchanged.
		if (totalPage > 1)
		{
			for (int i = 0; i < totalPage; i++) {
				for (int j = 0; j < _pagerBaseObjectArr.Length; j++) {
					if (i == currentPage) {
						_pagerSpriteListArr[j][i].spriteName = PAGER_ON_SPRITE_NAME;
					} else {
						_pagerSpriteListArr[j][i].spriteName = PAGER_OFF_SPRITE_NAME;
					}
				}
			}
		}
	}

	/// <summary>
	/// ページを前か後にするか設定する
	/// </summary>
	/// <param name="isGotoPre">true:前のページ false:次のページ</param>
	private void pagePreNext(bool isGotoPre) {
		// Moves one page and clamps the index to 0 through totalPage - 1, so a move past either
		// end leaves the page unchanged.
		if (isGotoPre) {
			currentPage--;
			if (currentPage < 0) {
				currentPage = 0;
			}
		} else {
			currentPage++;
			if (currentPage >= totalPage) {
				currentPage = totalPage - 1;
			}
		}
	}

	/// <summary>
	/// 矢印を更新する
	/// </summary>
	/// <param name="hasAnim">アニメーションあるかないか</param>
	private void updateArrow(bool hasAnim = true, float delaytime = 0.7f ) {

		// Arrow states before the change are kept to detect which arrows newly appear.
		var hasChanged = false;
		var beforeLeftArrActive = _leftArr.activeSelf;
		var beforeRightArrActive = _rightArr.activeSelf;

		// First page shows only the right arrow, last page only the left, and middle pages both;
		// GetIsShowNavigator hides them all when there is a single page.
		if (currentPage == 0) {
			_leftArr.SetActive(false);
			_rightArr.SetActive(GetIsShowNavigator());
		} else if (currentPage == totalPage - 1) {
			_leftArr.SetActive(GetIsShowNavigator());
			_rightArr.SetActive(false);
        } else {
            _leftArr.SetActive(GetIsShowNavigator());
            _rightArr.SetActive(GetIsShowNavigator());
        }

		// With animation, only newly shown arrows are made transparent and faded in after the
		// delay; arrows already visible keep their alpha.
		if (hasAnim)
		{
		    _isFadeInLeftArr = false;
		    _isFadeInRightArr = false;
			if (!beforeLeftArrActive && _leftArr.activeSelf) {
				hasChanged = true;
				_isFadeInLeftArr = true;
                setArrowAlpha(_leftArr, 0f);
			}
			if (!beforeRightArrActive && _rightArr.activeSelf) {
				hasChanged = true;
				_isFadeInRightArr = true;
				setArrowAlpha(_rightArr, 0f);
			}
			if (hasChanged) {
				StartCoroutine(StartFadeArrow(delaytime));
			}
		}
		else
		{
			// Without animation, both arrows are made fully opaque at once.
			setArrowAlpha(_leftArr, 1f);
			setArrowAlpha(_rightArr, 1f);
		}
	}

	/// <summary>
	/// ページ移動に合わせて表示させるようにしている
	/// </summary>
	IEnumerator StartFadeArrow(float delaytime = 0.7f)
	{
		// Waits for the page transition, fades the flagged arrows in over 0.5 s through
		// OnUpdateArrowAlphaValue, and clears the flags 0.7 s later.
		yield return new WaitForSeconds(delaytime);

		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateArrowAlphaValue", "easetype", iTween.EaseType.easeOutExpo));
		yield return new WaitForSeconds(0.7f);
		_isFadeInLeftArr = false;
		_isFadeInRightArr = false;
	}

	/// <summary>
	/// By-name alpha callback: it changes only the arrows flagged as fading in.
	/// </summary>
	void OnUpdateArrowAlphaValue(float val)
	{
		if (_isFadeInRightArr) {
			_rightArr.GetComponent<UISprite>().alpha = val;
		}
		if (_isFadeInLeftArr) {
			_leftArr.GetComponent<UISprite>().alpha = val;
		}
	}
	/// <summary>
	/// Marker sprite names used by pagerUpDate.
	/// </summary>
	private const string PAGER_OFF_SPRITE_NAME = "carousel_marker_off";
	private const string PAGER_ON_SPRITE_NAME = "carousel_marker_on";

	/// <summary>
	/// By-name alpha callback for the battle-failed panel fade.
	/// </summary>
	void OnUpdateBattleFaildPanel(float val)
	{
		this._battleFailedPanel.alpha = val;
	}

	/// <summary>
	/// Called after the result animation: it shows the arrows without animation, then shows the
	/// loss tip panel for a lost rank battle if the player still qualifies for that new-player tip.
	/// </summary>
	public void runBattleFinishEndCoNt()
	{
        updateArrow(false);

		// リザルトアニメーション後の画面実行
		if (this.battleTypeHasBattleFailedPageList != null &&
			GameMgr.GetIns().GetDataMgr() != null &&
			this.battleTypeHasBattleFailedPageList.IndexOf(GameMgr.GetIns().GetDataMgr().m_BattleType) >= 0 &&
			!this.IsWin &&
			NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.BATTLE_FAILED_TIP))
		{
			StartCoroutine(BattleFinishEndCo());
		}


	}

    /// <summary>
    /// Reads the opponent's ID and name and opens the report dialog anchored to the report button.
    /// </summary>
    void ClickReportBtn(GameObject go)
    {
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		report_id   = GameMgr.GetIns().GetNetworkUserInfoData().GetOpponentUserID();
		report_name = GameMgr.GetIns().GetNetworkUserInfoData().GetOpponentName();
        UIManager.GetInstance().CreateReportDialog(report_id, this.NtReport, this._btnReport.gameObject, report_name);
    }

	/// <summary>対戦中にプレイしたカードの統計データ</summary>
	public class PlayCardData
	{
		/// <summary>
		/// The totals per card type count plays; the Brozen, Silver, Gold and Rainbow fields split
		/// each total by rarity.
		/// </summary>
		public int FieldCardCnt;
		public int NormalCardCnt;
		public int SpellCardCnt;
		public int FieldBrozenCnt;
		public int FieldSilverCnt;
		public int FieldGoldCnt;
		public int FieldRainbowCnt;
		public int NormalBrozenCnt;
		public int NormalSilverCnt;
		public int NormalGoldCnt;
		public int NormalRainbowCnt;
		public int SpellBrozenCnt;
		public int SpellSilverCnt;
		public int SpellGoldCnt;
		public int SpellRainbowCnt;
		/// <summary>
		/// Turn, evolutions, damage and draws come straight from the battle player objects in
		/// ParseCardPack.
		/// </summary>
		public int Turn;
		/// <summary>
		/// Evolutions used are total evolve points minus those left; for example, 3 total with 1
		/// left gives 2.
		/// </summary>
		public int EvolCnt;
		public int NormalDamage;
		public int HeroDamage;
		/// <summary>
		/// Counts entries in the opponent side's destruction log.
		/// </summary>
		public int KillNormalCard;
		public int ExtraDraw;
		/// <summary>
		/// True when this side moved first.
		/// </summary>
		public bool IsUpperHand;
		public int PlayerLife;
		/// <summary>
		/// Chooses which side's logs ParseCardPack reads; it is copied from the player object.
		/// </summary>
		public bool IsPlayer = true;

		/// <summary>全ての値を初期化する</summary>
		private void Reset()
		{
			// Every counter is cleared so that ParseCardPack can be called again on the same
			// object without adding to old totals.
			this.FieldCardCnt = 0;
			this.NormalCardCnt = 0;
			this.SpellCardCnt = 0;
			this.FieldBrozenCnt = 0;
			this.FieldSilverCnt = 0;
			this.FieldGoldCnt = 0;
			this.FieldRainbowCnt = 0;
			this.NormalBrozenCnt = 0;
			this.NormalSilverCnt = 0;
			this.NormalGoldCnt = 0;
			this.NormalRainbowCnt = 0;
			this.SpellBrozenCnt = 0;
			this.SpellSilverCnt = 0;
			this.SpellGoldCnt = 0;
			this.SpellRainbowCnt = 0;
			this.Turn = 0;
			this.EvolCnt = 0;
			this.NormalDamage = 0;
			this.HeroDamage = 0;
			this.ExtraDraw = 0;
			this.KillNormalCard = 0;
			this.IsPlayer = true;
			this.IsUpperHand = false;
			this.PlayerLife = 0;
		}

		/// <summary>バトルの記録から統計を集計する</summary>
		/// <param name="player">集計対象のプレイヤー</param>
		/// <param name="opponent">相手プレイヤー</param>
		public void ParseCardPack(BattlePlayerBase player, BattlePlayerBase opponent)
		{
			// Clears the counters, copies the per-player figures, then counts every played card
			// from the play log by type and rarity.
			this.Reset();
			this.Turn = player.Turn;
			this.EvolCnt = (int)player.EpTotal - (int)player.CurrentEpCount;
			this.ExtraDraw = player._cumulativeReturnCount;
			// Damage dealt is read from the opponent's damage-taken counters, for both followers
			// and the leader.
			this.NormalDamage = opponent.DamageUnitFromOpponent;
			this.HeroDamage = opponent.DamageClassFromOpponent;
			this.IsPlayer = player.IsPlayer;
			this.PlayerLife = player.Class.Life;
			this.IsUpperHand = player.IsGameFirst;

			var logManager = BattleLogManager.GetInstance();
			// The play-log tab object may be absent; its totals are used below only when it
			// exists.
			GameObject logObject = logManager.GetLogObject(BattleLogWindow.BattleLogType.PlayCardLog, this.IsPlayer);

			// Each played card ID is looked up in the battle card master and counted by type and
			// rarity.
			foreach (List<int> cardIdList in logManager.GetCardIdListList(BattleLogWindow.BattleLogType.PlayCardLog, this.IsPlayer)) {
				foreach (int cardId in cardIdList) {
					this.StatisticsCard(CardMaster.GetInstanceForBattle().GetCardParameterFromId(cardId));
				}
			}

			// Destroyed cards are read from the other side's destruction log.
			foreach (List<int> cardIdList in logManager.GetCardIdListList(BattleLogWindow.BattleLogType.Destruction, !this.IsPlayer)) {
				this.KillNormalCard += cardIdList.Count;
			}

			// The three type totals are then replaced with the play-log tab's counts, so they may
			// differ from the rarity sums above (without a log window, the sums stand).
			if (logObject != null) {
				// The log tab keeps its own PlayCardData, and this code copies just its three type
				// totals.
				PlayCardData logData = logObject.GetComponent<BattleLogTabPlayCardLog>().data;
				this.NormalCardCnt = logData.NormalCardCnt;
				this.SpellCardCnt = logData.SpellCardCnt;
				this.FieldCardCnt = logData.FieldCardCnt;
			}
		}

		/// <summary>カードリストを集計する（クラスカードは除く）</summary>
		public void StatisticsCardList(List<BattleCardBase> cardList)
		{
			// Counts a card list with the same rules as the play log, skipping class cards.
			for (int i = 0; i < cardList.Count; i++) {
				BattleCardBase card = cardList[i];
				if (card is ClassBattleCardBase) {
					continue;
				}
				this.StatisticsCard(CardMaster.GetInstanceForBattle().GetCardParameterFromId(card.CardId));
			}
		}

		/// <summary>カード種別とレアリティごとに加算する</summary>
		private void StatisticsCard(CardParameter param)
		{
			// Cards of types other than field, chant field, follower and spell are ignored. Rarity
			// 1 or below counts as bronze, 2 as silver, 3 as gold, and anything higher as rainbow.
			int rarity = param.Rarity;
			switch (param.CharType) {
			case CardBasePrm.CharaType.FIELD:
			case CardBasePrm.CharaType.CHANT_FIELD:
				this.FieldCardCnt++;
				if (rarity <= 1) {
					this.FieldBrozenCnt++;
				} else if (rarity == 2) {
					this.FieldSilverCnt++;
				} else if (rarity == 3) {
					this.FieldGoldCnt++;
				} else {
					this.FieldRainbowCnt++;
				}
				break;
			case CardBasePrm.CharaType.NORMAL:
				this.NormalCardCnt++;
				if (rarity <= 1) {
					this.NormalBrozenCnt++;
				} else if (rarity == 2) {
					this.NormalSilverCnt++;
				} else if (rarity == 3) {
					this.NormalGoldCnt++;
				} else {
					this.NormalRainbowCnt++;
				}
				break;
			case CardBasePrm.CharaType.SPELL:
				this.SpellCardCnt++;
				if (rarity <= 1) {
					this.SpellBrozenCnt++;
				} else if (rarity == 2) {
					this.SpellSilverCnt++;
				} else if (rarity == 3) {
					this.SpellGoldCnt++;
				} else {
					this.SpellRainbowCnt++;
				}
				break;
			}
		}
	}

	/// <summary>リザルトのページ種別</summary>
	private enum BattleResultPage
	{
		/// <summary>
		/// Page kinds; initPageSetting adds only STATIC and RESULT to the page list, and
		/// StartShowPage handles all three.
		/// </summary>
		STATIC,
		BATTLE_FAILED,
		RESULT,
	}

	/// <summary>デッキ編集ボタンの表示種別</summary>
	public enum CardEditType
	{
		/// <summary>
		/// Hide hides the deck-edit button; ShowCardEdit shows it without the grey background;
		/// ShowAll shows it with the grey background.
		/// </summary>
		Hide,
		ShowCardEdit,
		ShowAll,
	}
}
