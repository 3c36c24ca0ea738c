/*
 * Runs the client side of matchmaking for a network battle and hands off to the battle scene.
 * DoMatching is an empty virtual hook, and DoMatchingResultSetting copies the state, timeout,
 * retry period and node URL from Data.DoMatchingDetail. OnFinishedDoMatching then branches on that
 * state: it retries, shows an error dialog, or starts the connection checker. Realtime messages
 * (Matched, Retry, BattleStart) arrive through ReactionReceiveUri and move the agent's status
 * through Connect, StartLoad and Prepared, loading the battle and then entering it. Errors and
 * timeouts go through DisConnect, which tears down the coroutine host only once before a dialog
 * sends the player on.
 */
using Cute;
using static NetworkBattleDefine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

/// <summary>
/// マッチング情報クラス
/// </summary>
public class Matching
{
	/// <summary>
	/// DoMatchingLog種別
	/// </summary>
	public enum DO_MATCHING_LOG
	{
		TEST = 0,
		FIRST = 1,
		RETRY = 2,
		DEBUG = 3,
	}

	/// <summary>
	/// マッチング種別
	/// </summary>
	public enum DoMatchingResult
	{
		/// <summary>
		/// These are the raw matchingState numbers from the server, which DoMatchingResultSetting
		/// casts directly. A number with no case in OnFinishedDoMatching's switch, such as the 53xx
		/// values, produces no action there.
		/// </summary>
		NONE = 0,
		RC_BATTLE_MATCHING_ILLEGAL = 3001,
		RC_BATTLE_MATCHING_RETRY = 3002,
		RC_BATTLE_MATCHING_WAITING = 3003,
		RC_BATTLE_MATCHING_SUCCEEDED = 3004,
		RC_BATTLE_MATCHING_RETRY_PERIOD_ERROR = 3005,
		RC_BATTLE_MATCHING_INIT = 3006,
		RC_BATTLE_MATCHING_SUCCEEDED_OWNER = 3007,
		COLOSSEUM_BATTLE_MATCHING_RETRY = 3008,
		RC_BATTLE_MATCHING_IN_BATTLE_PHASE = 3009,
		AI_BATTLE_MATCHING_SUCCEEDED = 3011,
		RC_BATTLE_MATCHING_NOT_JOINED_GATHERING = 5304,
		RC_BATTLE_MATCHING_GATHERING_BATTLE_END = 5311,
		RC_BATTLE_MATCHING_NOT_ROOM_ID = 5316,
		RC_BATTLE_MATCHING_DISABLE_ROOM_ID = 5315,
	};
	/// <summary>
	/// バトル開始ロードを開始したか
	/// </summary>
	private	bool				_isStartBattleLoad = false;
	/// <summary>
	/// Set once Loaded has been emitted. From then on TimeOutAction sends the player to title,
	/// unless _receivedMatchingTimeout is also set.
	/// </summary>
	protected bool _goTitleOnTimeout;
	/// <summary>
	/// Set when the matching server reports matchTimeout. It makes TimeOutAction show the return
	/// dialog instead of the title or retry dialogs.
	/// </summary>
	protected bool _receivedMatchingTimeout;

	/// <summary>
	/// Written by FirstSetting on both the recovery and the normal path. It is not read anywhere in
	/// this class.
	/// </summary>
	protected int selectDeckID;

	/// <summary>
	/// マッチングのタイマチェック
	/// </summary>
	private const int GAMESTART_MATCHING = 30;

	/// <summary>
	/// 接続リトライ回数
	/// </summary>
	public const int CONNECT_TRY_COUNT = 4;

	/// <summary>
	/// AIバトルスタートAPIを呼ぶまでの待機秒数
	/// </summary>
	private const int WAIT_AI_BATTLE_START = 4;

	/// <summary>
	/// 相手を待機しているときのタイムアウトのタイマー
	/// </summary>
	private const int LOADED_TIMEOUT_TIMER = 25;
	
	/// <summary>
	/// コネクトエラー結果コード
	/// </summary>
	protected const int CONNECT_ERROR_CODE = 12;

	/// <summary>
	/// このクラスによる通信を停止するか
	/// </summary>
	public bool IsStopNetWorkWithErrorCode { get; private set; }
	/// <summary>
	/// DoMatchingの結果を処理しないようにする変数
	/// </summary>
	private bool _isStopDoMatching;
	/// <summary>
	/// 切断済みか
	/// </summary>
	private bool _isDisconnect;
	/// <summary>
	/// エラーダイアログ
	/// </summary>
	private DialogBase _errorDialog;
	/// <summary>
	/// GotoBattleを行ったか
	/// </summary>
	protected bool isGoBattle = false;
	/// <summary>
	/// キャンセルボタンを表示するか
	/// </summary>
	public bool isDisplayCancelButton = true;

	/// <summary>
	/// シーンを戻す際にビューを全てOFFにするか
	/// </summary>
	public bool isOffViewAllEnable = true;

	/// <summary>
	/// domatching間隔制御クラス
	/// </summary>
	protected MatchingRetryDomatching _retryDomatching;
	/// <summary>
	/// ネットワークが繋がっていない間隔制御クラス
	/// </summary>
	public MatchingNetworkConnectChecker _matchingNetworkConnectCheker;
	/// <summary>
	/// Matching時間制御クラス
	/// </summary>
	protected MatchingTimeChecker _matchingTimeCheker;
	/// <summary>
	/// Started only when a Retry URI names Loaded as its target, so that Loaded is sent again.
	/// </summary>
	protected MatchingRetryLoaded _matchingRetryLoaded;
	/// <summary>
	/// Holds the four interval actions so UpdateMatching and StopMatchingAction can treat them the
	/// same way. Each frame they update in the order the constructor adds them: DoMatching retry,
	/// connection checker, time checker, then loaded retry.
	/// </summary>
	private List<MatchingIntervalActionBase> _matchingIntervalActionBaseList = new List<MatchingIntervalActionBase>();

	/// <summary>
	/// マッチング結果
	/// </summary>
	protected DoMatchingResult _doMatchingResultKind;
	/// <summary>
	/// DoMatchingの結果を初めて受け取るかどうかのフラグ
	/// </summary>
	private bool _isDomatchingReceiveFirstFlag;
	/// <summary>
	/// タイムアウト期間
	/// </summary>
	private int _doMatchingTimeoutPeriod;
	/// <summary>
	/// コルーチンを動かすオブジェクト
	/// </summary>
	private UnityEngine.GameObject _coroutineObject;
	/// <summary>
	/// メッセージ
	/// </summary>
	protected string errorDialogReturnText = Data.SystemText.Get("Battle_0414");
	/// <summary>
	/// Set from the server's BattleStart data, or from the local clock if that data has none.
	/// GotoBattle passes it to StartPreparedStartTimer.
	/// </summary>
	private DateTime _battleStartDate;

	/// <summary>
	/// True after SUCCEEDED_OWNER or an AI success, and false after a plain SUCCEEDED. FirstSetting
	/// resets it for each new matching.
	/// </summary>
	protected bool isOwner;

