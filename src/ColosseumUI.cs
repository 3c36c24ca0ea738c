/*
 * Runs the colosseum arena screen as a step machine. onFirstStart builds the top bar, the card
 * list, the card detail window and, under two-pick rules, the class-select and card-select
 * screens. onOpen picks a starting STEP from the entry status. Each onMove call then advances
 * Step: the INIT steps start a server task and park in INIT_WAIT, and the task callbacks load
 * assets, fill the UI and set the next step. Every loaded path goes into _assetPathList so onClose
 * can release them. Special mode reskins sprites from its own atlas each LateUpdate and restyles
 * labels, and onClose undoes both.
 */
using UnityEngine;
using Wizard;
using Wizard.Game;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Cute;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Screen controller for one colosseum entry, from class and card picks through the battle record
/// to reward and summary dialogs.
/// </summary>
public class ColosseumUI : ArenaUIBase 
{
	#region 定数
	// 背景エフェクトのスケール
	private readonly Vector3 EFFECT_SCALE = new Vector3( 320f, 320f, 320f );
	// オーブのアイコンリソース
	private const string ICON_NORMAL_SPRITE = "orb_empty";
	/// <summary>
	/// Sprites for played orbs; ColosseumUIInit picks win or lose from BattleResultList and sets
	/// the orb to ORB_NORMAL_SIZE.
	/// </summary>
	private const string ICON_WIN_SPRITE	= "orb_win";
	private const string ICON_LOSE_SPRITE	= "orb_lose";
	// 最大対戦数
	private const int MAX_BATTLE_COUNT = 7;
	// 背景画像データ テーブル
	private readonly string[ , ] BG_TEXTURE_NAME_TABLE = new string[ , ]{
		{ "bg_colosseum_01", "bg_colosseum_02" },
		{ "bg_gp_special_01", "bg_gp_special_02" }
	};
	// 背景エフェクトデータ テーブル
	private readonly string[ , ] BG_EFFECT_NAME_TABLE = new string[ , ]{
		{ "cmn_bg_colosseum_1", "cmn_bg_colosseum_2" },
		{ "cmn_bg_gp_special_01", "cmn_bg_gp_special_02" }
	};
	
	/// <summary>
	/// Indexes into the two background tables. The row is 0 in normal mode and 1 in special mode.
	/// The column is 0 before the final round and 1 during it. For example, special mode in the
	/// final round reads [1,1] from both tables.
	/// </summary>
	private const int NORMAL_BG_RES_DEF_ROW  = 0;
	private const int SPECIAL_BG_RES_DEF_ROW = 1;
	private const int NOT_FINAL_BG_RES_DEF_COL = 0;
	private const int FINAL_BG_RES_DEF_COL = 1;
	
	// オーブのサイズ
	private const int ORB_NORMAL_SIZE = 70;
	/// <summary>
	/// Played orbs are drawn at ORB_NORMAL_SIZE (70), and orbs not yet fought shrink to this size
	/// (25).
	/// </summary>
	private const int ORB_MIN_SIZE = 25;
	// オーブグリッドの幅
	private const int ORB_GRID_WIDTH = 420;
	
	// ラベル種類
	private const int TITLE_LABEL = 0;
	/// <summary>
	/// Index of each orb's labels array: 0 title, 1 win, 2 lose. ChangeLabelToSpecial styles
	/// labels[1] and labels[2] in the same order.
	/// </summary>
	private const int WIN_LABEL = 1;
	private const int LOSE_LABEL = 2;
	
	// 詳細画面 レイヤー
	private const int DetailLayer = 14;
	#endregion
	
	/// <summary>
	/// Member order matters: onClose compares Step &gt;= BATTLE to decide on the footer. INIT_WAIT
	/// is the parked value while a network task or coroutine is still running.
	/// </summary>
	public enum STEP
	{
		/// <summary>
		/// Idle step: onMove does nothing here until a callback sets the next step.
		/// </summary>
		INIT_WAIT,
		TWOPICK_CLASS_INIT,
		TWOPICK_CARD_INIT,
		BASE_INIT,
		TWOPICK_CLASS_SELECT,
		TWOPICK_CARD_PICK,
		BATTLE,
		RESULT
	}

	/// <summary>
	/// Static instance assigned in onFirstStart; GetInstance returns null until then.
	/// </summary>
	public static ColosseumUI main;

	// ステップ
	[HideInInspector]
	public STEP Step = ColosseumUI.STEP.INIT_WAIT;

	// シーン切り替え時破棄用
	[System.NonSerialized]
	public List<string> _assetPathList = new List<string>();
	
	// 出現前x,y
	IDictionary<string, Vector3> defPosDict = new Dictionary<string, Vector3>();

	// オーブのエフェクト
	private List<GameObject> _effectObjectList = new List<GameObject>();

	// メインUI
	[SerializeField]
	private UIPanel MainUIRoot = null;

	// 選択クラス
	[HideInInspector]
	public int selectClassId;
	/// <summary>
	/// Holds a skin id, except under TwoPickChaos, where it holds the chosen chara id from
	/// CandidateChaos. TwoPickClassSet, FileLoadAndSetCoroutine and ColosseumUIInit overwrite it.
	/// OnClickBattleBtn passes it to SetPlayerCharaIdBySkinId, and it is formatted as a two-digit
	/// asset name for the character art.
	/// </summary>
	[HideInInspector]
	public int selectSkinId;
	
	// カード一覧表示部取得用
	[HideInInspector]
	public UICardList _uiCardListClass = null;			// カードリスト
	// カード一覧表示用プレハブ
	[SerializeField]
	public UICardList _cardListPrefab;					// カードリスト
	// カード詳細ウィンドウ
	[SerializeField]
	public CardDetailUI CardDetailPrefab;
	/// <summary>
	/// Instance built from CardDetailPrefab on DetailLayer in onFirstStart, then shared with the
	/// card list and the card-select screen.
	/// </summary>
	[HideInInspector]
	public CardDetailUI CardDetail;						// カード詳細
	
	// クラス選択用プレハブ
	[SerializeField]
	protected GameObject _classSelectPrefab;
	// カード選択用プレハブ
	[SerializeField]
	protected GameObject _cardSelectPrefab;
	// クラス選択取得用
	[HideInInspector]
	public ColosseumTwoPickClassSelect _classSelectClass;
	// カード選択画面取得用
	[HideInInspector]
	public ColosseumTwoPickCardSelect _cardSelectClass;
	
	// 背景マスク
	[SerializeField]
	private GameObject _bgMask = null;
	
	// フラグ
	private bool isClassSelect 	= false;
	/// <summary>
	/// Each flag lets onMove run its step's one-time work only on the first call in that step;
	/// onOpen resets all of them.
	/// </summary>
	private bool isCardPick 	= false;
	private bool isBattleReady	= false;
	private bool isResult 		= false;
	
	/// <summary>
	/// Read live from the colosseum data on every access, so mode checks here and in the effect
	/// getters follow the current data.
	/// </summary>
	private bool IsSpecialMode {
		get {
			return Data.ArenaData.ColosseumData.IsSpecialMode;
		}
	}

	#region 背景感連リソース
	// 背景画像
	[SerializeField]
	private UITexture _bgTexture = null;
	// 背景エフェクト
	[SerializeField]
	private GameObject _bgEffectRoot = null;
	#endregion

	// クラス立ち絵
	[SerializeField]
	private UITexture ClassCharacterTexture = null;
	
	// 結果表示obj
	[SerializeField]
	private GameObject WindowObj = null;
	/// <summary>
	/// Shows WinBattleNum as text; ColosseumUIInit writes it.
	/// </summary>
	[SerializeField]
	private UILabel WinLabel = null;
	
	// Selectobj
	[SerializeField]
	private GameObject SelecterObj = null;

	// BattleBtnObj
	[SerializeField]
	private NguiObjs BattleBtnObj = null;

	// 対戦結果表示部
	[SerializeField]
	private UIButton DeckViewBtn = null;
	[SerializeField]
	private UIButton _colosseumDetailButton = null;
	[SerializeField]
	private UIButton _stageSelectButton = null;
	[SerializeField]
	private UIButton _retireButton = null;
	/// <summary>
	/// ColosseumUIInit recomputes cellWidth so the visible orbs spread across ORB_GRID_WIDTH.
	/// </summary>
	[SerializeField]
	private UIGrid BattleOrbsGrid = null;
	/// <summary>
	/// One entry per battle slot; ColosseumUIInit reads the first MAX_BATTLE_COUNT entries. Each
	/// entry uses labels[0..2] and sprites[0].
	/// </summary>
	[SerializeField]
	private NguiObjs[] BattleOrbs = null;

	// ステージ選択ダイアログ
	[SerializeField]
	private GameObject _stageSelectObject = null;
	// 詳細情報の Prefab
	[SerializeField]
	private GameObject _detailPrefab = null;
	
	// コロシアムタイトル文言
	[SerializeField]
	private UILabel _colosseumInfoLabel = null;
	/// <summary>
	/// Line under the info label with the win-count goal or final-round standing;
	/// ColosseumInfoLabelInit sets its text and BaseInitCoroutine shows it.
	/// </summary>
	[SerializeField]
	private UILabel _colosseumStatusLabel = null;
	
	// 報酬箱
	[SerializeField]
	private ColosseumUIRewardBox _colosseumRewardBox = null;

	// 「戦」ラベル
	[SerializeField]
	private UILabel _winNumUnitLabel = null;

