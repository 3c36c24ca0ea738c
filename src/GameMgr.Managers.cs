using System;
using UnityEngine;
using Wizard;
using Zenvalor;

/// <summary>
/// The game's one manager of managers: it owns the sound, effect, prefab, input, object and data
/// managers and the tasks the home screen keeps between visits. CreateIns makes it and
/// CreateMgrIns fills it once the set-up object exists.
/// </summary>
public partial class GameMgr
{
	// 描画レイヤー
	public enum LAYER
	{
		DEFAULT = 0,
		UI = 5,
		UI_3D = 8,
		UI_DYNAMIC = 9,
		BATTLE = 10,
		EFFECT = 11,
	}

	private static GameMgr s_Instance = null;

	// 管理オブジェクト
	public GameObject m_GameManagerObj = null;

	private SoundMgr m_SoundMgr = null;
	private EffectMgr m_EffectMgr = null;
	private PrefabMgr m_PrefabMgr = null;
	private InputMgr m_InputMgr = null;
	private GameObjMgr m_GameObjMgr = null;
	private DataMgr m_DataMgr = null;
	private OpenFlagMgr m_OpenFlagMgr = null;
	private AppRater m_AppRater = null;
	private MissionInfoTask m_MissionInfoTask = null;
	private MailTopTask m_MailTopTask = null;
	private MyPageTask m_MyPageTask = null;

	// ランク戦勝利報酬
	public RankWinnerReward _rankWinnerReward = null;

	// 最後に表示したお知らせの時刻
	public DateTime AnnounceTime = DateTime.MinValue;

	// 管理者権限での観戦が許可されているか
	public bool HasAuthAdmin { get; set; }

	// 観戦時に手札を隠すか
	public bool IsWatchHandInvisible { get; set; }

	// バトル終了処理中か
	public bool isCallingBattleEnd = false;

	public float ScreenAspect
	{
		get { return (float)Screen.width / (float)Screen.height; }
	}

	public static GameMgr GetIns()
	{
		return s_Instance;
	}

	public static void CreateIns()
	{
		if (s_Instance == null)
		{
			s_Instance = new GameMgr();
			ToolboxGame.GameManager = s_Instance;
		}
	}

	/// <summary>
	/// Builds every manager; the set-up object becomes the root the managers hang their objects
	/// under.
	/// </summary>
	public void CreateMgrIns(GameObject obj)
	{
		m_GameManagerObj = obj;
		// The sound manager puts its sources on the game object, so that manager comes first.
		m_GameObjMgr = new GameObjMgr(obj);
		m_SoundMgr = new SoundMgr();
		m_EffectMgr = new EffectMgr();
		m_PrefabMgr = new PrefabMgr();
		m_InputMgr = new InputMgr();
		m_DataMgr = new DataMgr();
		m_OpenFlagMgr = new OpenFlagMgr();
		m_AppRater = new AppRater();
		m_MissionInfoTask = new MissionInfoTask();
		m_MailTopTask = new MailTopTask();
		m_MyPageTask = new MyPageTask();
	}

	/// <summary>
	/// Readies the data that the first scene needs, before the resident cards load.
	/// </summary>
	public void Init()
	{
		m_DataMgr.Load();
		m_EffectMgr.InitTouchEffect();
	}

	public void Update()
	{
		if (m_InputMgr != null)
		{
			m_InputMgr.Update();
		}
	}

	/// <summary>
	/// Builds the player's decks into the data manager once the deck list has come.
	/// </summary>
	public void BuildDeckData()
	{
		m_DataMgr.BuildDeckData();
	}

	public SoundMgr GetSoundMgr() { return m_SoundMgr; }
	public EffectMgr GetEffectMgr() { return m_EffectMgr; }
	public PrefabMgr GetPrefabMgr() { return m_PrefabMgr; }
	public InputMgr GetInputMgr() { return m_InputMgr; }
	public GameObjMgr GetGameObjMgr() { return m_GameObjMgr; }
	public DataMgr GetDataMgr() { return m_DataMgr; }
	public OpenFlagMgr GetOpenFlagMgrIns() { return m_OpenFlagMgr; }
	public AppRater GetAppRater() { return m_AppRater; }
	public MissionInfoTask GetMissionInfoTask() { return m_MissionInfoTask; }
	public MailTopTask GetMailTopTask() { return m_MailTopTask; }
	public MyPageTask GetMyPageTask() { return m_MyPageTask; }
}
