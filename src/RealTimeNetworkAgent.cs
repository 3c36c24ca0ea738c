/*
 * Keeps one Socket.IO connection to the node server for a networked match and carries every
 * message both ways. Outgoing messages get a rising "pubSeq" number and are stocked in
 * stockEmitMessageMgr. Only the front one is emitted; its ack removes it and emits the next, and
 * Gungnir's resend event puts unacked ones back in front. Incoming "synchronize" packets are
 * unpacked, checked for result codes and maintenance, then played at once or stocked in
 * stockReceiveMessageMgr. Update then plays the stock one message per frame in "playSeq" order.
 * DestroyObj closes the socket, drops every callback and destroys the object, and later events
 * then reach nobody.
 */
using Cute;
using static Cute.Toolbox;
using LitJson;
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Recovery;
using Wizard.ErrorDialog;
using Wizard.RoomMatch;
using static Wizard.ToolboxGame;
using BestHTTP.SocketIO.JsonEncoders;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.Transports;
using MessagePack;
using static Cute.NetworkTask;

/// <summary>
/// Lives across scene loads because of DontDestroyOnLoad in Awake. The virtual members
/// (IsPlayReceiveDataOk, PlayReceiveData, StopNetworkBattle, ShowMaintenanceError, the Initialize
/// hooks) do nothing or little here, and subclasses fill them in.
/// </summary>
public class RealTimeNetworkAgent : MonoBehaviour {

    /// <summary>
    /// Only the int value of these is used, written into the trace line in DestroyObj so the log
    /// shows which path tore the agent down.
    /// </summary>
    public enum DESTROY_OBJECT_LOG
    {
        BattleResult = 0,
        Maintenance = 1,
        NodeError = 2,
        ResultCode = 3,
        Room = 4,
        MatchingDisconnect = 5,
        WatchMaintenance = 6,
        Debug = 7,
        Replay = 8,
        HandleResultCode = 9
    }

    /// <summary>Error codes the node server answers a message with (the matching stops on them).</summary>
    public enum EMIT_ERROR_CODE
    {
        ERROR_MATCHINGTIMEOUT = 5001,
        ERROR_NODESERVERFAIL = 5100,
        FAIL_OPPONENT_LEAVED = 5101,
        ERROR_INVALID_COMMAND = 5102,
        ERROR_COMMAND_FORMAT = 5103,
        ERROR_INVALID_BATTLE = 5104,
    }

    /// <summary>
    /// The numbers matter: SetCurrentMatchingStatus compares them as ints and only lets the status
    /// rise, and result-code handling tests "below Prepared (50)". The gaps leave room between
    /// states.
    /// </summary>
    public enum MatchingStatus
    {
        //なにもしていないアフラインの状態
        OffLine = 0,
        //接続中
        Connect = 10,
        //遷移開始後、ボタン押下状態になるまで
        StartLoad = 30,
        //ボタン押下状態後、カットイン完了まで
        Loaded = 40,
        //バトル準備（ルール確定）
        Rule = 45,
        //BattleStart待ち
        WaitStarting = 46,
        //BattleStart受信
        Starting = 48,
        //ボタン押下完了状態
        Prepared = 50,
        //切断中
        Disconnected = 80,
        //ルーム待機中
        RoomReady = 90,
        //ルーム協議中
        Room = 100
    }

    /// <summary>
    /// Sent as an int under the "cat" key. The enum overload of EmitMsgPack picks battle, matching
    /// or general; room and watch reach the server only through the string overload.
    /// </summary>
    public enum EmitCategory
    {
        battle = 1,
        matching = 2,
        room = 3,
        watch = 11,
        general = 99
    }

    /// <summary>
    /// Together with IsCheckTime and OldReceiveDataCount, detects a receive stock whose count has
    /// not changed for RECEIVE_WAIT_ERROR_LOG_TIME seconds while playback is refused, so that one
    /// diagnostic log can be written.
    /// </summary>
    private DateTime _elapsedTime = DateTime.MinValue;
    private bool IsCheckTime;
    private int OldReceiveDataCount;
    private const float RECEIVE_WAIT_ERROR_LOG_TIME = 60;

    protected NetworkBattleManagerBase _networkBattleManager;

    public Action<NetworkBattleDefine.NetworkBattleURI, Dictionary<string, object>> OnMatchingReceiveUri;

    /// <summary>
    /// Raised with every uri given to the enum EmitMsgPack overload, before the disconnected check,
    /// so it fires even for messages then dropped.
    /// </summary>
    public Action<NetworkBattleDefine.NetworkBattleURI> OnEmit;

    private BattleFinishSendBase _battleFinishSendBase;
    /// <summary>
    /// Static and handed to SendMatchingFinish, then set to null by both FinishBattleTask
    /// overloads, so a value set elsewhere is used for one finish only.
    /// </summary>
    public static FinishTaskBase FinishTaskBase;

    /// <summary>
    /// Holds a timestamped Base64 copy of each packed message (except uri "Gungnir") while a battle
    /// manager exists. When a message is re-emitted, the copies move to _trySerializeList, which
    /// FinishResultSuccses writes to the trace log and clears.
    /// </summary>
    public List<string> _serializeList = new List<string>();
    public List<string> _trySerializeList = new List<string>();

    /// <summary>
    /// Set when an InitNetwork message arrives, or right away on a retry or recovery connect.
    /// IsInitNetworkSuccess reports it only while a SocketManager exists.
    /// </summary>
    private bool _initNetworkSuccess;
    protected bool _isRecovery;
    protected bool _isBattleStart;

    /// <summary>
    /// When true, both FinishBattleTask overloads log and return without sending the finish.
    /// </summary>
    protected bool _notSendFinishTask = false;

    /// <summary>
    /// Makes FinishResultSuccses run its body once even if the finish callback fires again.
    /// </summary>
    protected bool _isFinishResultSuccses;

    /// <summary>
    /// Try count the message being emitted had before this emit: 0 on its first send, 1 or more on
    /// a resend. AddSerializeLogData reads it.
    /// </summary>
    private int _currentTryNum;

    // Socket.IOマネージャ
    protected SocketManager Manager;
    // ユーザID
    private int viewerId;
    // ルームID(マッチング時は使用しない、対戦時のみ使用)
    private string battleRoomId;

    /// <summary>
    /// Driven by Update each frame until the status reaches Prepared or Disconnected.
    /// SettingMatchingClass ignores null, so a reconnect without one keeps the previous instance.
    /// </summary>
    private Matching _matching;
    /// <summary>
    /// Called on every Socket.IO error event, not only the first.
    /// </summary>
    private Action _onEveryTimeFail;

    /// <summary>
    /// Key of the outgoing sequence number this side assigns in EmitMsgUriPack.
    /// </summary>
    public const string SEND_SEQ_NAME = "pubSeq";
    /// <summary>
    /// Key of the sender's sequence number on incoming messages, used to play the receive stock in
    /// order.
    /// </summary>
    public const string RECEIVE_SEQ_NAME = "playSeq";
    protected StockReceiveMgr stockReceiveMessageMgr;
    protected StockEmitMgr stockEmitMessageMgr;
    /// <summary>
    /// Fired once when the emit stock drains. Each EmitMsgPack call overwrites it, so a later send
    /// without a callback discards a pending one.
    /// </summary>
    private Action _onFinishedEmit;

    /// <summary>
    /// Key of the emit count kept in each stocked dictionary. 0 means never emitted, which
    /// EmitWaitingStockData relies on, and EmitDataToAckCallBack parses it as an int.
    /// </summary>
    private static readonly string status_try = "try";

    protected Gungnir _gungnir;

    /// <summary>
    /// Keeps Destroy(gameObject) to a single call, because DestroyObj can be reached from several
    /// error paths.
    /// </summary>
    private bool _isAlreadyDestroyedGameObject = false;

    /// <summary>
    /// Socket.IO event name for dictionary messages, which are encrypted and MessagePack-packed.
    /// </summary>
    private const string EmitMsg = "msg";
    /// <summary>
    /// Socket.IO event name for hand lists, which are packed as JSON without the encryption step.
    /// </summary>
    private const string EmitHand = "hand";

    /// <summary>
    /// Marks a stocked dictionary that wraps a hand list instead of a normal message. Emit, ack and
    /// duplicate checks branch on it.
    /// </summary>
    private const string HAND_DATA_KEY = "StockHandData";

    // 共通情報
    public const string RECEIVE_URI = "uri";

    public const string CategoryParameter = "cat";

    public Action<int> OnResultCodeError;

    protected const int ERROR_MAINTENANCE = 5;

    /// <summary>
    /// Set by EndRecovery when recovery failed, and nothing in this class clears it. Afterwards no
    /// message is emitted or stocked, and incoming synchronize and hand packets are dropped.
    /// </summary>
    private bool _notEmit = false;

    public Action<Dictionary<string, object>> OnAck;

    protected bool isEmitError = false;

    // デバッグ用
    public bool _isNotPlayReceivingData = false;

    // BattleStartのタイマー

    private long battlePreparedStart_Ticks;

    /// <summary>
    /// Counts disconnect events since the last ResetDisconnectNum. From the DISCONNECT_LOG_NUM-th
    /// (fifth) on, heartbeat lines and a stack trace go to the trace log.
    /// </summary>
    private int _disconnectNum = 0;

    private const int DISCONNECT_LOG_NUM = 5;

    public void SetIsRecovery( bool flg )
    {
        _isRecovery = flg;
    }

    public bool IsRecovery
    {
        get { return _isRecovery; }
    }


    public bool IsBattleStart
    {
        get { return _isBattleStart; }
    }

    public void SetIsBattleStart(bool flag)
    {
        _isBattleStart = flag;
    }

    /// <summary>
    /// 相手のネットワーク状態. (Notice: ハンドルはDisconnectAgentが行っているため、見るだけにしてください)
    /// </summary>
    public NetworkStatus OpponentNetworkStatus { get; protected set; }

    /// <summary>
    /// 相手がDisconnectをなっているかどうか
    /// </summary>
    public bool IsOpponentDisconnected { get { return !OpponentNetworkStatus.IsAlive; } }

    /// <summary>
    /// Returns the raw TurnState int; GetTurnState turns the same value into a bool that is true
    /// only for 0.
    /// </summary>
    public int isFirstPlayer()
    {
        return GameMgr.GetIns().GetNetworkUserInfoData().TurnState;
    }

    public SocketManager SocketManager
    {
        get { return Manager; }
    }

    public int GetViewId(){
                        return viewerId;
    }

    /// <summary>
    /// Returns -1 while no battle id is set. A non-numeric bid makes long.Parse throw.
    /// </summary>
    public long GetBattleId(){
        if (string.IsNullOrEmpty(bid)){
            return -1;
        }
        return long.Parse(bid);
    }