	/// <summary>
	/// LoadEffectWaitCoroutine holds the orb effects back while this is above zero; ColosseumUIInit
	/// resets it to zero.
	/// </summary>
	private int _loadEffectNum = 0;
	
	// デッキカード上限数
	private int _deckCardMax;

	// リタイアフラグ
	private bool isRetire = false;
	
	// ダイアログ
	DialogBase dialog = null;
	
	// 戻るボタンを入れておく場所
	private TopBar _topBar;
	
	/// <summary>
	/// Set on the first run of FileLoadAndSetCoroutine and never cleared, so that coroutine loads
	/// its asset group at most once per component.
	/// </summary>
	private bool _isLoadEnd = false;
	private const string ITEM_BOX_FILE_NAME = "box_2pick_{0}_close";

	// 決定ボタンのエフェクト /////////////////////////////////////////////////////////
	private GameObject _decideButtonEffect = null;

	// スペシャルモードで使用するアトラス /////////////////////////////////////////////////////
	private const string SPECIAL_ATLAS_NAME = "GrandPrixSpecial";
	/// <summary>
	/// Stays null until the async load in PrepareSpecialAtlas finishes, which is why the change and
	/// undo methods check for null.
	/// </summary>
	private UIAtlas _specialAtlas = null;
	/// <summary>
	/// Roots whose sprites SpriteAtlasChanger swaps: the UI manager root and the system UI root.
	/// </summary>
	private GameObject[] _specialAtlasTargetList = null;

	/// <summary>
	/// インスタンスのゲッター
	/// </summary>
	/// <returns>自身のインスタンス</returns>
	public static ColosseumUI GetInstance ()
	{
		// Returns the static instance set in onFirstStart.
		return main;
	}

	#region overrideメソッド
	/// <summary>
	/// シーン起動時処理
	/// </summary>
	public override void onFirstStart()
	{
		// Flushes the pending trace log only when the task manager reports a my-page send.
		if(TaskManager.GetInstance().IsMyPageSend()) {
			LocalLog.SendLastTraceLog(null);
		}
		// The footer stays hidden during setup; the BATTLE step in onMove shows it again.
		IsShowFooterMenu = false;
		UIManager.GetInstance().ShowFooterMenu(false);
		UIManager.GetInstance()._Footer.UpdateCurrentIndex(3);
		main = this;
		
		SystemText text = Data.SystemText;
		var param = new UIManager.ChangeViewSceneParam();
		param.MyPageMenuIndex = 3;
		param.IsCutCardMotion = true;
		// Passed to the top bar so that leaving via back lands on the my-page menu at index 3 and
		// reopens the colosseum entry there.
		param.OnFinishChangeView = ()=>{MyPageMenu.Instance.GoToColosseum(true);};
		_topBar = UIManager.GetInstance().CreateTopBar( gameObject, text.Get ("Colosseum_0001"), UIManager.ViewScene.MyPage, false, param ).GetComponent<TopBar>();
		
		// 開始地点と終了地点のポジションをとる
		defPosDict["ClassObj"] = ClassCharacterTexture.transform.localPosition;
		// Resting positions are recorded once here; StartAnimationUI places each object at its
		// rest position plus an entry offset, then tweens it back.
		defPosDict["BattleBtnObj"] = BattleBtnObj.transform.localPosition;
		defPosDict["WindowObj"] = WindowObj.transform.localPosition;
		
		// カード一覧取得
		_uiCardListClass = (GameObject.Instantiate( _cardListPrefab ) as UICardList).GetComponent<UICardList>();
		_uiCardListClass.SetActive(false);
		
		// Deck-code submit type follows the rule: TwoPickChaos gives CHAOS_TWOPICK, any other
		// two-pick rule gives TWOPICK, and everything else gives NORMAL.
		if(Data.ArenaData.ColosseumData.IsTwoPickRule) {
			_uiCardListClass.SubmitDeckType = Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.TwoPickChaos 
				? GenerateDeckCodeTask.SubmitDeckType.CHAOS_TWOPICK 
				: GenerateDeckCodeTask.SubmitDeckType.TWOPICK;
			// デッキ名は表示しない
			_uiCardListClass.SetLabelPositionToNoDeckName();
		} else {
			_uiCardListClass.SubmitDeckType = GenerateDeckCodeTask.SubmitDeckType.NORMAL;
		}
			
		// カード詳細の作成
		CardDetail = GameObject.Instantiate(CardDetailPrefab);
		CardDetail.transform.parent = transform;
		CardDetail.transform.localPosition = Vector3.zero;
		CardDetail.transform.localScale = Vector3.one;
		CardDetail.Initialize(DetailLayer);
		CardDetail.gameObject.SetActive(false);
		
		// Only two-pick rules get the class and card pick screens. Later code touches
		// _classSelectClass and _cardSelectClass only on two-pick paths.
		if(Data.ArenaData.ColosseumData.IsTwoPickRule) { //ルールによって呼ぶスクリプトを変える
			GameObject classObj =  GameObject.Instantiate (_classSelectPrefab) as GameObject;
			// クラスの選択関係
			_classSelectClass = classObj.AddComponent<ColosseumTwoPickClassSelect>();
			_classSelectClass.transform.parent = transform;
			_classSelectClass.transform.localPosition = Vector3.zero;
			_classSelectClass.transform.localScale = Vector3.one;
			_classSelectClass.ParentObject = gameObject;
			// Shares this screen's asset list so the class screen's loads are released with the
			// rest in onClose.
			_classSelectClass.LoadAssetList = _assetPathList;
			// When the player confirms a class, the class screen calls back into TwoPickClassSet,
			// which moves Step to TWOPICK_CARD_PICK.
			_classSelectClass.DecideAction = TwoPickClassSet;				// クラス決定時アクションセット
			
			// カード選択画面用
			GameObject cardObj = GameObject.Instantiate (_cardSelectPrefab) as GameObject;
			_cardSelectClass = cardObj.AddComponent<ColosseumTwoPickCardSelect>();
			_cardSelectClass.transform.parent = transform;
			_cardSelectClass.transform.localPosition = Vector3.zero;
			_cardSelectClass.transform.localScale = Vector3.one;
			_cardSelectClass.UiCardList = _uiCardListClass;
			_cardSelectClass.UiCardDetail = CardDetail;
			
			// 取得時OFF
			_classSelectClass.gameObject.SetActive(false);
			_cardSelectClass.gameObject.SetActive(false);
		}

		// Each button's onClick is cleared before the new handler is added, so it ends with
		// exactly that one handler, whatever the prefab held.
		BattleBtnObj.buttons[0].onClick.Clear();
		BattleBtnObj.buttons[0].onClick.Add( new EventDelegate( delegate() { OnClickBattleBtn(); } ) );

		DeckViewBtn.onClick.Clear();
		DeckViewBtn.onClick.Add( new EventDelegate( delegate() { OnClickDetailBtnOpen(); } ) );
		
		_colosseumDetailButton.onClick.Clear();
		_colosseumDetailButton.onClick.Add( new EventDelegate( delegate() { OnClickColosseumDetailButton(); } ) );
		
		_retireButton.onClick.Clear();
		_retireButton.onClick.Add( new EventDelegate( delegate() { OnClickRetireBtn(); } ) );
		
		// Special mode starts the atlas load and restyles labels once here; LateUpdate keeps
		// reapplying the atlas afterwards.
		if (IsSpecialMode) {
			PrepareSpecialAtlas();
			ChangeLabelToSpecial();
		}

		// The base start runs after all members above are created.
		base.onFirstStart();
	}
	
	/// <summary>
	/// シーン描画時 ※タスク通信中
	/// </summary>
	protected override void onOpen()
	{
		#region Step
		// Two-pick entries resume at the stage matching the server entry status: class select,
		// card select, or the normal screen. Other rules have no pick phase and are marked
		// SetUpComplete right away.
		if(Data.ArenaData.ColosseumData.IsTwoPickRule) {
			switch(Data.ArenaData.ColosseumData.EntryStatus) {
			case ArenaColosseum.eEntryStatus.TwoPickClassSelect:
				Step = STEP.TWOPICK_CLASS_INIT;
				break;
			case ArenaColosseum.eEntryStatus.TwoPickCardSelect:
				Step = STEP.TWOPICK_CARD_INIT;
				break;
			default:
				Step = STEP.BASE_INIT;
				break;
			}
		} else {
			Data.ArenaData.ColosseumData.EntryStatus = ArenaColosseum.eEntryStatus.SetUpComplete;
			Step = STEP.BASE_INIT;
		}
		#endregion
		
		// フラグのリセット
		isClassSelect	= false;
		isCardPick		= false;
		isBattleReady 	= false;
		isResult		= false;
		isRetire		= false;
		
		// 開始用
		MainUIRoot.gameObject.SetActive( false );
		
		// ボタン解放
		BattleBtnObj.buttons[0].isEnabled = true;
		// Un-greys the retire button; the RESULT step in onMove greys it again.
		UIManager.SetObjectToGrey( _retireButton.gameObject, false, true );
		
		// 戻るボタン解放
		base.onOpen();
	}
	
	/// <summary>
	/// シーン終了時タスク通信前
	/// </summary>
	protected override void onClose()
	{
		// Special-mode sprite and label changes are undone before assets are released.
		if (IsSpecialMode) {
			UndoAtlasChangedSprite();
			UndoChangedLabel();
		}
		
		// リソースの破棄
		// アセットの解放
		if(_assetPathList != null ) Toolbox.ResourcesManager.RemoveAssetGroup (_assetPathList);
		
		
		// _cardSelectClass exists only under two-pick rules, so its data is cleared only then.
		if(Data.ArenaData.ColosseumData.IsTwoPickRule) {
			// カード選択画面のデータを削除
			_cardSelectClass.RemoveData();
		}
		// カード一覧データを削除
		_uiCardListClass.RemoveData();
		
		var resoursHandler = gameObject.GetComponent<ResourceHandler>();
		if( resoursHandler != null )
		{
			resoursHandler.UnloadAll();
		}
		
		// フッター表示切替
		if( Step >= STEP.BATTLE ) {
			UIManager.GetInstance ().ShowFooterMenu ( false );
		}
	}
	
