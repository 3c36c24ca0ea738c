/*
 * Provides small timed state machines that a Matching object advances by calling Update. Start
 * stamps the absolute time and activates, Stop deactivates, and while inactive Update does
 * nothing. Each subclass ends by clearing its active flag. One connects the real-time network
 * agent and confirms InitNetwork, one reruns DoMatching after a set number of seconds, one emits
 * Loaded after a second, and one calls TimeOutAction after a time limit. Each acts only through
 * the Matching it was built with and the shared ToolboxGame agent.
 */
using System;
using Wizard;
using Cute;

public class MatchingIntervalActionBase
{
    /// <summary>
    /// Set by Start; subclasses measure elapsed seconds from its Ticks.
    /// </summary>
    protected DateTime _startTimer;
    protected Matching _matching;
    /// <summary>
    /// Gates every Update; subclasses clear it when they finish, so the final action runs once per
    /// Start.
    /// </summary>
    protected bool _isActive;
    
    public  MatchingIntervalActionBase(Matching matching)
    {
        _matching = matching;
    }
    
    public virtual void Start()
    {
        _startTimer = TimeUtil.GetAbsoluteTime();
        _isActive = true;
    }
    
    public virtual void Stop()
    {
        _isActive = false;
    }

    public virtual void Update()
    {
        
    }
}

/// <summary>
/// マッチング中にネットワーク接続を担保する
/// </summary>
public class MatchingNetworkConnectChecker :MatchingIntervalActionBase
{
    // === constants ===
    const int NETWORKOBJECT_CREATE_PHASE = 0;
    /// <summary>
    /// Phases advance in order from 0 to 3, at most one step per Update call.
    /// </summary>
    const int CONNECT_NETWORK_PHASE = 1;
    const int WAIT_OPEN_NETWORK_PHASE = 2;
    const int SEND_INIT_NETWORK_PHASE = 3;

    /// <summary> InitNetwork送信リトライ間隔 </summary>
    const float INIT_NETWORK_EMIT_INTERVAL = 3.0f;

    /// <summary> サーバーからの受信を待つ時間 </summary>
    const float RECEIVE_WAIT_INIT_NETWORK_TIMER = 15.0f;

    /// <summary> InitNetwork送信リトライの最大回数を定義 </summary>
    const float MAX_INIT_NETWORK_EMIT_NUM = 5.0f;
    
    // === public vars ===
    public Action OnTimeoutInitNetwork;
    public Action OnConnectError;

    /// <summary>
    /// Incremented by the agent's connect-failure callback; four failures end the checker with
    /// OnConnectError.
    /// </summary>
    private int _connectFailCount;
    private int _initNetworkSendNum;
    /// <summary>
    /// Ticks of the latest InitNetwork emit, used to time resends.
    /// </summary>
    private long _initNetworkTimer;
    private string _doMatchingBattleId;
    private bool _isConnectOnly;
    private bool _isNotInitBattle;
    private bool _isBeforeBattleStartRetry;
    
    private int _phase;
    
    public MatchingNetworkConnectChecker(Matching matching) : base(matching)
    {
    }

    public void SetBattleId(string battleId)
    {
        _doMatchingBattleId = battleId;
    }
    
    /// <summary>
    /// RealTimeNetworkAgentの生成から接続だけで終了する
    /// </summary>
    public void SetConnectOnly()
    {
        _isConnectOnly = true;
    }

    /// <summary>
    /// Initバトルが不要ならこれを指定する
    /// </summary>
    public void SetNotInitBattle()
    {
        _isNotInitBattle = true;
    }
    
    public void SetBeforeBattleStartRetry()
    {
        _isBeforeBattleStartRetry = true;
    }
    