    public void SetbattleId(string battleId){
        bid = battleId;
    }

    public int StockReceiveCount
    {
        get { return stockReceiveMessageMgr.GetSequenceDataCount(); }
    }

    public int MaxMessageSequenceNumber
    {
        get { return stockReceiveMessageMgr.GetMaxSequenceNumber(); }
    }

    public int StockEmitCount
    {
        get { return stockEmitMessageMgr.GetSequenceDataCount(); }
    }

    public NetworkStatus PlayerNetworkStatus {get; private set;}
    
    /// <summary>
    /// Both read the disconnect status Gungnir last recorded, and are false while no Gungnir
    /// exists, for example after DestroyObj.
    /// </summary>
    public bool IsReceiveSelfDisconnect { get { return _gungnir != null && _gungnir._DisconnectStatus == Gungnir.DisconnectStatus.SELF_DISCONNECT; }}
    public bool IsReceiveOpponentDisconnect { get { return _gungnir != null && _gungnir._DisconnectStatus == Gungnir.DisconnectStatus.OPPONENT_DISCONNECT; } }

    /// <summary>
    /// Returns -1 once Gungnir is disposed, otherwise the action count that AddActionSequence
    /// raises.
    /// </summary>
    public int GetActionSequenceCount()
    {
        if (_gungnir != null)
        {
            return _gungnir._actionSequenceNum;
        }
        return -1;
    }
    
    public Action<Dictionary<string, object>> OnReceivedEvent { get; set; }

    public MatchingStatus CurrentMatchingStatus { get; protected set; }

    /// <summary>
    /// Updated only when EmitMsgUriPack allocates a new number; a send with a fixed sequence number
    /// leaves it alone.
    /// </summary>
    public int LastEmitSeqNumber { get; private set; }
    
    /// <summary>
    /// タイトル画面に戻らなければいけないエラーがあったかどうか
    /// </summary>
    public bool IsExistTitleReturnError { get; private set; }
    
    public INetworkLogger<NetworkLog> NetworkLogger { get; protected set; }

    public string NowSocketID { get; private set; }
    
    /// <summary>
    /// Order matters: the stock managers must exist before anything emits, and
    /// InitializePlayerNetworkStatus must run before InitializeGungnir, which subscribes
    /// PlayerNetworkStatus.ToKeepAlive. GameMgr also gets a fresh NetworkUserInfoData each time an
    /// agent is created.
    /// </summary>
    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
        GameMgr.GetIns().SetNetworkUserInfoData(new NetworkUserInfoData());
        stockReceiveMessageMgr = new StockReceiveMgr(RECEIVE_SEQ_NAME);
        stockEmitMessageMgr = new StockEmitMgr(SEND_SEQ_NAME);
        