	/// <summary>
	/// シーンの出現時ローディング
	/// </summary>
	private void CreateFadeOpen()
	{
		// Tells the UI manager the view is ready. Every init path ends by calling this method:
		// BaseInitCoroutine, TwoPickClassSelectInit and TwoPickCardSelectInit.
		UIManager.GetInstance().OnReadyViewScene(true);
	}
	
	/// <summary>
	/// データの更新
	/// </summary>
	public override void onMove()
	{
		// Each case below does its work once: INIT cases start a task and park in INIT_WAIT, and
		// the later cases are guarded by their flags.
		base.onMove();
		
		switch( Step )
		{
			case STEP.TWOPICK_CLASS_INIT:
				{
					// 通信開始
					ColosseumTwoPickClassInitTask colosseumTask = new ColosseumTwoPickClassInitTask();
					// The callback ignores the result code and always continues into class-select
					// setup.
					StartCoroutine(Toolbox.NetworkManager.Connect(colosseumTask, delegate( NetworkTask.ResultCode result ) {
						StartCoroutine(TwoPickClassSelectInit());
					}));
					
					// Set at once so the next onMove call does not start a second task while this
					// one is in flight.
					Step = STEP.INIT_WAIT;
				}
				break;
			
			case STEP.TWOPICK_CARD_INIT:
				{
					// 通信開始
					ColosseumTwoPickCardGetTask colosseumTask = new ColosseumTwoPickCardGetTask();
					// As above: the card-pick setup coroutine starts whatever result the task
					// returns.
					StartCoroutine(Toolbox.NetworkManager.Connect( colosseumTask, 	delegate( NetworkTask.ResultCode result ) {
						StartCoroutine(TwoPickCardSelectInit());
					}));
					
					Step = STEP.INIT_WAIT;
				}
				break;
				
			
			case STEP.BASE_INIT:
				{
					// 通信開始
					ColosseumTopTask colosseumTask = new ColosseumTopTask();
					// After the top task returns, BaseInit loads assets and fills the screen, then
					// sets Step to BATTLE.
					StartCoroutine(Toolbox.NetworkManager.Connect( colosseumTask, 	delegate(NetworkTask.ResultCode result) { BaseInit(); } ));
					
					Step = STEP.INIT_WAIT;
				}
				break;
				
			
			case STEP.TWOPICK_CLASS_SELECT:
				{
					// No other work is done here; the class screen drives itself until its decide
					// action calls TwoPickClassSet.
					if(isClassSelect != true) {
						isClassSelect = true;
					}
				}
				break;
			
			case STEP.TWOPICK_CARD_PICK:
				{
					// Runs once when TwoPickClassSet or TwoPickCardSelectInit moves Step here:
					// hides the class screen and shows the card screen.
					if(isCardPick != true) {
						isCardPick = true;
						
						// クラス選択画面 → カード選択画面切り替え
						_classSelectClass.gameObject.SetActive(false);
						_cardSelectClass.gameObject.SetActive(true);
						
						//カード選択画面でクラス名横書き表示なし処理
						_cardSelectClass.Init();

						// A nonzero chaos id means a chaos deck was chosen; its deck name then
						// labels both the card screen and the card list.
						int selectedChaosId 
							= Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos.SelectedChaosId;
						if( Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.TwoPickChaos &&
						   selectedChaosId != 0 )
						{
							// カオスの場合はカスタマイスタイル/カード一覧に表示を出す
							string deckName = ChaosUtil.GetDeckName( selectedChaosId );
							
							// カスタマイスタイル
							_cardSelectClass.SetDeckTypeName( deckName );
							
							// カード一覧
							_uiCardListClass.SetClassName( deckName );
						}
					}
				}
				break;
			
			case STEP.BATTLE:
				{
					if(isBattleReady != true) {
						isBattleReady = true;
						//開始
						int nextBattleIndex = Data.ArenaData.ColosseumData.BattleResultList.Count;
						if( nextBattleIndex < BattleOrbs.Length ) {
							BattleBtnObj.labels[0].text = Data.SystemText.Get( "Colosseum_0087", new string[]{BattleOrbs[nextBattleIndex].labels[0].text} );
						}
						// Shows the footer again, which onFirstStart had hidden.
						UIManager.GetInstance ().ShowFooterMenu ( true );
						// Fills the orbs and starts the entry animation; it may set Step to RESULT
						// for the next call.
						ColosseumUIInit();
					}
				}
				break;
				
			
			case STEP.RESULT:
				{
					if(isResult != true) {
						isResult = true;
						// Greys the retire button once the entry is over.
						UIManager.SetObjectToGrey( _retireButton.gameObject, true, true );
						// After a retirement the button label keeps its earlier text; otherwise it
						// switches to the results caption.
						if( isRetire == false ) {
							//戦績表示中
							BattleBtnObj.labels[0].text = Data.SystemText.Get( "Arena_0027" );
						}
					}
				}
				break;
				
			default:
				break;
		}
		
	}
	
	/// <summary>
	/// Runs every frame in special mode so sprites whose names change at runtime are switched to
	/// the special atlas too. It has no effect until the atlas has loaded.
	/// </summary>
	void LateUpdate()
	{
		// 動的に spritename 変更されることに対応
		if (IsSpecialMode) {
			ChangeSpriteAtlasToSpecial();
		}
	}
	#endregion overrideメソッド

	#region Step.BASE_INIT内処理
	/// <summary>
	/// Callback for the top task; it runs the coroutine so loading can span frames.
	/// </summary>
	private void BaseInit()
	{
		StartCoroutine( BaseInitCoroutine() );
	}
	
	/// <summary>
	/// Sets the deck size (30 for two-pick, 40 otherwise) and loads assets once. Then it builds the
	/// card list, the info line and the button effect, and sets Step to BATTLE so the next onMove
	/// shows the record.
	/// </summary>
	private IEnumerator BaseInitCoroutine()
	{
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		
		if(colosseumData.IsTwoPickRule) {
			// 対戦にて使用デッキ数
			_deckCardMax = 30;
		} else {
			_deckCardMax = 40;
		}
		
		// ファイル読み込み
		yield return FileLoadAndSetCoroutine();
		
		// Must follow the file load, because the card list needs the card assets loaded above.
		CardInit();
		
		// UI下部メッセージ
		ColosseumInfoLabelInit();
		
		// ボタン点滅エフェクトの生成
		_decideButtonEffect = EffectUtility.CreateEffect2D(
			new Effect2dCreateParam() {
				Parent = BattleBtnObj.gameObject,
				EffectName = "cmn_ui_btn_1",
				ColorCode = IsSpecialMode ? eColorCodeId.GP_SP_DECISION_BTN_COLOR : eColorCodeId.DECISION_BTN_COLOR,
				InitActive = false,
				UnloadAssetList = _assetPathList
			} );

		// Set before the orb titles are written; the BATTLE step in onMove only runs on a later
		// onMove call, so it reads the titles written below.
		Step = STEP.BATTLE;
		
		// ボタンに表示するテキストの内容を変える
		if( colosseumData.IsFinalRound() ) {
			// 周回戦消化終了フラグ
			bool isLoopBtlFinish = true;
			// Loop-battle titles stay on unless the elimination count is at least 2 and some loss
			// appears among the first BattleMax-1 results. Example: BattleMax 5, results [W,L,W],
			// count 2: battleCount = min(3,4) = 3, the loss at index 1 clears the flag, and every
			// orb gets a plain numbered title.
			if( colosseumData.FinalRoundEliminateCount >= 2 ) {	// 2敗以上
				// 戦績リストを対象にループ
				int battleCount = Mathf.Min( colosseumData.BattleResultList.Count, colosseumData.BattleMax - 1 );
				for( int i = 0; i < battleCount; i++ ) {
					// 勝っていないなら
					if( !colosseumData.BattleResultList[i] ) {
						// フラグを折って、ループを抜ける
						isLoopBtlFinish = false;
						break;
					}
				}
			}
			// オーブの描画
			for( int i = 0; i < BattleOrbs.Length; i++ ) {
				// With the flag on, the last slot (BattleMax-1) and the one before it
				// (BattleMax-2) get the two loop-battle titles. For example, with BattleMax 5
				// these are indexes 4 and 3; all other slots are numbered from 1.
				if( i == colosseumData.BattleMax - 1 && isLoopBtlFinish ) {
					// 周回戦1戦目
					BattleOrbs[i].labels[0].text = Data.SystemText.Get ("Colosseum_0066");
				}
				else if( i == colosseumData.BattleMax - 2 && isLoopBtlFinish ) {
					// 周回戦2戦目
					BattleOrbs[i].labels[0].text = Data.SystemText.Get ("Colosseum_0082");
				}
				else {
					// 通常戦
					BattleOrbs[i].labels[0].text = Data.SystemText.Get ("Colosseum_0083", new string[]{( i + 1 ).ToString()});
				}
			}
			
			// リタイアボタン非表示 + 見た目微調整
			_retireButton.gameObject.SetActive( false );
			_colosseumDetailButton.transform.localPosition = _stageSelectButton.transform.localPosition;
			_stageSelectButton.transform.localPosition = _retireButton.transform.localPosition;
		}
		else {
			for( int i = 0; i < BattleOrbs.Length; i++ )
			{
				//戦い
				BattleOrbs[i].labels[0].text 
					= Data.SystemText.Get ("Common_0103", new string[]{( i + 1 ).ToString()});
			}
			// リタイアボタン表示
			_retireButton.gameObject.SetActive( true );
		}
		
		_colosseumStatusLabel.gameObject.SetActive( true );

		_colosseumRewardBox.Init();

		// Deck sharing is turned off when the rule is a special deck-select one.
		_uiCardListClass.SetShareButtonUse(!colosseumData.IsSpecialDeckSelectRule);

		// Last step of base setup: signals the view is ready.
		CreateFadeOpen();
	}
	#endregion Step.BASE_INIT内処理
	