	/// <summary>
	/// False while no battle manager exists, so during matching it only turns true once a battle
	/// manager reports recovery.
	/// </summary>
	private bool _isRecovery
	{
		get
		{
			return BattleManagerBase.GetIns() != null && BattleManagerBase.GetIns().IsRecovery;
		}
	}
	/// <summary>
	/// Holds the coroutines started by ConnectAPI, so that a success result can stop any requests
	/// still in flight.
	/// </summary>
	private List<Coroutine> _doMatchingAPICoroutineList = new List<Coroutine>();
	/// <summary>
	/// The last task given to ConnectAPI. GetLastResultCode reads it, so ConnectAPI must have run
	/// at least once before that call.
	/// </summary>
	NetworkTask _connectAPITask;

	/// <summary>
	/// Coroutine実行クラス
	/// </summary>
	public MonoBehaviour CoroutineMonoBehaviour { get; private set; }

	/// <summary>
	/// コンストラクタ：マッチング処理
	/// </summary>
	public Matching()
	{
		// Coroutineクラスの初期化
		_coroutineObject = new UnityEngine.GameObject("MatchingCoroutine");
		// The component is empty and only hosts coroutines. Destroying this object in
		// DestroyCoroutineObject ends everything started through SafeStartBattleCoroutine.
		_coroutineObject.AddComponent<MatchingCoroutine>();
		// A new GameObject has only a Transform, so the only MonoBehaviour found here is the
		// MatchingCoroutine just added.
		CoroutineMonoBehaviour = _coroutineObject.GetComponent<UnityEngine.MonoBehaviour>();

		// Replaces the list made by the field initializer with an empty one before the four
		// actions are added.
		_matchingIntervalActionBaseList = new List<MatchingIntervalActionBase>();
		// DoMatching間隔制御クラスの初期化
		_retryDomatching = new MatchingRetryDomatching(this);
		// 間隔実行クラスの初期化
		_retryDomatching.OnDoMatchingSuccess += OnFinishedDoMatching;
		// MatchingIntervalActionBaseリストに入れておくことで共通化
		_matchingIntervalActionBaseList.Add(_retryDomatching);

		// ネットワーク切断チェッククラスの初期化
		_matchingNetworkConnectCheker = new MatchingNetworkConnectChecker(this);
		_matchingIntervalActionBaseList.Add(_matchingNetworkConnectCheker);
		// 経過時間チェッククラスの初期化
		_matchingTimeCheker = new MatchingTimeChecker(this);
		_matchingIntervalActionBaseList.Add(_matchingTimeCheker);
		
		_matchingRetryLoaded = new MatchingRetryLoaded(this);
		// Once this line runs, all four actions are registered and share the same Update and Stop
		// calls.
		_matchingIntervalActionBaseList.Add(_matchingRetryLoaded);

		// RealTimeNetworkAgentにイベントとマッチングクラスを設定しておく
		if(ToolboxGame.RealTimeNetworkAgent != null)
		{
			// Handlers are wired before this instance is registered with the agent. Both steps are
			// skipped when there is no agent, which is the case UpdateOffLineMatching checks for.
			SettingRealTimeNetworkEvent();
			ToolboxGame.RealTimeNetworkAgent.SettingMatchingClass(this);
		}
	}

	/// <summary>
	/// マッチング処理初期化
	/// </summary>
	public virtual void FirstSetting(int classId, int selDeck, bool def,bool isRecovery = false)
	{
		// This is a static on RealTimeNetworkAgent, so it is set even when no agent instance
		// exists. Subclasses pick the task by overriding GetBattleFinishTask.
		RealTimeNetworkAgent.FinishTaskBase = GetBattleFinishTask();

		if(ToolboxGame.RealTimeNetworkAgent != null)
		{
			// Resets the agent's matching status so that state checks later in the flow start from
			// the beginning.
			ToolboxGame.RealTimeNetworkAgent.InitCurrentMatchingStatus();
		}

		//リカバリー時はマッチング不要
		if(isRecovery)
		{
			//デッキ設定
			selectDeckID=selDeck;

			//バトル開始ロード
			LocalLog.AccumulateLastTraceLog("674225StartBattleLoadRecovery ");
			// A recovery skips DoMatching entirely. _isStartBattleLoad is not reset on this path,
			// so if this object already started a load, StartBattleLoad only swaps the loading
			// screens and then returns.
			StartBattleLoad();
			//マッチング時間制御クラスの停止
			_matchingTimeCheker.Stop();
			// The time checker is stopped before returning, so no matching timeout can fire during
			// a recovery load.
			return ;
		}
		
		// Cleared so that StartBattleLoad can run its one-time loading again for this matching.
		_isStartBattleLoad = false;
		//デッキ設定
		selectDeckID=selDeck;

		isOwner = false;

		// マッチングの初期化
		_isDomatchingReceiveFirstFlag = true;
		// Cleared so results from the new DoMatching are processed even if an earlier cancel or
		// disconnect had blocked them.
		_isStopDoMatching = false;
		// DisConnect only acts while this is false, so clearing it allows one more disconnect for
		// the new attempt.
		_isDisconnect = false;
		LocalLog.AccumulateLastTraceLog("Domatching First");
		// The first call asks the server to initialise (need_init 1). Later retries get 0 or 1
		// from SetNeedInit, depending on the result state.
		DoMatching(OnFinishedDoMatching, 1, DO_MATCHING_LOG.FIRST);

		// マッチング時間制御クラスの初期化
		_matchingTimeCheker.Start();
		// Sets a 30-second overall limit. When the first result arrives, OnFinishedDoMatching
		// calls Start and SetTimeLimitSecond again with the server's timeoutPeriod.
		_matchingTimeCheker.SetTimeLimitSecond(GAMESTART_MATCHING, "do_matchingTimeOut");
	}

	public void UpdateOffLineMatching()
	{
		// Ticks the interval actions only while no RealTimeNetworkAgent exists.
		if (ToolboxGame.RealTimeNetworkAgent == null)
		{
			UpdateMatching();
		}
	}

	/// <summary>
	/// フレーム毎の更新
	/// </summary>
	public void UpdateMatching()
	{
		foreach (var item in _matchingIntervalActionBaseList)
		{
			// Each action's Update runs in list order, once per call.
			item.Update();
		}

		// Trace lines collected during this frame's updates are submitted together, after all the
		// actions have run.
		LocalLog.SubmitAccumulateLastTraceLog();
	}

	public void StopMatchingAction()
	{
		foreach (var item in _matchingIntervalActionBaseList)
		{
			// Also called from DestroyCoroutineObject, so that no interval action fires after
			// teardown.
			item.Stop();
		}
	}

	/// <summary>
	/// マッチング処理呼び出し
	/// </summary>
	public virtual void DoMatching(Action onFinished, int need_init, DO_MATCHING_LOG log)
	{

	}

	protected void DoMatchingResultSetting()
	{
		// A server number with no enum member still casts without error, and then matches no
		// switch case.
		_doMatchingResultKind = (DoMatchingResult)Data.DoMatchingDetail.data.matchingState;
		_doMatchingTimeoutPeriod = Data.DoMatchingDetail.data.timeoutPeriod;

		// リトライ期間セット
		_retryDomatching.SettingRetryPeriod(Data.DoMatchingDetail.data.retryPeriod);

		// The node server URL from this result is stored through CustomPreference.
		CustomPreference.SetNodeServerURL(Data.DoMatchingDetail.data.nodeServerUrl);
	}
	