        InitializeNetworkLogger();
        InitializePlayerNetworkStatus();
        InitializeGungnir();
        TaskManager.GetInstance().MyPageSend();
    }
    
    /// <summary>
    /// Runs once per frame. It advances matching until the status reaches Prepared or Disconnected,
    /// flushes the trace log only outside a battle, and then plays at most one stocked message.
    /// </summary>
    private void Update()
    {
        if (CurrentMatchingStatus != MatchingStatus.Prepared && CurrentMatchingStatus != MatchingStatus.Disconnected && _matching != null)
        {
            _matching.UpdateMatching();
        }
        
        if (BattleManagerBase.GetIns() == null)
        {
            LocalLog.SubmitAccumulateLastTraceLog();
        }
        
        if (_isNotPlayReceivingData)
        {
            return;
        }
        
        PlayReceiveData();
    }

    protected virtual void InitializeNetworkLogger()
    {
        NetworkLogger = new NetworkNullLogger();
    }

    protected virtual void InitializePlayerNetworkStatus()
    {
        PlayerNetworkStatus = new NetworkStatus();
    }

    /// <summary>
    /// Wires Gungnir's alive event to mark this player alive and its resend event to
    /// ResendPubSeqData, which re-queues unacked outgoing messages.
    /// </summary>
    protected virtual void InitializeGungnir()
    {
        _gungnir = new Gungnir(this);
        _gungnir.OnAlive += PlayerNetworkStatus.ToKeepAlive;
        _gungnir.OnAlive += () =>
        {
            LocalLog.AddGungnirLog("GungnirOnAlived");
        };

        _gungnir.OnResendEmitData += ResendPubSeqData;
    }


    /// <summary>
    /// 前に進む方向でしか進まないマッチング状態の値を取得
    /// </summary>
    public void SetCurrentMatchingStatus(MatchingStatus status)
    {
        if (CurrentMatchingStatus == MatchingStatus.Disconnected)
            return;

        if ((int)CurrentMatchingStatus < (int)status)
        {
            CurrentMatchingStatus = status;
        }
        else 
        {
            LocalLog.AccumulateTraceLog("SetCurrentMatchingStatus Old" + CurrentMatchingStatus + " " + status);
        }
    }

    /// <summary>
    /// UI起動中に設定
    /// </summary>
    public void SetNetworkBattleMgr(NetworkBattleManagerBase mgr)
    {
        _networkBattleManager = mgr;
    }


    /// <summary>
    /// Stores the start as raw ticks; GetPreparedStartTimer gives the milliseconds since then, cast
    /// to int.
    /// </summary>
    public void StartPreparedStartTimer(DateTime nowTimer)
    {
        battlePreparedStart_Ticks = nowTimer.Ticks;
    }

    public int GetPreparedStartTimer()
    {
        return (int)NetworkUtility.GetTimeSpanMilliSecond(battlePreparedStart_Ticks);
    }

    /// <summary>
    /// On pause, sends a Kill message with state "pause" straight to the socket, with no ack, no
    /// sequence number and no stocking, so it is never resent. Replays send nothing.
    /// </summary>
    private void OnApplicationPause(bool appPause)
    {
        if (GameMgr.GetIns() != null && !GameMgr.GetIns().IsReplayBattle)
        {
            if (appPause && Manager != null)
            {
                Dictionary<string, object> pauseData = CreateEmitData(NetworkBattleDefine.NetworkBattleURI.Kill.ToString(), null);
                pauseData.Add("state", "pause");
                Manager.Socket.Emit(EmitMsg, (SocketIOAckCallback)null, CreatePackEmitData(pauseData));
            }
        }
    }

    /// <summary>
    /// Receiveの受信をストックしてから再生する。
    /// 受信の流れてきた順に再生してしまうと処理に欠損が生じてしまうので、ストックしてから、送信側のシーケンス番号通りに再生する。
    /// 再生するかはシーケンス番号によって決める。
    /// </summary>
    protected virtual void PlayReceiveData()
    {

        var allReceiveCnt = stockReceiveMessageMgr.GetSequenceDataCount();
        // _elapsedTime is refreshed only while the previous frame was not stalled, so during a
        // stall it keeps the time the stall began.
        if(!IsCheckTime) { _elapsedTime = TimeUtil.GetAbsoluteTime(); }
        IsCheckTime = OldReceiveDataCount == allReceiveCnt && allReceiveCnt != 0;
        OldReceiveDataCount = allReceiveCnt;

        Dictionary<string, object> frontData = stockReceiveMessageMgr.FindData(stockReceiveMessageMgr.SequenceAlreadyNumber + 1);
        
        // Room init and retried room entry messages may be played out of sequence order, so the
        // stock is searched for them when the next number is missing.
        if (frontData == null && stockReceiveMessageMgr.GetStockDataList().Count > 0)
        {
            List<Dictionary<string, object>> dataList = stockReceiveMessageMgr.GetStockDataList();
            for (int i = 0; i < dataList.Count; i++)
            {
                Dictionary<string, object> message = dataList[i];
                if (IsNeedIgnoreNtRoomMsg(message))
                {
                    frontData = message;
                    break;
                }
            }
        }

        string uri = "";
        if (frontData != null)
        {
            uri = frontData[RECEIVE_URI].ToString();
        }

        // The subclass may refuse playback for this uri. An empty uri, meaning nothing is ready,
        // is checked too.
        if (!IsPlayReceiveDataOk(uri))
        {
            // Logs once per stall lasting at least 60 seconds, then clears IsCheckTime so the next
            // stall starts a new timer.
            if (IsCheckTime && NetworkUtility.GetTimeSpanSecond(_elapsedTime.Ticks) >= RECEIVE_WAIT_ERROR_LOG_TIME)
            {
                NetworkBattleGenericTool.CreateLoadAndPlayEffectVfxLastTurnLog();
                IsCheckTime = false;
            }
            return;
        }

        // A received BattleFinish is held while any outgoing message is unacked, so this side's
        // own finish data is delivered before the finish is handled.
        if (!stockEmitMessageMgr.IsEmpty() && uri == "BattleFinish")
        {
            //BattleFinishを送り返さないといけないので、フィニッシュデータ以外待つ
            return;
        }

        if (frontData == null)
            return;

        // 再生
        PlayReceiveData(frontData);

        // In Room and RoomReady the played message is neither counted as done nor removed from the
        // stock here.
        if (CurrentMatchingStatus != MatchingStatus.Room&& CurrentMatchingStatus != MatchingStatus.RoomReady)
        {
            // シーケンス番号更新
            UpdateReciveSeqNumber(frontData);
        }        
    }

    /// <summary>
    /// ReceiveSequence番号更新
    /// </summary>
    public void UpdateReciveSeqNumber(Dictionary<string, object> playData)
    {
        if (playData != null)
        {
            LocalLog.AccumulateLastTraceLog("Front Uri " + (playData[RECEIVE_URI]));
            LocalLog.AccumulateLastTraceLog("UpdateReceiveSequenceBefore: Max " + stockReceiveMessageMgr.GetMaxSequenceNumber() + "Already" + stockReceiveMessageMgr.SequenceAlreadyNumber);
            stockReceiveMessageMgr.UpdateSequenceAlreadyNumber(playData);
            stockReceiveMessageMgr.RemoveSelectData(playData);
        }
        LocalLog.AccumulateLastTraceLog("UpdateReceiveSequence: Max " + stockReceiveMessageMgr.GetMaxSequenceNumber() + "Already" + stockReceiveMessageMgr.SequenceAlreadyNumber);
    }

    /// <summary>
    /// The base class allows every uri; subclasses override this to hold playback back.
    /// </summary>
    public virtual bool IsPlayReceiveDataOk(string uri = null, bool isWatchCheck = false)
    {
        return true;
    }

    /// <summary>
    /// マッチング開始。指定IPアドレスが指し示すサーバに接続する
    /// </summary>
    /// <param name="viewerId">Viewer identifier.</param>
    public void Connect(int viewerId, string battleId, Action onEveryTimeFail, Matching matching, bool isBeforeBattleStartRetry = false)
    {
        SettingMatchingClass(matching);
        this.viewerId = viewerId;
        battleRoomId = battleId;

        string encryptViewerId = CryptAES.encryptForNode(viewerId.ToString());

        _onEveryTimeFail = onEveryTimeFail;

        // オプション
        SocketOptions options = new SocketOptions();
        options.ConnectWith = TransportTypes.WebSocket;
        options.AutoConnect = true;
        options.AdditionalQueryParams = new PlatformSupport.Collections.ObjectModel.ObservableDictionary<string, string>();
        options.AdditionalQueryParams.Add("User-Agent", SystemInfo.operatingSystem.ToString());
        options.AdditionalQueryParams.Add("BattleId", battleId);
        options.AdditionalQueryParams.Add("viewerId", encryptViewerId);

        Manager = new SocketManager(new Uri(CustomPreference.GetNodeServerURL()), options);

        LocalLog.AccumulateTraceLog("ipAddress" + Toolbox.DeviceManager.GetIpAddress());

        ConnectSocket();
        // Because && binds tighter, this holds on a pre-start retry, or in recovery with a
        // Matching given. In recovery, Gungnir is started later by OnConnect_Socket once the
        // server confirms the socket.
        if (isBeforeBattleStartRetry || IsRecovery && matching != null)
        {
            _initNetworkSuccess = true;
            if (!IsRecovery)
            {
                StartGungnir();
            }
        }
    }

    /// <summary>
    /// マッチング開始。指定IPアドレスが指し示すサーバに接続する
    /// </summary>
    /// <param name="viewerId">Viewer identifier.</param>
    public BestHTTP.SocketIO.SocketManager.States Connect(int viewerId, string battleId, Action onEveryTimeFail)
    {
        this.viewerId = viewerId;
        battleRoomId = battleId;

        string encryptViewerId = CryptAES.encryptForNode(viewerId.ToString());

        _onEveryTimeFail = onEveryTimeFail;

        // オプション
        SocketOptions options = new SocketOptions();
        options.ConnectWith = TransportTypes.WebSocket;
        options.AutoConnect = true;
        options.AdditionalQueryParams = new PlatformSupport.Collections.ObjectModel.ObservableDictionary<string, string>();
        options.AdditionalQueryParams.Add("User-Agent", SystemInfo.operatingSystem.ToString());
		options.AdditionalQueryParams.Add("BattleId", battleId);
		options.AdditionalQueryParams.Add("viewerId", encryptViewerId);

        Manager = new SocketManager(new Uri(CustomPreference.GetNodeServerURL()), options);

        LocalLog.AccumulateTraceLog("ipAddress" + Toolbox.DeviceManager.GetIpAddress());

        return ConnectSocket();
    }

    public void SettingMatchingClass(Matching matching)
    {
        if (matching != null)
            _matching = matching;
    }

    /// <summary>
    /// ソケットのみを入れ替える
    /// BestHTTP.SocketIO.SocketManager.States.Initial以外を返すパターン＝成功
    /// </summary>
    public BestHTTP.SocketIO.SocketManager.States ReplaceSocket()
    {
        if (viewerId == 0 || Manager == null)
        {
            return BestHTTP.SocketIO.SocketManager.States.Initial;
        }


        Manager.Close();
        return Connect(viewerId, battleRoomId, _onEveryTimeFail);
    }

    /// <summary>
    /// All handlers are registered before Open so that no server event arriving right after
    /// connecting is missed.
    /// </summary>
    private BestHTTP.SocketIO.SocketManager.States ConnectSocket()
    {
        Manager.Socket.On("disconnect", OnDisconnect);
        Manager.Socket.On("opponent_lost", OnOpponentLost);
        Manager.Socket.On("synchronize", OnReceived);
        Manager.Socket.On(EmitHand, OnHandReceived);
        Manager.Socket.On("reconnect_socket", OnReconnect);
        Manager.Socket.On("alive", OnAlived);
        Manager.Socket.On("connect_socket", OnConnect_Socket);
        Manager.Socket.On("heartbeat_ping", OnHeartbeatPing);
        Manager.Socket.On("heartbeat_pong", OnHeartbeatPong);
        Manager.Socket.On("heartbeat_timeout", OnHeartbeatTimeOut);
        Manager.Socket.On(SocketIOEventTypes.Error, (socket, packet, args) =>
        {
            EventExtension.Call(_onEveryTimeFail);
            // Every error calls the fail callback, but the error text is logged only when it
            // differs from the last logged one, so a repeated error appears once in a row.
            if (args != null && args.Count() >= 1 && errorLog != args.First().ToString())
            {
                errorLog = args.First().ToString();
                LocalLog.AccumulateTraceLog(errorLog);
            }
        });
        
        Manager.Open();
        return Manager.State;
    }

    /// <summary>
    /// args[0] carries the sequence number being acknowledged. Acks that arrive WAIT_ACK_TIMEOUT or
    /// more seconds after the last emit are ignored, and the message stays stocked for
    /// ResendPubSeqData.
    /// </summary>
    protected virtual void OnEmitAckCallback(Socket socket, Packet originalPacket, params object[] args)
    {
        // 送信時間がオーバしていなければ
        if (NetworkUtility.GetTimeSpanSecond(stockEmitMessageMgr.GetEmitTime()) < StockEmitMgr.WAIT_ACK_TIMEOUT)
        {
            int passedSeqNumber = int.Parse(args[0].ToString());
            EmitSuccessToNextEmitData(passedSeqNumber);
        }
            
    }

    /// <summary>
    /// Handles one acknowledged sequence number: it drops that message from the stock, counts
    /// TurnStart toward the action sequence, emits the next stocked message, and lets the battle
    /// manager check its send interval. OnAck is raised even when no stocked message matches.
    /// </summary>
    public void EmitSuccessToNextEmitData(int number)
    {
        Dictionary<string, object> seqData = null; // 送信されたデータのシーケンス番号
        seqData = stockEmitMessageMgr.GetSelectData(number);
        EventExtension.Call(OnAck, seqData);
        if (seqData == null)
        {
            LocalLog.AccumulateLastTraceLog("OnAckCallback Null " + number);
        }else{
            string uri = "";
            bool isHandData = false;
            if(seqData.ContainsKey(HAND_DATA_KEY))
            {
                isHandData = true;
                uri = GetHandUri( seqData);
            }else{
                uri = seqData[RECEIVE_URI].ToString();
            }
            LocalLog.AccumulateLastTraceLog("OnAckCallback Uri " + uri + " number" + number);
            stockEmitMessageMgr.RemoveSelectData(seqData);
            // _actionSeqPubSeqList records which TurnStart numbers were counted, so a second ack
            // for the same number does not raise the action sequence twice.
            if (uri == NetworkBattleDefine.NetworkBattleURI.TurnStart.ToString() && !_gungnir._actionSeqPubSeqList.Contains(number))
            {
                _gungnir.SetSendActionSequenceNumFlag(false);
                _gungnir._actionSeqPubSeqList.Add(number);
                LocalLog.AccumulateLastTraceLog("uri:"+uri+" ActionSeq:"+GetActionSequenceCount()+" NotRecovery");
                AddActionSequence();
            }
            
            // Chains the send: the next stocked message goes out only after this ack, which keeps
            // at most one message waiting for an ack.
            EmitFrontStockData();


            NetworkBattleManagerBase battleMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
            NetworkBattleDefine.NetworkBattleURI defineURI = NetworkBattleDefine.NetworkBattleURI.None;
            object outObj;
            var isObjGet = seqData.TryGetValue(RECEIVE_URI, out outObj); 
            bool isParseGet = isObjGet ? Enum.TryParse(outObj.ToString(), out defineURI) : false;
            // Hand messages and uris outside NetworkBattleURI skip the interval check.
            if(battleMgr != null && !isHandData &&  isObjGet && isParseGet)
            {
                battleMgr.SendIntervalTriggerMain.SendDataCheck(battleMgr, defineURI);
            }

        }
    }

    /// <summary>
    /// Called by Gungnir with a sequence number to compare against this side's stock. Example: the
    /// front stocked message has pubSeq 12 and resendOrderNum is 9. The messages numbered 12, 11
    /// and 10 are fetched from the full history, put back at the front of the stock, the emit time
    /// is reset and the front is emitted.
    /// </summary>
    private void ResendPubSeqData(int resendOrderNum)
    {
        // 最後に送信してからシーケンス番号上限値時間より小さかったらね再送しない
        var secondsSinceEmit = NetworkUtility.GetTimeSpanSecond(stockEmitMessageMgr.GetEmitTime());
        // Nothing is resent within WAIT_ACK_TIMEOUT seconds of the last emit, so an ack still in
        // flight is not duplicated.
        if ( secondsSinceEmit < StockEmitMgr.WAIT_ACK_TIMEOUT )
        {
            return;
        }

        var sendedList = stockEmitMessageMgr.GetSequenceAllData();
        // シーケンス配列が参照できたら
        if (sendedList != null && sendedList.Count >0 )
        {
            int newestNumber = int.Parse(sendedList[0][SEND_SEQ_NAME].ToString());
            //ReGungnir
            if (newestNumber > resendOrderNum)
            {
                for (int i = 0; i < ( newestNumber - resendOrderNum); i++)
                {
                    //【問題】転送区間で中抜けしていた場合、シーケンス番号がずれるかもしれない
                    Dictionary<string, object> resendData = stockEmitMessageMgr.GetAllSelectData(newestNumber - i);
                    if (resendData != null)
                    {
                        stockEmitMessageMgr.FirstAddSequenceDataList(resendData);
                    }
                }
                
                DateTime workDate = TimeUtil.GetAbsoluteTime();
                stockEmitMessageMgr.SetEmitTime(workDate.Ticks);
                
                // 再送する
                EmitFrontStockData();
            }
            //個数合ってる
            else if(newestNumber == resendOrderNum && NetworkUtility.GetTimeSpanSecond(stockEmitMessageMgr.GetEmitTime()) > StockEmitMgr.WAIT_ACK_TIMEOUT)
            {
                DateTime workDate = TimeUtil.GetAbsoluteTime();
                stockEmitMessageMgr.SetEmitTime(workDate.Ticks);
                // 再送する
                EmitFrontStockData();
            }
            //Nodeの方が大きいのはありえない
            else if (newestNumber < resendOrderNum )
            {
                LocalLog.AccumulateTraceLog("ClinentPubSeq < NodePubSeq");
            }
        }
        else if(sendedList != null && sendedList.Count == 0 )
        {
            //空になっていて足りなかったらここでガンガー処理
            int currentSequenceNumber = stockEmitMessageMgr.SequenceNumber;
            if (currentSequenceNumber > resendOrderNum )
            {
                for (int i = 0; i < (currentSequenceNumber - resendOrderNum ); i++)
                {
                     //【問題】転送区間で中抜けしていた場合、シーケンス番号がずれるかもしれない
                    Dictionary<string, object> resendData = stockEmitMessageMgr.GetAllSelectData(currentSequenceNumber - i);
                    
                    if (resendData != null)
                    {
                        stockEmitMessageMgr.FirstAddSequenceDataList(resendData);
                    }

                }

                DateTime workDate = TimeUtil.GetAbsoluteTime();
                stockEmitMessageMgr.SetEmitTime(workDate.Ticks);
                // 再送する
                EmitFrontStockData();                
            }
        }        
    }


    /// <summary>
    /// 送信できなかった送信用Stockの先頭を送信
    /// </summary>
    private void EmitFrontStockData()
    {
        if (_notEmit)
        {
            return;
        }

        var sendDataList = stockEmitMessageMgr.GetSequenceAllData();
        if (sendDataList == null || sendDataList.Count == 0)
        {
            // The callback is cleared before it runs, so a callback that sends again can set a new
            // one without losing it.
            var onFinishedSend = _onFinishedEmit;
            _onFinishedEmit = null;
            EventExtension.Call(onFinishedSend);
            return;
        }

        EmitDataToAckCallBack(sendDataList[0]);
    }

    /// <summary>
    /// Sends the stocked messages never sent yet (waiting behind one whose ack has not come), in
    /// order, before the connection closes at the battle's end: the other side needs them (the turn
    /// start whose draw ran this side's deck out) to reach the same end.
    /// </summary>
    private void EmitWaitingStockData()
    {
        List<Dictionary<string, object>> stock = stockEmitMessageMgr.GetSequenceAllData();
        if (stock == null)
        {
            return;
        }
        // Picks only messages whose try count is still 0. Emitting sets the count to 1, so a
        // second call does not send them twice.
        foreach (Dictionary<string, object> waiting in stock.Where(d => Convert.ToInt32(d[status_try].ToString()) == 0).ToList())
        {
            EmitDataToAckCallBack(waiting);
        }
    }

    /// <summary>
    /// マッチングサーバにイベントデータの送信
    /// </summary>
    /// <param name="frontData">送信データ</param>
    private void EmitDataToAckCallBack(Dictionary<string, object> frontData)
    {

        if (Manager == null)
        {
            return;
        }
        if (GameMgr.GetIns().IsWatchBattle)
        {
            return;
        }
        
        int emitTryCnt = Convert.ToInt32(frontData[status_try].ToString());
        CheckAndRemoveFirstSerializeLogData(emitTryCnt);
        _currentTryNum = emitTryCnt;
        emitTryCnt++;
        frontData[status_try] = emitTryCnt;
        isEmitError = false;
        EmitStockData(frontData);
        AddSerializeLogData();
    }

    /// <summary>
    /// Hand messages go under the "hand" event as plain packed JSON; others go under "msg" through
    /// CreatePackEmitData. The emit time is stamped just before sending, and ResendPubSeqData and
    /// the ack check time out from that stamp.
    /// </summary>
    private void EmitStockData(Dictionary<string, object> frontData)
    {
        if (_notEmit)
        {
            return;
        }

        string uri = "";
        byte[] encryptData = null;
        string sendKey = EmitMsg;
        if (frontData.ContainsKey(HAND_DATA_KEY))
        {
            sendKey = EmitHand;
            List<object> parameters = frontData[HAND_DATA_KEY] as List<object>;
            uri = GetHandUri(frontData);
            encryptData = CreatePackEmitHandData(parameters);
        }
        else
        {
            uri = frontData[RECEIVE_URI].ToString();
            encryptData = CreatePackEmitData(frontData);
        }

        int intHandUri = 0;

        // A hand uri is the numeric HAND_URI_TYPE value, so a successful int parse tells hand
        // messages apart from named uris such as "TurnStart".
        if (int.TryParse(uri, out intHandUri))
        {
            string handLog = "Emit Hand " + Enum.GetName(typeof(NetworkBattleSender.HAND_URI_TYPE), intHandUri);
            NetworkLogger.LogInfo(handLog);
            LocalLog.AccumulateLastTraceLog(handLog);
        }
        else
        {
            string sendLog = "Emit Uri " + uri;
            LocalLog.AccumulateLastTraceLog(sendLog);
            NetworkLogger.LogInfo(sendLog);
        }
        DateTime workDate = TimeUtil.GetAbsoluteTime();
        stockEmitMessageMgr.SetEmitTime(workDate.Ticks);
        if (uri == NetworkBattleDefine.NetworkBattleURI.InitNetwork.ToString())
        {
            LocalLog.AccumulateLastTraceLog("EmitStockData_InitNetwork "+UnityEngine.StackTraceUtility.ExtractStackTrace());
        }

        Manager.Socket.Emit(sendKey, new BestHTTP.SocketIO.Events.SocketIOAckCallback(OnEmitAckCallback), encryptData);
    }

    /// <summary>
    /// メッセージパックに非同期にデータを送信可能な形に変更
    /// </summary>
    /// <param name="info">送信データ群</param>
    /// <returns></returns>
    public byte[] CreatePackEmitData(Dictionary<string, object> info)
    {
        string encryptData = CryptAES.encryptForNode(JsonMapper.ToJson(info));

        byte[] encodedData = MessagePackSerializer.Serialize<string>(encryptData);

        if (BattleManagerBase.GetIns() != null)
        {
            var uri = info.SingleOrDefault(s => s.Key == RECEIVE_URI);
            if (!uri.Equals(default(KeyValuePair<string, object>)))
            {
                if (uri.Value.ToString() != "Gungnir")
                {
                    DateTime _seriDate = DateTime.Now.ToUniversalTime();
                    _serializeList.Add(string.Format("{0}/{1}:{2}:{3}:{4:000}:{5}", _seriDate.Day, _seriDate.Hour, _seriDate.Minute, _seriDate.Second, _seriDate.Millisecond.ToString("000"), "\n" + uri.Value + " serialize data = " + System.Convert.ToBase64String(encodedData)));
                }
            }
        }

        return encodedData;
    }

    /// <summary>
    /// Only after a resend (_currentTryNum at least 1) is the collected log moved to
    /// _trySerializeList and cleared.
    /// </summary>
    private void AddSerializeLogData() {
        if (_currentTryNum >= 1){
            _trySerializeList.AddRange(_serializeList);
            _serializeList.Clear();
        }
    }
    /// <summary>
    /// On a first emit that follows another first emit, a list of three or more entries is trimmed
    /// to its last one. Example: four entries become one, while two entries are left as they are.
    /// </summary>
    private void CheckAndRemoveFirstSerializeLogData(int nowTryCount) {
        if (_currentTryNum == 0 && nowTryCount == 0 && _serializeList.Count > 2){
            _serializeList.RemoveRange(0,_serializeList.Count-1);
        }
    }

    /// <summary>
    /// メッセージパックに非同期にデータを送信可能な形に変更
    /// </summary>
    /// <param name="info">送信データ群</param>
    /// <returns></returns>
    private byte[] CreatePackEmitHandData(List<object> info)
    {
        return MessagePackSerializer.Serialize<string>(JsonMapper.ToJson(info));
    }

    /// <summary>
    /// イベントデータの受信
    /// </summary>
    /// <param name="data">データ群</param>
    protected void OnReceived(Socket socket, Packet packet, params object[] args)
    {
        if (_notEmit)
        {
            LocalLog.AccumulateLastTraceLog("OnReceivedNotEmit");
            return;
        }

        byte[] encryptData = packet.Attachments[0];
        Dictionary<string, object> receivedMessage = null;

        string decordData = "";
        try
        {
            decordData = MessagePackSerializer.Deserialize<string>(encryptData);
        }
        catch (Exception e)
        {
            LocalLog.AccumulateLastTraceLog("OnReceivedUnpack Error：" + e);
            return;
        }
        var decryptedJson = CryptAES.decryptForNode(decordData);
        receivedMessage = Json.Deserialize(decryptedJson) as Dictionary<string, object>; 

        string uri = (receivedMessage[RECEIVE_URI]).ToString();
        if (uri == NetworkBattleDefine.NetworkBattleURI.InitNetwork.ToString())
        {
            _initNetworkSuccess = true;
        }

        if (uri == NetworkBattleDefine.NetworkBattleURI.TurnStart.ToString())
        {
            // A TurnStart starts fresh Gungnir and disconnect logs, the same as EmitMsgPack does
            // when this side sends one.
            LocalLog.InitGungnirLog();
            LocalLog.InitDisconnectLog();
        }

        // Watch messages are left out of the receive log.
        if (uri != RoomParamKey.WatchUriNames[PlayerControllerForWatching.SEND_PARAMETER.Watch])
        {
            string receive_log = "OnReceived URI:" + uri;
            NetworkLogger.LogInfo(receive_log);
            LocalLog.AccumulateLastTraceLog(receive_log);
        }
  
        // A true result means the agent has already been destroyed, so processing stops.
        if (HandleingNodeResultCodeIfNeeded(receivedMessage))
        {
            return;
        }
                
        if(CheckReceiveMaintenanceToDestroy(uri)){
            return;
        }

        if (uri == NetworkBattleDefine.NetworkBattleURI.Resume.ToString())
        {
            ResumeToStockReceive(receivedMessage);
        }
        else if (uri == NetworkBattleDefine.NetworkBattleURI.Watch.ToString())
        {
            PlayReceiveData(receivedMessage);
        }
        else 
        {
            ProcessingRecivedData(receivedMessage);
        }
    }

    /// <summary>
    /// Maintenanceエラーが返ってきたらログ出力、遷移は別に呼び出し先でやる
    /// </summary>
    private bool CheckReceiveMaintenanceToDestroy(string uri){
        if (uri == NetworkBattleDefine.NetworkBattleURI.Maintenance.ToString()) {
            StopNetworkBattle();
            ShowMaintenanceError();
            DestroyObj(DESTROY_OBJECT_LOG.Maintenance);
            return true;
        }
        return false;
    }



    /// <summary>
    /// イベントデータの受信
    /// </summary>
    /// <param name="data">データ群</param>
    protected void OnHandReceived(Socket socket, Packet packet, params object[] args)
    {
        if (_notEmit)
        {
            return;
        }

        byte[] encryptData = packet.Attachments[0];

        List<object> receivedMessage = null;

        try
        {
            receivedMessage = Json.Deserialize(MessagePackSerializer.Deserialize<string>(encryptData)) as List<object>;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Unpack Error：" + e);
            return;
        }

        // 考慮していなかったエラーが発生した場合に来る共通エラー
        if (int.Parse(receivedMessage[0].ToString()) == 99)
        {
            int resultCode = int.Parse(receivedMessage[1].ToString());
            HandleResultCode(resultCode, false);
            return;
        }

        // PlayHandData has an empty body in this class, so other hand packets end here.
        PlayHandData(receivedMessage);
    }

    /// <summary>
    /// Forwards the alive packet to Gungnir, which raises OnAlive and OnResendEmitData as wired in
    /// InitializeGungnir.
    /// </summary>
    protected void OnAlived(Socket socket, Packet packet, params object[] args)
    {
        _gungnir.ReceiveGungnir(packet, args);
    }


    /// <summary>
    /// Ping and pong times go to the trace log only from the fifth disconnect on, while the Gungnir
    /// log records every beat.
    /// </summary>
    private void OnHeartbeatPing(Socket socket,Packet packet, params object[] args)
    {
        string l = System.DateTime.UtcNow.ToString()+ System.DateTime.UtcNow.Millisecond +" ["+socket.Id+"] Ping->";
        if (_disconnectNum >= DISCONNECT_LOG_NUM){
            LocalLog.AccumulateLastTraceLog( l);
        }
        LocalLog.AddGungnirLog(" Ping->");
    }
    private void OnHeartbeatPong(Socket socket,Packet packet, params object[] args)
    {
        string l = System.DateTime.UtcNow.ToString() + System.DateTime.UtcNow.Millisecond + " [" + socket.Id + "] <- Pong ";
        if (_disconnectNum >= DISCONNECT_LOG_NUM){
            LocalLog.AccumulateLastTraceLog( l);
        }
        LocalLog.AddGungnirLog(" <- Pong ");
    }
    private void OnHeartbeatTimeOut (Socket socket,Packet packet, params object[] args)
    {
        LocalLog.AccumulateLastTraceLog( System.DateTime.UtcNow.ToString()+ System.DateTime.UtcNow.Millisecond + " [" + socket.Id + "]× TIME OUT");
    }

    /// <summary>
    /// Returns an empty dictionary instead of null when unpacking fails or the JSON is not an
    /// object, so callers can use TryGetValue directly.
    /// </summary>
    public Dictionary<string, object> DeserializeEncryptedPacket(Packet packet)
    {
        byte[] encryptData = packet.Attachments[0];

        string decordData = "";
        try
        {
            decordData = MessagePackSerializer.Deserialize<string>(encryptData);
        }catch(System.Exception e)
        {
            Debug.LogError("Unpack Error：" + e);
            return new Dictionary<string, object>();
        }
        
        return Json.Deserialize(CryptAES.decryptForNode(decordData)) as Dictionary<string, object> ?? new Dictionary<string, object>();
    }

    /// <summary>
    /// In this class only OnHandReceived calls this, with isMatching false. 30002 turns the battle
    /// into a no contest and nothing else; 30001 and 30213 set the title return flag. The battle
    /// side then stops, shows the dialog and destroys the agent.
    /// </summary>
    private void HandleResultCode(int errorCode, bool isMatching)
    {
        // Noをバトルを再開して貰うタイプに変更
        if (!isMatching && errorCode == 30002)
        {
            NetworkBattleManagerBase battleMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
            if (battleMgr != null)
            {
                battleMgr.NodeErrorToNocontest();
            }
            return;
        }
        
        if (errorCode == 30001 || errorCode == 30213 ) {
            IsExistTitleReturnError = true;
        }

        // マッチング側
        if (!isMatching){
            CreateNetworkBattleErrorDialog(errorCode);
        } else {
            if(errorCode != 30212){
                Dialog.Create(errorCode);
            }
        }
        //beforeRoomStartかつJPの場合OC参加対戦を解除する
        if(errorCode == 201 && OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition()){
            OCFastCompetitionManager.GetInstance().releaseJpRoomDirect();
            OCFastCompetitionManager.GetInstance().ClearData();
        }
    }



    /// <summary>
    /// Destroys the agent, so any handler that calls this must not touch the socket or stocks
    /// afterwards.
    /// </summary>
    public void CreateNetworkBattleErrorDialog(int errorCode){
        // ErrorDialog.Create はエラーコード発行後、たまに変な挙動するので、処理を順序を変えないでください。
        StopNetworkBattle();
        Dialog.Create(errorCode);
        DestroyObj(DESTROY_OBJECT_LOG.HandleResultCode);
    }

    /// <summary>
    /// Returns false when the message has no resultCode or the code lets processing go on, and true
    /// after DestroyObj has run. Codes missing from ReceiveNodeResultCode, UnmatchedError and the
    /// default branch stop the battle and show a dialog. MatchingTimeOut shows no dialog but still
    /// notifies and destroys.
    /// </summary>
    public bool HandleingNodeResultCodeIfNeeded(Dictionary<string, object> receivedMessage){
        // ノードからの resultCodeがあるか
        if (!receivedMessage.Keys.Contains(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.resultCode]))
        {
            return false;
        }
        // resultCode取り出し
        var resultCode = System.Convert.ToInt32(receivedMessage[NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.resultCode]]);
        bool isError = false;
        // 列挙型として存在してるか
        if (Enum.IsDefined(typeof(NetworkBattleDefine.ReceiveNodeResultCode), resultCode))
        {

            var resultType = (NetworkBattleDefine.ReceiveNodeResultCode)resultCode;

            switch ((NetworkBattleDefine.ReceiveNodeResultCode)resultCode){

            // 正常 Foundエラーは、もしもの場合のために。
            case NetworkBattleDefine.ReceiveNodeResultCode.MatchingTimeOut:
                {
                    break;
                }
            case NetworkBattleDefine.ReceiveNodeResultCode.Success:
                {
                    return false;
                }
            case NetworkBattleDefine.ReceiveNodeResultCode.SwapTimeoutError:
                {
                    NetworkBattleManagerBase battleMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
                    battleMgr.NetworkSender.SendJudgeResult(NetworkBattleSender.JUDGE_RESULT_STATUS.SwapTimeoutError);
                    return false;
                }
            case NetworkBattleDefine.ReceiveNodeResultCode.RoomSetupLock:
                {
                    return false;
                }
            case NetworkBattleDefine.ReceiveNodeResultCode.FoundRemovedUserErrorSelf:
            case NetworkBattleDefine.ReceiveNodeResultCode.FoundRemovedUserErrorOppo:
            case NetworkBattleDefine.ReceiveNodeResultCode.FoundRemovedUserErrorWatcher:
            case NetworkBattleDefine.ReceiveNodeResultCode.RoomTimeEndError:
            case NetworkBattleDefine.ReceiveNodeResultCode.WatcherInRemovedOwnerRoomError:
            case NetworkBattleDefine.ReceiveNodeResultCode.RoomTornamentOwnTimeEndError:
            case NetworkBattleDefine.ReceiveNodeResultCode.RoomTornamentOppoTimeEndError:
            // These end codes are passed to OnResultCodeError, and the message is then processed
            // normally.
            case NetworkBattleDefine.ReceiveNodeResultCode.BattleFinishTimeEnd:
                {
                    // 正常系なのでエラー出さずにreturn
                    EventExtension.Call(OnResultCodeError, resultCode);
                    return false;
                }
            // もういちど対戦リトライ
            case NetworkBattleDefine.ReceiveNodeResultCode.Different_UUID:
            case NetworkBattleDefine.ReceiveNodeResultCode.RedisReplyError:
            case NetworkBattleDefine.ReceiveNodeResultCode.CurrentBattleError:
            case NetworkBattleDefine.ReceiveNodeResultCode.UnexpectedPhaseError:
            case NetworkBattleDefine.ReceiveNodeResultCode.WatchError:
                {
                    // A retry is possible only before Prepared and outside recovery. Example: at
                    // Loaded (40) with Different_UUID, the title flag is set, the dialog shows,
                    // and the code reaches the final notify and destroy without StopNetworkBattle.
                    bool isTryBattle = (int)CurrentMatchingStatus < (int)MatchingStatus.Prepared && !_isRecovery;
                    // 200ならもういちど対戦して、リザルトで2人とも回線落ちして3分たってリトライしにきた場合
                    if (!isTryBattle && resultType == NetworkBattleDefine.ReceiveNodeResultCode.CurrentBattleError)
                    {
                        NetworkBattleManagerBase battleMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
                        battleMgr.NetworkSender.SendJudgeResult(NetworkBattleSender.JUDGE_RESULT_STATUS.RecoveryError);
                        return false;
                    }
                    else if(resultType == NetworkBattleDefine.ReceiveNodeResultCode.RedisReplyError){
                        NetworkBattleManagerBase battleMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
                        if(battleMgr != null){
                            battleMgr.NodeErrorToNocontest();
                        }
                        else {
                            return false;
                        }

                    }
                    else if (resultType == NetworkBattleDefine.ReceiveNodeResultCode.Different_UUID || resultType == NetworkBattleDefine.ReceiveNodeResultCode.UnexpectedPhaseError)
                    {
                        IsExistTitleReturnError = true;
                    }
                    
                    // Past the retry window, the battle is stopped and the agent destroyed here,
                    // yet false is returned, so OnReceived goes on with the message.
                    if (!isTryBattle)
                    {
                        StopNetworkBattle();
                        if (resultType != NetworkBattleDefine.ReceiveNodeResultCode.RedisReplyError)
                        {
                            Dialog.Create(resultCode.ToString());
                        }
                        DestroyObj(DESTROY_OBJECT_LOG.NodeError);
                        return false;
                    }

                    // 200ならもういちど対戦させない
                    if (resultType != NetworkBattleDefine.ReceiveNodeResultCode.CurrentBattleError)
                    {
                        Dialog.Create(resultCode.ToString());
                    }
                    break;
                }
            case NetworkBattleDefine.ReceiveNodeResultCode.UnmatchedError:
                {
                    _matching.StopMatchingAction();
                    isError = true;
                    break;
                }
            default:
                {
                    isError = true;
                    break;
                }
            }
        }
        else {
            isError = true;
        }

        // 未定義エラーが来たら表示する

        if (isError)
        {
            StopNetworkBattle();
            Dialog.Create(resultCode);
        }
        EventExtension.Call(OnResultCodeError, resultCode);
        DestroyObj(DESTROY_OBJECT_LOG.ResultCode);

        return true;
    }

    private void OnReconnect(Socket socket, Packet packet, params object[] args)
    {
        NetworkLogger.LogInfo("OnReconnect");
        //ReceivedStockSequenceNumberの更新に注意
        LocalLog.AccumulateLastTraceLog("OnReconnect Socket " + socket.Id);
    }

    /// <summary>
    /// Records the socket id so that OnDisconnect can tell disconnects of an older socket apart. In
    /// recovery, Gungnir starts only from here, after the server confirms the socket.
    /// </summary>
    private void OnConnect_Socket(Socket socket, Packet packet, params object[] args)
    {
        string connect_log = "ConnectSocket Socket " + socket.Id;
        NetworkLogger.LogInfo(connect_log);
        LocalLog.AccumulateLastTraceLog(connect_log);
        NowSocketID = socket.Id;
        if (IsRecovery)
        {
            StartGungnir();
        }
    }

    public void StartGungnir()
    {
        _gungnir.Start();
    }

    /// <summary>
    /// 受信データ処理
    /// 送信とは違いLITJSON
    /// </summary>
    protected virtual void ProcessingRecivedData(Dictionary<string, object> receivedMessage){
        if (stockReceiveMessageMgr.IsNoStockData(receivedMessage))
        {
            PlayReceiveData(receivedMessage);

            if (stockReceiveMessageMgr.IsIncludedSequenceName(receivedMessage))
            {
                // シーケンス番号が合っていたら更新
                if (stockReceiveMessageMgr.GetSequenceNumber(receivedMessage) == stockReceiveMessageMgr.SequenceAlreadyNumber + 1)
                {
                    stockReceiveMessageMgr.UpdateSequenceAlreadyNumber(receivedMessage);
                }
            }
        }
        else {
            if (stockReceiveMessageMgr.CheckStockData(receivedMessage))
            {
                var stock_log = "StockData Uri " + receivedMessage[RECEIVE_URI] + ":seqNum " + stockReceiveMessageMgr.GetSequenceNumber(receivedMessage);
                NetworkLogger.LogInfo(stock_log);
                LocalLog.AccumulateLastTraceLog(stock_log);
                stockReceiveMessageMgr.StockData(receivedMessage);
            }
            else {
                var ns_log = "NotReceiveStock " + receivedMessage[RECEIVE_URI];
                NetworkLogger.LogInfo(ns_log);
                LocalLog.AccumulateLastTraceLog(ns_log);
            }
        }
    }


    /// <summary>
    /// A Resume message carries a list of messages under "resume". Room init and retried room
    /// entries only advance the played number, and the others are stocked for Update to play in
    /// order. A maintenance message in the list destroys the agent and skips the rest.
    /// </summary>
    private void ResumeToStockReceive(Dictionary<string, object> receivedMessage)
    {
        object outValue = null;
        if (receivedMessage.TryGetValue("resume", out outValue))
        {
            List<object> reReceivedDatas = outValue as List<object>;
            for (int i = 0; i < reReceivedDatas.Count; i++)
            {
                Dictionary<string, object> message = reReceivedDatas[i] as Dictionary<string, object>;
                object uri = message[RECEIVE_URI];
                if (CheckReceiveMaintenanceToDestroy(uri.ToString())){
                    return;
                }
                if (IsNeedIgnoreNtRoomMsg(message))
                {
                    stockReceiveMessageMgr.UpdateSequenceAlreadyNumber(message);
                }
                else 
                {
                    stockReceiveMessageMgr.SettingOppoDisconnectSequenceNumber(message);
                    if (stockReceiveMessageMgr.CheckStockData(message))
                    {
                        var stock_log = "Resume StockData Uri " + message[RECEIVE_URI] + ":seqNum" + stockReceiveMessageMgr.GetSequenceNumber(message);
                        NetworkLogger.LogInfo(stock_log);
                        LocalLog.AccumulateLastTraceLog(stock_log);
                        stockReceiveMessageMgr.StockData(message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True for any InitRoom, and for a RoomEntry that has both "retry" and "playSeq". These may be
    /// played out of order and only advance the sequence on Resume.
    /// </summary>
    public bool IsNeedIgnoreNtRoomMsg(Dictionary<string, object> receivedMessage){
        bool result = false;
        if (receivedMessage != null && receivedMessage.ContainsKey(RECEIVE_URI)){
            string uri = receivedMessage[RECEIVE_URI].ToString();
            if ( uri == "InitRoom" || (uri == "RoomEntry" && receivedMessage.ContainsKey("retry") && receivedMessage.ContainsKey(RECEIVE_SEQ_NAME)))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Receiveデータからユーザ情報を設定
    /// </summary>
    /// <param name="synchronizeData"></param>
    public virtual void PlayReceiveData(Dictionary<string, object> synchronizeData)
    {
        EventExtension.Call(OnReceivedEvent, synchronizeData);
    }

    public void PlayHandData(List<object> synchronizeData) { }

    /// <summary>
    /// 相手とサーバ間で通信ができなくなったとき
    /// </summary>
    /// <param name="socket">Socket.</param>
    /// <param name="packet">Packet.</param>
    /// <param name="args">Arguments.</param>
    private void OnOpponentLost(Socket socket, Packet packet, params object[] args)
    {
        LocalLog.AccumulateLastTraceLog("OnOpponentLost Socket " + socket.Id);
    }

    /// <summary>
    /// ソケットが切れたことを自身クライアントから検知したとき
    /// </summary>
    /// <param name="socket">Socket.</param>
    /// <param name="packet">Packet.</param>
    /// <param name="args">Arguments.</param>
    private void OnDisconnect(Socket socket, Packet packet, params object[] args)
    {
        _disconnectNum++;
        string l = "";
        if (_disconnectNum >= DISCONNECT_LOG_NUM)
        {
            l += StackTraceUtility.ExtractStackTrace();
        }
        if (NowSocketID != socket.Id){
            l += " differID ";
        }
        LocalLog.AccumulateLastTraceLog("OnDisconnect socket " + socket.Id + " "+l);
        // ここ最終決定時はその時間なのでこのガードで良い

        // 切断したら自分からemit＆waitロードのNetowrkTouch無効状態を解除する
        if (UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().offNotTouch();
        }

        PlayerNetworkStatus.ToDisconnect();
    }

    protected virtual void OnDestroy()
    {
        LocalLog.AccumulateLastTraceLog("OnDestroy");
        ManagerClose();
    }

    /// <summary>
    /// Sets Manager to null after closing, so IsOpen and IsInitNetworkSuccess return false and the
    /// emit paths that check Manager do nothing.
    /// </summary>
    public void ManagerClose() {
        if (Manager != null)
        {
            Manager.Close();
            LocalLog.AccumulateTraceLog("LastSocketID "+NowSocketID);
        }

        Manager = null;
    }

    public bool IsOpen()
    {
        if (Manager == null)
        {
            return false;
        }
        if (Manager.State == SocketManager.States.Open)
        {
            return true;
        }

        return false;
    }

    public bool IsInitNetworkSuccess()
    {
        if (Manager == null)
        {
            return false;
        }
        return _initNetworkSuccess;
    }

    /// <summary>
    /// Adds "cat", "uri", viewerId, uuid, bid and try into the caller's dictionary, so a dictionary
    /// that already holds "cat", viewerId, uuid or bid makes Dictionary.Add throw.
    /// </summary>
    public void EmitMsgPack(string uri, EmitCategory emitCategory, Dictionary<string, object> info, Action onFinishedSend = null, bool isGetableAck = true, bool isStockData = true, int fixedSeqNumber = -1)
    {
        if (info == null)
        {
            info = new Dictionary<string, object>();
        }
        info.Add(CategoryParameter, (int)emitCategory);
        _onFinishedEmit = onFinishedSend;

        info = CreateEmitData(uri, info);

        EmitMsgUriPack(info, isGetableAck, isStockData, fixedSeqNumber);
    }


    #region EmitMsgPack
    /// <summary>
    /// Drops everything except BattleFinish and TurnEndFinal once Disconnected. InitBattle,
    /// InitRoomBattle and Matched go as matching, InitNetwork as general, and all other uris as
    /// battle.
    /// </summary>
    public void EmitMsgPack(NetworkBattleDefine.NetworkBattleURI uri, Dictionary<string, object> info = null, Action onFinishedSend = null, bool isGetableAck = true, int fixedSeqNumber = -1, bool isStockData = true, bool isNotActionSeq = false)
    {
        // 送信するデータすべてタイムアウトカウント
        if (OnEmit != null)
        {
            OnEmit.Invoke(uri);
        }


        if (uri != NetworkBattleDefine.NetworkBattleURI.BattleFinish && uri != NetworkBattleDefine.NetworkBattleURI.TurnEndFinal && CurrentMatchingStatus == MatchingStatus.Disconnected)
        {
            LocalLog.AccumulateLastTraceLog("EmitMsgPack Disconnected "+uri);
            return;
        }

        // matching cat
        EmitCategory emitCategory = EmitCategory.battle;
        // 対戦中の切断はmessageboxを出すので送信を完了しないaction inter
        if ( !IsMatchingURI(uri.ToString()))
        {
            emitCategory = EmitCategory.battle;
        }
        else if (uri == NetworkBattleDefine.NetworkBattleURI.InitNetwork)
        {
            emitCategory = EmitCategory.general;
        }
        else
        {
            emitCategory = EmitCategory.matching;
        }

        if (uri == NetworkBattleDefine.NetworkBattleURI.TurnStart)
        {
            LocalLog.InitGungnirLog();
            LocalLog.InitDisconnectLog();
        }

        // PlayActions, TurnEndActions and Echo raise the action sequence when sent. TurnStart
        // raises it only when its ack arrives, in EmitSuccessToNextEmitData.
        if (!isNotActionSeq)
        {
            if (uri == NetworkBattleDefine.NetworkBattleURI.PlayActions || uri == NetworkBattleDefine.NetworkBattleURI.TurnEndActions || uri == NetworkBattleDefine.NetworkBattleURI.Echo)
            {
                AddActionSequence();
                LocalLog.AccumulateLastTraceLog("uri:" + uri + " ActionSeq:" + GetActionSequenceCount() + " NotRecovery");
            }
        }

        EmitMsgPack(uri.ToString(), emitCategory, info, onFinishedSend, isGetableAck, isStockData, fixedSeqNumber);
    }

    /// <summary>
    /// Select-skill and slide hand messages are stocked and acked like normal messages, after their
    /// duplicate checks. Every other hand type is emitted once with no ack and no sequence number.
    /// </summary>
    public void EmitHandData(List<object> parameters, NetworkBattleSender.HAND_URI_TYPE uri, bool isSkipDuplicateCheck = false)
    {
        if (_notEmit || GameMgr.GetIns().IsWatchBattle)
        {
            return;
        }


        List<object> info = CreateEmitHandData(parameters, (int)uri);

        if (Manager != null)
        {
            if (uri == NetworkBattleSender.HAND_URI_TYPE.SELECT_SKILL_URI || uri == NetworkBattleSender.HAND_URI_TYPE.SLIDE_OBJECT_URI)
            {
                // Unlike the select-skill check, the slide duplicate check cannot be skipped by
                // the caller.
                if (uri == NetworkBattleSender.HAND_URI_TYPE.SLIDE_OBJECT_URI && IsDuplicateSlideData(info))
                {
                    return;
                }
                if (!isSkipDuplicateCheck && uri == NetworkBattleSender.HAND_URI_TYPE.SELECT_SKILL_URI && IsDuplicateSelectSkillData(info))
                {
                    return;
                }
                Dictionary<string, object> frontData = new Dictionary<string, object>();
                frontData.Add(HAND_DATA_KEY, info);
                frontData.Add(status_try, 0);
                EmitMsgUriPack(frontData, true, true, -1, true);
            }
            else
            {
                Manager.Socket.Emit(EmitHand, CreatePackEmitHandData(info));
            }
        }
    }


    /// <summary>
    /// Looks for a stocked hand list whose first element is 2 with the same two values. Stored
    /// lists had their sequence number inserted at index 3, so new parameters[4] and [5] match
    /// stored [5] and [6]. A five-element list never counts as a duplicate, and any exception logs
    /// and allows the send.
    /// </summary>
    private bool IsDuplicateSelectSkillData(List<object> parameters){

        if (parameters.Count == 5)
        {
            //前提条件と前に送信されたデータの条件が違えば違うデータ
            return false; 
        }
        try
        {
            List<Dictionary<string, object>> seqAllData = stockEmitMessageMgr.GetStockDataList();
            for (int i = 0; i < seqAllData.Count; i++)
            {
                Dictionary<string, object> data = seqAllData[i];
                if (data.ContainsKey(HAND_DATA_KEY))
                {
                    List<object> sendData = data[HAND_DATA_KEY] as List<object>;
                    if ((int)sendData[0] == 2)
                    {
                        //【未検証】候補ボックス生成がいくつか場面があるのでそのいづれに対してかを判定
                        string uriInstanceType = parameters[4].ToString();
                        string uriCardId = parameters[5].ToString();
                        string reUriInstanceType = sendData[5].ToString();
                        string reUriCardId = sendData[6].ToString();
                        if (reUriInstanceType.Equals(uriInstanceType) && reUriCardId.Equals(uriCardId))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return false;
        }

        return false;
    }

    /// <summary>
    /// Same scheme as the select-skill check, for stored lists starting with 5: new parameters[3]
    /// and [4] are compared with stored [4] and [5], shifted by the inserted sequence number.
    /// </summary>
    private bool IsDuplicateSlideData(List<object> parameters)
    {

        try
        {
            List<Dictionary<string, object>> seqAllData = stockEmitMessageMgr.GetStockDataList();
            for (int i = 0; i < seqAllData.Count; i++)
            {
                Dictionary<string, object> data = seqAllData[i];
                if (data.ContainsKey(HAND_DATA_KEY))
                {
                    List<object> sendData = data[HAND_DATA_KEY] as List<object>;
                    if ((int)sendData[0] == 5)
                    {
                        //【未検証】候補ボックス生成がいくつか場面があるのでそのいづれに対してかを判定
                        string uriName = parameters[3].ToString();
                        string uriInstanceId = parameters[4].ToString();
                        string reUriType = sendData[4].ToString();
                        string reUriInstanceId = sendData[5].ToString();
                        if (reUriType.Equals(uriName) && reUriInstanceId.Equals(uriInstanceId))
                        {
                            return true;
                        }

                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return false;
        }

        return false;
    }
    #endregion

    /// <summary>
    /// 送信用データ作成
    /// </summary>
    /// <param name="uri">URI パラメータ.</param>
    /// <returns>The emit data.</returns>
    public Dictionary<string, object> CreateEmitData(string uri, Dictionary<string, object> sendData = null, bool isTrySend = true)
    {
        if (sendData == null)
        {
            sendData = new Dictionary<string, object>();
        }
        if (!sendData.Any(s => s.Key == RECEIVE_URI))
        {
            sendData.Add(RECEIVE_URI, uri);
        }
        sendData.Add("viewerId", viewerId);
        sendData.Add("uuid", Certification.Udid);
        if (!string.IsNullOrEmpty(bid)){
            sendData.Add("bid", bid.ToString());
        }
        if (isTrySend)
        {
            if (!sendData.Any(s => s.Key == status_try))
            {
                sendData.Add(status_try, 0);
            }
        }
  
        return sendData;
    }

    /// <summary>
    /// The list starts with the numeric hand uri, the viewer id and the device id, then the
    /// parameters; EmitMsgUriPack inserts the sequence number at index 3.
    /// </summary>
    private List<object> CreateEmitHandData(List<object> parameters, int uri)
    {
        List<object> sendData = new List<object>() { uri, viewerId, Certification.Udid };
        sendData.AddRange(parameters);

        return sendData;
    }

    private string GetHandUri(Dictionary<string, object> data)
    {
        List<object> parameters = data[HAND_DATA_KEY] as List<object>;
        return parameters[0].ToString();
    }
    /// <summary>
    /// freontデータ送信
    /// </summary>
    /// <param name="info"></param>
    private void EmitMsgUriPack(Dictionary<string, object> info, bool isGetableAck = true, bool isStockData = true, int fixedSeqNumber = -1, bool isHandData = false)
    {   

        string uri = "";
        if(!isHandData)
        {
            uri = info[RECEIVE_URI].ToString();
        }else{
            uri = GetHandUri( info);
        }

        if (_notEmit)
        {
            LocalLog.AccumulateLastTraceLog("EmitMsgUriPack _notEmit " + uri);
            return;
        }


        if (isGetableAck)
        {
            int seqNumber = stockEmitMessageMgr.SequenceNumber + 1;
            if (fixedSeqNumber == -1)
            {
                LastEmitSeqNumber = stockEmitMessageMgr.SequenceNumber + 1;
                stockEmitMessageMgr.AddSequenceNumber();
            }
            else {
                seqNumber = fixedSeqNumber;
            }
            info.Add(SEND_SEQ_NAME, seqNumber);
            if (isHandData)
            {
                (info[HAND_DATA_KEY] as List<object>).Insert(3, seqNumber);
            }

            if (isStockData)
            {
                stockEmitMessageMgr.StockData(info);

                // シーケンシャルデータがファーストメッセージなら送信
                List<Dictionary<string, object>> myAllStock = stockEmitMessageMgr.GetSequenceAllData();
                if (myAllStock != null && myAllStock.Count == 1)
                {
                    EmitFrontStockData();
                }
                else {

                    if (isHandData)
                    {
                        LocalLog.AccumulateLastTraceLog("Emit StockHand " + Enum.GetName(typeof(NetworkBattleSender.HAND_URI_TYPE), int.Parse(uri)));
                    }else{
                        LocalLog.AccumulateLastTraceLog("Emit Stock " + uri);
                    }
                }
            }
            else {
                // isStockData false emits with an ack callback but keeps no copy, so it cannot be
                // resent.
                EmitDataToAckCallBack(info);
            }
        }
        else {
            // Without an ack, the message is emitted directly with no sequence number and never
            // resent.
            if (uri == NetworkBattleDefine.NetworkBattleURI.InitNetwork.ToString())
            {
                LocalLog.AccumulateLastTraceLog("EmitMsgUriPack_InitNetwork "+UnityEngine.StackTraceUtility.ExtractStackTrace());
            }

            Manager.Socket.Emit(EmitMsg, CreatePackEmitData(info));

            if (uri != RoomParamKey.WatchUriNames[PlayerControllerForWatching.SEND_PARAMETER.Watch])
            {
                var nw_log = "Emit NotWait Uri " + info[RECEIVE_URI];
                NetworkLogger.LogInfo(nw_log);
                LocalLog.AccumulateLastTraceLog(nw_log);
            }
        }
    }


    public bool GetTurnState()
    {
        if (GameMgr.GetIns().GetNetworkUserInfoData().TurnState != 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies keys in enumeration order. The selfInfo and oppoInfo branches see whatever
    /// receiveUri holds when they are reached, so if "uri" comes later they use the caller's value.
    /// An unknown uri stops processing of all remaining keys.
    /// </summary>
    public void SetNetworkInfo(Dictionary<string, object> synchronizeData, ref NetworkBattleDefine.NetworkBattleURI receiveUri)
    {
        foreach (var item in synchronizeData)
        {
            switch (item.Key)
            {
                case RECEIVE_URI:
                    {
                        string stringVal = item.Value.ToString();

                        if (Enum.IsDefined(typeof(NetworkBattleDefine.NetworkBattleURI), stringVal))
                        {
                            receiveUri = (NetworkBattleDefine.NetworkBattleURI)Enum.Parse(typeof(NetworkBattleDefine.NetworkBattleURI), stringVal);

                            if (stringVal == NetworkBattleDefine.NetworkBattleURI.Matched.ToString())
                            {
                                // UIを手動で入力された場合におかしくなるので、消し
                                GameMgr.GetIns().InitializeSelfInfo();
                            }
                        }
                        else
                        {
                            return;
                        }
                        break;
                    }
                case "selfInfo":
                    {
                        var selfInfo = item.Value as Dictionary<string, object>;
                        if (receiveUri != NetworkBattleDefine.NetworkBattleURI.BattleStart)
                        {
                            _isBattleStart = true;
                            GameMgr.GetIns().SettingSelfInfo(selfInfo, false);
                        }
                        else
                        {
                            GameMgr.GetIns().SettingBattleStartSelfInfo(selfInfo);
                            //情報があがったタイミングでドラフトデータのDataをかえる
                            Wizard.Data.RoomTwoPickBeforeBattleInfo.SelfInfoClasIdCopyTwoPickDraftData();
                        }
                        break;
                    }
                case "selfDeck":
                    {
                        var gameMgr = GameMgr.GetIns();
                        var deckList = item.Value as List<object>;
                        // The deck size limit is taken from the length of the received list before
                        // the deck itself is set.
                        gameMgr.GetDataMgr().SetDeckMaxCount(deckList.Count, true);
                        gameMgr.SettingSelfDeck(item.Value as List<object>);
                        break;
                    }
                case "turnState":
                    {
                        GameMgr.GetIns().GetNetworkUserInfoData().TurnState = Convert.ToInt32(item.Value);
                        break;
                    }
                case "oppoInfo":
                    {
                        var oppoInfo = item.Value as Dictionary<string, object>;

                        if (receiveUri != NetworkBattleDefine.NetworkBattleURI.BattleStart)
                        {
                            GameMgr.GetIns().SettingOpponentInfo(oppoInfo, false);
                        }
                        else
                        {
                            GameMgr.GetIns().SettingBattleStartOpponentInfo(oppoInfo);
                        }
                        break;
                    }
                case "bid":
                    {
                        bid = item.Value.ToString();
                        break;
                    }
                case "Reconnect":
                    {
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Unlike the overload below, this one does not flush messages still waiting in the stock.
    /// Whichever overload runs first creates _battleFinishSendBase with its own manager, and later
    /// calls reuse it.
    /// </summary>
    public void FinishBattleTask()
    {
        if (_notSendFinishTask)
        {
            LocalLog.AccumulateLastTraceLog("Finsish BattleTask Error");
            return;
        }

        if (CurrentMatchingStatus == MatchingStatus.Disconnected)
        {
            LocalLog.AccumulateLastTraceLog("FinishBattleTask Disconnected");
            return;
        }
        StopNetworkBattle(true);
        if (_battleFinishSendBase == null)
        {
            _battleFinishSendBase = new BattleFinishSendBase(_networkBattleManager);
        }
        _battleFinishSendBase.SendMatchingFinish(FinishTaskBase,FinishResultSuccses);

        FinishTaskBase = null;
    }

    public void FinishBattleTask(BattleManagerBase battleMgr)
    {
        if (_notSendFinishTask)
        {
            LocalLog.AccumulateLastTraceLog("Finsish BattleTask Error");
            return;
        }

        if (CurrentMatchingStatus == MatchingStatus.Disconnected)
        {
            LocalLog.AccumulateLastTraceLog("FinishBattleTask Disconnected");
            return;
        }
        // Flushing comes before StopNetworkBattle, so waiting messages still leave while the
        // socket is open.
        EmitWaitingStockData();
        StopNetworkBattle(true);
        if (_battleFinishSendBase == null)
        {
            _battleFinishSendBase = new BattleFinishSendBase(battleMgr);
        }
        _battleFinishSendBase.SendMatchingFinish(FinishTaskBase,FinishResultSuccses);

        FinishTaskBase = null;
    }

    /// <summary>
    /// Runs once per agent: it ends the battle, clears dialogs and plays the finish effect. The
    /// my-page sync runs only for result codes not listed below and not NoContest or DisconnectWin,
    /// and the agent is destroyed at the end.
    /// </summary>
    protected virtual void FinishResultSuccses(ResultCode result)
    {
        if (_isFinishResultSuccses)
        {
            return;
        }
        _isFinishResultSuccses = true;

        _networkBattleManager.SettingNetworkBattleEnd();
        UIManager.GetInstance().dialogAllClear();
        
        NetworkBattleReceiver.RESULT_CODE endType = _networkBattleManager.JudgeResultReceiveCode;

        bool IsOrganizeMissionMessage = false;
        if (endType == NetworkBattleReceiver.RESULT_CODE.TurnstartWin ||
          endType == NetworkBattleReceiver.RESULT_CODE.DisconnectWin ||
          endType == NetworkBattleReceiver.RESULT_CODE.DisconnectLose ||
          endType == NetworkBattleReceiver.RESULT_CODE.Invalid ||
          endType == NetworkBattleReceiver.RESULT_CODE.TurnendWin ||
          endType == NetworkBattleReceiver.RESULT_CODE.TurnendLose ||
          endType == NetworkBattleReceiver.RESULT_CODE.TurnstartWin ||
          endType == NetworkBattleReceiver.RESULT_CODE.TurnstartLose)
        {
            IsOrganizeMissionMessage = true;
        }

        _networkBattleManager.FinishBattleEffect(IsOrganizeMissionMessage);

        // 対戦終了時のマイページへの同期取得通信を行う。
        switch (endType)
        {
            case NetworkBattleReceiver.RESULT_CODE.NoContest:
                break;
            case NetworkBattleReceiver.RESULT_CODE.DisconnectWin:
                break;
            default:
                if (endType != NetworkBattleReceiver.RESULT_CODE.DisconnectLose && endType != NetworkBattleReceiver.RESULT_CODE.Invalid &&
                    endType != NetworkBattleReceiver.RESULT_CODE.TurnendWin && endType != NetworkBattleReceiver.RESULT_CODE.TurnendLose &&
                    endType != NetworkBattleReceiver.RESULT_CODE.TurnstartWin && endType != NetworkBattleReceiver.RESULT_CODE.TurnstartLose)
                {
                    TaskManager.GetInstance().NotMyPageSend();
                }
                break;
        }

        if (endType == NetworkBattleReceiver.RESULT_CODE.NoContest)
        {
            Wizard.LocalLog.SendLastTraceLog();
        }

        if (_trySerializeList.Any())
        {
            var tryNumList = string.Empty;
            for (int _trySCounter = 0; _trySCounter < _trySerializeList.Count; _trySCounter++) {
                tryNumList += _trySerializeList[_trySCounter];
            }
            LocalLog.AccumulateTraceLog(tryNumList);
            _trySerializeList.Clear();
        }

        DestroyObj(DESTROY_OBJECT_LOG.BattleResult);
    }

    /// <summary>
    /// The forward-only setter refuses every change once Disconnected, so this is the way back to
    /// OffLine in this class.
    /// </summary>
    public void InitCurrentMatchingStatus()
    {
        CurrentMatchingStatus = MatchingStatus.OffLine;
    }


    public void CallMaintenanceError() {
        ShowMaintenanceError();
    }

    protected virtual void ShowMaintenanceError() {
        Dialog.Create(ERROR_MAINTENANCE);
    }

    /// <summary>
    /// Empty in this class; subclasses override it to leave rooms and stop the battle.
    /// CreateNetworkBattleErrorDialog relies on it running before the dialog.
    /// </summary>
    public virtual void StopNetworkBattle(bool isNotCloseWindow = false) {
        // ルーム用の退室アクション
        
    }

    /// <summary>
    /// Callbacks are dropped right after the socket closes, so late events or pending sends cannot
    /// reach old listeners. A second call is harmless, because the destroy flag and the Gungnir
    /// null check guard the rest.
    /// </summary>
    public void DestroyObj(DESTROY_OBJECT_LOG log)
    {
        NetworkLogger.ClearLog();

        LocalLog.AccumulateLastTraceLog("RealtimeNetwork DestroyObj" + (int)log);

        ManagerClose();

        _onEveryTimeFail = null;
        _onFinishedEmit = null;
        OnReceivedEvent = null;
        OnResultCodeError = null;
        OnAck = null;

		if (!_isAlreadyDestroyedGameObject) {
			_isAlreadyDestroyedGameObject = true;
			Destroy (gameObject);
		}

        if (_gungnir != null)
        {
            _gungnir.Dispose();
            _gungnir = null;
        }
    }

    /// <summary>
    /// Only adds handlers and never removes them, so calling it twice makes each update fire the
    /// method twice.
    /// </summary>
    public void SetUpdateSequenceNumberEvent(Action method)
    {
        stockReceiveMessageMgr.OnUpdateMaxSequenceNumber += method;
        stockEmitMessageMgr.OnUpdateCurrentSequenceNumber += method;
    }

    /// <summary>
    /// Sets the recovery flag and the battle id, and primes both sequence managers with the numbers
    /// from GetRecoveryInfo. A Connect afterwards starts Gungnir only once the server confirms the
    /// socket.
    /// </summary>
    public virtual void StartRecovery(string battleId, int maxSequenceNumber, int currentSequenceNumber)
    {
        SetIsRecovery(true);
        bid = battleId;
        stockReceiveMessageMgr.Recovery(maxSequenceNumber);
        stockEmitMessageMgr.Recovery(currentSequenceNumber);
    }

    /// <summary>
    /// A failed recovery sets _notEmit for good before recovery mode ends, silencing all later
    /// traffic of this agent.
    /// </summary>
    public virtual void EndRecovery()
    {
        if (RecoveryManagerBase.failedRecoveryFlag)
        {
            _notEmit = true;
        }
        SetIsRecovery(false);
    }

    /// <summary>
    /// The played receive number and the current send counter are the values StartRecovery expects
    /// back. This class has no turn state to save, so it returns -1.
    /// </summary>
    public virtual void GetRecoveryInfo(out string battleId, out int maxSequenceNumber, out int currentSequenceNumber, out int turnState_)
    {
        battleId = bid;
        maxSequenceNumber = stockReceiveMessageMgr.SequenceAlreadyNumber;

        currentSequenceNumber = stockEmitMessageMgr.SequenceNumber;

        turnState_ = -1;
    }

    //pub＆emitシーケンス番号取得 重複送信ガード用
    public int GetCurrentSequenceNumber()
    {
        return stockEmitMessageMgr.SequenceNumber;
    }

    /// <summary>
    /// Trueの場合には受け取れないデータだから捨てることが可能
    /// </summary>
    protected bool IsDataHaveSequenceNumber(Dictionary<string, object> data)
    {
        if (stockReceiveMessageMgr.IsNoStockData(data))
        {
            return false;
        }

        return true;
    }

    public void UpdateLastGungnirSuccessTime()
    {
        if (_gungnir != null)
        {
            _gungnir.Tick();
        }
    }

    /// <summary>
    /// Exactly these four uris count as matching; EmitMsgPack sends them as matching or, for
    /// InitNetwork, as general.
    /// </summary>
    protected bool IsMatchingURI(string uri)
    {
        if (uri == NetworkBattleDefine.NetworkBattleURI.InitBattle.ToString() ||
            uri == NetworkBattleDefine.NetworkBattleURI.InitRoomBattle.ToString() ||
            uri == NetworkBattleDefine.NetworkBattleURI.Matched.ToString() ||
            uri == NetworkBattleDefine.NetworkBattleURI.InitNetwork.ToString())
        {
            return true;
        }


        return false;
    }

    /// <summary>
    /// Throws if Gungnir was already disposed by DestroyObj.
    /// </summary>
    public void SetRoomWatchMode(bool isWatchRoom)
    {
        // 観戦中はBe後每送信しない
        _gungnir._isNotEmit = isWatchRoom;
    }

    /// <summary>
    /// Empties the outgoing stock through ClearSequenceDataList.
    /// </summary>
    public void ClearStockEmitData()
    {
        stockEmitMessageMgr.ClearSequenceDataList();
    }

    /// <summary>
    /// マッチングロビーに行くとき
    /// </summary>
    public virtual void StartRecoveryRecording()
    {
        _networkBattleManager.StartRecoveryRecording();
    }
    


    public void ResetDisconnectNum()
    {
        _disconnectNum = 0;
    }
    
    /// <summary>
    /// The counter lives in Gungnir, so it is shared with the alive traffic.
    /// </summary>
    public void AddActionSequence()
    {
        _gungnir._actionSequenceNum++;
        NetworkLogger.LogInfo("ActionSeq" + _gungnir._actionSequenceNum);
    }

    public void SetEnableTimeOutCallBack(bool enable)
    {
        _gungnir.IsEnableTimeoutCallBack = enable;
    }

    public int GetTurnSequence()
    {
        return _gungnir._actionSequenceNum;
    }

    /// <summary>
    /// Battle id as a string, where empty means none. It is set by SetbattleId, the "bid" key in
    /// SetNetworkInfo and StartRecovery, and added to each outgoing dictionary when not empty.
    /// </summary>
    protected string bid = "";

    /// <summary>
    /// Last Socket.IO error text logged, used to skip logging the same error twice in a row.
    /// </summary>
    string errorLog = "";
}