	#region UIボタンイベント
	// カード一覧開く
	public void OnClickDetailBtnOpen()
	{
		_uiCardListClass.SetActive(true);
		_uiCardListClass.ResetScroll();
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
	}
	
	// カード一覧閉じる
	public void OnClickDetailBtnClose()
	{
		_uiCardListClass.SetActive(false);
	}
	
	// 「ステージを選択する」を押した際の処理
	public void OnClickStageButton()
	{
		// Clones the stage-select content into a fresh close-able dialog with a single OK button.
		GameObject obj = GameObject.Instantiate( _stageSelectObject ) as GameObject;
		
		SystemText text = Data.SystemText;
		dialog = UIManager.GetInstance().CreateDialogClose( );
		dialog.SetObj( obj );
		dialog.SetTitleLabel(text.Get ("Common_0021"));
		dialog.SetButtonLayout( DialogBase.ButtonLayout.OkBtn  );
		
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
	}
	
	/// <summary>
	/// 「対戦へ」を押した際の処理( 通信含む )
	/// </summary>
	private void OnClickBattleBtn()
	{
		// Already in battle: only a trace is logged, and the button stays enabled.
		if( UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle ) {
			LocalLog.AccumulateTraceLog("Move Matching From ColosseumUI");
			return;
		}
		bool isComplete = Data.ArenaData.ColosseumData.IsFinish;
		// Disabled so a second tap cannot start a second transition; onOpen enables it again.
		BattleBtnObj.buttons[0].isEnabled = false;
		
		if( isComplete == false && isRetire == false ) {
			// SE 再生
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE_TRANS );
			
			// マッチングに必要な情報は DataMgr に入れる
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			
			// フォーマットの設定
			Data.CurrentFormat = Data.ArenaData.ColosseumData.DeckFormat;

			// The colosseum entry uses DeckList[0] as its single deck.
			DeckData deckData = Data.ArenaData.ColosseumData.DeckList[0];
			// 対戦オプション 
			switch(Data.ArenaData.ColosseumData.Rule){
			case ArenaColosseum.eRule.TwoPick:
				GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumTwoPick;
				GameMgr.GetIns().GetDataMgr().TwoPickFormat = TwoPickFormat.Cube;
				break;
			case ArenaColosseum.eRule.TwoPickChaos:
				GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumTwoPick;
				GameMgr.GetIns().GetDataMgr().TwoPickFormat = TwoPickFormat.Chaos;
				break;
			case ArenaColosseum.eRule.HOF:
				GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumHof;
				break;
			case ArenaColosseum.eRule.RotationBo1:
			case ArenaColosseum.eRule.UnlimitedBo1:
				GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumNormal;
				break;
			case ArenaColosseum.eRule.WindFall:
				GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.ColosseumWindFall;
				break;
			}
			// Deck id, skin, card ids and sleeve are copied into DataMgr so the matching scene can
			// read them.
			dataMgr.SetSelectDeckId(Data.ArenaData.ColosseumData.DeckEntryId);
			dataMgr.SetSelectDefDeck(false);
			dataMgr.SetPlayerCharaIdBySkinId( selectSkinId );				// クラスIDから、基礎クラスの立ち絵IDに
			dataMgr.SetCurrentDeckData( deckData.GetCardIdList().ToArray() );
			dataMgr.SetPlayerSleeveId(deckData.GetDeckSleeveID());
			
			Data.ArenaData.ColosseumData.IsRankMatching = false;
			LocalLog.AccumulateTraceLog("ColosseumForRankMatch");
			// 対戦画面へ
			UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.RankMatch );
		} else {		// 終了時
			// SE 再生
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			
			// Finished or retired: the finish task grants rewards, then the reward box opens.
			FinishTaskAttachedReward();
		}
	}
	
	// 「辞める」を押した際の処理
	private void OnClickRetireBtn()
	{
		// SE 再生
		GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
		
		SystemText text = Data.SystemText;
		dialog = UIManager.GetInstance().CreateDialogClose( );
		dialog.SetTitleLabel(text.Get ("Common_0051"));
		// Relies on round enum order: rounds from FinalA on get the final-round warning text.
		if( Data.ArenaData.ColosseumData.Round >= ArenaColosseum.eRound.FinalA ) {
			dialog.SetText(text.Get ("Colosseum_0031"));
		}
		else {
			dialog.SetText(text.Get ("Arena_0026"));
		}
		dialog.SetButtonLayout( DialogBase.ButtonLayout.RedBtn_CancelBtn );
		dialog.SetButtonText( text.Get ("Dia_Arena_006_Button"), null, null, null );
		// The red button reaches OnRetireReady by name through a message, so that method must keep
		// its name.
		dialog.SetReturnMsg( gameObject, "OnRetireReady", "", "", "", "" );
		dialog.SetPanelDepth( 2000 );
	}
	
	// リタイア確定
	void OnRetireReady()
	{
		// 通信開始
		ColosseumRetireTask colosseumTask = new ColosseumRetireTask();
		StartCoroutine(Toolbox.NetworkManager.Connect(colosseumTask, RetireTaskSuccess));
	}
	
	//リタイアタスク
	private void RetireTaskSuccess( NetworkTask.ResultCode inResult )
	{
		Step = STEP.RESULT;
		isRetire = true;
		
		StartCoroutine( _colosseumRewardBox.OpenBox( _assetPathList, ShowReceivedDialog ) );
	}
	#endregion UIボタンイベント

	#region その他コールバック・メソッド
	/// <summary>
	/// Server task that closes a finished entry; on return FinishTaskSuccess opens the reward box.
	/// </summary>
	private void FinishTaskAttachedReward()
	{
		ColosseumFinishAttachedRewardTask colosseumTask = new ColosseumFinishAttachedRewardTask();
		StartCoroutine(Toolbox.NetworkManager.Connect( colosseumTask, FinishTaskSuccess ));
	}
	
	//終了タスク
	private void FinishTaskSuccess( NetworkTask.ResultCode inResult )
	{
		StartCoroutine( _colosseumRewardBox.OpenBox( _assetPathList, ShowReceivedDialog ) );
	}
	
	// [TwoPick]クラス決定時動作
	public void TwoPickClassSet( int classId, int chaosId )
	{
		if( chaosId != 0 )
		{
			// カオスの場合は候補で選ばれたキャラのスキンID
			CandidateChaos candidateChaos = Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos;
			selectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId( candidateChaos.SelectedCharaId ).skin_id;
		}
		else
		{
			selectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId( classId, true ).skin_id;
		}
		
		selectClassId = classId;
		
		// スキン、クラスを入れる
		Data.ArenaData.ColosseumData.DeckList[0].SetDeckClassID( classId );
		// Written to DeckList[0] so the deck carries the class and skin into later screens and
		// into matching.
		Data.ArenaData.ColosseumData.DeckList[0].SetSkinId( GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId( classId, true ).skin_id );
		
		// カード選択画面へ移動
		Step = STEP.TWOPICK_CARD_PICK;
		
		// クラスをカード一覧に設定
		_uiCardListClass.SetClan( (CardBasePrm.ClanType)classId );
	}
	
	///<summary>
	/// コロシアム 戦闘回数表示処理
	/// </summary>
	private void ColosseumUIInit()
	{
		int battleNum 	= Data.ArenaData.ColosseumData.BattleResultList.Count;
		int winNum 		= Data.ArenaData.ColosseumData.WinBattleNum;
		int maxBattle 	= Data.ArenaData.ColosseumData.BattleMax;
		// Local copy from the data; it hides the isRetire field inside this method.
		bool isRetire 	= Data.ArenaData.ColosseumData.IsRetire;
		
		// グリッドの幅を調整
		BattleOrbsGrid.cellWidth = ORB_GRID_WIDTH / ( Data.ArenaData.ColosseumData.BattleMax - 1 );
		
		// The selector marks the next battle and is shown only while battles remain.
		if( battleNum < maxBattle ) {
			SelecterObj.gameObject.SetActive( true );
		}
		else {
			SelecterObj.gameObject.SetActive( false );
		}
		
		// エフェクトリソース破棄をするためのメンバ変数の初期化
		_loadEffectNum = 0;
		
		// オーブ表示
		for(int i = 0;i < MAX_BATTLE_COUNT; i++)
		{
			NguiObjs Orb = BattleOrbs[i];
			
			// 非表示へ
			if( i > ( maxBattle - 1 ) )
			{
				Orb.gameObject.SetActive(false);
				continue;
			}
			// 表示へ
			else Orb.gameObject.SetActive(true);
			
			
			// ラベル表示切り替え
			if( i < battleNum )					// 勝敗システムテキスト
			{
				Orb.labels[(int)ColosseumUI.TITLE_LABEL].gameObject.SetActive(true);
				
				// 勝敗描く
				bool isWin = Data.ArenaData.ColosseumData.BattleResultList[i];
				Orb.labels[(int)ColosseumUI.WIN_LABEL].gameObject.SetActive( isWin );
				Orb.labels[(int)ColosseumUI.LOSE_LABEL].gameObject.SetActive( !isWin );
				
				// スプライト名と
				UISprite orbSprite = Orb.sprites[0];
				orbSprite.spriteName = ( isWin ) ? ColosseumUI.ICON_WIN_SPRITE : ColosseumUI.ICON_LOSE_SPRITE;
				
				orbSprite.width = ColosseumUI.ORB_NORMAL_SIZE;
				orbSprite.height = ColosseumUI.ORB_NORMAL_SIZE;
				
				// 勝敗 → エフェクト呼び出し
				_effectObjectList.Add( EffectUtility.CreateEffect2D(
					new Effect2dCreateParam() {
						Parent = Orb.gameObject,
						EffectName = ( isWin ) ? GetWinOrbEffectName() : GetLoseOrbEffectName(),
						ColorCode = ( isWin ) ? GetWinOrbEffectColor() : GetLoseOrbEffectColor(),
						InitActive = false,
						UnloadAssetList = _assetPathList
					} ) );
			}
			else if( i > battleNum )			// 未定表示
			{
				Orb.labels[(int)ColosseumUI.TITLE_LABEL].gameObject.SetActive(true);
				Orb.labels[(int)ColosseumUI.WIN_LABEL].gameObject.SetActive(false);
				Orb.labels[(int)ColosseumUI.LOSE_LABEL].gameObject.SetActive(false);
				
				Orb.sprites[0].spriteName = ColosseumUI.ICON_NORMAL_SPRITE;
				Orb.sprites[0].width = ColosseumUI.ORB_MIN_SIZE;
				Orb.sprites[0].height = ColosseumUI.ORB_MIN_SIZE;
			} else if( Data.ArenaData.ColosseumData.IsFinalRound() && battleNum - winNum >= Data.ArenaData.ColosseumData.FinalRoundEliminateCount ) { //決定戦敗北し周回戦非表示
				//周回戦非表示中
				Orb.labels[(int)ColosseumUI.TITLE_LABEL].gameObject.SetActive(true);
				Orb.labels[(int)ColosseumUI.WIN_LABEL].gameObject.SetActive(false);
				Orb.labels[(int)ColosseumUI.LOSE_LABEL].gameObject.SetActive(false);
				
				Orb.sprites[0].spriteName = ColosseumUI.ICON_NORMAL_SPRITE;
				Orb.sprites[0].width = ColosseumUI.ORB_MIN_SIZE;
				Orb.sprites[0].height = ColosseumUI.ORB_MIN_SIZE;
				
				SelecterObj.gameObject.SetActive( false );
			}
			else if( i == battleNum ) {
				Orb.labels[(int)ColosseumUI.TITLE_LABEL].gameObject.SetActive(true);
				Orb.labels[(int)ColosseumUI.WIN_LABEL].gameObject.SetActive(false);
				Orb.labels[(int)ColosseumUI.LOSE_LABEL].gameObject.SetActive(false);
				
				Orb.sprites[0].spriteName = ColosseumUI.ICON_NORMAL_SPRITE;
				
				// 選択オブジェクトを対象のバブルの子に設定
				SelecterObj.transform.SetParent( Orb.gameObject.transform );
				SelecterObj.transform.localPosition = Orb.sprites[0].transform.localPosition;
			}
		}
		
		// Win表示
		WinLabel.text = winNum.ToString();
		// 最初のメインUI表示
		MainUIRoot.gameObject.SetActive( true );
		MainUIRoot.alpha = 0f;
		
		// The entry is over when every slot is played, the player retired, or the data reports
		// finished; onMove then runs the RESULT block.
		if( battleNum >= maxBattle || isRetire || Data.ArenaData.ColosseumData.IsFinish) {
			Step = STEP.RESULT;
		}
		
		// 立ち絵表示
		selectClassId = Data.ArenaData.ColosseumData.DeckList[0].GetDeckClassID();
		selectSkinId = Data.ArenaData.ColosseumData.DeckList[0].GetSkinId();
		// Under TwoPickChaos the art follows the chosen chara id instead of the deck skin.
		if(Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.TwoPickChaos) {
			selectSkinId = Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos.SelectedCharaId;
		}
		// The id is zero-padded to two digits for the asset name; for example, 3 becomes "03".
		Texture texture = Toolbox.ResourcesManager.LoadObject( Toolbox.ResourcesManager.GetAssetTypePath( selectSkinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true ), true, false ) as Texture;
		ClassCharacterTexture.mainTexture = texture;
		
		// マスクをフェードで消す
		TweenAlpha.Begin( _bgMask, 0.5f, 0f );
		
		// コルーチンでアニメーションさせる
		StartCoroutine( StartAnimationUI() );
	}
	
	// アニメーション
	IEnumerator StartAnimationUI()
	{
		while( UIManager.GetInstance().isFading() )
		{
			yield return null;
		}

		// モデルのアニメーション前
		ClassCharacterTexture.transform.localPosition = defPosDict["ClassObj"] + LEADER_ENTRY_POSITION;
		// ボタンのアニメーション前
		BattleBtnObj.transform.localPosition = defPosDict["BattleBtnObj"] + BATTLE_BUTTON_ENTRY_POSITION;
		// ウィンドウのアニメーション前
		WindowObj.transform.localPosition = defPosDict["WindowObj"] + WINDOW_ENTRY_POSITION;

		MainUIRoot.alpha = 1f;

		// モデルアニメーション
		iTween.MoveTo( ClassCharacterTexture.gameObject, iTween.Hash(
			"position"		, defPosDict["ClassObj"],
			"time"			, 0.5f,
			"delay"			, 0.0f,
			"islocal"		, true,
			"easetype" 		, iTween.EaseType.easeOutExpo,
			"oncomplete"	, "OnCompleteWindowMoveTween",
			"oncompletetarget", gameObject ) );

		// ウィンドウアニメーション
		iTween.MoveTo( WindowObj, iTween.Hash(
			"position" 		, defPosDict["WindowObj"],
			"time"			, 0.5f,
			"delay"			, 0.2f,
			"islocal"		, true,
			"easetype" 		, iTween.EaseType.easeOutExpo ) );
		// ウィンドウ移動の音声
		StartCoroutine( WindowMoveSePlay() );

		// ボタンアニメーション
		iTween.MoveTo( BattleBtnObj.gameObject, iTween.Hash(
			"position"		, defPosDict["BattleBtnObj"],
			"time"			, 0.5f,
			"delay"			, 0.5f,
			"islocal"		, true,
			"easetype" 		, iTween.EaseType.easeOutExpo,
			"oncomplete"	, "OnCompleteBtnMoveTween",
			"oncompletetarget", gameObject ) );

		// The blinking decide-button effect, created inactive in BaseInitCoroutine, is turned on
		// once the tweens are queued.
		_decideButtonEffect.SetActive( true );
	}
	
	/// <summary>
	/// Named for the window but hooked to the character tween's completion; iTween calls it by its
	/// string name.
	/// </summary>
	void OnCompleteWindowMoveTween()
	{
		StartCoroutine( LoadEffectWaitCoroutine() );
	}
	
	/// <summary>
	/// Waits while _loadEffectNum is above zero, then activates every queued orb effect.
	/// </summary>
	private IEnumerator LoadEffectWaitCoroutine()
	{
		// ロード完了まで待機する
		while( _loadEffectNum > 0)
		{
			// 次の処理を遅延させる
			yield return null;
		}
		
		// オーブにエフェクト適応
		for( int i = 0; i < _effectObjectList.Count; i++ ) {
			_effectObjectList[i].SetActive ( true );
		}
	}
	
	//ウィンドウ移動の音声
	private IEnumerator WindowMoveSePlay()
	{
		//ウィンドウがパネルに映るまで待機
		UISprite windowBaseSprite = WindowObj.GetComponent<UISprite>();
		UIPanel parenetPanel = windowBaseSprite.transform.parent.GetComponent<UIPanel>();
		while(true)
		{
			if( parenetPanel.IsVisible(windowBaseSprite) == true )
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_WINDOW_MOVE );
				break;
			}

			yield return null;
		}
	}
	#endregion その他コールバック・メソッド

	#region コロシアム詳細

	/// <summary>
	/// 詳細押した時のイベント
	/// </summary>
	private void OnClickColosseumDetailButton()
	{
		// Fetches the detail notices from the server before the detail dialog can be built.
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
		ColosseumDetailTask colosseumTask = new ColosseumDetailTask();
		StartCoroutine( Toolbox.NetworkManager.Connect( colosseumTask, ColosseumDetailTaskSucces ));
	}

	/// <summary>
	/// ColosseumDetailTaskの告知情報取得の成功イベント
	/// </summary>
	/// <param name="inResultCode"></param>
	private void ColosseumDetailTaskSucces( NetworkTask.ResultCode inResultCode )
	{
		Data.ArenaData.ColosseumData.CreateDetailDialog( _detailPrefab);
	}
	#endregion

	#region 戦績画面用

	/// <summary>
	/// 報酬受取済みダイアログを出す
	/// </summary>
	protected void ShowReceivedDialog()
	{
		List<ReceivedReward> rewardList = Data.ArenaData.ColosseumData.RewardList;
		// ダイアログ生成
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
		dialog.SetSize( DialogBase.Size.M );
		dialog.SetTitleLabel( Data.SystemText.Get( "Mail_0021" ) );
		dialog.SetButtonLayout( DialogBase.ButtonLayout.OkBtn );
		// Placed on the Loading layer so it draws above the reward box icons.
		dialog.SetLayer( "Loading" );	// コロシアムリワードのアイコンよりもダイアログの優先順位を上げる
		// 報酬画面生成
		RewardBase rewardDialog = NGUITools.AddChild ( dialog.gameObject, UIManager.GetInstance().GetRewardDialogPrefab().gameObject ).GetComponent<RewardBase>();
		for( int i=0; i < rewardList.Count; i++ )
		{
			rewardDialog.AddReward( rewardList[ i ] );
		}
		rewardDialog.EndCreate();

		if( Data.ArenaData.ColosseumData.Round >= ArenaColosseum.eRound.FinalA ) {
			// 決定戦敗北
			dialog.OnClose = delegate() {
				// メニュー画面へ
				UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.MyPage );
			};
		}
		else {
			// エントリー不可能ダイアログ
			dialog.OnClose = new System.Action(EndDialogCreate);
		}
	}

	/// <summary>
	/// Builds a three-part summary: the remaining-tries line, an optional group line, and an
	/// optional next-group line. Example: Round1, next Round2B, not the last day, retry allowed:
	/// keys 0047, then "\n" + 0098 around 0020, then a blank line and 0048 with the group text in
	/// the highlight colour.
	/// </summary>
	private void EndDialogCreate()
	{
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		string mainText = string.Empty;
		
		SystemText systemText = Data.SystemText;
		string baseText = string.Empty;

		// 挑戦回数表示
		if( colosseumData.IsRetry ) {
			if( colosseumData.IsLastDay ) {
				baseText = systemText.Get("Colosseum_0050", new string[]{ colosseumData.RetryRemainingNum.ToString() });
			} 
			else {
				baseText = systemText.Get("Colosseum_0047", new string[]{ colosseumData.RetryRemainingNum.ToString() });
			}
		}
		else {
			if( colosseumData.IsLastDay ) {
				baseText = systemText.Get("Colosseum_0051", new string[]{ colosseumData.RetryRemainingNum.ToString() });
			}
			else {
				baseText = systemText.Get("Colosseum_0049", new string[]{ colosseumData.RetryRemainingNum.ToString() });
			}
		}
		
		// 次のグループ表示
		string retryGroupText = string.Empty;
		string groupText = string.Empty;
		string groupType = string.Empty;
		if( colosseumData.Round == ArenaColosseum.eRound.Round1 ) {
			if( colosseumData.NextRound == ArenaColosseum.eRound.Round2B ) {
				groupText = systemText.Get ("Colosseum_0020");  // A-B 両方挑戦可能
			}
		}
		else {
			if( colosseumData.NextRound == ArenaColosseum.eRound.Undecided ) {
				groupText = systemText.Get ("Colosseum_0008"); // 本戦
			} else if( colosseumData.Round == ArenaColosseum.eRound.Round2A && colosseumData.NextRound != ArenaColosseum.eRound.FinalA ) {
				groupText = systemText.Get ("Colosseum_0020");  // A-B 両方挑戦可能
				// The suffix selects the grouped variant of the 0098 and 0099 keys.
				groupType = "_Group";
			}
		}
		if( groupText != string.Empty ) {
			// Before the last day a group line always appears, with its key chosen by retry. On
			// the last day it appears only when a retry is allowed.
			if( colosseumData.IsLastDay == false ) {
				if( colosseumData.IsRetry ) {
					retryGroupText = systemText.Get("Colosseum_0098" + groupType, new string[]{ groupText });
				}
				else {
					retryGroupText = systemText.Get("Colosseum_0099" + groupType, new string[]{ groupText });
				}
			}
			else if( colosseumData.IsRetry ) {
				retryGroupText = systemText.Get("Colosseum_0098" + groupType, new string[]{ groupText });
			}
			if( retryGroupText != string.Empty ) {
				retryGroupText = "\n" + retryGroupText;
			}
		}
		
		// 次回挑戦グループ表示
		string nextGroupText = string.Empty;
		if( colosseumData.Round == ArenaColosseum.eRound.Round1 ) {
			if( colosseumData.NextRound == ArenaColosseum.eRound.Round2A || colosseumData.NextRound == ArenaColosseum.eRound.Round2B ) {
				nextGroupText = systemText.Get ("Colosseum_0048", new string[]{ colosseumData.GetGroupText(colosseumData.NextRound) });
			}
		} else {
			if( colosseumData.NextRound == ArenaColosseum.eRound.Undecided ) {
				nextGroupText = systemText.Get("Colosseum_0052");
			} else if( colosseumData.NextRound == ArenaColosseum.eRound.FinalA || colosseumData.NextRound == ArenaColosseum.eRound.FinalB ) {
				nextGroupText = systemText.Get ("Colosseum_0037_Group", new string[]{ colosseumData.GetGroupText(colosseumData.NextRound) });
			}
		}
		if( nextGroupText != string.Empty ) {
			// NGUI colour markup: [fcd24a] starts the colour and [-] ends it.
			nextGroupText = "\n\n[fcd24a]" + nextGroupText + "[-]";
		}
		
		mainText = baseText + retryGroupText + nextGroupText;
		
		// ダイアログ生成
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
		dialog.SetSize( DialogBase.Size.S );
		dialog.SetTitleLabel(systemText.Get("Colosseum_0001"));
		dialog.SetText( mainText );
		dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		
		//タスクは通信が飛ばないので、OnCloseでメニュー画面に戻る処理
		dialog.OnClose = delegate() {
			// メニュー画面へ
			UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.MyPage );
		};
	}
	
	/// <summary>
	/// コロシアム予選情報表示
	/// </summary>
	private void ColosseumInfoLabelInit()
	{
		SystemText systemText = Data.SystemText;
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		// 説明文言
		string infoLabel = string.Empty;
		string timeLabel = string.Empty;
		if( colosseumData.GetStageNoFromRoundId(colosseumData.Round) == ArenaColosseum.eStageNo.Stage1 ) {
			infoLabel = systemText.Get("Colosseum_0007", new string[]{ colosseumData.GetRoundNumber(colosseumData.Round).ToString () });
		}
		else if( colosseumData.GetStageNoFromRoundId(colosseumData.Round) == ArenaColosseum.eStageNo.Stage2 ) {
			// 「第*回戦 A組」「第2回戦 B組」
			infoLabel = systemText.Get("Colosseum_0040",
				new string[] {
					systemText.Get("Colosseum_0007", new string[] { colosseumData.GetRoundNumber(colosseumData.Round).ToString() }),
					colosseumData.GetGroupText(colosseumData.Round)
				});
		}
		else {
			infoLabel = systemText.Get("Colosseum_0040", new string[]{ systemText.Get ("Colosseum_0008"), colosseumData.GetGroupText(colosseumData.Round) });
		}
		
		// 残り時間
		timeLabel = colosseumData.NowRoundTimeText;
		_colosseumInfoLabel.text = infoLabel + "   " + timeLabel;

		// 戦績報酬（一部）表示
		if( colosseumData.IsFinalRound() ) {
			// 決定戦・周回戦
			if( colosseumData.IsClear ) { // 優勝
				_colosseumStatusLabel.text = "[fcd24a]" + systemText.Get("Colosseum_0038", new string[]{ colosseumData.Name }) + "[-]";
			}
			else { //2敗目以降
				_colosseumStatusLabel.text = "[fcd24a]" + systemText.Get( "Colosseum_0095", new string[]{ colosseumData.FinalRoundEliminateCount.ToString() }) + "[-]";
			}
		}
		else {
			// n勝ちで、n勝以上確定
			string statusText;
			
			// 残りの試合数
			int remainingCount = colosseumData.BattleMax - colosseumData.BattleResultList.Count;
			
			if( colosseumData.Round == ArenaColosseum.eRound.Round1 ) {
				if( colosseumData.NextRound == ArenaColosseum.eRound.Round2A ) {  // a-b 両方挑戦可能
					statusText = systemText.Get("Colosseum_0034");
				}
				else {
					// 確定時
					if( colosseumData.ClearWinNum > colosseumData.WinBattleNum + remainingCount ) {
						statusText = systemText.Get("Colosseum_0096", new string[]{ colosseumData.ClearWinNum.ToString() });
					}
					// そうでなければ
					else {
						statusText = systemText.Get("Colosseum_0035", new string[]{
							( colosseumData.ClearWinNum - colosseumData.WinBattleNum ).ToString(),
							systemText.Get ("Colosseum_0020")});   // a-b 両方挑戦可能
					}
				}
			}
			else {
				string groupName = colosseumData.GetGroupText(colosseumData.Round);
				// && binds tighter than ||, so this reads: next round undecided, or (round 2A and
				// next round not FinalA).
				if( colosseumData.NextRound == ArenaColosseum.eRound.Undecided || colosseumData.Round == ArenaColosseum.eRound.Round2A && colosseumData.NextRound != ArenaColosseum.eRound.FinalA ) { //次は本線進出 or 2回戦A組で決定戦進出が確定していない場合
					// 確定時
					if( colosseumData.ClearWinNum > colosseumData.WinBattleNum + remainingCount ) {
						statusText = systemText.Get("Colosseum_0097_Group", new string[]{ groupName, colosseumData.ClearWinNum.ToString()});
					} else { //そうでなければ
						statusText = systemText.Get("Colosseum_0036_Group", new string[]{ 
							( colosseumData.ClearWinNum - colosseumData.WinBattleNum ).ToString(),
							groupName });   // a-b 両方挑戦可能
					}
				} else {
					statusText = systemText.Get("Colosseum_0037_Group", new string[]{ groupName });
				}
			}
			_colosseumStatusLabel.text = "[fcd24a]" + statusText + "[-]";
		}
	}
	
	/// <summary>
	/// マイページメニューに戻る
	/// </summary>
	private void ReturnMyPageMenu()
	{
		var param = new UIManager.ChangeViewSceneParam();
		param.MyPageMenuIndex = 3;
		param.IsCutCardMotion = true;
		param.OnFinishChangeView = ()=>{MyPageMenu.Instance.GoToColosseum(true);};
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
	}
	#endregion
	
	#region アニメーション画面ステップ別処理
	/// <summary>
	/// Loads the background, shows the mask and class screen, and gives it either chaos chara
	/// candidates or three class ids. It then prepares a 30-card list and moves Step to
	/// TWOPICK_CLASS_SELECT.
	/// </summary>
	private IEnumerator TwoPickClassSelectInit()
	{
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		
		// BG ロードからレイヤー登録
		yield return BgLoadAndSetCoroutine();
		
		_bgMask.SetActive( true );
		
		_classSelectClass.Init( _topBar );
		_classSelectClass.gameObject.SetActive( true );
		
		// ルールに応じて選択候補を設定
		if( colosseumData.Rule == ArenaColosseum.eRule.TwoPickChaos )
		{
			_classSelectClass.SetChaosChara(
				Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos.CharaData );
		}
		else
		{
			int[] classIdList = new int[]{
				colosseumData.TwoPickData.CandidateClass.classId1,
				colosseumData.TwoPickData.CandidateClass.classId2,
				colosseumData.TwoPickData.CandidateClass.classId3
			};
			_classSelectClass.setClass( classIdList );
		}


		if (IsSpecialMode) {
			_classSelectClass.SetDecideButtonEffectColor( eColorCodeId.GP_SP_DECISION_BTN_2_COLOR );
		}
		
		// The list starts with no deck name and no clan; TwoPickClassSet fills the clan once a
		// class is chosen.
		_uiCardListClass.Init( gameObject, CardDetail, null, OnClickDetailBtnClose, LayerMask.LayerToName( DetailLayer ), false,
		                      null, 30 );
		
		Step = STEP.TWOPICK_CLASS_SELECT;
		
		CreateFadeOpen();
	}
	
	/// <summary>
	/// Resuming in card pick: loads assets once, rebuilds the list from the saved deck, and moves
	/// Step to TWOPICK_CARD_PICK so onMove shows the card screen.
	/// </summary>
	private IEnumerator TwoPickCardSelectInit()
	{
		// ファイル読み込み
		yield return FileLoadAndSetCoroutine();
		
		// CardInit calls TwoPickClassSet under two-pick rules, so the class and skin are restored
		// from the saved deck before the card screen opens.
		CardInit();

		_bgMask.SetActive( true );
		
		_uiCardListClass.Init( gameObject, CardDetail, null, OnClickDetailBtnClose, LayerMask.LayerToName( DetailLayer ), false,
		                      null, 30 );
		
		Step = STEP.TWOPICK_CARD_PICK;
		
		CreateFadeOpen();
	}
	#endregion アニメーション画面ステップ別処理

	#region ロード画面表示処理
	
	/// <summary>
	/// ファイル読み込み、元データセット
	/// </summary>
	private IEnumerator FileLoadAndSetCoroutine()
	{
		// ファイルの読み込み開始
		if( _isLoadEnd != true ) {
			_isLoadEnd = true;
			
			ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
			DeckData colosseumDeck = colosseumData.DeckList[0]; // デッキ情報
			
			// ロード中判別フラグ (ファイル読み込み)
			bool isLoad = true;
			
			// BG ロードからレイヤー登録
			yield return BgLoadAndSetCoroutine();
			
			// ロードファイルリスト作成
			List<string> loadAssetList = new List<string>();
			
			// クラス詳細
			selectClassId = colosseumDeck.GetDeckClassID();
			selectSkinId = colosseumDeck.GetSkinId();
			// Chaos decks load the art of the chara picked among the candidates, as
			// ColosseumUIInit displays.
			if(Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.TwoPickChaos) {
				// カオスの場合は候補で選ばれたキャラID
				selectSkinId = Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos.SelectedCharaId;
			}
			loadAssetList.Add( Toolbox.ResourcesManager.GetAssetTypePath(selectSkinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, false ) );	// 大型クラス立ち絵取得
			
			// カード一覧表示用ファイル取得
			List<int> cardIDList = new List<int>();
			if(colosseumDeck != null && !colosseumDeck.IsNoCard()) {
				cardIDList.AddRange( colosseumDeck.GetCardIdList() );
			}
			loadAssetList.AddRange( _uiCardListClass.GetLoadFileList(cardIDList) );
			
			// エフェクトの取得
			// ボタン点滅
			loadAssetList.Add( Toolbox.ResourcesManager.GetAssetTypePath("cmn_ui_btn_1", ResourcesManager.AssetLoadPathType.Effect2D, false ) );
			// オーブ
			loadAssetList.Add( Toolbox.ResourcesManager.GetAssetTypePath( GetWinOrbEffectName(), ResourcesManager.AssetLoadPathType.Effect2D, false ) );	// オーブ勝
			loadAssetList.Add( Toolbox.ResourcesManager.GetAssetTypePath( GetLoseOrbEffectName(), ResourcesManager.AssetLoadPathType.Effect2D, false ) );	// オーブ敗

			if( loadAssetList.Count != 0)
			{
				// ファイルデータ取得
				StartCoroutine( Toolbox.ResourcesManager.LoadAssetGroupAsync( loadAssetList, ()=>{ isLoad = false; } ) );
				// Paths are registered before loading finishes, so onClose releases them even if
				// the scene closes mid-load.
				_assetPathList.AddRange(loadAssetList);
				
				// ロード完了まで待機する
				while(isLoad)
				{
					// 次の処理を遅延させる
					yield return null;
				}
			}

		} // end of not LoadEnd
	}
	
	/// <summary>
	/// レイヤーに BG はりつけ + エフェクトロード
	/// </summary>
	private IEnumerator BgLoadAndSetCoroutine()
	{
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;

		// ロードファイルリスト作成
		List<string> loadAssetList = new List<string>();

		// ロード中判別フラグ
		bool isLoad = true;
		bool isEffectLoad = true;
		
		// Row from mode, column from final round; see the index constants above.
		int rowResDef = IsSpecialMode ? SPECIAL_BG_RES_DEF_ROW : NORMAL_BG_RES_DEF_ROW;
		int colResDef = colosseumData.IsFinalRound() ? FINAL_BG_RES_DEF_COL : NOT_FINAL_BG_RES_DEF_COL;

		// 背景画像リソースのロード
		string bgTextureName = BG_TEXTURE_NAME_TABLE[rowResDef, colResDef];
		loadAssetList.Add( Toolbox.ResourcesManager.GetAssetTypePath( bgTextureName, ResourcesManager.AssetLoadPathType.Background, false ) );

		// 背景エフェクトリソースのロード
		string bgEffectName = BG_EFFECT_NAME_TABLE[rowResDef, colResDef];
		loadAssetList.Add( Toolbox.ResourcesManager.GetAssetTypePath( bgEffectName, ResourcesManager.AssetLoadPathType.Effect2D, false ) );

		// ロード開始
		if( loadAssetList.Count != 0)
		{
			StartCoroutine( Toolbox.ResourcesManager.LoadAssetGroupAsync( loadAssetList, ()=>{ isLoad = false; } ) );
			_assetPathList.AddRange(loadAssetList);
			
			// ロード完了まで待機する
			while(isLoad)
			{
				// 次の処理を遅延させる
				yield return null;
			}
		}
		
		// エフェクトロード
		GameObject effectObj = GameObject.Instantiate( Toolbox.ResourcesManager.LoadObject<GameObject>( Toolbox.ResourcesManager.GetAssetTypePath( bgEffectName, ResourcesManager.AssetLoadPathType.Effect2D, true ), true, false ) ) as GameObject;
		effectObj.transform.SetParent( _bgEffectRoot.transform );
		effectObj.transform.localScale = EFFECT_SCALE;
		// The shader helper returns more paths to release and signals completion through the
		// callback that clears isEffectLoad.
		_assetPathList.AddRange( GameMgr.GetIns().GetEffectMgr().SetUIParticleShader( _bgEffectRoot, ()=>{ isEffectLoad = false; }, false, false ) );
		// ロード完了まで待機する
		while(isEffectLoad)
		{
			// 次の処理を遅延させる
			yield return null;
		}
		
		// アクティブ化
		_bgEffectRoot.SetActive( true );
		
		// BGリソースセット
		Texture texture = Toolbox.ResourcesManager.LoadObject<Texture>(
			Toolbox.ResourcesManager.GetAssetTypePath( bgTextureName, ResourcesManager.AssetLoadPathType.Background, true ), true, false );
		_bgTexture.mainTexture = texture;
	}
		
	/// <summary>
	/// カード一覧表示初期化
	/// </summary>
	private void CardInit()
	{
		ArenaColosseum colosseumData = Data.ArenaData.ColosseumData;
		DeckData colosseumDeck = colosseumData.DeckList[0]; // デッキ情報
		
		_bgMask.SetActive( false );
		
		if(colosseumData.IsTwoPickRule) {
			// クラスを入れる
			TwoPickClassSet( colosseumDeck.GetDeckClassID(), colosseumData.TwoPickData.CandidateChaos.SelectedChaosId );
		}
		
		string deckName;
		if(colosseumData.IsTwoPickRule) {
			// Two-pick decks show no deck name, matching SetLabelPositionToNoDeckName in
			// onFirstStart.
			deckName = null;
		} else {
			deckName = colosseumDeck.GetDeckName();
		}
		
		
		// 編成画面初期化
		_uiCardListClass.Init( gameObject, CardDetail, deckName, OnClickDetailBtnClose, LayerMask.LayerToName( DetailLayer ), false,
		                      (CardBasePrm.ClanType)colosseumDeck.GetDeckClassID(), _deckCardMax );
		_uiCardListClass.SetFormat( colosseumData.DeckFormat, null );
		
		// カオスの場合は、カード一覧編成の上部に表示
		if( colosseumData.Rule == ArenaColosseum.eRule.TwoPickChaos ) {
			int chaosId = Data.ArenaData.ColosseumData.TwoPickData.CandidateChaos.SelectedChaosId;
			if( chaosId != 0 ) {
				_uiCardListClass.SetClassName( ChaosUtil.GetDeckName( chaosId ) );
			}
		}
		
		// 一覧表示
		if(!colosseumDeck.IsNoCard())
		{
			List<int> cardIdList = new List<int>();
			cardIdList.AddRange( colosseumDeck.GetCardIdList() );
			
			// カードIDListの並び変え
			List<int> sortCardList = UIManager.GetInstance ().getUIBase_CardManager().SortIDList( cardIdList, CardMaster.CardMasterId.Default, false );
			foreach( int cardId in sortCardList ) {
				_uiCardListClass.addScrollItem( cardId, false, false, false );
			}

			// デッキ上限枚数の変更
			if( colosseumData.IsDeckMaxNumberChange ) {
				_uiCardListClass.SetMaxCardNum( colosseumData.DeckMaxNumber );
			}
		}
	}
	#endregion ロード画面表示処理

	#region スペシャルモード専用処理
	/// <summary>
	/// Locks view changes, loads the special atlas asynchronously, applies it once it is ready and
	/// then unlocks. The path joins _assetPathList so onClose releases it.
	/// </summary>
	private void PrepareSpecialAtlas()
	{
		UIManager uiMgr = UIManager.GetInstance();
		
		_specialAtlasTargetList = new GameObject[]{
			uiMgr.UIManagerRoot.gameObject,
			uiMgr.UIRootSystem.gameObject
		};

		// Kept locked until the load callback below decrements the count, so the scene cannot
		// change while the atlas is pending.
		uiMgr.Force_Increment_LockCountChangeView();

		ResourcesManager resMgr = Toolbox.ResourcesManager;
		string path = resMgr.GetAssetTypePath( SPECIAL_ATLAS_NAME, ResourcesManager.AssetLoadPathType.GrandPrixSpecialAtlas, false );
		_assetPathList.Add( path );

		StartCoroutine(
			resMgr.LoadAssetAsync(
				path,
				()=>{
					_specialAtlas = resMgr.LoadObject<GameObject>(
						resMgr.GetAssetTypePath( SPECIAL_ATLAS_NAME, ResourcesManager.AssetLoadPathType.GrandPrixSpecialAtlas, true ), true, false ).GetComponent<UIAtlas>();

                    ChangeSpriteAtlasToSpecial();
					uiMgr.Force_Decrement_LockCountChangeView();
				}
			)
		);
	}

	private void ChangeSpriteAtlasToSpecial()
	{
        if (_specialAtlas != null)
        {
            // Swaps sprites under both target roots to the special atlas; LateUpdate repeats this
            // every frame.
            SpriteAtlasChanger.Exec(_specialAtlas, _specialAtlasTargetList, true, true);
        }
	}

	private void UndoAtlasChangedSprite()
	{
		if (_specialAtlas != null) {
			// Reverses the swap done with this atlas; skipped if the atlas never loaded.
			SpriteAtlasChanger.Undo( _specialAtlas );
		}
	}

	/// <summary>
	/// Applies special-mode gradients and outlines to the back button, the footer, the orb labels
	/// and the win count. Only the footer labels are saved first, and UndoChangedLabel restores
	/// only those.
	/// </summary>
	private void ChangeLabelToSpecial()
	{
		UILabel[] footerLabelList = UIManager.GetInstance()._Footer.UnderButtonLabels;

		// セーブ
		for (int i = 0; i < footerLabelList.Length; i++) {
			UILabelTemporarySaved.SaveParam( footerLabelList[i] );
		}

		// 戻るボタン
		{
			UILabel label = _topBar.BackButtonLabel;
		
			label.applyGradient = true;
			label.gradientTop = ColorCode.Get( eColorCodeId.GP_SP_BACK_BTN_GRAD_TOP );
			label.gradientBottom = ColorCode.Get( eColorCodeId.GP_SP_BACK_BTN_GRAD_BOTTOM );
		}

		// フッターボタン
		for (int i = 0; i < footerLabelList.Length; i++) {
			UILabel label = footerLabelList[i];

		    label.applyGradient = true;
			label.gradientTop = ColorCode.Get( eColorCodeId.GP_SP_FOOTER_GRAD_TOP );
			label.gradientBottom = ColorCode.Get( eColorCodeId.GP_SP_FOOTER_GRAD_BOTTOM );
			label.effectStyle = UILabel.Effect.Outline8;
			label.effectColor = ColorCode.Get(eColorCodeId.GP_SP_FOOTER_OUTLINE);
		}

		// オーブ
		for (int i = 0; i < BattleOrbs.Length; i++) {
			UILabel[] labels = BattleOrbs[i].labels;

			// Orb label 0 (title) gets a flat colour; labels 1 (win) and 2 (lose) get gradients
			// and outlines.
			labels[0].color = ColorCode.Get( eColorCodeId.GP_SP_MATCH_COLOR );

			UILabel label = labels[1];
			label.applyGradient = true;
			label.gradientTop = ColorCode.Get( eColorCodeId.GP_SP_WIN_GRAD_TOP );
			label.gradientBottom = ColorCode.Get( eColorCodeId.GP_SP_WIN_GRAD_BOTTOM );
			label.effectStyle = UILabel.Effect.Outline8;
			label.effectColor = ColorCode.Get(eColorCodeId.GP_SP_WIN_OUTLINE);

			label = labels[2];
			label.applyGradient = true;
			label.gradientTop = ColorCode.Get( eColorCodeId.GP_SP_LOSE_GRAD_TOP );
			label.gradientBottom = ColorCode.Get( eColorCodeId.GP_SP_LOSE_GRAD_BOTTOM );
			label.effectStyle = UILabel.Effect.Outline8;
			label.effectColor = ColorCode.Get(eColorCodeId.GP_SP_LOSE_OUTLINE);
		}

		// 戦績数値
		WinLabel.applyGradient = true;
		WinLabel.gradientTop = ColorCode.Get( eColorCodeId.GP_SP_WIN_NUM_GRAD_TOP );
		WinLabel.gradientBottom = ColorCode.Get( eColorCodeId.GP_SP_WIN_NUM_GRAD_BOTTOM );
		WinLabel.effectStyle = UILabel.Effect.Outline8;
		WinLabel.effectColor = ColorCode.Get( eColorCodeId.GP_SP_WIN_NUM_OUTLINE );
		_winNumUnitLabel.applyGradient = true;
		_winNumUnitLabel.gradientTop = ColorCode.Get( eColorCodeId.GP_SP_WIN_NUM_UNIT_GRAD_TOP );
		_winNumUnitLabel.gradientBottom = ColorCode.Get( eColorCodeId.GP_SP_WIN_NUM_UNIT_GRAD_BOTTOM );
		_winNumUnitLabel.effectStyle = UILabel.Effect.Outline8;
		_winNumUnitLabel.effectColor = ColorCode.Get(eColorCodeId.GP_SP_WIN_NUM_UNIT_OUTLINE);
	}

	private void UndoChangedLabel()
	{
		foreach( UILabel label in UIManager.GetInstance()._Footer.UnderButtonLabels ) {
			UILabelTemporarySaved.RestoreParam( label );
		}
	}
	#endregion スペシャルモード専用処理

	#region プロパティ・パスデータの取得処理
	/// <summary>
	/// Orb effect names for each mode; FileLoadAndSetCoroutine preloads the same names that
	/// ColosseumUIInit later creates.
	/// </summary>
	private string GetWinOrbEffectName()
	{
		if (IsSpecialMode) {
			return "cmn_ui_orb_gp_1";
		} else {
			return "cmn_ui_orb_1";
		}
	}
	
	/// <summary>
	/// Returns null in special mode so the effect is created without a colour override.
	/// </summary>
	private eColorCodeId? GetWinOrbEffectColor()
	{
		if (IsSpecialMode) {
			return null;
		} else {
			return eColorCodeId.WIN_ORB_EFFECT_COLOR;
		}
	}
	
	private string GetLoseOrbEffectName()
	{
		if (IsSpecialMode) {
			return "cmn_ui_orb_gp_2";
		} else {
			return "cmn_ui_orb_2";
		}
	}
	
	private eColorCodeId? GetLoseOrbEffectColor()
	{
		if (IsSpecialMode) {
			return null;
		} else {
			return eColorCodeId.LOSE_ORB_EFFECT_COLOR;
		}
	}
	#endregion プロパティ・パスデータの取得処理
}