    public override void Update()
    {
        if (!_isActive)
        {
            return;
        }

        switch (_phase)
        {
        case NETWORKOBJECT_CREATE_PHASE:
            {
                // Waits only while global loading is unfinished and an agent already exists.
                // Otherwise the creation coroutine starts through the matching, and the next phase
                // waits for the agent to appear.
                if (!Global.IS_LOAD_ALLDONE && ToolboxGame.RealTimeNetworkAgent != null)
                {
                    return;
                }

                _matching.SafeStartBattleCoroutine(ToolboxGame.CreateRealTimeNetworkBattleAgent(_matching));
                _phase = CONNECT_NETWORK_PHASE;
            }
            return;

        case CONNECT_NETWORK_PHASE:
            {
                if (ToolboxGame.RealTimeNetworkAgent == null)
                {
                    return;
                }

                if (GameMgr.GetIns().IsAINetwork)
                {
                    // For AI network battles the finish task is handed to the agent before
                    // connecting.
                    RealTimeNetworkAgent.FinishTaskBase = _matching.GetBattleFinishTask();
                }

                // Reset right before Connect so failures from an earlier attempt are not counted.
                _connectFailCount = 0;
                ToolboxGame.RealTimeNetworkAgent.Connect(PlayerStaticData.UserViewerID, _doMatchingBattleId,
                    () =>
                    {
                        _connectFailCount++;
                    }, _matching, _isBeforeBattleStartRetry);
                _phase = WAIT_OPEN_NETWORK_PHASE;
            }
            return;

        case WAIT_OPEN_NETWORK_PHASE:
            {
                // 接続が開いた時にinitnetworkを送信する
                // 対戦接続に失敗した時は、エラー扱いにする
                if (_connectFailCount >= 4)
                {
                    OnConnectError.Call();
                    _isActive = false;
                    return;
                }

                if (ToolboxGame.RealTimeNetworkAgent == null || !ToolboxGame.RealTimeNetworkAgent.IsOpen())
                {
                    return;
                }

                if (_isConnectOnly)
                {
                    _isActive = false;
                    return;
                }

                _phase = SEND_INIT_NETWORK_PHASE;
                LocalLog.AccumulateLastTraceLog("MatchingNetworkConnectChecker_StartInitNetwork");

                // The first InitNetwork carries an empty payload; resends add a try count.
                ToolboxGame.RealTimeNetworkAgent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.InitNetwork,
                    new System.Collections.Generic.Dictionary<string, object>());
                var startInitNetworkTimer = TimeUtil.GetAbsoluteTime();
                _initNetworkTimer = startInitNetworkTimer.Ticks;
            }
            return;
            
        case SEND_INIT_NETWORK_PHASE:
            {
                // On success the checker deactivates first, starts init battle unless
                // SetNotInitBattle was called, installs the matching's network events, and starts
                // Gungnir if the agent still exists.
                if (ToolboxGame.RealTimeNetworkAgent != null
                    && ToolboxGame.RealTimeNetworkAgent.IsInitNetworkSuccess())
                {
                    _isActive = false;
                    if (!_isNotInitBattle)
                    {
                        _matching.MatchingInitBattle();
                    }

                    _matching.SettingRealTimeNetworkEvent();
                    
                    if (ToolboxGame.RealTimeNetworkAgent != null)
                    {
                        ToolboxGame.RealTimeNetworkAgent.StartGungnir();
                    }
                }
                else if(NetworkUtility.GetTimeSpanSecond(_initNetworkTimer) >= INIT_NETWORK_EMIT_INTERVAL)
                {
                    var now = TimeUtil.GetAbsoluteTime();
                    _initNetworkTimer = now.Ticks;
                    _initNetworkSendNum++;
                    if (_initNetworkSendNum >= MAX_INIT_NETWORK_EMIT_NUM)
                    {
                        _isActive = false;
                        OnTimeoutInitNetwork.Call();
                        return;
                    }

                    var sendNum = new System.Collections.Generic.Dictionary<string, object>();
                    sendNum["try"] = _initNetworkSendNum;
                    LocalLog.AccumulateLastTraceLog("MatchingNetworkConnectChecker_ResendInitNetwork");
                    if (ToolboxGame.RealTimeNetworkAgent != null)
                    {
                        ToolboxGame.RealTimeNetworkAgent.EmitMsgPack(
                            NetworkBattleDefine.NetworkBattleURI.InitNetwork, sendNum);
                    }
                }
            }
            break;
        }
    }
}