	/// <summary>
	/// DoMatchingAPIの終了コールバック
	/// </summary>
	protected virtual void OnFinishedDoMatching()
	{
		//キャンセル押してたらなにもしない
		if (_isStopDoMatching) return;

		//初回のみ
		if (_isDomatchingReceiveFirstFlag)
		{
			// Only on the first result: the timer restarts with the server-supplied timeoutPeriod.
			// Clearing the flag keeps later retry results from restarting it again.
			_matchingTimeCheker.Start();
			_matchingTimeCheker.SetTimeLimitSecond(_doMatchingTimeoutPeriod, "do_matchingReceiveTimeOut");
			_isDomatchingReceiveFirstFlag = false;
		}

		//コードログ
		LocalLog.AccumulateLastTraceLog("Domatching matchingResult" + _doMatchingResultKind);

		// Every branch that calls ErrorDialogWithReturn also disconnects, and then returns the
		// player to the previous scene when the dialog closes.
		switch (_doMatchingResultKind)
		{
			//不正なルーム（クライアントとサーバで異なるか、戦闘状態を示すアドレスが存在していない）
			case DoMatchingResult.RC_BATTLE_MATCHING_ILLEGAL:
				ErrorDialogWithReturn(Data.SystemText.Get("Error_3001"), Data.SystemText.Get("ErrorHeader_3001"), Data.SystemText.Get("Common_0132"));
				break;

			//部屋不足、未成立のため、マッチングリトライ(マッチング状況を示すアドレスが存在していない、部屋不足、存在しない対戦希望者が見つかった)
			case DoMatchingResult.RC_BATTLE_MATCHING_RETRY:
			//部屋未成立のため、マッチングリトライ(状態が不明な状態)
			case DoMatchingResult.RC_BATTLE_MATCHING_WAITING:
			// These three states retry with need_init 0, which keeps the current request.
			// RC_BATTLE_MATCHING_INIT retries with 1 instead.
			case DoMatchingResult.COLOSSEUM_BATTLE_MATCHING_RETRY:
				//待ち
				_retryDomatching.Start();
				_retryDomatching.SetNeedInit(0);
				break;

			//マッチング成功
			case DoMatchingResult.RC_BATTLE_MATCHING_SUCCEEDED:
				//戦闘開始する
				StopDomatchingAPICoroutine();
				//デバッグ
				_matchingNetworkConnectCheker.SetBattleId(Data.DoMatchingDetail.data.battleId);
				//ネットワーク切断検出を開始する
				_matchingNetworkConnectCheker.Start();
				// Only in this success case are connection failures sent to ConnectError, which
				// reports them to TimeOutAction.
				_matchingNetworkConnectCheker.OnConnectError = ConnectError;
				isOwner = false;
				break;

			//リトライ期間外
			case DoMatchingResult.RC_BATTLE_MATCHING_RETRY_PERIOD_ERROR:
				ErrorDialogWithReturn(Data.SystemText.Get("Error_3005"), Data.SystemText.Get("ErrorHeader_3005"), Data.SystemText.Get("Common_0132"));
				break;

			//部屋存在せず
			case DoMatchingResult.RC_BATTLE_MATCHING_INIT:
				_retryDomatching.Start();
				// No room exists, so the retry asks the server to initialise again (need_init 1).
				_retryDomatching.SetNeedInit(1);
				break;

			//マッチング成功。バトルルームのオーナー
			case DoMatchingResult.RC_BATTLE_MATCHING_SUCCEEDED_OWNER:
				//戦闘開始する
				StopDomatchingAPICoroutine();
				StopDomatchingAPICoroutine();
				_retryDomatching.SettingRetryPeriod(Data.DoMatchingDetail.data.retryPeriod);

				//デバッグ
				_matchingNetworkConnectCheker.SetBattleId(Data.DoMatchingDetail.data.battleId);
				//ネットワーク切断検出を開始する
				_matchingNetworkConnectCheker.Start();
				// Marks this client as the room owner. The virtual SettingOwnerToMatchingState
				// runs later, when Matched arrives.
				isOwner = true;
				break;
			case DoMatchingResult.AI_BATTLE_MATCHING_SUCCEEDED:
				//戦闘開始する
				StopDomatchingAPICoroutine();
				//デバッグ
				_matchingNetworkConnectCheker.SetBattleId(Data.DoMatchingDetail.data.battleId);
				isOwner = true;
				//AIバトル通信
				GameMgr.GetIns().IsAINetwork = true;
				// The connection checker is not started here. CreateAIBattleStart starts it only
				// after the AI battle start API returns. IsAINetwork also sends MatchingInitBattle
				// and StartBattleLoad down their AI branches.
				SafeStartBattleCoroutine(CreateAIBattleStart());
				break;

			//戦闘中フェーズ
			case DoMatchingResult.RC_BATTLE_MATCHING_IN_BATTLE_PHASE:
				// まだバトル準備に入っていなければエラーで戻す
				if (ToolboxGame.RealTimeNetworkAgent == null
				    || ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus <= RealTimeNetworkAgent.MatchingStatus.Connect) {
					// This depends on the order of MatchingStatus: a status at or below Connect
					// means this client has not reached loading yet. At any later status the
					// result is ignored.
					ErrorDialogWithReturn(Data.SystemText.Get("Battle_0513"), Data.SystemText.Get("Battle_0412"), Data.SystemText.Get("Battle_0414"));
				}
				break;
		}
	}

	/// <summary>
	/// ネットワークの切断を受け取った時
	/// </summary>
	private void ConnectError()
	{
		// Adapts TimeOutAction to the parameterless callback the connection checker expects.
		TimeOutAction("MatchingNetworkConnectCheker ConnectFailed");
	}

	private IEnumerator CreateAIBattleStart()
	{
		// サーバー側でバトルを作成する時間が必要であり、
		// 作成が終わった後でバトルスタートAPIを呼ばないと、
		// バトルスタートAPIが失敗する為、待機時間を作る
		yield return new WaitForSeconds(WAIT_AI_BATTLE_START);
		// Runs after the fixed 4-second wait. If the coroutine host has already been destroyed,
		// SafeStartBattleCoroutine returns null and the request is never sent.
		AIBattleStartTask aIBattleStartTask = new AIBattleStartTask();
		SafeStartBattleCoroutine(Cute.Toolbox.NetworkManager.Connect(aIBattleStartTask, (NetworkTask.ResultCode result) =>
		{
			// The checker is started only if DestroyCoroutineObject has not run while the request
			// was pending.
			if(CoroutineMonoBehaviour != null)
			{
				// ネットワーク切断検出を開始する
				_matchingNetworkConnectCheker.Start();
			}
		}, null, null));
	}

	private void StopDomatchingAPICoroutine()
	{
		for (int i = 0; i < _doMatchingAPICoroutineList.Count; i++)
		{
			// Each tracked request is stopped, and its slot is nulled before the list is replaced.
			CoroutineMonoBehaviour.StopCoroutine(_doMatchingAPICoroutineList[i]);
			_doMatchingAPICoroutineList[i] = null;
		}

		//リストをリセットする
		_doMatchingAPICoroutineList = new List<Coroutine>();

		//connectの裏処理を解除する
		Cute.Toolbox.NetworkManager.StopConnectCoroutine();
	}

