/*
 * Drives the two-pick arena screen through a step machine that onMove advances: entry, class
 * choice, card picking, then the matching view with five battle orbs, then the result and reward.
 * Server requests go through TaskManager calls that each name a method on this object (Init,
 * return_arenaPrepare, OnRetireFinish, OnGotReward), and those methods move Step forward.
 * onFirstStart builds the child views and wires the buttons once. onOpen resets Step and the
 * one-shot flags, and onClose releases every asset path gathered in assetPathList. TwoPickInfo
 * data decides where a reopened screen resumes and what the orbs, win icon and reward boxes show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using Wizard;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using Zenvalor;

public class TwoPickUI : ArenaUIBase
{
	#region Constant

	public enum eARENA_MODE
	{
		NONE = 0,

		TWOPICK,
	}

	/// <summary>
	/// Declaration order matters: onClose compares Step with &gt;= SCENE_BATTLE_OK, so only
	/// SCENE_BATTLE_OK and SCENE_RESULT count as "battle started or later".
	/// </summary>
	public enum STEP
	{
		SCENE_INIT = 0,			//イニシャルシーン
		SCENE_INIT_WAIT,
		SCENE_ENTRY,			//エントリーシーン
		SCENE_ENTRY_WAIT,

		SCENE_CLASS_SEL,		//クラス選択
		SCENE_CARD_PICK,		//カードセレクト

		SCENE_BATTLE_OK,		//バトル準備OK
		
		SCENE_RESULT,			//リザルトシーン
	}

	private enum eBattleButtonObjIndex
	{
		WaitEffect = 0,
		DecideEffect,
	}

	/// <summary>
	/// A two-pick deck counts as complete at MAX_PICK_NUM * 2 = 30 card ids; Init_Coroutine uses
	/// that threshold to jump straight to SCENE_BATTLE_OK.
	/// </summary>
	public const int MAX_PICK_NUM = 15;
	#endregion

	#region public ReadOnly Field
	/// <summary>
	/// Collects every asset path loaded for this screen: card and skin art, reward and orb effects,
	/// and shader assets from SetUIParticleShader. onClose hands the whole list to
	/// RemoveAssetGroup.
	/// </summary>
	[System.NonSerialized]
	public List<string> assetPathList = new List<string>();
	#endregion

	#region public Member Field
    /// <summary>
    /// Set in onFirstStart and returned by GetInstance. Init_Coroutine reads it to get
    /// OnPushDetailBtnClose as the card list's close callback.
    /// </summary>
    public static TwoPickUI main;

	/// <summary>
	/// Cast to int and sent to the arena prepare request in Entry, together with payType.
	/// </summary>
	public static eARENA_MODE mode = eARENA_MODE.NONE;
	public static Wizard.ArenaData.eARENA_PAY payType = Wizard.ArenaData.eARENA_PAY.None;
	[HideInInspector]
	public STEP Step = STEP.SCENE_INIT;

	[SerializeField]
	private UIPanel MatchingPanel;

	[HideInInspector]
	public int selectClassId;
	[HideInInspector]
	public int selectSkinId;
	
	[HideInInspector]
	public UICardList _uiCardListClass;
	[SerializeField]
	public UICardList _cardListPrefab;

	[SerializeField]
	public CardDetailUI CardDetailPrefab;
	[HideInInspector]
	public CardDetailUI CardDetail;

	[SerializeField]
	protected GameObject _classSelectPrefab;		//クラス選択用プレハブ
	[SerializeField]
	protected GameObject _cardSelectPrefab;			//カード選択用プレハブ

	[HideInInspector]
	public TwoPickUIClassSelect _classSelectClass;
	[HideInInspector]
	public TwoPickUICardSelect _cardSelectClass;

	[SerializeField]
	private GameObject _bgMask;

	/// <summary>
	/// One-shot guards: onMove runs its step's setup only while the matching flag is false, then
	/// sets it. onOpen clears them, so each step sets up once per opening.
	/// </summary>
	private bool isClassSelect = false;
	private bool isCardPick = false;
	private bool isBattleReady = false;
	private bool isResult = false;

	private const string IconNormalStr = "orb_empty";
	private const string IconWinStr = "orb_win";
	private const string IconLoseStr = "orb_lose";
	private const string TextWinStr = "2pick_win";
	private const string TextLoseStr = "2pick_lose";

	private const string IconCrystalStr = "thumbnail_crystal";
	private const string IconRedEtherStr = "thumbnail_liquid";
	private const string IconCardpackTicketStr = "thumbnail_cardpack_ticket";
    #endregion

	#region Inspecter Field
	[SerializeField]
	private UITexture ClassCharacterTexture;
	[SerializeField]
	private GameObject WindowObj;
	[SerializeField]
	private UISprite WinIcon;
	[SerializeField]
	private UILabel WinLabel;

	[SerializeField]
	private GameObject SelecterObj;
	[SerializeField]
	private NguiObjs RewardGrpObj; //宝箱
	[SerializeField]
	private NguiObjs BattleBtnObj;
	[SerializeField]
	private NguiObjs DeckViewBtnObj;
	[SerializeField]
	private NguiObjs DeckCodeBtnObj;
	[SerializeField]
	private NguiObjs RetireBtnObj;
	[SerializeField]
	private GameObject _notColliderObject;
	[SerializeField]
	private NguiObjs[] BattleOrbs;


	[SerializeField]
	private GameObject ReceiveObject;

	[SerializeField]
	private GameObject _stageSelectObject;
	[SerializeField]
	private NguiObjs RewardGetBtnObj;
	// シェアボタン
	[SerializeField]
	private NguiObjs ShareBtnObj;

	// 結果画面用報酬取得ボタンが押下されたかを判定するためのメンバ
	public bool isGetReward = false;

	[SerializeField]
	private NtShare2PickUI m_ShareTwoPickUIPrefab;

	// Label番号
	private const int TITLE_LABEL = 0;
	private const int WIN_LABEL = 1;
	private const int LOSE_LABEL = 2;

	// 勝利時のObj番号
	private const int WIN_EFFECT_OBJ = 0;
	private const int LOSE_EFFECT_OBJ = 1;

	// Orb演出エフェクトを生成した個数
	private int _loadEffectNum = 0;

	// リザルト画面表示時に棄権状態かを判定するためのメンバ
	private bool isRetire = false;
	#endregion

	#region Const Field

	private const int DetailLayer = 14;
	
	// Orbに表示している勝敗アイコンの標準サイズ
	private const int OrbNormalSize = 70;

	private static readonly Vector3 TRESURE_BOX_TARGET_POS = new Vector3(-26,-27,0);

	// Orbに表示している勝敗アイコンの最小サイズ
	private const int OrbMinSize = 25;
	#endregion

	#region private Member Field
	private DialogBase dialog;

	private TopBar _topBar;

	/// <summary>
	/// Filled once in onFirstStart with the resting local positions. StartMatchingUI offsets the
	/// objects from these positions and tweens them back, so onFirstStart must run before the
	/// matching view appears.
	/// </summary>
	private IDictionary<string, Vector3> defPosDict = new Dictionary<string, Vector3>();

	private bool isFirstLoad = true;

	// 報酬宝箱関連のObjインデックス
	private const int REWARD_GET_BASE_OBJ = 0; // 獲得した報酬のベースになるスプライトのインデックス
	private const int REWARD_ARROW_OBJ = 1; // 報酬間の矢印スプライトのインデックス
	private const int REWARD_NEXT_BASE_OBJ = 2; // 次の報酬のベースになるスプライトのインデックス
	private const int REWARD_GET_TITLE_OBJ = 3; // 獲得した報酬のタイトルスプライトのインデックス
	private const int REWARD_GET_ITEM_OBJ = 4; // 獲得した報酬のアイテムスプライトのインデックス
	private const int REWARD_NEXT_ITEM_OBJ = 5; // 次の報酬のアイテムスプライトのインデックス

	// アイテム宝箱画像関連
	public const string ITEM_BOX_FILE_NAME = "box_2pick_{0}_close"; // アイテム宝箱スプライト名

	// エフェクトオブジェクト格納リスト
	private List<GameObject> _effectObjectList = new List<GameObject>();
	#endregion

	#region const
	// バトル可能回数
	private const int MAX_BATTLE_COUNT = 5;
	#endregion

	#region override

	/// <summary>
	/// Runs once when the screen is created. It registers this as main and sets up a top bar whose
	/// view change returns to the arena new-mode menu. It records the default positions used by the
	/// entry tweens, then instantiates the card list, card detail, class-select and card-select
	/// children and attaches them under this transform at zero offset and unit scale. It also wires
	/// every button's onClick, clearing it first so a handler is never added twice.
	/// </summary>
	public override void onFirstStart()
	{
		IsShowFooterMenu = false;
		UIManager.GetInstance ().ShowFooterMenu (false);
		UIManager.GetInstance ()._Footer.UpdateCurrentIndex ((int)UIManager.ViewScene.MyPage);

		main = this;
		
		Wizard.SystemText _systemText = Wizard.Data.SystemText;

		var changeViewParam = new UIManager.ChangeViewSceneParam ();
		changeViewParam.MyPageMenuIndex = (int)UIManager.ViewScene.MyPage;
		changeViewParam.IsCutCardMotion = true;
		changeViewParam.OnFinishChangeView = () =>
		{
			MyPageMenu.Instance.GoToArenaNewModeMenu ();
		};

		//タイトルバー
		this._topBar = UIManager.GetInstance ().CreateTopBar (this.gameObject, _systemText.Get ("Arena_0002"), UIManager.ViewScene.MyPage, false, changeViewParam);

		defPosDict["ClassObj"] = ClassCharacterTexture.transform.localPosition;
		defPosDict["BattleBtnObj"] = BattleBtnObj.transform.localPosition;
		defPosDict["WindowObj"] = WindowObj.transform.localPosition;

		// Numbers the orbs from 1: orb index 0 gets "Common_0103" filled with "1", index 4 with
		// "5".
		for(int i=0; i<BattleOrbs.Length; i++)
		{
			BattleOrbs[i].labels[0].text = _systemText.Get("Common_0103" ,(i+1).ToString());
		}

		DeckViewBtnObj.labels[0].text = _systemText.Get("Arena_0009");
		DeckCodeBtnObj.labels[0].text = _systemText.Get("Card_0143");
		RetireBtnObj.labels[0].text = _systemText.Get("Common_0051");

		//カード一覧
		this._uiCardListClass = Object.Instantiate<UICardList>(_cardListPrefab).GetComponent<UICardList>();
		_uiCardListClass.SetActive(false);
		_uiCardListClass.SubmitDeckType = Wizard.GenerateDeckCodeTask.SubmitDeckType.TWO_PICK;
		_uiCardListClass.SetFormatIcon("icon_2pick");
		_uiCardListClass.SetLabelPositionToNoDeckName();

		//カード詳細
		this.CardDetail = Object.Instantiate<CardDetailUI>(CardDetailPrefab);
		this.CardDetail.transform.parent = this.transform;
		this.CardDetail.transform.localPosition = Vector3.zero;
		this.CardDetail.transform.localScale = Vector3.one;
		// The detail view is put on DetailLayer (14). Init_Coroutine passes the same layer's name
		// to the card list, so both views agree on it.
		this.CardDetail.Initialize(TwoPickUI.DetailLayer, Wizard.CardMaster.CardMasterId.Default, null);
		this.CardDetail.gameObject.SetActive(false);

		// クラス選択画面プレハブ生成
		GameObject classSelectObject = Instantiate(this._classSelectPrefab);
		this._classSelectClass = classSelectObject.AddComponent<TwoPickUIClassSelect>();
		this._classSelectClass.transform.parent = this.transform;
		this._classSelectClass.transform.localPosition = Vector3.zero;
		this._classSelectClass.transform.localScale = Vector3.one;
		this._classSelectClass.ParentObject = this.gameObject;
		this._classSelectClass.LoadAssetList = this.assetPathList;
		// Choosing a class in the class-select view calls ClassCharaSet, which moves Step to
		// SCENE_CARD_PICK.
		this._classSelectClass.DecideAction = this.ClassCharaSet;

		// カード選択画面プレハブ生成
		GameObject cardSelectObject = Instantiate(this._cardSelectPrefab);
		this._cardSelectClass = cardSelectObject.AddComponent<TwoPickUICardSelect>();
		this._cardSelectClass.transform.parent = this.transform;
		this._cardSelectClass.transform.localPosition = Vector3.zero;
		this._cardSelectClass.transform.localScale = Vector3.one;
		this._cardSelectClass.UiCardList = _uiCardListClass;
		this._cardSelectClass.UiCardDetail = CardDetail;

		_classSelectClass.gameObject.SetActive(false);
		_cardSelectClass.gameObject.SetActive(false);

		BattleBtnObj.buttons[0].onClick.Clear();
		BattleBtnObj.buttons[0].onClick.Add(new EventDelegate(() => OnPushBattleBtn()));

		DeckViewBtnObj.buttons[0].onClick.Clear();
		DeckViewBtnObj.buttons[0].onClick.Add(new EventDelegate(() => OnPushDetailBtnOpen()));

		DeckCodeBtnObj.buttons[0].onClick.Clear();
		// The deck-code button shows a center loading overlay, then requests a code for the stored
		// two-pick deck (class id plus card ids). GenerateDeckCodeSuccessful closes the overlay
		// and shows the code, and failures go to BaseTask's shared handlers.
		DeckCodeBtnObj.buttons[0].onClick.Add(new EventDelegate(() =>
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
			
			// システムローディングを出す
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

			Wizard.GenerateDeckCodeTask task = new Wizard.GenerateDeckCodeTask();
			
			Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck deckInfo = Wizard.Data.TwoPickInfo.deckInfo;
			int classId = deckInfo.classId;
			task.SetParameter(classId, Wizard.GenerateDeckCodeTask.SubmitDeckType.TWO_PICK, deckInfo.cardIds);
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,
				GenerateDeckCodeSuccessful,
				Wizard.BaseTask.OnRequestFailed,
				Wizard.BaseTask.OnFailedErrorCode));
		}));

		RetireBtnObj.buttons[0].onClick.Clear();
		RetireBtnObj.buttons[0].onClick.Add(new EventDelegate(() => OnPushRetireBtn()));

		StartCoroutine(WaitForSetup());
		base.onFirstStart();
		
		if (Cute.Certification.IsBanshuFlag == true)
		{
			// featurephoneは、ステージ選択を不能とする。
			Transform targetObject = transform.Find("MatchingPanel/Window/ButtonBase/StageSelect");
			if (targetObject != null)
			{
				targetObject.gameObject.SetActive(false);
			}
		}

		// シェア周りの処理
		this.ShareBtnObj.labels[0].text = Wizard.Data.SystemText.Get("NtShare_001");
		this.ShareBtnObj.buttons[0].onClick.Clear();
		this.ShareBtnObj.buttons[0].onClick.Add(new EventDelegate(() =>
		{
			NgShareParams ngShareParams = new NgShareParams();
			ngShareParams.mQrType = Zenvalor.QRCodeMgr.QRType.DeckEdit;
			ngShareParams.qrCodeUrlParams = new object[] { Data.TwoPickInfo.deckInfo.classId, (int)GenerateDeckCodeTask.SubmitDeckType.TWO_PICK, Data.TwoPickInfo.deckInfo.cardIds };
			ngShareParams.mWaterPrint = ShareConst.ShareWaterPrint.None;

			// 勝利数に応じたシェア文言を設定
			NgShareConfigTextId textId = (NgShareConfigTextId)(13 + Data.TwoPickInfo.battleResult.winCount);
			ngShareParams.ShareConfigId = textId;

			// For manual sharing, a fresh NtShare2PickUI is instantiated hidden. Only after its
			// resources load is it passed to ShareReplaceBgObj with the same parameters.
			ngShareParams.mOnManualShareing = (channel) =>
			{
				NtShare2PickUI m_ShareTwoPickUI = Instantiate(m_ShareTwoPickUIPrefab);
				m_ShareTwoPickUI.gameObject.SetActive(false);

				m_ShareTwoPickUI.Init();
				m_ShareTwoPickUI.LoadResources(() =>
				{
					NgShareMgr.getInstance().ShareReplaceBgObj(channel, m_ShareTwoPickUI.gameObject, ngShareParams);
				});
			};

			NgShareDialogMgr.getInstance().ShowShareDialog(ngShareParams);
		}));

		// シェア非公開にしているならば非表示
		if (NgShareMgr.IsOpenShare())
		{
			ShareBtnObj.gameObject.SetActive(true);
		}
		else
		{
			ShareBtnObj.gameObject.SetActive(false);
		}

		// 結果画面用報酬獲得ボタンにて押下時のデリゲート登録
		this.RewardGetBtnObj.buttons[0].onClick.Clear();
		this.RewardGetBtnObj.buttons[0].onClick.Add(new EventDelegate(() =>
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			this.Finish();
		}));
	}

	public static TwoPickUI GetInstance()
	{
		return main;
	}

	/// <summary>
	/// Each opening restarts the flow at SCENE_INIT and clears the step guards and retire flag. It
	/// hides the matching panel until SetUpMatching shows it again, and re-enables the battle and
	/// retire buttons that an earlier visit may have greyed out or disabled.
	/// </summary>
	protected override void onOpen()
	{
		this.Step = STEP.SCENE_INIT;
		this.isClassSelect = false;
		this.isCardPick = false;
		this.isBattleReady = false;
		this.isResult = false;
		this.isRetire = false;

		this.MatchingPanel.gameObject.SetActive(false);

		//ボタングレー解除
		this._notColliderObject.SetActive(false);
		this.BattleBtnObj.buttons[0].isEnabled = true;
		UIManager.SetObjectToGrey(this.RetireBtnObj.buttons[0].gameObject, false, true);
		
		if(this.Step != STEP.SCENE_INIT)
		{
			CreateFadeOpen();
		}

		base.onOpen();

		if (UIManager.IsIphoneX)
		{
			this.gameObject.transform.Find("BG").localScale = new Vector3(1.05f, 1.05f, 1.0f);
		}
		
	}

	/// <summary>
	/// Releases what this screen loaded: the collected asset group, the card-select and card-list
	/// data, and any ResourceHandler added by ShowReceivedDialog.
	/// </summary>
	protected override void onClose()
	{
		if (assetPathList != null)
		{
			Toolbox.ResourcesManager.RemoveAssetGroup(assetPathList);
		}

		_cardSelectClass.RemoveData();
		_uiCardListClass.RemoveData();

		ResourceHandler handler = gameObject.GetComponent<ResourceHandler> ();
		if (handler != null) 
		{
			handler.UnloadAll ();
		}

		// ボタンによる画面遷移で行われるはずなので
		// 戦闘開始以降に戻ってきた場合はフッターメニューを非表示にしておく
		if (Step >= STEP.SCENE_BATTLE_OK)
		{
			UIManager.GetInstance().ShowFooterMenu(false);
		}
	}
	#endregion
	
	#region 自由処理関数

	private void CreateFadeOpen()
	{
		UIManager.GetInstance().OnReadyViewScene(true);
	}
		
	// 初期化の待機
	IEnumerator WaitForSetup()
	{
		while (!Global.IS_LOAD_ALLDONE) 
		{
			yield return null;
		}

		if (this.isFirstLoad == true) 
		{
			this.isFirstLoad = false;
		}
	}

	public override int GetHashCode()
	{
		return base.GetHashCode ();
	}

	public override void assetBundleEnd()
	{
		base.assetBundleEnd();
	}


	/// <summary>
	/// Called repeatedly. It acts on the current Step. SCENE_INIT and SCENE_ENTRY each fire one
	/// request and switch at once to their _WAIT step, which has no case, so nothing happens until
	/// the request's callback sets a new Step. The later steps set up once, guarded by their flags.
	/// </summary>
	public override void onMove()
	{
		base.onMove();

		switch(this.Step)
		{

		case STEP.SCENE_INIT:
			// "Init" names the method to call on this game object when the arena top data arrives.
			// Init then starts Init_Coroutine.
			TaskManager.GetInstance().StartArenaTopTaskData(this.gameObject, "Init", 1);
			this.Step = STEP.SCENE_INIT_WAIT;
			break;

		case STEP.SCENE_ENTRY:
			Entry();
			this.Step = STEP.SCENE_ENTRY_WAIT;
			break;

		case STEP.SCENE_CLASS_SEL:
			if (this.isClassSelect == false) 
			{ 
				this.isClassSelect = true;
			}
			break;

		// Hides class selection and starts the card-select view. This is reached after
		// ClassCharaSet, either from the class-select decision or from Init_Coroutine resuming a
		// deck in progress.
		case STEP.SCENE_CARD_PICK:
			if (this.isCardPick == false) 
			{ 
				this.isCardPick = true;
				this._classSelectClass.gameObject.SetActive(false);
				this._cardSelectClass.gameObject.SetActive(true);
				this._cardSelectClass.Init();
			}
			break;

		case STEP.SCENE_BATTLE_OK:

			if (this.isBattleReady == false) 
			{
				this.isBattleReady = true;

				// The battle button shows the number of the coming battle: with 2 results recorded
				// it shows 3.
				this.BattleBtnObj.labels[0].text = Data.SystemText.Get("Arena_0051" , (Data.TwoPickInfo.battleResult.resultList.Count + 1).ToString());

				this.RewardGrpObj.objs[REWARD_GET_BASE_OBJ].SetActive(true);
				this.RewardGrpObj.objs[REWARD_ARROW_OBJ].SetActive(true);
				this.RewardGrpObj.objs[REWARD_NEXT_BASE_OBJ].SetActive(true);
				this.RewardGrpObj.labels[TITLE_LABEL].text = Data.SystemText.Get("Arena_0017");
				this.RewardGrpObj.labels[WIN_LABEL].text = Data.SystemText.Get("Arena_0018");

				// フッターメニュー表示
				UIManager.GetInstance().ShowFooterMenu(true);

				// SetUpMatching may itself move Step to SCENE_RESULT when five battles are done or
				// the run was retired, so the result setup follows on a later onMove.
				this.SetUpMatching();
				BattleBtnObj.gameObject.SetActive(true);
				RewardGetBtnObj.gameObject.SetActive(false);
				ShareBtnObj.gameObject.SetActive(false);
			}
			break;

		// On the result screen the retire button is greyed out and the battle button hidden. The
		// reward button is shown unless the run ended by retiring.
		case STEP.SCENE_RESULT:

			if (this.isResult == false) 
			{
				this.isResult = true;

				UIManager.SetObjectToGrey(RetireBtnObj.buttons[0].gameObject, true, true);

				if (this.isRetire == false)
				{
					this.BattleBtnObj.labels[0].text = Data.SystemText.Get("Arena_0027");
					RewardGetBtnObj.gameObject.SetActive(true);
				}
				else
				{
					RewardGetBtnObj.gameObject.SetActive(false);
				}
				
				RewardGrpObj.objs[REWARD_GET_BASE_OBJ].SetActive(true);
				RewardGrpObj.objs[REWARD_ARROW_OBJ].SetActive(false);
				RewardGrpObj.objs[REWARD_NEXT_BASE_OBJ].SetActive(false);
				this.BattleBtnObj.gameObject.SetActive(false);

				// isGetReward is set by the reward dialog's button. Once it is true, the reward
				// button stays disabled and shows the "received" text.
				if (this.isGetReward)
				{
					this.RewardGetBtnObj.labels[0].text = Data.SystemText.Get("Mail_0021");
					this.RewardGetBtnObj.buttons[0].SetState(UIButtonColor.State.Disabled, true);
					this.RewardGetBtnObj.buttons[0].isEnabled = false;
				}
				else
				{
					// 手に入れた報酬条件で名称が異なるので対応（id:2298）
					this.RewardGetBtnObj.labels[0].text = Data.SystemText.Get("Nt_TwoPick_001");
					this.RewardGetBtnObj.buttons[0].SetState(UIButtonColor.State.Normal, true);
					this.RewardGetBtnObj.buttons[0].isEnabled = true;
				}

				// シェア非公開にしているならば非表示
				if (NgShareMgr.IsOpenShare())
				{
					ShareBtnObj.gameObject.SetActive(true);
				}
				else
				{
					ShareBtnObj.gameObject.SetActive(false);
				}
			}
			break;
		}
	}

	void Init()
	{
		StartCoroutine (this.Init_Coroutine());
	}

	/// <summary>
	/// Decides where the screen resumes from TwoPickInfo's prepare state. CARD_SELECT or
	/// SETTING_COMPLETED restore the chosen class and deck. CLASS_SELECT shows the three candidate
	/// classes. Any other state starts fresh at SCENE_ENTRY. Needed assets are loaded first and
	/// their paths added to assetPathList.
	/// </summary>
	IEnumerator Init_Coroutine()
	{
		Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck userDeck = Data.TwoPickInfo.deckInfo;

		List<int> initLoadCardsIDList = new List<int>();

        bool is_load = true;

        List<string> AssetPathList = new List<string>();
		if ((Data.TwoPickInfo.GetPrepareState() == Wizard.Scripts.Network.Data.TaskData.Arena.TwoPickInfo.PREPARE_STATE.CARD_SELECT)
			|| (Data.TwoPickInfo.GetPrepareState() == Wizard.Scripts.Network.Data.TaskData.Arena.TwoPickInfo.PREPARE_STATE.SETTING_COMPLETED))
		{
			// ロード先をクラスのキャラ差分とカードリストに変更
			this.selectClassId = Data.TwoPickInfo.classInfo.selectedClassId;
			this.selectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(this.selectClassId, true).skin_id;
			// The skin id is formatted with two digits, so skin 5 loads the ClassCharaBase asset
			// "05".
			AssetPathList.Add(Toolbox.ResourcesManager.GetAssetTypePath(this.selectSkinId.ToString("00") ,
				ResourcesManager.AssetLoadPathType.ClassCharaBase,
				isPrefix: false));
		}

		if(userDeck != null)
		{
			initLoadCardsIDList.AddRange(userDeck.cardIds);
		}
		// Card art paths are requested for every card already in the deck. With no deck, an empty
		// id list is passed and only the skin path, if any, is loaded.
		AssetPathList.AddRange(this._uiCardListClass.GetLoadFileList(initLoadCardsIDList));

        if (AssetPathList.Count > 0)
        {
            StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(AssetPathList,
                () => {  
                    // The load callback clears is_load, and the loop below yields each frame until
                    // then. When there are no paths, the wait is skipped.
                    is_load = false;
                },true));

            assetPathList.AddRange(AssetPathList);

            while (is_load)
                yield return null;
        }

		// 勝敗が決まっている場合は、幕を閉じる（準備シーン来るタイミングで幕消えるように変更）
		if (Data.TwoPickInfo.GetPrepareState() == Wizard.Scripts.Network.Data.TaskData.Arena.TwoPickInfo.PREPARE_STATE.SETTING_COMPLETED)
		{
			this._bgMask.SetActive(false);
		}

		if ((Data.TwoPickInfo.GetPrepareState() == Wizard.Scripts.Network.Data.TaskData.Arena.TwoPickInfo.PREPARE_STATE.CARD_SELECT)
			|| (Data.TwoPickInfo.GetPrepareState() == Wizard.Scripts.Network.Data.TaskData.Arena.TwoPickInfo.PREPARE_STATE.SETTING_COMPLETED))
		{
			// デッキ作成完了までならば、クラスのキャラ差分を読み込む
			if (userDeck.cardIds.Length >= MAX_PICK_NUM * 2)
			{
				this.ClassCharaSet(userDeck.classId);
				this.Step = STEP.SCENE_BATTLE_OK;
			}
			else
			{
				this.ClassCharaSet(userDeck.classId);
			}
			_uiCardListClass.Init(this.gameObject, CardDetail, null, GetInstance().OnPushDetailBtnClose, LayerMask.LayerToName(DetailLayer), false, (CardBasePrm.ClanType)userDeck.classId, 30);
			List<int> cardListTemp = new List<int>();
			cardListTemp.AddRange(userDeck.cardIds);
			// Cards are added to the deck list in the order returned by the card manager's
			// SortIDList, not in pick order.
			List<int> cardList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(cardListTemp, Wizard.CardMaster.CardMasterId.Default, false);
			for (int i = 0; i < cardList.Count; i++)
			{
				this._uiCardListClass.addScrollItem(cardList[i], false, false, false);
			}
			this._uiCardListClass.ShowQRCode();
			this._uiCardListClass.isNeedShareToFriendBtn = false;
			// The fade-in is delayed 0.3 seconds here, while the other branches call
			// CreateFadeOpen at once.
			Invoke ("CreateFadeOpen", 0.3f);
		}
		else if(Data.TwoPickInfo.GetPrepareState() == Wizard.Scripts.Network.Data.TaskData.Arena.TwoPickInfo.PREPARE_STATE.CLASS_SELECT)
		{
			// クラス選択位から始める場合
			this._classSelectClass.Init(_topBar);
			this._classSelectClass.gameObject.SetActive(true);
			// The server gives exactly three candidate classes for a run resumed at class
			// selection.
			int[] classIds = new int[]
				{
					Data.TwoPickInfo.classInfo.classId1,
					Data.TwoPickInfo.classInfo.classId2,
					Data.TwoPickInfo.classInfo.classId3,
				};
			this._classSelectClass.setClass(classIds);
			this.Step = STEP.SCENE_CLASS_SEL;

			// 幕開け
			CreateFadeOpen();

			_uiCardListClass.Init(this.gameObject, CardDetail, null, GetInstance().OnPushDetailBtnClose, LayerMask.LayerToName(DetailLayer), false);//最初のマスターデータのみ
		}
		else
		{
			// タイトル画面から押下による遷移ならばここへ
			this.Step = STEP.SCENE_ENTRY;
			CreateFadeOpen();
			this._classSelectClass.Init(_topBar);
			this._classSelectClass.gameObject.SetActive(true);
			_uiCardListClass.Init(this.gameObject, CardDetail, null, GetInstance().OnPushDetailBtnClose, LayerMask.LayerToName(DetailLayer), false);//最初のマスターデータのみ
		}
		
		_uiCardListClass.SetShareButtonUse(true);
	}

	public void OnPushDetailBtnOpen()
	{
		this._uiCardListClass.SetActive (true);
		this._uiCardListClass.ResetScroll ();

		GameMgr.GetIns().GetSoundMgr().PlaySe (Se.TYPE.SYS_BTN_DECIDE);
	}

	public void OnPushDetailBtnClose()
	{
		this._uiCardListClass.SetActive (false);
	}

	public void OnPushStageSelect()
	{
		GameObject obj = Instantiate (this._stageSelectObject);

		var _systemText = Wizard.Data.SystemText;

		dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetObj(obj);
		dialog.SetTitleLabel(_systemText.Get("Common_0021"));
		dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		GameMgr.GetIns().GetSoundMgr().PlaySe (Se.TYPE.SYS_BTN_DECIDE);
	}

	/// <summary>
	/// The battle button is disabled first so a second tap cannot start another transition. If
	/// battles remain and the run is not retired, the deck is stored in DataMgr as the selected
	/// two-pick deck with the two-pick sleeve, and the view moves to RankMatch. If the count equals
	/// the maximum, the run is finished instead.
	/// </summary>
	private void OnPushBattleBtn()
	{
		int battleCount = Data.TwoPickInfo.battleResult.resultList.Count;
		int maxBattleCount = Data.TwoPickInfo.entryInfo.maxBattleCount;
		bool isRetire = Data.TwoPickInfo.entryInfo.isRetire;

		this.BattleBtnObj.buttons[0].isEnabled = false;

		if (battleCount < maxBattleCount && !isRetire)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
			this.BattleBtnObj.objs[(int)eBattleButtonObjIndex.WaitEffect].SetActive(false);
			this.BattleBtnObj.objs[(int)eBattleButtonObjIndex.DecideEffect].SetActive(true);
			
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck _deck = Wizard.Data.TwoPickInfo.deckInfo;

			Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_BATTLE_DECK_CLASSID, _deck.classId);

			// With no card ids, nothing past this check happens and the button stays disabled.
			if (_deck.cardIds != null)
			{
				GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.TwoPick;
				GameMgr.GetIns().GetDataMgr().TwoPickFormat = TwoPickFormat.Normal;

				dataMgr.SetSelectDeckId(_deck.entryId);
				dataMgr.SetSelectDefDeck(isDefDeck: false);
				dataMgr.SetPlayerCharaIdByClassId(this.selectClassId, isPrefix: true);
				dataMgr.SetCurrentDeckData(_deck.cardIds);
				//2pickスリーブを適用させる
				dataMgr.SetPlayerSleeveId(Wizard.Data.Load.data._challengeConfig.TwoPickSleeveId);

				Wizard.LocalLog.AccumulateTraceLog("TwoPickForRankMatch");
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.RankMatch);
			}
		}
		else if (battleCount == maxBattleCount)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			Finish();
		}
	}

	/// <summary>
	/// Asks for confirmation. The dialog's red button calls OnRetireReady by name, which sends the
	/// retire request, and its reply calls OnRetireFinish.
	/// </summary>
	private void OnPushRetireBtn()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		var _systemText = Wizard.Data.SystemText;

		dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetTitleLabel(_systemText.Get("Common_0051"));
		dialog.SetText(_systemText.Get("Arena_0026"), false);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
		dialog.SetButtonText(_systemText.Get("Dia_Arena_006_Button"));
		dialog.SetReturnMsg(this.gameObject, "OnRetireReady", "", "", "", "");
		dialog.SetPanelDepth(2000);
	}

	private void OnRetireReady()
	{
		TaskManager.GetInstance().StartArenaRetireTaskData(this.gameObject, "OnRetireFinish", 1);
	}

	/// <summary>
	/// After retiring, the step moves to SCENE_RESULT with isRetire set, so onMove hides the reward
	/// button. The reward animation starts right away instead of going through Finish.
	/// </summary>
	private void OnRetireFinish()
	{
		this.Step = STEP.SCENE_RESULT;

		// リザルトで棄権表示用にフラグを立てておく
		this.isRetire = true;

		//戻るボタンでの戻りをブロック
		this._notColliderObject.SetActive (true);
		GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

		// 結果報酬画面表示
		StartCoroutine(this.OnGotReward());
	}

	/// <summary>
	/// Sends the arena finish request and names OnGotReward as the method to call on this object
	/// when it completes.
	/// </summary>
	private void Finish()
	{
		TaskManager.GetInstance().StartArenaFinishTaskData(this.gameObject, "OnGotReward", 1);
	}

	/// <summary>
	///	棄権・結果画面での報酬獲得画面演出
	/// </summary>
	private IEnumerator OnGotReward()
	{
		//戻るボタンでの戻りをブロック
		this._notColliderObject.SetActive(true);
		GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

		// 結果画面用報酬獲得ボタンの文字を取得した(テキストを書き換える)に変更する
		this.RewardGetBtnObj.buttons[0].isEnabled = false;
		this.RewardGetBtnObj.labels[0].text = Data.SystemText.Get("Mail_0021");

		// エフェクトロード
		List<string> loadList = new List<string>();

		// The effect chosen depends on the win count: 0 wins loads "cmn_arena_treasure_1", 4 wins
		// loads "cmn_arena_treasure_5".
		string loadEffectName = "cmn_arena_treasure_" + (Data.TwoPickInfo.battleResult.winCount + 1).ToString();
		loadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(loadEffectName ,
			ResourcesManager.AssetLoadPathType.Effect2D,
			isPrefix: false));

		// The group is loaded with the non-prefixed path, and the object is then fetched with the
		// prefixed form of the same name. Both paths refer to the one effect asset.
		yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(loadList, isPrefix: true));
		assetPathList.AddRange(loadList);

		var tresureEffectObject = Instantiate(
			Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(loadEffectName,
			ResourcesManager.AssetLoadPathType.Effect2D,
			isPrefix:true), true, false) as GameObject) as GameObject;
		tresureEffectObject.transform.SetParent(RewardGrpObj.objs[REWARD_GET_ITEM_OBJ].transform);
		tresureEffectObject.transform.localPosition = Vector3.zero;
		assetPathList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(tresureEffectObject));
		tresureEffectObject.gameObject.SetActive(false);

		if (isRetire)
		{
			RewardGrpObj.objs[REWARD_ARROW_OBJ].SetActive(false);
			RewardGrpObj.objs[REWARD_NEXT_BASE_OBJ].SetActive(false);
		}
		RewardGrpObj.objs[REWARD_GET_BASE_OBJ].SetActive(true);
		RewardGrpObj.objs[REWARD_GET_TITLE_OBJ].SetActive(false);

		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_2PICK_BOX_OPEN);
		yield return new WaitForSeconds(1.0f);

		// 宝箱演出開始
		RewardGrpObj.objs[REWARD_GET_ITEM_OBJ].GetComponent<UISprite>().enabled = false;
		tresureEffectObject.SetActive(true);
		yield return new WaitForSeconds(2.5f);
		
		// 受け取るボタンでの戻りをブロック解除
		this._notColliderObject.SetActive(false);
		GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
		ShowReceivedDialog();
	}

	/// <summary>
	/// Reads the generated code from Data.GenerateDeckCode and shows it in a small dialog. The blue
	/// button copies the code to the clipboard and confirms with a message that includes the code.
	/// </summary>
	private void GenerateDeckCodeSuccessful(Cute.NetworkTask.ResultCode error)
	{
		// システムローディングを非表示に
		UIManager.GetInstance().closeInSceneCenterLoading (true, false);
		
		string deckCode = Data.GenerateDeckCode.deck_code;
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose (false);
		dialog.SetSize (DialogBase.Size.S);
		dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Card_0120"));
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
		dialog.SetText(Wizard.Data.SystemText.Get("Card_0128" ,deckCode) ,false);
		dialog.SetButtonText(Wizard.Data.SystemText.Get("Card_0133"), Wizard.Data.SystemText.Get("Common_0008"));

		dialog.onPushButton1 = () =>
		{
			NativePluginWrapper.SetStringToClipboard(deckCode);
			UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Card_0132" ,deckCode) , "");
		}; 
	}

	/// <summary>
	/// Sends the prepare request with mode and payType as ints. It shows an in-scene loading
	/// overlay that return_arenaPrepare closes when the candidate classes arrive.
	/// </summary>
	private void Entry()
	{
		TaskManager.GetInstance().StartArenaPrepareData(this.gameObject, "return_arenaPrepare", (int)TwoPickUI.mode, (int)payType);
		UIManager.GetInstance().createInSceneLoading(false, false, true);
	}

	/// <summary>
	/// Fills class selection with the candidate class ids from the entry reply and refreshes the
	/// crystal and rupy counts the entry may have spent. It then lets onMove continue at
	/// SCENE_CLASS_SEL.
	/// </summary>
	private void return_arenaPrepare()
	{
		UIManager.GetInstance().closeInSceneLoading(true);
		int[] classIds = Wizard.Data.TwoPickEntry.candidateClassIds;
		this._classSelectClass.setClass(classIds);
		UIManager.GetInstance().UpDateCrystalNum();
		UIManager.GetInstance().UpDateRupyNum();
		this.Step = STEP.SCENE_CLASS_SEL;
	}

	/// <summary>
	/// Stores the chosen class and its skin id, moves Step to SCENE_CARD_PICK, and restricts the
	/// card list to that class's clan. chaosId is accepted but not read here.
	/// </summary>
	public void ClassCharaSet(int classId, int chaosId = 0)
	{
		this.selectClassId = classId;
		this.selectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(this.selectClassId, true).skin_id;		
		this.Step = STEP.SCENE_CARD_PICK;
		this._uiCardListClass.SetClan((CardBasePrm.ClanType)classId);
	}

	/// <summary>
	/// Lays out the matching view from the battle results. Orbs before totalBattle show win or lose
	/// and load their effects, the orb at totalBattle gets the selector, and later orbs are small
	/// and empty. It also sets the win icon, reward boxes and class art, and starts the entry
	/// animation.
	/// </summary>
	private void SetUpMatching()
	{
		int totalBattle = Data.TwoPickInfo.battleResult.resultList.Count;
		
		int win = Data.TwoPickInfo.battleResult.winCount;
		bool isRetire = Data.TwoPickInfo.entryInfo.isRetire;

		// With five battles played there is no next orb, so the selector is hidden.
		if (totalBattle < MAX_BATTLE_COUNT)
		{
			this.SelecterObj.gameObject.SetActive(true);
		}
		else
		{
			this.SelecterObj.gameObject.SetActive(false);
		}

		this._loadEffectNum = 0;

		//残り対戦
		for (var i = 0; i < MAX_BATTLE_COUNT; i++)
		{
			BattleOrbs[i].objs[(int)eBattleOrbObjIndex.BATTLE_EFF_OBJ_INDEX_WIN].SetActive (false);
			BattleOrbs[i].objs[(int)eBattleOrbObjIndex.BATTLE_EFF_OBJ_INDEX_LOSE].SetActive (false);

			int orbNumber = i;
			// Example with 2 battles played: orbs 0 and 1 show results, orb 2 holds the selector,
			// and orbs 3 and 4 shrink to OrbMinSize (25).
			if (i < totalBattle)
			{
				BattleOrbs[i].sprites[0].width = OrbNormalSize;
				BattleOrbs[i].sprites[0].height = OrbNormalSize;
				BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_NUM].gameObject.SetActive(true);
				BattleOrbs[i].sprites[0].spriteName = Data.TwoPickInfo.battleResult.resultList[i] ? IconWinStr : IconLoseStr;
				// エフェクトロード前にシーン変化する場合もあるので加算
				++this._loadEffectNum;

				if (Data.TwoPickInfo.battleResult.resultList[i])
				{
					BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_WIN_END].gameObject.SetActive(true);
					BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_LOSE_END].gameObject.SetActive(false);

					// The effect is collected and the counter lowered only in the load callback.
					// LoadEffectWaitCoroutine therefore starts the effects only after every
					// finished orb has loaded.
					assetPathList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(BattleOrbs[i].objs[(int)eBattleOrbObjIndex.BATTLE_EFF_OBJ_INDEX_WIN].gameObject, () =>
					{
						this._effectObjectList.Add(this.BattleOrbs[orbNumber].objs[(int)eBattleOrbObjIndex.BATTLE_EFF_OBJ_INDEX_WIN]);
						// エフェクトロード済な旨をカウントダウン
						--this._loadEffectNum;
					}));
				}
				else
				{
					BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_WIN_END].gameObject.SetActive(false);
					BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_LOSE_END].gameObject.SetActive(true);

					assetPathList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(BattleOrbs[i].objs[(int)eBattleOrbObjIndex.BATTLE_EFF_OBJ_INDEX_LOSE].gameObject, () =>
					{
						this._effectObjectList.Add(this.BattleOrbs[orbNumber].objs[(int)eBattleOrbObjIndex.BATTLE_EFF_OBJ_INDEX_LOSE]);
						// エフェクトロード済な旨をカウントダウン
						--this._loadEffectNum;
					}));
				}
			}
			else if( i > totalBattle)
			{
				BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_NUM].gameObject.SetActive(true);
				BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_WIN_END].gameObject.SetActive(false);
				BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_LOSE_END].gameObject.SetActive(false);
				BattleOrbs[i].sprites[0].spriteName = IconNormalStr;
				BattleOrbs[i].sprites[0].width = OrbMinSize;
				BattleOrbs[i].sprites[0].height = OrbMinSize;
			}
			else
			{
				BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_NUM].gameObject.SetActive(true);
				BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_WIN_END].gameObject.SetActive(false);
				BattleOrbs[i].labels[(int)eBattleOrbTextIndex.BATTLE_LOSE_END].gameObject.SetActive(false);
				BattleOrbs[i].sprites[0].spriteName = IconNormalStr;

				//セレクトさせるオブジェはOrbの親にさせるように
				SelecterObj.transform.SetParent(BattleOrbs[i].gameObject.transform);
				SelecterObj.transform.localPosition = BattleOrbs[i].sprites[0].transform.localPosition;
			}
		}

		WinLabel.text = win.ToString();
		WinLabel.gameObject.SetActive(false);
		if(win > 0)
		{
			// Two wins selects "nt_arena_win_02". Zero wins uses the plain "arena_win" sprite.
			WinIcon.spriteName = "nt_arena_win_0" + win;
		}
		else
		{
			WinIcon.spriteName = "arena_win";
		}

		int height = WinIcon.GetAtlasSprite().height;
		int width = WinIcon.GetAtlasSprite().width;

		// The icon is drawn at half its atlas size: a 200x120 sprite is shown at 100x60.
		height = height / 2;
		width = width / 2;

		WinIcon.width = width;
		WinIcon.height = height;

		MatchingPanel.gameObject.SetActive(true);
		// The panel is turned on but left transparent. StartMatchingUI sets alpha to 1 only after
		// the objects are moved to their off-screen start positions.
		MatchingPanel.alpha = 0;

		// 報酬宝箱スプライトが空になっていたので挿入
		RewardGrpObj.objs[REWARD_GET_ITEM_OBJ].GetComponent<UISprite>().spriteName =
			string.Format(ITEM_BOX_FILE_NAME, win.ToString("00"));
		// 勝敗結果によっては報酬箱関連の画像が非表示になるので表示しておく
		if (totalBattle < MAX_BATTLE_COUNT)
		{
			RewardGrpObj.objs[REWARD_NEXT_ITEM_OBJ].GetComponent<UISprite>().spriteName =
				string.Format(ITEM_BOX_FILE_NAME, (win + 1).ToString("00"));
		}

		if (totalBattle >= MAX_BATTLE_COUNT || isRetire == true)
		{
			this.Step = STEP.SCENE_RESULT;
		}
		
		this.selectClassId = Data.TwoPickInfo.classInfo.selectedClassId;
		this.selectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(this.selectClassId, true).skin_id;

		Texture skinTex = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(this.selectSkinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase,true), true, false) as Texture;
		ClassCharacterTexture.mainTexture = skinTex;

		BattleBtnObj.objs[(int)eBattleButtonObjIndex.WaitEffect].SetActive(false);
		BattleBtnObj.objs[(int)eBattleButtonObjIndex.DecideEffect].SetActive(false);

		TweenAlpha.Begin(this._bgMask, 0.5f, 0.0f);

		this.StartCoroutine(this.StartMatchingUI());
		return;
	}

	/// <summary>
	/// Waits for any fade to end, then moves the class art, window and battle button off by their
	/// entry offsets (larger fixed offsets on iPhone X). It tweens them back to their saved
	/// positions with delays of 0, 0.2 and 0.5 seconds.
	/// </summary>
	private IEnumerator StartMatchingUI()
	{
		while(UIManager.GetInstance().isFading())
		{
			yield return null;
		}

		this.ClassCharacterTexture.transform.localPosition = this.defPosDict["ClassObj"] + LEADER_ENTRY_POSITION;
		this.BattleBtnObj.transform.localPosition = this.defPosDict["BattleBtnObj"] + BATTLE_BUTTON_ENTRY_POSITION;
		this.WindowObj.transform.localPosition = this.defPosDict["WindowObj"] + WINDOW_ENTRY_POSITION;
		
		if(UIManager.IsIphoneX)
		{
			this.BattleBtnObj.transform.localPosition = this.defPosDict["BattleBtnObj"] + Vector3.right * 500;
			this.WindowObj.transform.localPosition = this.defPosDict["WindowObj"] + Vector3.left * 900;
		}

		this.MatchingPanel.alpha = 1;

		// When the class art's tween finishes, it calls OnCompleteWindowMoveTween, which starts
		// the orb effects once they have loaded.
		iTween.MoveTo(this.ClassCharacterTexture.gameObject, iTween.Hash(
			"position", this.defPosDict["ClassObj"],
			"time", 0.5f,
			"delay", 0,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", "OnCompleteWindowMoveTween",
			"oncompletetarget", this.gameObject)
		);
		iTween.MoveTo(this.WindowObj, iTween.Hash(
			"position", this.defPosDict["WindowObj"],
			"time", 0.5f,
			"delay", 0.2f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo)
		);
		// GameObject再生に合わせてSE再生
		StartCoroutine(this.WindowMoveSePlay());

		iTween.MoveTo(this.BattleBtnObj.gameObject, iTween.Hash(
			"position", this.defPosDict["BattleBtnObj"],
			"time", 0.5f,
			"delay", 0.5f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", "OnCompleteBtnMoveTween",
			"oncompletetarget", this.gameObject)
		);

        // The battle button's wait effect is turned on by ActiveButtonEffect only after its shader
        // setup reports completion.
        assetPathList.AddRange (GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(BattleBtnObj.objs[0].gameObject,ActiveButtonEffect));
	}

	private void OnCompleteWindowMoveTween()
	{
		// エフェクトのロードが終わるまで待機する
		StartCoroutine(this.LoadEffectWaitCoroutine());
	}

	/// <summary>
	/// Yields each frame until every orb effect counted in SetUpMatching has loaded, then activates
	/// them all together.
	/// </summary>
	private IEnumerator LoadEffectWaitCoroutine()
	{
		while(this._loadEffectNum > 0)
		{
			yield return null;
		}

		// エフェクト演出開始
		for(int i = 0; i < this._effectObjectList.Count; ++i)
		{
			this._effectObjectList[i].SetActive(true);
		}
	}

	/// <summary>
	/// Checks every frame and plays the window slide sound once, on the first frame the panel
	/// reports the window sprite as visible.
	/// </summary>
	private IEnumerator WindowMoveSePlay()
	{
		UISprite windowBaseSprite = this.WindowObj.GetComponent<UISprite>();
		UIPanel parenetPanel = windowBaseSprite.transform.parent.GetComponent<UIPanel>();
		
		while(true)
		{
			if (parenetPanel.IsVisible(windowBaseSprite))
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_WINDOW_MOVE);
				break;
			}
			yield return null;
		}
	}

	private void ActiveButtonEffect()
	{
		BattleBtnObj.objs[0].SetActive (true);
	}
	
	/// <summary>
	/// 報酬受け取りダイアログ表示
	/// </summary>
	protected void ShowReceivedDialog()
	{
		ReceiveReward receiveReward = gameObject.AddMissingComponent<ReceiveReward>();

		List<ReceivedReward> receivedRewards = Data.TwoPickInfo.entryRewardList;
		var _systemText = Wizard.Data.SystemText;

		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetTitleLabel(_systemText.Get("Mail_0021"));
		dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
		dialog.SetButtonText(_systemText.Get("System_0010"));
		dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
		dialog.SetScrollViewActive(true);
		dialog.SetButtonDelegate
		(
			() => 
			{
				// ダイアログ外から押下で終われる場合があるので
				// 結果画面用報酬獲得ボタンが押下されたかを判定する
				isGetReward = true;

				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
			},
			null,
			null,
			null,
			null
		);
		// Depth 4000 keeps this dialog above the retire dialog, which uses 2000.
		dialog.SetPanelDepth(4000);

		ResourceHandler resourceHandler = gameObject.AddMissingComponent<ResourceHandler>();
		receiveReward.ShowReadDialog(receivedRewards, ReceiveObject, this.gameObject, resourceHandler, dialog);
	}
	#endregion
}
