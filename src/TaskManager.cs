/*
 * Starts server requests as coroutines and, when one finishes, tells the calling GameObject by
 * sending it a named Unity message. Each public Start method stores the reply target and message
 * name in two shared fields, builds and configures a task, then hands it to NetworkManager.Connect
 * with a private completion callback that sends the stored message. Because those fields are
 * shared, only one reply target is held at a time, and a second Start call before the first
 * request completes overwrites it. The story battle path instead ends the current battle and
 * rebuilds battle settings for the next one. The component also keeps a my-page flag in
 * PlayerPrefs and builds localized error text from codes.
 */
using UnityEngine;

using Wizard;
using Wizard.Scripts.Network.Task.Arena;
using Wizard.Scripts.Network.Task.Arena.TwoPick;
using Wizard.BattleMgr;
using Cute;
using Wizard.Battle.Tutorial;
using Wizard.Battle.Recovery;

public class TaskManager : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key whose int value is written as 1 by MyPageSend and as 0 by NotMyPageSend.
	/// </summary>
	private const string mypageSendTraceFlag_Key = "mypageSendTraceFlag";

	/***
	 * スタート
	 ***/
	void Awake()
	{
		// The static instance is set when Unity wakes this component, so GetInstance returns null
		// before any Awake and returns the last awakened one if several exist.
		instance = this;
	}

	private static TaskManager instance;

	public static TaskManager GetInstance()
	{
		return instance;
	}

	/***
	 * ネットワークマネージャ
	 ***/
	private NetworkManager networkManager = null;

	private NetworkManager getNetworkManager()
	{
		// Resolved from Toolbox on first use and cached in the field for later requests.
		if (networkManager == null)
		{
			networkManager = Toolbox.NetworkManager;
		}
		return networkManager;
	}

	/// <summary>
	/// Reply target shared by the arena and mail Start methods: each sets both fields before
	/// connecting, and the completion callbacks read them when the request ends.
	/// </summary>
	private string returnMsg = "";
	private GameObject returnSendObj = null;

	//-- マイボックスタスク開始 --//
	public void StartMailTop(GameObject sendObj, string msg, bool isTutorial)
	{
		returnMsg = msg;
		returnSendObj = sendObj;
		/***
		 * ネットワークタスク　http接続設定
		 ***/
		MailTopTask task = new MailTopTask();
		task.SetParameter(isTutorial);
		// The four boolean flags are the same in every Connect call in this class, and failures go
		// to the shared BaseTask handlers rather than to this component.
		StartCoroutine(getNetworkManager().Connect(task, mailtop, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}

	//-- マイボックスタスク終了 --//
	private void mailtop(NetworkTask.ResultCode error)
	{
		// The result code is not inspected; the stored message is sent to the stored object
		// whenever this callback runs.
		returnSendObj.SendMessage(returnMsg);
	}
	private void ReadMail(NetworkTask.ResultCode error)
	{
		returnSendObj.SendMessage(returnMsg);
	}

	//-- ユーザー情報タスク終了 --//
	private void UserData(NetworkTask.ResultCode error)
	{
		returnSendObj.SendMessage(returnMsg);
	}

	//-- アリーナトップタスク開始 Datamodel
	public void StartArenaTopTaskData(GameObject sendObj, string msg, int mode)
	{
		returnMsg = msg;
		returnSendObj = sendObj;
		/***
		 * ネットワークタスク　http接続設定
		 ***/
		ArenaTopTaskBase task = ArenaTopTaskBase.GetTaskInstance(mode);
		task.SetParameter();
		StartCoroutine(getNetworkManager().Connect(task, ArenaTopTaskData, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}

	//--  アリーナトップタスク終了 データモデル--//
	private void ArenaTopTaskData(NetworkTask.ResultCode error)
	{
		returnSendObj.SendMessage(returnMsg);
	}

	//-- アリーナ挑戦準備タスク開始 --//
	public void StartArenaPrepareData(GameObject sendObj, string msg, int mode, int payType)
	{
		returnMsg = msg;
		returnSendObj = sendObj;
		/***
		 * ネットワークタスク　http接続設定
		 ***/
		ArenaEntryTaskBase task = ArenaEntryTaskBase.GetTaskInstance(mode);
		task.SetParameter(payType);
		StartCoroutine(getNetworkManager().Connect(task, ArenaPrepareData, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}

	//-- アリーナ挑戦準備タスク終了 --//
	private void ArenaPrepareData(NetworkTask.ResultCode error)
	{
		returnSendObj.SendMessage(returnMsg);
	}


	//-- クラスキャラ選択タスク開始 --//
	public void StartArenaClassCharaChooseData(GameObject sendObj, string msg, int classId)
	{
		returnMsg = msg;
		returnSendObj = sendObj;
		/***
		 * ネットワークタスク　http接続設定
		 ***/
		ClassCharaChooseTask task = new ClassCharaChooseTask();
		task.SetParameter(classId);
		StartCoroutine(getNetworkManager().Connect(task, ArenaClassCharaChooseData, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}

	//-- クラスキャラ選択タスク終了 --//
	private void ArenaClassCharaChooseData(NetworkTask.ResultCode error)
	{
		returnSendObj.SendMessage(returnMsg);
	}

	//-- カード選択タスク開始 --//
	public void StartArenaCardChooseTaskData(GameObject sendObj, string msg, int mode, int selectedId)
	{
		returnMsg = msg;
		returnSendObj = sendObj;
		/***
		 * ネットワークタスク　http接続設定
		 ***/
		CardChooseTask task = new CardChooseTask();
		task.SetParameter(selectedId);
		StartCoroutine(getNetworkManager().Connect(task, ArenaCardChooseTaskData, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}
	/// <summary>
	/// カード選択タスク終了
	/// </summary>
	private void ArenaCardChooseTaskData(NetworkTask.ResultCode error)
	{
		returnSendObj.SendMessage(returnMsg);
	}

	//-- アリーナリタイヤタスク開始 --//
	public void StartArenaRetireTaskData(GameObject sendObj, string msg, int mode)
	{
		returnMsg = msg;
		returnSendObj = sendObj;
		/***
		 * ネットワークタスク　http接続設定
		 ***/
		ArenaRetireTaskBase task = ArenaRetireTaskBase.GetTaskInstance(mode);
		task.SetParameter();
		StartCoroutine(getNetworkManager().Connect(task, ArenaRetireTaskData, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}
	/// <summary>
	/// アリーナリタイヤタスク終了
	/// </summary>
	private void ArenaRetireTaskData(NetworkTask.ResultCode error)
	{
		returnSendObj.SendMessage(returnMsg);
	}

	//-- アリーナ終了タスク開始 --//
	public void StartArenaFinishTaskData(GameObject sendObj, string msg, int mode)
	{
		returnMsg = msg;
		returnSendObj = sendObj;
		/***
		 * ネットワークタスク　http接続設定
		 ***/
		FinishTask task = new FinishTask();
		task.SetParameter();
		StartCoroutine(getNetworkManager().Connect(task, ArenaFinishTaskData, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}

	private void ArenaFinishTaskData(NetworkTask.ResultCode error)
	{
		returnSendObj.SendMessage(returnMsg);
	}

	//storyQuestStartTask
	public void StartStoryBattle(StoryStartTask QSTask, bool isBattleEnd)
	{
		// Leaves returnMsg and returnSendObj untouched, so no reply message is sent for this
		// request; the flag alone decides what the callback does.
		_isStoryBattleEnd = isBattleEnd;
		StartCoroutine(Toolbox.NetworkManager.Connect(QSTask, OnStoryBattleRequestFinished, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}

	private bool _isStoryBattleEnd = false;
	private void OnStoryBattleRequestFinished(NetworkTask.ResultCode successcode)
	{
		// When the flag is false the callback does nothing after the request completes.
		if(_isStoryBattleEnd == true)
		{
			BattleManagerBase.GetIns().OnBattleSettingInfoClearIsNullClear();

			// BGM is stopped with a 0.5 second fade, and the screen fade-close runs next; battle
			// teardown only starts once the fade-close callback fires.
			GameMgr.GetIns().GetSoundMgr().StopAllBGM(0.5f);
			UIManager.GetInstance().CreatFadeClose(() =>
				{
					// The BattleEnd coroutine runs on the UIManager, and only its completion
					// callback reopens the fade, writes rematch data and the tutorial manager, and
					// finally changes scene, so the new battle scene is requested after those
					// settings are in place.
					UIManager.GetInstance().StartCoroutine( GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
						{
							UIManager.GetInstance().CreatFadeOpen();
							SetRematchParameter();
							SetTutorialBattleManager();
							ChangeSceneToBattle();
						}
						) );
				}
				);
		}
	}

	private void ChangeSceneToBattle()
	{
		UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam ();
		// Requests the card introduction display when entering the battle view.
		param.IsShow_CardIntroduction = true;
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle, param);
	}

	private void SetRematchParameter()
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		// Enemy character, AI logic, deck and class data come from the story selection held in
		// AreaSelectUI's static fields, and the enemy sleeve is a fixed id.
		dataMgr.SetEnemyCharaId( AreaSelectUI._selectStoryEnemyCharaId );
		dataMgr.SetStoryAILogicAndDeckData( AreaSelectUI._selectStoryEnemyClassId , AreaSelectUI._selectStoryEnemyAIId );
		dataMgr.SetEnemySleeveId(3000011);
		dataMgr.LoadEnemyClassData();
	}

	private void SetTutorialBattleManager()
	{
		// Outside the class tutorial the current battle manager is left as it is.
		if (AreaSelectUI.IsClassTutorial == false) { return; }

		// The selected story class id is cast to ClanType; every case installs a class-specific
		// tutorial manager built the same way, and an id that matches no case leaves the manager
		// unchanged.
		switch ( (CardBasePrm.ClanType)AreaSelectUI.SelectStoryClassId )
		{
		case CardBasePrm.ClanType.MIN:
			GameMgr.GetIns().SetBattleMgr(new StoryTutorialElfBattleMgr(new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
			break;

		case CardBasePrm.ClanType.ROYAL:
			GameMgr.GetIns().SetBattleMgr(new StoryTutorialRoyalBattleMgr(new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
			break;

		case CardBasePrm.ClanType.WITCH:
			GameMgr.GetIns().SetBattleMgr(new StoryTutorialWitchBattleMgr(new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
			break;

		case CardBasePrm.ClanType.DRAGON:
			GameMgr.GetIns().SetBattleMgr(new StoryTutorialDragonBattleMgr(new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
			break;

		case CardBasePrm.ClanType.NECRO:
				GameMgr.GetIns ().SetBattleMgr (new StoryTutorialNecromancerBattleMgr (new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
			break;

		case CardBasePrm.ClanType.VAMPIRE:
				GameMgr.GetIns ().SetBattleMgr (new StoryTutorialVampireBattleMgr (new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
			break;

		case CardBasePrm.ClanType.BISHOP:
				GameMgr.GetIns ().SetBattleMgr (new StoryTutorialBishopBattleMgr (new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
			break;

		case CardBasePrm.ClanType.NEMESIS:
				GameMgr.GetIns ().SetBattleMgr (new StoryTutorialNemesisBattleMgr (new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
			break;
		}
	}

	public static void GetErrorMsgFromCode(int code, out string msg, out string title)
	{
		// Codes are zero-padded to four digits, so code 12 gives the keys Error_0012 and
		// ErrorHeader_0012.
		string msgKey = "Error_" + code.ToString("0000");
		string titleKey = "ErrorHeader_" + code.ToString("0000");

		msg = Wizard.Data.SystemText.Get(msgKey);
		title = Wizard.Data.SystemText.Get(titleKey);
	}

    public void ClearLastLogKey()
    {
        // Clearing the last log key also resets the my-page flag to 0.
        LocalLog.ClearLastLogKey();
        NotMyPageSend();
    }

    public void MyPageSend()
    {
        PlayerPrefs.SetInt(mypageSendTraceFlag_Key, 1); //マイページに遷移しましたよ
    }
    public void NotMyPageSend()
    {
        PlayerPrefs.SetInt(mypageSendTraceFlag_Key, 0); //マイページに遷移しているかわからないよ
    }
    public bool IsMyPageSend()
    {
        // GetInt returns 0 for a missing key, so this is false until MyPageSend has stored 1; any
        // stored value other than 1 also reads as false.
        if (PlayerPrefs.GetInt(mypageSendTraceFlag_Key) != 1) { return false; }
        return true;
    }

	private void BackToHome()
	{
		GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.MyPage,null,null);
	}

	public void StartLoadQuestDataDebug()
	{
		// The completion handler is BaseTask.OnRequestFinishedEmpty, so finishing this request
		// sends no reply message and changes no scene here.
		StoryInfoTask task = new StoryInfoTask(false);

		StartCoroutine(Toolbox.NetworkManager.Connect(task, BaseTask.OnRequestFinishedEmpty, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
	}

}