	/// <summary>
	/// 対戦相手が見つかった次の処理
	/// </summary>
	public void MatchingInitBattle()
	{
		//time設定はマッチング完了後にマッチング完了からスタートする
		_matchingTimeCheker.Start();
		// After a match is found, a fresh 30-second limit starts from this point.
		_matchingTimeCheker.SetTimeLimitSecond(GAMESTART_MATCHING, "matchedStart");

		//マッチング状態変更
		ToolboxGame.RealTimeNetworkAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.Connect);
		// From here on, result-code errors from the agent are handled by ReceiveResultCodeError.
		ToolboxGame.RealTimeNetworkAgent.OnResultCodeError = ReceiveResultCodeError;

		// The URI comes from the virtual GetInitBattleUri, so subclasses can emit a different init
		// message.
		ToolboxGame.RealTimeNetworkAgent.EmitMsgPack(GetInitBattleUri());

		// AI対戦のときはbattleIdを書き換えてそのままバトルへ
		if (GameMgr.GetIns().IsAINetwork)
		{
			// For AI battles, loading and battle entry happen right here. This path does not wait
			// for Matched or BattleStart in ReactionReceiveUri.
			ToolboxGame.RealTimeNetworkAgent.SetbattleId(Data.DoMatchingDetail.data.battleId);
			StartBattleLoad();
			isGoBattle = true;
			GotoBattle();
		}
	}

	protected virtual NetworkBattleURI GetInitBattleUri()
	{
		return NetworkBattleURI.InitBattle;
	}

	/// <summary>
	///オーナーをマッチング状態に持っていく処理
	/// </summary>
	protected virtual void SettingOwnerToMatchingState()
	{
	}

	/// <summary>
	/// バトル開始ロード
	/// </summary>
	protected void StartBattleLoad()
	{
		//マッチング中のローディング状態を解除してバトルローディング状態に移行する。
		//ロード中の背景が一瞬白くなるのを防ぐために遷移処理の後ろに入れる
		ToolboxGame.UIManager.CloseInSceneLoadingMatching();

		//OCファストコンペモードでの起動の場合は専用のロードシーンへ
		if(OCFastCompetitionManager.GetInstance().IsChooseToWatchRecovery && OCFastCompetitionManager.GetInstance().IsWatchBattle){
			// OC fast competition watching during recovery uses its own loading screen. Every
			// other case uses the in-scene battle loading screen.
			ToolboxGame.UIManager.createOCLoadingBattle();
		}else{
			LoadingInScene inSceneLoadingBattle = ToolboxGame.UIManager.createInSceneLoadingBattle(false, false);
			if(!_isRecovery)
			{
				// The opponent-wait indicator is shown only in a fresh match, not in a recovery.
				inSceneLoadingBattle.ProgressObj.IsOpponentWait = true;
			}
		}

		//2重ロードしない
		if(_isStartBattleLoad) return;

		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		// Set before any loading starts, so a later call swaps the loading screens and then
		// returns at the guard above.
		_isStartBattleLoad = true;
		// SettingOpponentClassDataAndLoadObject checks this flag later when it decides on default
		// skins.
		GameMgr.GetIns().IsNetworkBattle = true;

		//バトルデータのロード
		dataMgr.Load();

		NetworkUserInfoData networkUserInfoData = GameMgr.GetIns().GetNetworkUserInfoData();

		//次のシーンの情報を取得する
		if(GameMgr.GetIns().IsAINetwork)
		{
			if(!_isRecovery)
			{
				// For an AI battle that is not a recovery, self and opponent info come from the AI
				// battle start response. A recovery leaves them as they are.
				GameMgr.GetIns().GetNetworkUserInfoData().TurnState = Data.AIBattleStartData.TurnState;
				GameMgr.GetIns().SettingSelfInfo(Data.AIBattleStartData.Data.SelfInfo.DataDictionary);
				GameMgr.GetIns().SettingBattleStartSelfInfo(Data.AIBattleStartData.Data.SelfInfo.DataDictionary);
				GameMgr.GetIns().SettingOpponentInfo(Data.AIBattleStartData.Data.OppoInfo.DataDictionary);
				GameMgr.GetIns().SettingBattleStartOpponentInfo(Data.AIBattleStartData.Data.OppoInfo.DataDictionary);
				// The dictionary values are objects, so the sleeve id is converted to long before
				// it is stored.
				dataMgr.SetEnemySleeveId(Convert.ToInt64(Data.AIBattleStartData.Data.OppoInfo.DataDictionary["sleeveId"]));
			}
		}
		else
		{
			long enemySleeveId = networkUserInfoData.GetOpponentSleeveId();
			var enemyDeck = networkUserInfoData.GetOpponentDeck();
			ClassCharacterMasterData enemyChara = dataMgr.GetCharaPrmByCharaId(networkUserInfoData.GetOpponentCharaId());
			bool showDefaultSkin = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_OPPONENT_DEFAULT_SKIN);
			// Falls back to the class's default character when the opponent's character id is
			// unknown, or when the player prefers default skins.
			if (enemyChara == null || showDefaultSkin)
			{
				enemyChara = dataMgr.GetCharaPrmByClassId(networkUserInfoData.GetOpponentClassId());
			}

			// Only a known class id (not -1) overwrites the saved last enemy class. The next line
			// always reads the class back from preferences, so a -1 keeps the previous battle's
			// value.
			if (networkUserInfoData.GetOpponentClassId() != -1)
			{
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASSID, networkUserInfoData.GetOpponentClassId());
			}
			
			//敵情報セット
			dataMgr.SetEnemyClassId(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASSID));
			dataMgr.SetEnemyCharaId(enemyChara.chara_id);
			dataMgr.SetCurrentEnemyDeckData(enemyDeck.Select(x => x.CardId).ToList());
			dataMgr.SetEnemySleeveId(enemySleeveId);

			//味方情報セット
			var selfDeck = networkUserInfoData.GetSelfDeck();

			//観戦モードなら味方情報も受信データから読み出し
			if(GameMgr.GetIns().IsWatchBattle)
			{
				// In watch mode the self side also comes from received data, with the same class
				// fallback as the opponent but without the default-skin preference.
				ClassCharacterMasterData selfChara = dataMgr.GetCharaPrmByCharaId(networkUserInfoData.GetSelfCharaId());
				if (selfChara == null)
				{
					selfChara = dataMgr.GetCharaPrmByClassId(networkUserInfoData.GetSelfClassId());
				}
				if (networkUserInfoData.GetSelfClassId() != -1)
				{
					PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_CLASSID, networkUserInfoData.GetSelfClassId());
				}
				dataMgr.SetPlayerCharaId(selfChara.chara_id);
				dataMgr.SetPlayerSleeveId(networkUserInfoData.GetSelfSleeveId());

				//観戦モードで現在のデータを読み出し
				Data.RoomTwoPickBeforeBattleInfo.SelfInfoDeckCopyTwoPickDraftData();
			}

			// Only card ids are kept from each deck entry.
			dataMgr.SetCurrentDeckData(selfDeck.Select(x => x.CardId).ToList());
			
			dataMgr.LoadEnemyClassData();
			// The same rule as for the enemy: a class id of -1 leaves the saved value unchanged.
			if (networkUserInfoData.GetSelfClassId() != -1)
			{
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_CLASSID, networkUserInfoData.GetSelfClassId());
			}
		}
		UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
		// Outside replays, views and dialogs are kept alive through the change to the battle
		// scene.
		changeViewSceneParam.NotWait();

		if (!GameMgr.GetIns().IsReplayBattle)
		{
			changeViewSceneParam.IsInactive_AllView = false;
			changeViewSceneParam.IsDestroy_AllDialog = false;
		}

		if(OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())	//OCファストコンペ中　
		{
			// During an OC fast competition, every dialog is cleared before the battle opens.
			UIManager.GetInstance().dialogAllClear();
		}

		LocalLog.AccumulateLastTraceLog("674225OpenBattle ");
		// Opens the battle view. The time checker is stopped after this, so no matching timeout
		// fires during battle setup.
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle, changeViewSceneParam);

		//マッチング時間制御クラスの停止
		_matchingTimeCheker.Stop();

	}

	public virtual void SettingRealTimeNetworkEvent()
	{
		// Assigning null before adding leaves exactly one handler. That drops any handler left on
		// the agent by an earlier Matching instance.
		ToolboxGame.RealTimeNetworkAgent.OnMatchingReceiveUri = null;
		ToolboxGame.RealTimeNetworkAgent.OnMatchingReceiveUri += ReactionReceiveUri;
		ToolboxGame.RealTimeNetworkAgent.OnEmit = null;
		// OnEmit is watched so that sending Loaded starts the load-wait timeout.
		ToolboxGame.RealTimeNetworkAgent.OnEmit += SettingLoadedTimeOutCoroutine;

		_matchingNetworkConnectCheker.OnTimeoutInitNetwork = null;
		// The same null-then-add pattern makes sure an init-network timeout reaches only this
		// instance.
		_matchingNetworkConnectCheker.OnTimeoutInitNetwork += OnTimeoutInitNetworkToTimeOutAction;
	}

	/// <summary>
	/// 受信したURIに応じてロードやバトルへ遷移する
	/// </summary>
	private void ReactionReceiveUri(NetworkBattleURI uri, Dictionary<string, object> synchronizeData)
	{
		switch (uri)
		{
			// マッチング成功
			case NetworkBattleURI.Matched:
				// 対戦に成功し、マッチングコネクト中であればロードへ遷移する
				if (ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus == RealTimeNetworkAgent.MatchingStatus.Connect)
				{
					// Acts only at Connect status. Moving to StartLoad first means a repeated
					// Matched message fails this check and is ignored.
					SettingOwnerToMatchingState();
					ToolboxGame.RealTimeNetworkAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.StartLoad);
					LocalLog.AccumulateLastTraceLog("674225StartBattleLoadMatched ");
					StartBattleLoad();
				}
				break;
			// リトライ
			case NetworkBattleURI.Retry:
				// Loadedのリトライが要求されたらLoadedの再送を開始する
				string retryTargetUri = synchronizeData[NetworkBattleDefine.NetworkParameterNames[NetworkParameter.targetUri]].ToString();
				// targetUri must exactly name a NetworkBattleURI member. Unknown names, and
				// targets other than Loaded, are ignored.
				if (Enum.IsDefined(typeof(NetworkBattleURI), retryTargetUri))
				{
					NetworkBattleURI target = (NetworkBattleURI)Enum.Parse(typeof(NetworkBattleURI), retryTargetUri);
					if (target == NetworkBattleURI.Loaded)
					{
						_matchingRetryLoaded.Start();
					}
				}
				break;
			// バトル開始
			case NetworkBattleURI.BattleStart:
				//バトル開始時刻記録
				if (synchronizeData.ContainsKey(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.battleStartDate]))
				{
					// The parameter's string is parsed as a long and converted by TimeUtil. When
					// the key is absent, the local clock is used instead.
					_battleStartDate = TimeUtil.MicroTimeToFromUnixTime(long.Parse(synchronizeData[NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.battleStartDate]].ToString()));
				}
				else
				{
					_battleStartDate = DateTime.Now;
				}

				// バトルスタートでのステータスを、ここでセット
				ToolboxGame.RealTimeNetworkAgent.SetNetworkInfo(synchronizeData, ref uri);
				ToolboxGame.RealTimeNetworkAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.Prepared);

				// Entry into the battle waits in CheckNetworkInfo until the battle's start control
				// is ready. The callback then marks the battle as entered and stops the matching
				// timer, so a timeout cannot fire after entry.
				SafeStartBattleCoroutine(CheckNetworkInfo(
				() =>
				{
					isGoBattle = true;
					_matchingTimeCheker.Stop();
					GotoBattle();
					// the battle view has loaded the battle and waits for this start (SBattleLoad)
					BattleManagerBase.GetIns().SBattleLoad.StartBattleScene();
				}));
				break;
		}
	}

	private IEnumerator CheckNetworkInfo(Action callback)
	{
		// Polls once per frame, also while the battle's manager and its start screen are still being made.
		while (BattleManagerBase.GetIns() == null || BattleManagerBase.GetIns().BattleStartControl == null || !BattleManagerBase.GetIns().BattleStartControl.IsReady) 
		{
			yield return null;
		}
		callback.Call();
	}

	/// <summary>
	/// Loaded送信後、相手を待っているときのタイムアウト設定
	/// </summary>
	private void SettingLoadedTimeOutCoroutine(NetworkBattleURI uri)
	{
		if(uri == NetworkBattleURI.Loaded)
		{
			// From now on any matching timeout goes to title. The 25-second limit covers waiting
			// for the opponent after Loaded.
			_goTitleOnTimeout = true;
			_matchingTimeCheker.Start();
			_matchingTimeCheker.SetTimeLimitSecond(LOADED_TIMEOUT_TIMER, "loadedTimeout");

			// The handler removes itself, so a resent Loaded from _matchingRetryLoaded does not
			// restart the timer.
			ToolboxGame.RealTimeNetworkAgent.OnEmit -= SettingLoadedTimeOutCoroutine;
		}

	}

	private void RemoveRealTimeNetworkEvent()
	{
		// Cleared so that URIs and emits arriving after entry into the battle no longer reach this
		// object.
		ToolboxGame.RealTimeNetworkAgent.OnMatchingReceiveUri = null;
		ToolboxGame.RealTimeNetworkAgent.OnEmit = null;

		_matchingNetworkConnectCheker.OnTimeoutInitNetwork = null;
	}

	/// <summary>
	/// Domatchingにて戦闘開始OKが下りた場合
	/// </summary>
	public virtual void GotoBattle()
	{
		//ルームバトル中ではないとみなす
		PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.IS_IN_ROOM_BATTLE, false);
		// The opponent's character is resolved again before the handlers are removed and the
		// status is forced.
		SettingOpponentClassDataAndLoadObject();
		RemoveRealTimeNetworkEvent();

		// networkAgent状態Preparedに上書く
		if (ToolboxGame.RealTimeNetworkAgent && ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus != RealTimeNetworkAgent.MatchingStatus.Prepared)
		{
			// Covers paths that reach GotoBattle without receiving BattleStart, such as the AI
			// branch of MatchingInitBattle.
			ToolboxGame.RealTimeNetworkAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.Prepared);
		}

		// AI battles skip opponent-alive checks, start timers, recovery recording and the view
		// cleanup.
		if (!GameMgr.GetIns().IsAINetwork)
		{
			//相手の生存確認イベントを設定する
			if (ToolboxGame.RealTimeNetworkAgent)
			{
				((NetworkBattleManagerBase)BattleManagerBase.GetIns()).SettingOpponentAliveEvent();
				if (!_isRecovery)
				{
					((NetworkBattleManagerBase)BattleManagerBase.GetIns()).IsStopIntervalCheck = false;
				}
				// Uses the date recorded on BattleStart. If none was received, the field still
				// holds its default value.
				ToolboxGame.RealTimeNetworkAgent.StartPreparedStartTimer(_battleStartDate);

				ToolboxGame.RealTimeNetworkAgent.StartRecoveryRecording();
			}

			UIManager.GetInstance().OffViewAllOutside(UIManager.ViewScene.Battle);
			if(!_isRecovery){
				ToolboxGame.UIManager.CloseInSceneLoadingBattle();
			}
		}

		// After this, SafeStartBattleCoroutine returns null and the interval actions are stopped.
		DestroyCoroutineObject();
	}


	/// <summary>
	/// 敵クラスデータ
	/// </summary>
	protected void SettingOpponentClassDataAndLoadObject()
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		NetworkUserInfoData networkUserInfoData = GameMgr.GetIns().GetNetworkUserInfoData();

		ClassCharacterMasterData enemyChara = dataMgr.GetCharaPrmByCharaId(networkUserInfoData.GetOpponentCharaId());
		bool showDefaultSkin = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_OPPONENT_DEFAULT_SKIN);
		// Example: the preference is on, the opponent's chaos id is not -1, this is a network or
		// replay battle, and the override flag is false. Then showDefaultSkin becomes false and
		// the opponent's own character is kept if it was found.
		if (showDefaultSkin && networkUserInfoData.GetOpponentChaosId() != -1)
		{
			if (GameMgr.GetIns().IsNetworkBattle || GameMgr.GetIns().IsReplayBattle)
			{
				// オーバーライド設定がfalseでのみ処理する
				// false時は常時デフォルトスキンを適用しないのであれば考慮が不要になる
				if (!networkUserInfoData.GetOpponentChaosOverrideSkin())
				{
					showDefaultSkin = false;
				}
			}
		}
		if (enemyChara == null || showDefaultSkin)
		{
			enemyChara = dataMgr.GetCharaPrmByClassId(networkUserInfoData.GetOpponentClassId());
		}
		// The class lookup is expected to return a character whenever the fallback is taken.
		dataMgr.SetEnemyCharaId(enemyChara.chara_id);
	}

	/// <summary>
	/// バトル終了を管理しているタスクを取得する
	/// </summary>
	public virtual FinishTaskBase GetBattleFinishTask()
	{
		// The base class returns a plain FinishTaskBase, and subclasses supply their own task.
		return new FinishTaskBase();
	}
	
	public bool GetMatchingDataReady()
	{
		// True once StartBattleLoad has passed its duplicate guard for this matching.
		return _isStartBattleLoad;
	}

	/// <summary>
	/// MatchingAPI 切断通知
	/// </summary>
	public void DisConnect(Action onDisconnected)
	{
		// Only the first call acts until FirstSetting clears the flag. A later call does nothing
		// and does not run its callback, so a dialog requested through ErrorDialogWith* after an
		// earlier disconnect is not shown.
		if (!_isDisconnect)
		{
			_isDisconnect = true;

			// ログで現在のネットワークエージェントの状態を出力する
			string	logText = "matchingDisconnect";

			//コルーチンとオブジェクトを破棄する
			DestroyCoroutineObject();
			
			if(ToolboxGame.RealTimeNetworkAgent)
			{
				logText += ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus;
				// The log text takes the status before the agent is destroyed, because it could
				// not be read afterwards.
				ToolboxGame.RealTimeNetworkAgent.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.MatchingDisconnect);
			}
			logText += UnityEngine.StackTraceUtility.ExtractStackTrace();
			LocalLog.AccumulateLastTraceLog(logText);

			// Stops OnFinishedDoMatching from acting on any result that arrives after the
			// disconnect.
			_isStopDoMatching = true;
			onDisconnected.Call();
		}
	}


	/// <summary>
	/// コルーチンのゲームオブジェクトを破棄する
	/// </summary>
	protected void DestroyCoroutineObject()
	{
		// Interval actions stop first, then the coroutines, then the host object. Nulling the
		// fields makes repeated calls skip these steps.
		StopMatchingAction();
		if (CoroutineMonoBehaviour != null)
		{
			//止める
			CoroutineMonoBehaviour.StopAllCoroutines();
			CoroutineMonoBehaviour = null;
		}

		if (_coroutineObject != null)
		{
			UnityEngine.Object.Destroy(_coroutineObject);
			_coroutineObject = null;
		}
	}

	/// <summary>
	/// シーン変更
	/// </summary>
	public void ReturnScene()
	{
		//ローディングビューはOFFしない
		if (!_isStartBattleLoad && isOffViewAllEnable)
		{
			//ビュー削除
			UIManager.GetInstance().OffViewAll();
		}

		// The network agent is destroyed whichever scene comes next.
		ToolboxGame.DestroyNetworkAgent();

		GameMgr.GetIns().IsAINetwork = false;

		// Uses the UIManager's coroutine runner because this object's host was already destroyed
		// by DisConnect, which always runs before the dialog that calls ReturnScene. The battle is
		// ended before going home if loading had started.
		if (GetMatchingDataReady() && GameMgr.GetIns().GetBattleCtrl() != null)
		{
			//バトル終了
			UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(GotoHomeScene));
		}
		else
		{
			UIManager.GetInstance().CloseInSceneLoadingMatching();
			if (GetMatchingDataReady())
			{
				// The load had started but no battle controller exists, so the player goes home
				// directly. Before any load, the player goes back to deck select.
				GotoHomeScene();
			}
			else
			{
				GotoDeckSelectScene();
			}
		}
	}

	protected virtual void GotoHomeScene()
	{
		UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
		// Opens MyPage on the HOME menu and skips the card motion.
		changeViewSceneParam.MyPageMenuIndex = (int)MyPageMenu.MENU.HOME;
		changeViewSceneParam.IsCutCardMotion = true;

		UIManager.GetInstance().CloseInSceneLoadingMatching();
		//まだIn Scene Loadingが開いていたら問題が起きるので更にここで閉じる。
		UIManager.GetInstance().CloseInSceneLoadingBattle();
		// Homeへ遷移
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, changeViewSceneParam);
	}

	protected virtual void GotoDeckSelectScene()
	{
		//一応デッキ選択へ戻しとく
		UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();

		changeViewSceneParam.MyPageMenuIndex = (int)MyPageMenu.MENU.DECK_SELECT;
		// Everything in this callback waits until the view change finishes, so the deck menu and
		// dialog are built on the new scene.
		changeViewSceneParam.OnFinishChangeView = () =>
		{
			UIManager.GetInstance().CloseInSceneLoadingMatching();
			UIManager.GetInstance().CloseInSceneLoadingBattle();

			// デッキ選択画面を表示させる
			MyPageMenu.Instance.ChangeMenu((int)MyPageMenu.MENU.DECK_SELECT);

			DeckInfoTask task = new DeckInfoTask();
			task.SetParameter(Data.CurrentFormat);
			// Fetches the deck list for the current format, then opens a single-format deck dialog
			// whose selection goes to deckSelectEnd.OnSelectDeck.
			UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task,
				result => 
				{
					Action<DialogBase, DeckData> onClickCall = deckSelectEnd.OnSelectDeck;

					DeckListDialog.CreateDeckDialogSingleFormat(task.DisplayDeckListParamData, null, true, null, onClickCall
					                                            , null, null, Format.Max, null, false, false, false, true);
				}
			));

		};
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, changeViewSceneParam);
	}


	/// <summary>
	/// マッチング抜ける用
	/// </summary>
	/// <param name="isReturnScene">切断後にシーンを戻すか</param>
	public void QuitMatching(bool isReturnScene = true)
	{
		// Logs the status before DisConnect destroys the agent. If this object has already
		// disconnected, DisConnect does nothing and ReturnScene is not called.
		if (ToolboxGame.RealTimeNetworkAgent != null)
		{
			LocalLog.AccumulateLastTraceLog(string.Concat("Matching_QuitMatching", ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus));
		}
		DisConnect(() =>
		{
			if (isReturnScene)
			{
				ReturnScene();
			}
		});
	}

	public void ReceiveResultCodeError(int code)
	{
		// Only the first code is handled. This class never clears the flag, so later codes on the
		// same object are ignored after stopping nothing further.
		if (IsStopNetWorkWithErrorCode) return;
		IsStopNetWorkWithErrorCode = true;
		_matchingTimeCheker.Stop();

		if (code == (int)RealTimeNetworkAgent.EMIT_ERROR_CODE.ERROR_MATCHINGTIMEOUT)
		{
			// マッチング中間サーバーよりmatchTimeoutエラーを受信した時は、ネットワーク切断と見なしてリトライを促す
			_receivedMatchingTimeout = true;
			// Example: matchTimeout sets _receivedMatchingTimeout, so TimeOutAction skips the
			// title branch and shows the return dialog, unless the current status causes the
			// timeout to be ignored.
			TimeOutAction("ReceiveResultCodeError");
		}
		else if (code == (int)RealTimeNetworkAgent.EMIT_ERROR_CODE.ERROR_NODESERVERFAIL)
		{
			// ノードエラー終了を検出した時の為にリトライ可能なメッセージボックスを表示する
			TimeOutAction("NodeErrorDisconnect");
		}
		else if (code == (int)RealTimeNetworkAgent.EMIT_ERROR_CODE.ERROR_INVALID_COMMAND
		    || code == (int)RealTimeNetworkAgent.EMIT_ERROR_CODE.FAIL_OPPONENT_LEAVED 
		    || code == (int)RealTimeNetworkAgent.EMIT_ERROR_CODE.ERROR_COMMAND_FORMAT
		    || code == (int)RealTimeNetworkAgent.EMIT_ERROR_CODE.ERROR_INVALID_BATTLE)
		{
			// These four codes disconnect with no dialog. Any other code only stops the timer and
			// blocks later codes.
			DisConnect(null);
		}
	}

	private void OnTimeoutInitNetworkToTimeOutAction()
	{
		// Unsubscribes first, so a repeated init-network timeout does not run TimeOutAction twice.
		_matchingNetworkConnectCheker.OnTimeoutInitNetwork -= OnTimeoutInitNetworkToTimeOutAction;
		TimeOutAction("OnTimeoutInitNetwork");
	}
	
	/// <summary>
	/// マッチングから発生したタイムアウトの対応をとる
	/// </summary>
	public virtual void TimeOutAction(string log)
	{
		LocalLog.AccumulateLastTraceLog("TimeOutAction " + log);
		// ルーム以外でバトル準備以降の状態ならタイムアウトを無視する
		if (ToolboxGame.RealTimeNetworkAgent != null &&
			 (
			 ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus >= RealTimeNetworkAgent.MatchingStatus.Rule) &&
			 ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus != RealTimeNetworkAgent.MatchingStatus.RoomReady &&
			 ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus != RealTimeNetworkAgent.MatchingStatus.Room)
		{
			// Relies on the order of MatchingStatus: any status at or past Rule ignores the
			// timeout, except the two room states.
			LocalLog.AccumulateLastTraceLog(string.Concat("Matching_TimeOutActionIgnore", ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus));
			return;
		}

		// バトルシーンへ遷移する際に起こるタイムアウトは致命的なエラーなのでタイトルへ戻す
		if (_goTitleOnTimeout && !_receivedMatchingTimeout)
		{
			//ゲームを終了する
			ErrorDialogGoToTitle(Data.SystemText.Get("Battle_0508"), Data.SystemText.Get("Battle_0412"));
			// The title check comes before the load check, so once Loaded has been sent, a plain
			// timeout always goes to title.
			return;
		}

		//バトル開始ロード状態で問題が起きたらリトライできない
		//マッチングタイムアウトでも終了
		if (_isStartBattleLoad || _receivedMatchingTimeout)
		{
			// Once the battle load has started, or after a server matchTimeout, the player can
			// only return, not retry.
			ErrorDialogWithReturn(Data.SystemText.Get("Battle_0404"), Data.SystemText.Get("Battle_0412"), Data.SystemText.Get("Common_0132"));
		}
		else
		{
			TimeOutMessageToRetry();
		}
	}

	protected virtual void TimeOutMessageToRetry()
	{
		if (ToolboxGame.RealTimeNetworkAgent != null)
		{
			LocalLog.AccumulateLastTraceLog(string.Concat("Matching_TimeOutMessageToRetry", ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus));
		}
		// The retry dialog is built by ErrorDialogWithRetry, which disconnects first.
		ErrorDialogWithRetry(Data.SystemText.Get("Battle_0405"), Data.SystemText.Get("Battle_0412"));
	}

	/// <summary>
	/// 直前のResultCodeを取得する
	/// </summary>
	/// <returns>The last result code.</returns>
	protected int GetLastResultCode()
	{
		// Reads the result of the task stored by the most recent ConnectAPI call.
		return _connectAPITask.GetResultCode();
	}

	/// <summary>
	/// 共通処理
	/// DoMatching用とBattleStart用
	/// </summary>
	/// <param name="callbackOnSuccess">Callback on success.</param>
	protected void ConnectAPI(NetworkTask task, Action<NetworkTask.ResultCode> callbackOnSuccess = null)
	{
		string logText = string.Concat("Matching_ConnectAPI ", task);

		if(ToolboxGame.RealTimeNetworkAgent){
			logText = string.Concat(logText , ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus);
		}

		logText += UnityEngine.StackTraceUtility.ExtractStackTrace();
		LocalLog.AccumulateLastTraceLog(logText);
		
		_connectAPITask = task;
		// The library's own error popups are suppressed, so that every failure goes through
		// OnFailed or OnErrorAPI instead.
		task.SkipAllCuteResultCodeCheckErrorPopup();
		task.SkipCuteTimeOutPopup();
		task.SkipCuteHttpStatusErrorPopup();

		// The returned coroutine is tracked so a success result can stop it. If the host is gone,
		// null is added and the request never runs.
		_doMatchingAPICoroutineList.Add(
		SafeStartBattleCoroutine(Cute.Toolbox.NetworkManager.Connect(task, callbackOnSuccess, (NetworkTask.ResultCode result) =>
		{
			OnFailed((int)result);
		}, OnErrorAPI)));   
	}
	
	protected virtual void OnFailed(int code)
	{
		string logText = "Matching_ConnectAPIOnFailed";

		if(ToolboxGame.RealTimeNetworkAgent){
			logText = string.Concat(logText , ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus);
		}
		LocalLog.AccumulateLastTraceLog(logText);

		// Example: any failure code other than 4 is remapped to CONNECT_ERROR_CODE (12) before
		// OnErrorAPI runs, so all of them get the message for 12.
		int retryCode = code;

		//APIの中断はマッチング中断したものとして扱う
		if (code == 4)
		{
			//ローディング終了
			UIManager.GetInstance().closeInSceneLoading(true);
			//バトル中断
			DisConnect(null);
			// For code 4 the loading screen is closed and the player is disconnected with no
			// dialog.
			return;
		}

		// サーバーエラー	リトライ
		retryCode = CONNECT_ERROR_CODE;

		// OnErrorAPI is also given directly to Connect as its error callback in ConnectAPI. On
		// that path it receives codes without this remapping.
		OnErrorAPI(retryCode);
	}
	
	/// <summary>
	/// APIでエラーが起きた時の分岐
	/// </summary>
	protected virtual void OnErrorAPI(int code)
	{
		var logText = "Matching_OnErrorAPI";
		if(ToolboxGame.RealTimeNetworkAgent){
			logText = string.Concat(logText , ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus);
		}
		LocalLog.AccumulateLastTraceLog(logText);

		//ローディング消す
		UIManager.GetInstance().closeInSceneLoading(true);
		string title, errorMsg;
		TaskManager.GetErrorMsgFromCode(code, out title, out errorMsg);

		// 正常な遷移なのでエラーを表示しない
		if (code == (int)DoMatchingAPI.FINISH.RESULT_CODE_MATCHING_CANCEL_NOTICE)
		{
			return;
		}

		// The cheat range is inclusive at both ends. Codes in it, and the no-authority code, open
		// the go-to-title popup with the code shown.
		bool IsGoToTitle = code == (int)DoMatchingAPI.FINISH.RESULT_CODE_NO_AUTHORITY || ((int)DoMatchingAPI.FINISH.RESULT_CODE_CHEAT <= code) && (code <= (int)DoMatchingAPI.FINISH.RESULT_CODE_CHEAT_MATCHING);
		bool IsReturn = ((int)DoMatchingAPI.FINISH.RESULT_CODE_CHEAT <= code) && (code <= (int)DoMatchingAPI.FINISH.RESULT_CODE_CHEAT_MATCHING);

		//権限なしと不正行為はタイトルに戻る
		if (IsGoToTitle)
		{
			NetworkUI.GetInstance().OpenGoToTitleErrorPopUp(errorMsg, Data.SystemText.Get("Battle_0409"), code.ToString());
		}
		else if (IsReturn)
		{
			ErrorDialogWithReturn(title, errorMsg, Data.SystemText.Get("Common_0132"));
		}
		else if(code == (int)DoMatchingAPI.FINISH.RESULT_CODE_ENEMY_DATA_TUNED)
		{
			//ゲームを終了する
			ErrorDialogGoToTitle(title, errorMsg);
		}
		else
		{
			// Every other code offers a retry.
			ErrorDialogWithRetry(title, errorMsg);
		}
	}

	protected DialogBase CreateDialogBase()
	{
		DialogBase dialog = null;

		// One dialog instance is created per Matching object and reused, so later error dialogs
		// reconfigure the same dialog.
		if (_errorDialog != null)
		{
			dialog = _errorDialog;
		}
		else
		{
			dialog = UIManager.GetInstance().CreateDialogClose(false);
			_errorDialog = dialog;
		}
		return dialog;
	}

	/// <summary>
	/// 閉じるとシーンを戻す汎用のエラーダイアログ
	/// </summary>
	protected void ErrorDialogWithReturn(string text, string title, string buttonMsg)
	{
		// The dialog is built inside DisConnect's callback, so it appears only when this call is
		// the first disconnect.
		DisConnect(() =>
		{
			DialogBase dialog = CreateDialogBase();
			dialog.SetTitleLabel(title);
			dialog.SetText(text, false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.GrayBtn);
			dialog.SetButtonText(buttonMsg);
			dialog.SetFadeButtonEnabled(false);
			dialog.SetPanelDepth(5400);
			// Closing the dialog in any way runs ReturnScene, which picks home or deck select
			// depending on whether loading had started.
			dialog.OnClose = ReturnScene;
		});
	}
	/// <summary>
	/// TITLEに戻るダイアログ
	/// </summary>
	protected void ErrorDialogGoToTitle(string text, string title)
	{
		DisConnect(() =>
		{
			DialogBase dialog = CreateDialogBase();
			dialog.SetTitleLabel(title);
			dialog.SetText(text, false);
			// No OnClose is set; the back-to-title button layout supplies the only way out.
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BackToTitleBtn);
			dialog.SetFadeButtonEnabled(false);
			dialog.SetPanelDepth(5400);	//エラーダイアログできるまで深くしておく
		});
	}
	
	/// <summary>
	/// リトライ可能なエラーダイアログ
	/// </summary>
	protected void ErrorDialogWithRetry(string text, string title)
	{
		DisConnect(() =>
		{
			// Goes through the virtual ErrorDialog so subclasses can change the buttons and where
			// they lead.
			ErrorDialog(text, title);
		});
	}

	protected virtual void ErrorDialog(string text, string title)
	{
		DialogBase dialog = CreateDialogBase();
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(title);
		dialog.SetText(text, false);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
		// The second button's label comes from errorDialogReturnText, which subclasses can
		// replace.
		dialog.SetButtonText(Data.SystemText.Get("System_0012"), errorDialogReturnText);
		dialog.SetFadeButtonEnabled(false);
		dialog.SetPanelDepth(5400);
		dialog.ClickSe_Btn2 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
		
		EventDelegate dlg1 = new EventDelegate(() =>
		{
			// The first button destroys the network agent and goes to the RankMatch view. If the
			// battle load had started, it first waits for the battle to end.
			ToolboxGame.DestroyNetworkAgent();

			Action waitTaskCallback = () =>
			{
				UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
				param.OnChange = () =>
				{
					UIManager.GetInstance().CloseInSceneLoadingBattle();
				};

				LocalLog.AccumulateTraceLog("MatchingErrorForRankMatch");
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.RankMatch, param);
				
			};

			if (_isStartBattleLoad)
			{
				UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(waitTaskCallback));
			}
			else
			{
				waitTaskCallback.Invoke();
			}
		});
		EventDelegate dlg2 = new EventDelegate(ReturnScene);
		// The second button, and the other two delegate slots, all run ReturnScene.
		dialog.SetButtonDelegate(dlg1, dlg2, dlg2, dlg2);

	}

	protected System.Collections.IEnumerator BattleEndCoroutin(Action callback)
	{
		//バトルリザルトの準備
		yield return null;
		//バトルローディング完了で、バトル終了移行
		SBattleLoad battleLoad = BattleManagerBase.GetIns().SBattleLoad;
		// Waits one frame, then polls each frame until the battle load finishes. The battle
		// manager must exist by then.
		while (!battleLoad.isLoadEnd) { yield return null; }
		// The battle controller's BattleEnd runs to completion before the callback runs.
		yield return GameMgr.GetIns().GetBattleCtrl().BattleEnd();
		callback();
	}
	
	/// <summary>
	/// コルーチンの実行
	/// </summary>
	/// <param name="routine">実行対象</param>
	public Coroutine SafeStartBattleCoroutine(IEnumerator routine)
	{
		if(CoroutineMonoBehaviour == null)
		{
			// Returns null once DestroyCoroutineObject has run. The routine then never starts, and
			// callers get null.
			return null;
		}

		return CoroutineMonoBehaviour.StartCoroutine(routine);
	}
}