/// <summary>
/// マッチング中にDomatchingをリトライする
/// </summary>
public class MatchingRetryDomatching : MatchingIntervalActionBase
{
    private int  _retryPeriodSecond;
    private int _needInit;
    public Action OnDoMatchingSuccess;

    public MatchingRetryDomatching(Matching matching) : base(matching)
    {
        
    }
    
    public void SetNeedInit(int need_Init)
    {
        _needInit = need_Init;
    }
    
    public void SettingRetryPeriod(int retryPeriodSeconds)
    {
        _retryPeriodSecond = retryPeriodSeconds;
    }

    public override void Start()
    {
        base.Start();
        // The log line records the agent's current matching status when an agent exists, followed
        // by the stack trace of this Start call.
        string doMatchingRetryStart = "do_matchingRetryStart ";
        if ( ToolboxGame.RealTimeNetworkAgent )
        {
            doMatchingRetryStart += ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus;
        }

        doMatchingRetryStart += UnityEngine.StackTraceUtility.ExtractStackTrace();

        LocalLog.AccumulateLastTraceLog(doMatchingRetryStart);
    }

    public override void Update()
    {
        if (!_isActive)
        {
            return;
        }

        // Fires once: after _retryPeriodSecond seconds, DoMatching reruns with the stored
        // need-init value, the RETRY tag and OnDoMatchingSuccess. If SettingRetryPeriod was never
        // called the period is 0, so the first active Update retries at once.
        if (NetworkUtility.GetTimeSpanSecond(_startTimer.Ticks) >= _retryPeriodSecond)
        {
            _isActive = false;
            _matching.DoMatching(OnDoMatchingSuccess, _needInit, Matching.DO_MATCHING_LOG.RETRY);
        }
    }
}

/// <summary>
/// マッチング中に一対多の戦闘準備完了を送出する
/// </summary>
public class MatchingRetryLoaded : MatchingIntervalActionBase
{
    public MatchingRetryLoaded(Matching matching) : base(matching)
    {
        
    }

    public override void Update()
    {
        if (!_isActive)
        {
            return;
        }
        
        // One second after Start, Loaded is emitted once; ToolboxGame.RealTimeNetworkAgent must
        // exist by then.
        if (NetworkUtility.GetTimeSpanSecond(_startTimer.Ticks) >= 1)
        {
            _isActive = false;
            ToolboxGame.RealTimeNetworkAgent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.Loaded, null, null, true, -1, true, false);
        }
    }
}

/// <summary>
/// マッチングタイムアウトのチェック
/// </summary>
public class MatchingTimeChecker : MatchingIntervalActionBase
{
    private int _timeLimitSecond;
    private string _timeoutlog;
    
    public MatchingTimeChecker(Matching matching) : base(matching)
    {
    }
    
    public void SetTimeLimitSecond(int  timeLimitSecond, string log)
    {
        // Both values are read on each Update, and the limit is measured from the last Start.
        _timeLimitSecond = timeLimitSecond;
        _timeoutlog = log;
    }

    public override void Update()
    {
        if (!_isActive)
        {
            return;
        }

        // Example: with a limit of 60 and Start at 0, TimeOutAction is called once at the first
        // Update at or after 60 seconds, and the checker then stays inactive until restarted.
        if (NetworkUtility.GetTimeSpanSecond(_startTimer.Ticks) >= _timeLimitSecond)
        {
            _isActive = false;
            _matching.TimeOutAction(_timeoutlog);
        }
    }
}
