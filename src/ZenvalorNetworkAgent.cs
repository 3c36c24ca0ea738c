/*
 * Base Socket.IO agent (a persistent MonoBehaviour) that sends encrypted MessagePack messages with
 * acknowledgements and orders received messages by sequence number. Outgoing messages with acks
 * are queued in StockEmitMgr and sent one at a time: each ack removes the head entry and sends the
 * next, and a coroutine watches for timeouts. Incoming messages carrying a sequence number are
 * stocked in StockReceiveMgr, and Update plays them only in strict sequence order. PingStat acks
 * record connection health, which both feeds the timeout check and restarts sending after a
 * disconnect. Subclasses override the socket type, OnReceived, packing and error hooks.
 */
using Cute;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO;
using MessagePack;
using LitJson;
using Wizard;
using Debug = UnityEngine.Debug;

/// <summary>
/// ネットワーク処理を行うSocket.IO用のクラス
/// </summary>
public class ZenvalorNetworkAgent : MonoBehaviour
{
    /// <summary>
    /// Replaced on each Connect or ConnectDanmakuServer call and set to null by ManagerClose, so
    /// any method that uses it must check for null.
    /// </summary>
    protected SocketManager Manager;

    /// <summary>
    /// viewerId, roomId and token are copied into every outgoing message by CreateEmitData.
    /// </summary>
    private int viewerId;

    private int roomId;

    private string token;

    /// <summary>
    /// Called on every Socket.IO error event, not only the first one.
    /// </summary>
    private Action onEveryTimeFail;

    /// <summary>
    /// Key under which outgoing sequence numbers are written. PingStat writes the string "ping"
    /// here instead of a number.
    /// </summary>
    private const string sendSeqName = "pubSeq";

    private const string receiveSeqName = "playSeq";

    /// <summary>
    /// Both managers are created in Awake, so emit and receive calls made before Awake would hit
    /// null.
    /// </summary>
    private StockReceiveMgr stockReceiveMessageMgr;

    private StockEmitMgr stockEmitMessageMgr;

    /// <summary>
    /// Only one callback is held. Each EmitMsgPack call overwrites it, and it fires once when the
    /// emit queue drains.
    /// </summary>
    private Action onFinishedSend;

    /// <summary>
    /// Set by OnDisconnect and cleared by the next successful PingStat ack, which also restarts
    /// queued sending.
    /// </summary>
    protected bool isDisConnect;

    #region プロパティ
    /// <summary>プロパティ：受信時間経過などの再生処理が行われたときのイベント</summary>
    public Action<Dictionary<string, object>> OnReceivedEvent { get; set; }
    /// <summary>プロパティ：Reconnect成功時のイベント</summary>
    public Action<Dictionary<string, object>> OnReconnectedEvent { get; set; }
    /// <summary>プロパティ：*Connect切断時のイベント</summary>
    public Action<Dictionary<string, object>> OnConnectTimeoutEvent { get; set; }
    /// <summary>プロパティ：netty状態送信イベント</summary>
    public Action<Dictionary<string, object>> OnNtPongEvent { get; set; }
    /// <summary>プロパティ：最後に送信したsocket情報のシーケンス番号</summary>
    public int LastEmitSeqNumber { get; private set; }

    public virtual string url { get { return "ws://203.0.113.10:23562"; } }

    public virtual ZenvalorSocketType socketType { get { return ZenvalorSocketType.basic; } }
    #endregion

    #region Other

    /// <summary>
    /// Holds the last logged error text, so an error repeated back to back is logged only once.
    /// </summary>
    private string errorLog = "";

    public ZenvalorConnectionReporter connectionReporter;
    #endregion

    #region 定数
    private const string EmitMsg = "msg";

    /// <summary>
    /// Per-message retry counter key. CreateEmitData sets it to 0, and each send attempt increments
    /// it.
    /// </summary>
    private static readonly string status_try = "try";

    /// <summary>カテゴリー情報</summary>
    private const string CategoryParameter = "cat";

    /// <summary>遅延送信での標準送信間隔</summary>
    private const float DELAY_TIME_EMIT_STOCK = 1f;

    /// <summary>最後通信できる時間</summary>
    private const float EMIT_TIMEOUT_INTERVAL = 25f;

    /// <summary>Emit_TIMEOUTの判定間隔</summary>
    private const float PING_STAT_INTERVAL_FOR_EMIT_TIMEOUT_CHECK = 10f;

    /// <summary>Emit_TIMEOUTの判定間隔</summary>
    private const float EMIT_TIMEOUT_CHECK_INTERVAL_FOR_APPLICATION_PAUSE = 7f;

    /// <summary>5:メンテナンス</summary>
    protected const int ERROR_MAINTENANCE = 5;

    public const string SERVER_TEST = "ws://203.0.113.11:13561/socket.io/";
    #endregion

    #region 変数郡
    /// <summary>送信イベント終了処理イベント</summary>
    public Action<Dictionary<string, object>> OnAck;

    /// <summary>
    /// At most one send-and-watch coroutine runs at a time. EmitDataToAckCallBack stops the old one
    /// before starting another.
    /// </summary>
    private Coroutine emitCoroutine;

    /// <summary>送信時エラー確認用</summary>
    protected bool isEmitError;

    /// <summary>
    /// When true, outgoing emits and incoming packets are both ignored.
    /// </summary>
    protected bool _notEmit;    // 送信禁止

    /// <summary>最後にPingStatが成功した時間</summary>
    protected long lastPingStatSuccessTime;

    /// <summary>最後にアプリケーションが一時停止・復帰した時間</summary>
    private long lastApplicationPauseTick;

    /// <summary>受信データを再生しない。残さない</summary>
    public bool _isNotReceivingData;
    #endregion

    #region 列挙型
    public enum ZenvalorSocketType : int
    {
        basic = 0,
        OC_SERVER = 1,
        OC_BATTLE_DANMAKU = 2
    }
    #endregion

    #region private
    /// <summary>
    /// Holds the item being played between PlayReceiveData and UpdateReceiveSequence, then is reset
    /// to null.
    /// </summary>
    private Dictionary<string, object> _frontReceiveData = null;

    #endregion
    #region public
    /// <summary>
    /// Uses the URL from OCFastCompetitionManager and forces the WebSocket transport, while
    /// ConnectDanmakuServer takes the URL from its argument and sends an empty token.
    /// </summary>
    public BestHTTP.SocketIO.SocketManager.States Connect(int viewerId, int roomId, string token, Action onEveryTimeFail)
    {
        this.viewerId = viewerId;
        this.roomId = roomId;
        this.token = token;
        this.onEveryTimeFail = onEveryTimeFail;
        SocketOptions manager_options = new SocketOptions();
        manager_options.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.WebSocket;
        manager_options.AutoConnect = true;
        // Creating a new SocketManager does not close any earlier one held in Manager.
        this.Manager = new SocketManager(new System.Uri(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl), manager_options);
        var states = this.ConnectSocket();
        return states;
    }

    public BestHTTP.SocketIO.SocketManager.States ConnectDanmakuServer(int viewerId, int roomId, string url, Action onEveryTimeFail)
    {
        this.viewerId = viewerId;
        this.roomId = roomId;
        this.token = "";
        this.onEveryTimeFail = onEveryTimeFail;
        SocketOptions manager_options = new SocketOptions();
        manager_options.AutoConnect = true;
        this.Manager = new SocketManager(new System.Uri(url), manager_options);
        var states = this.ConnectSocket();
        return states;
    }
    /// <summary>
    /// Besides setup, this seeds both the ping and pause timestamps with the current time, so the
    /// emit-timeout check has valid baselines from the start.
    /// </summary>
    protected virtual void Awake()
    {
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
        GameMgr.GetIns().SetNetworkUserInfoData(new NetworkUserInfoData());
        // The two managers use different key names: "playSeq" for received order and "pubSeq" for
        // sent order.
        this.stockReceiveMessageMgr = new StockReceiveMgr(receiveSeqName);
        this.stockEmitMessageMgr = new StockEmitMgr(sendSeqName);
        // The handler is added to a static Unity event, and no removal appears in this class.
        Application.logMessageReceived += LogCallbackHandler;
        this.connectionReporter = new ZenvalorConnectionReporter(this);
        LocalLog.ClearLastLogKey();
        LocalLog.SetLastTraceLogTurn(0);

        UpdateLastApplicationPauseTick();
        UpdateLastPingStatSuccessTime();
        Wizard.ToolboxGame.SetZenvalorNetworkSetting(this);
        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Polls once per frame, and at most one stocked received message is played per frame.
    /// </summary>
    private void Update()
    {
        if (_isNotReceivingData) { return; }
        this.ReceiveDataPlay();

    }
    #endregion

    #region private

    private BestHTTP.SocketIO.SocketManager.States ConnectSocket()
    {
        // Handlers are registered before Open, so events raised during connection are not missed.
        this.Manager.Socket.On("disconnect", OnDisconnect);
        this.Manager.Socket.On("opponent_lost", OnOpponentLost);
        this.Manager.Socket.On(EmitMsg, OnReceived);

        // 再接続状況登録
        this.Manager.Socket.On("reconnecting", OnReconnect);
        this.Manager.Socket.On("reconnectedNt", OnReconnected);
        this.Manager.Socket.On("connect_timeout", OnConnectTimeout);
        this.Manager.Socket.On("pong", OnNtPong);

        // error時対応
        this.Manager.Socket.On(SocketIOEventTypes.Error, (BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, object[] args) =>
        {
            // The failure callback is called even when args is null.
            EventExtension.Call(onEveryTimeFail);
            if (args != null)
            {
                // Compares with the previous error text. Example: three identical timeouts in a
                // row produce one log entry.
                if (args.Count() >= 1 && errorLog != args.First().ToString())
                {
                    errorLog = args.First().ToString();
                    LocalLog.AccumulateTraceLog(errorLog);
                }
            }
            // Only marks the error when a send is in flight. The coroutine itself keeps waiting.
            if (this.emitCoroutine != null)
            {
                this.isEmitError = true;
            }
        });

        // Returns the state right after Open, which can still be a connecting state rather than
        // Open.
        this.Manager.Open();
        return Manager.State;
    }

    /// <summary>
    /// The caller's info dictionary is modified in place. Because Dictionary.Add is used, it must
    /// not already contain "cat", "uri", "roomID", "viewerID", "token" or "try", or Add throws
    /// ArgumentException.
    /// </summary>
    public void EmitMsgPack(string uri, RealTimeNetworkAgent.EmitCategory emitCategory, Dictionary<string, object> info, Action onFinishedSend = null, bool isGetableAck = true, bool isStockData = true, int fixedSeqNumber = -1)
    {
        if (info == null)
        {
            info = new Dictionary<string, object>();
        }
        info.Add(CategoryParameter, (int)emitCategory);
        this.onFinishedSend = onFinishedSend;
        info = CreateEmitData(uri, info);
        EmitMsgUriPack(info, isGetableAck, isStockData, fixedSeqNumber);
    }

    /// <summary>
    /// Adds the common identity fields and a try count of 0 to every outgoing message, both normal
    /// emits and PingStat.
    /// </summary>
    protected Dictionary<string, object> CreateEmitData(string uri, Dictionary<string, object> sendData)
    {
        if (sendData == null)
        {
            sendData = new Dictionary<string, object>();
        }
        sendData.Add("uri", uri.ToString());
        sendData.Add("roomID", roomId);
        sendData.Add("viewerID", viewerId);
        sendData.Add("token", token);
        sendData.Add(status_try, 0);

        return sendData;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="info"></param>
    /// <param name="isGetableAck"></param>
    /// <param name="isStockData"></param>
    /// <param name="fixedSeqNumber"> 送信シーケンス Pongが返ってきたRetry ReStart</param>
    private void EmitMsgUriPack(Dictionary<string, object> info, bool isGetableAck, bool isStockData, int fixedSeqNumber)
    {
        // A message sent while _notEmit is set is dropped, not queued, so it will not be resent
        // later.
        if (this._notEmit)
        {
            LocalLog.AccumulateLastTraceLog("EmitMsgUriPack _notEmit " + info["uri"].ToString());
            return;
        }

        LocalLog.AccumulateLastTraceLog("EmitMsgUriPack Uri " + info["uri"].ToString());
        if (isGetableAck == true)
        {
            // New messages take the next number after SequenceNumber and advance the counter. A
            // fixedSeqNumber resends under an existing number without advancing it. Example: with
            // a counter of 7, a normal send uses 8, while a fixed value of 5 uses 5 and the
            // counter stays at 7.
            int seqNumber = this.stockEmitMessageMgr.SequenceNumber + 1;

            if (fixedSeqNumber == -1)
            {
                this.LastEmitSeqNumber = this.stockEmitMessageMgr.SequenceNumber + 1;
                this.stockEmitMessageMgr.AddSequenceNumber();
            }
            else
            {
                seqNumber = fixedSeqNumber;
            }
            info.Add(sendSeqName, seqNumber);

            // ストックしたデータは先頭から順番に送信し、Ackを受け取ってから次を送信する
            if (isStockData == true)
            {
                // The message is queued first. Sending starts only if it is now the sole queued
                // item, because otherwise the ack of the current head triggers the next send.
                this.stockEmitMessageMgr.StockData(info);

                List<Dictionary<string, object>> dataArray = this.stockEmitMessageMgr.GetSequenceAllData();
                if (dataArray != null && dataArray.Count == 1)
                {
                    this.EmitStockData();
                }
            }
            else
            {
                this.EmitDataToAckCallBack(info);
            }
        }
        else
        {
            // Without an ack the message is sent once. It is not numbered, queued or watched for
            // timeout.
            this.Manager.Socket.Emit(EmitMsg, CreatePackEmitData(info));
        }
    }

    /// <summary>
    /// Called after each ack to continue through the queue. When the queue is empty, it fires
    /// onFinishedSend instead.
    /// </summary>
    private void EmitStockData(float delay = 0f)
    {
        if (this._notEmit)
        {
            return;
        }

        List<Dictionary<string, object>> dataArray = this.stockEmitMessageMgr.GetSequenceAllData();
        if (dataArray == null || dataArray.Count == 0)
        {
            // The field is cleared before the call, so a callback that starts another EmitMsgPack
            // can register a new callback safely.
            var onFinishedSend = this.onFinishedSend;
            this.onFinishedSend = null;
            EventExtension.Call(onFinishedSend);
        }
        else
        {
            this.EmitDataToAckCallBack(dataArray[0], delay);
        }
    }

    /// <summary>
    /// A CallBack with data is sent. Is data not sent? It is also ignored if it is lost.
    /// データ付きでAckCallBack送信
    /// データ未送信？紛失していればスルーともします。
    /// </summary>
    /// <param name="frontData"></param>
    private void EmitDataToAckCallBack(Dictionary<string, object> frontData, float delay = 0f)
    {
        // While watching a battle, or when there is no manager, nothing is sent and the message
        // stays queued.
        if (this.Manager == null || GameMgr.GetIns().IsWatchBattle)
        {
            return;
        }

        // The try count is stored back into the message, so it persists across resends. The first
        // attempt (try 1) uses the given delay, and any retry (try 2 and up) waits
        // DELAY_TIME_EMIT_STOCK, 1 second.
        int tryCount = Convert.ToInt32(frontData[status_try].ToString());
        ++tryCount;
        frontData[status_try] = tryCount;
        if (tryCount >= 2)
        {
            delay = DELAY_TIME_EMIT_STOCK;
        }

        if (this.emitCoroutine != null)
        {
            this.StopEmitCoroutine();
        }

        this.isEmitError = false;
        // isEmitError is reset here so that an error from an earlier send does not carry over to
        // this one.
        this.emitCoroutine = this.StartCoroutine(this.Delay_EmitStockData(frontData, delay));
    }

    /// <summary>
    /// 送信データをMessagePackに変換する
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    protected virtual byte[] CreatePackEmitData(Dictionary<string, object> info)
    {
        return MessagePackSerializer.Serialize(CryptAES.encryptForNode(JsonMapper.ToJson(info)));
    }

    // 接続後、遅延時間の経過を待ってエミットし、その後タイムアウトを監視する
    private IEnumerator Delay_EmitStockData(Dictionary<string, object> frontData, float delay)
    {
        // Waits until the socket is Open and the delay has passed. It then sends with
        // OnAckCallback and watches for a timeout until the coroutine is stopped by an ack, a
        // disconnect or a new send.
        if (this._notEmit)
        {
            yield break;
        }
        var sendTime = TimeUtil.GetAbsoluteTime().Ticks;

        while (Manager.State != SocketManager.States.Open || NetworkUtility.GetTimeSpanSecond(sendTime) < delay)
        {
            yield return null;
        }

        this.Manager.Socket.Emit(EmitMsg, this.OnAckCallback, this.CreatePackEmitData(frontData));
        sendTime = TimeUtil.GetAbsoluteTime().Ticks;

        while (true)
        {
            // A timeout is declared only when all three hold: at least 25 s since the send, a
            // PingStat ack within the last 10 s, and no pause or resume within the last 7 s.
            // Example: 30 s without an ack, a ping 4 s ago and a pause 60 s ago triggers
            // OnEmitTimeOut. The same case with a ping 12 s ago keeps waiting.
            if (NetworkUtility.GetTimeSpanSecond(sendTime) >= EMIT_TIMEOUT_INTERVAL && 
                NetworkUtility.GetTimeSpanSecond(this.lastPingStatSuccessTime) < PING_STAT_INTERVAL_FOR_EMIT_TIMEOUT_CHECK &&
                NetworkUtility.GetTimeSpanSecond(this.lastApplicationPauseTick) >= EMIT_TIMEOUT_CHECK_INTERVAL_FOR_APPLICATION_PAUSE)
            {
                this.OnEmitTimeOut();
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Receive data result
    /// </summary>
    protected virtual void OnAckCallback(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet originalPacket, params object[] args)
    {
        // The server is expected to return the acknowledged sequence number as its first argument.
        // int.Parse throws if it is not numeric.
        int sequenceNumber = int.Parse(args[0].ToString());

        Dictionary<string, object> frontData = this.stockEmitMessageMgr.GetSelectData(sequenceNumber);
        // OnAck is called even when no queued message matches, in which case it receives null.
        EventExtension.Call<Dictionary<string, object>>(OnAck, frontData);
        if (frontData != null)
        {
            LocalLog.AccumulateLastTraceLog("OnAckCallback Uri " + frontData["uri"].ToString());

            // The watcher is stopped before the entry is removed, and the next queued message is
            // sent after a 1-second delay.
            this.StopEmitCoroutine();
            this.stockEmitMessageMgr.RemoveSelectData(frontData);
            this.EmitStockData(DELAY_TIME_EMIT_STOCK);
        }
        else
        {
            LocalLog.AccumulateLastTraceLog("OnAckCallback Null " + sequenceNumber);
            // An unknown ack stops the watcher only when nothing is queued. Otherwise the current
            // send keeps being watched.
            if (this.stockEmitMessageMgr.IsEmpty())
            {
                this.StopEmitCoroutine();
            }
        }
    }

    /// <summary>
    /// Hook for subclasses, called once per timed-out send. The base class does nothing, so the
    /// queued message stays at the head.
    /// </summary>
    protected virtual void OnEmitTimeOut()
    {
    }

    // サーバ側にネット情報を送る
    public void EmitPingStat(RealTimeNetworkAgent.EmitCategory category)
    {
        if (this._notEmit || GameMgr.GetIns().IsWatchBattle)
        {
            // 終了時通信しない
            return;
        }

        // PingStat messages are sent directly with their own ack handler. They are never queued
        // and do not use the emit sequence counter.
        var uri = "PingStat";
        var sendData = CreateEmitData(uri, null);
        sendData.Add(CategoryParameter, (int)category);
        sendData.Add(sendSeqName, "ping");

        // Reports the highest received sequence number, so the server can tell how far the client
        // has received.
        int currentSeq = this.stockReceiveMessageMgr.GetMaxSequenceNumber();
        sendData.Add("currentSeq", currentSeq);

        if (this.Manager != null)
        {
            this.Manager.Socket.Emit(EmitMsg, OnAckCallbackPingStat, CreatePackEmitData(sendData));
        }
    }

    protected virtual void OnAckCallbackPingStat(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet originalPacket, params object[] args)
    {
        // Every PingStat ack refreshes the time the emit-timeout check relies on.
        this.UpdateLastPingStatSuccessTime();

        // After a disconnect, the first successful ping resumes sending queued messages after a
        // 1-second delay.
        if (this.isDisConnect == true)
        {
            // PingStatが成功すれば、ネットの復帰とみなす
            this.EmitStockData(DELAY_TIME_EMIT_STOCK);
            this.isDisConnect = false;
        }
    }

    /// <summary>
    /// Safe to call with no coroutine running. It also always clears isEmitError.
    /// </summary>
    private void StopEmitCoroutine()
    {
        if (this.emitCoroutine != null)
        {
            this.StopCoroutine(this.emitCoroutine);
            this.emitCoroutine = null;
        }

        this.isEmitError = false;
    }
    #region Event Listener
    /// <summary>
    /// Base receive path: unpack, decrypt, parse, then handle the control uris before sequencing.
    /// It reads "uri" by indexer, so a message without that key throws KeyNotFoundException.
    /// </summary>
    protected virtual void OnReceived(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        if (this._notEmit)
        {
            return;
        }
        var attackData = packet.Attachments[0];//byte[]変換
        Dictionary<string, object> receiveData = null;
        string UnpackReceiveData = "";
        try
        {
            UnpackReceiveData = MessagePackSerializer.Deserialize<string>(attackData);//この時点で１度デコードされている
        }
        catch
        {
            LocalLog.AccumulateTraceLog("Unpack Error");
            Debug.LogError("Unpack Error");
            return;
        }
        
        receiveData = (MiniJSON.Json.Deserialize(CryptAES.decryptForNode(UnpackReceiveData))) as Dictionary<string, object>;
        string uri = (string)receiveData["uri"].ToString();

        // Resume data is stocked for ordered playback instead of going through
        // ProcessingReceivedData.
        if (uri == "Resume")
        {
            // Reconnectで受信
            this.StockReceive(receiveData);
            return;
        }
        else if (uri == "Maintenance")
        {
            this.ShowMaintenanceError();
            this.DestroyObj();
            return;
        }
        else if(uri == "NodeError") {
            Wizard.ErrorDialog.Dialog.Create(Convert.ToInt32(receiveData["errorType"]));
            this.DestroyObj();
            return;
        }
        else if (uri == "Watch" || uri == "ReqWatch")
        {
            this.PlayReceiveData(receiveData);
            return;
        }


        else if (uri == "create_room")
        {
            // create_room returns early, so it never reaches ProcessingReceivedData.
            string operate = receiveData["operator"].ToString();
            string childRoomID = receiveData["room_id"].ToString();
            return;
        }


        // ここまで上は通常処理

        this.ProcessingReceivedData(receiveData);
    }

    /// <summary>
    /// Only logs. Reconnection itself is handled by the BestHTTP manager.
    /// </summary>
    private void OnReconnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        LocalLog.AccumulateLastTraceLog("OnReconnecting ----  -");
    }

    /// <summary>
    /// Handlers receive null, not the packet data.
    /// </summary>
    private void OnReconnected(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        LocalLog.AccumulateLastTraceLog("OnReconnected nt ----  -");

        if (this.OnReconnectedEvent != null)
        {
            EventExtension.Call<Dictionary<string, object>>(this.OnReconnectedEvent, null);
        }
    }

    private void OnConnectTimeout(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        LocalLog.AccumulateLastTraceLog("OnReconnectTimeout nt ----  -");

        if (this.OnConnectTimeoutEvent != null)
        {
            EventExtension.Call<Dictionary<string, object>>(this.OnConnectTimeoutEvent, null);
        }
    }

    private void OnNtPong(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        if (this.OnNtPongEvent != null)
        {
            EventExtension.Call<Dictionary<string, object>>(this.OnNtPongEvent, null);
        }
    }

    private void OnOpponentLost(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args) { }

    /// <summary>
    /// Stops the send watcher, so no timeout fires while offline. Queued messages stay in the stock
    /// until a PingStat ack resumes sending.
    /// </summary>
    private void OnDisconnect(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        if (UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().offNotTouch();
        }
        StopEmitCoroutine();
        this.isDisConnect = true;
    }
    #endregion
    /// <summary>
    /// Listen to Unity's exceptions and asserts
    /// Unityの例外・アサートをリッスンする
    /// </summary>
    private void LogCallbackHandler(string condition, string stackTrace, LogType type)
    {
        // Only exceptions and asserts are written to the trace log. Ordinary logs, warnings and
        // errors are ignored here.
        if (type == LogType.Exception || type == LogType.Assert)
        {
            LocalLog.AccumulateTraceLog(type.ToString() + "\n" + condition + " stack " + stackTrace);
        }
    }

    private void UpdateLastApplicationPauseTick()
    {
        this.lastApplicationPauseTick = TimeUtil.GetAbsoluteTime().Ticks;
    }

    /// <summary>
    /// Unity calls this on both pause and resume, and either one restarts the 7-second grace period
    /// for emit timeouts.
    /// </summary>
    private void OnApplicationPause(bool appPause)
    {
        this.UpdateLastApplicationPauseTick();
    }
    /// <summary>
    /// オブジェクトの再生順受信処理
    /// </summary>
    private void ReceiveDataPlay()
    {
        // With nothing stocked, obj is null and uri is "". The gate is still consulted, but
        // nothing plays.
        var obj = this.stockReceiveMessageMgr.GetFrontData();
        var uri = "";
        if (obj != null)
        {

            uri = obj["uri"].ToString();
        }
        // 受信データオブジェクトスキップ
        if (IsPlayReceiveDataOk(uri) == false)
        {
            // If a subclass returns false, the item stays stocked and is checked again next frame.
            return;
        }

        // BattleFinish is held back while any outgoing message is still unacknowledged.
        if (this.stockEmitMessageMgr.IsEmpty() == false)
        {
            if (uri == "BattleFinish")
            {
                return;
            }
        }

        // 次に再生すべきシーケンス番号のデータなら再生する
        if (obj != null && this.stockReceiveMessageMgr.GetSequenceNumber(obj) == this.stockReceiveMessageMgr.SequenceAlreadyNumber + 1)
        {
            // Plays only the item whose number is exactly one past the last played. Example: with
            // 4 already played, an item numbered 6 waits until 5 is stocked and played.
            this._frontReceiveData = obj;

            // Playback runs before the sequence is advanced. If PlayReceiveData throws, the item
            // stays stocked and is tried again next frame.
            PlayReceiveData(obj);
            UpdateReceiveSequence();
        }
    }

    private void UpdateReceiveSequence()
    {
        if (this._frontReceiveData != null)
        {
            // Records the item's number as played, then removes it from the stock.
            this.stockReceiveMessageMgr.UpdateSequenceAlreadyNumber(this._frontReceiveData);
            this.stockReceiveMessageMgr.RemoveSelectData(this._frontReceiveData);
        }
        LocalLog.AccumulateLastTraceLog("UpdateReceiveSequence:" + stockReceiveMessageMgr.GetMaxSequenceNumber());


        this._frontReceiveData = null;
    }


    /// <summary>
    /// 受信データを再生するかを確認
    /// Controls whether or not to play received data
    /// </summary>
    /// <returns></returns>
    public virtual bool IsPlayReceiveDataOk(string uri = null)
    {
        // Subclasses can override this to pause playback, for example by uri. The base class
        // always allows it.
        return true;
    }

    /// <summary>
    /// 再生タイミングのイベント
    /// 再生順確定データ受信後
    /// </summary>
    public virtual void PlayReceiveData(Dictionary<string, object> synchronizeData)
    {
        // Every path that plays data, whether sequenced, unsequenced or Watch, reaches
        // OnReceivedEvent through this method.
        EventExtension.Call<Dictionary<string, object>>(this.OnReceivedEvent, synchronizeData);
    }
    /// <summary>
    /// Safe to call more than once, because Manager is null after the first call. OnDestroy relies
    /// on this after DestroyObj.
    /// </summary>
    public void ManagerClose()
    {
        if (this.Manager != null)
        {
            this.Manager.Close();
        }
        this.Manager = null;
    }
    /// <summary>
    /// サーバから受け取った変数を処理する
    /// シーケンス番号付きのデータは再生順確認のためストックする
    /// </summary>
    /// <param name="receivedMessage"></param>
    protected virtual void ProcessingReceivedData(Dictionary<string, object> receivedMessage)
    {
        // 受信データにシーケンス番号がなければそのまま再生する
        if (this.stockReceiveMessageMgr.IsNoStockData(receivedMessage))
        {
            // Messages without a sequence number bypass ordering and play at once.
            this.PlayReceiveData(receivedMessage);
            return;
        }

        // 再生順の確認
        bool status = this.stockReceiveMessageMgr.CheckStockData(receivedMessage);

        // Only messages accepted by CheckStockData are stocked. Others are discarded.
        if (status)
        {
            this.stockReceiveMessageMgr.StockData(receivedMessage);
        }

    }

    /// <summary>
    /// Reconnect後に受け取った未受信データをストックする
    /// 再生データはスタックされる
    /// </summary>
    /// <param name="receivedMessage"></param>
    protected virtual void StockReceive(Dictionary<string, object> receivedMessage)
    {
        // Without a "resume" key the call does nothing.
        object obj = null;
        if (receivedMessage.TryGetValue("resume", out obj))
        {
            foreach (object o in obj as List<object>)
            {
                // Each resumed item first updates the manager's disconnect sequence state, then is
                // checked and stocked like a live message.
                this.stockReceiveMessageMgr.SettingOppoDisconnectSequenceNumber(o as Dictionary<string, object>);
                Dictionary<string, object> data2 = o as Dictionary<string, object>;
                if (this.stockReceiveMessageMgr.CheckStockData(data2))
                {
                    this.stockReceiveMessageMgr.StockData(data2);
                }
            }

        }
    }

    private void OnDestroy()
    {
        this.ManagerClose();
    }

    /// <summary>
    /// Hook for subclasses to report maintenance. The base class does nothing before DestroyObj
    /// runs.
    /// </summary>
    protected virtual void ShowMaintenanceError()
    {
    }

    public virtual void StopNetworkBattle(bool isNotCloseWindow = false)
    {
    }

    public void DestroyObj()
    {
        LocalLog.AccumulateLastTraceLog("RealtimeNetwork DestroyObj");
        // connectionReporter is created in Awake, so calling this before Awake would throw
        // NullReferenceException.
        connectionReporter.StopReporter();
        ManagerClose();
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public void InitStockReceive()
    {
        // Replaces the manager, which discards all stocked received data and any handlers added to
        // it by SetUpdateSequenceNumberEvent.
        this.stockReceiveMessageMgr = new StockReceiveMgr(receiveSeqName);
    }

    /// <summary>
    /// Adds the same callback to both managers. After InitStockReceive it must be registered again
    /// for the receive side.
    /// </summary>
    public void SetUpdateSequenceNumberEvent(Action method)
    {
        this.stockReceiveMessageMgr.OnUpdateMaxSequenceNumber += method;
        this.stockEmitMessageMgr.OnUpdateCurrentSequenceNumber += method;
    }

    /// <summary>
    /// Returns the last sequence number taken for sending. Fixed-number resends do not change it.
    /// </summary>
    public int GetCurrentSequenceNumber()
    {
        return this.stockEmitMessageMgr.SequenceNumber;
    }
    protected bool IsDataHaveSequenceNumber(Dictionary<string, object> data)
    {
        if (this.stockReceiveMessageMgr.IsNoStockData(data))
        {
            return false;
        }
        return true;
    }
    protected bool IsEmptyStockEmitMessageManager()
    {
        return this.stockEmitMessageMgr.IsEmpty();
    }

    private void UpdateLastPingStatSuccessTime()
    {
        this.lastPingStatSuccessTime = TimeUtil.GetAbsoluteTime().Ticks;
    }

    public bool isOpen()
    {
        if (this.Manager == null)
        {
            return false;
        }

        if (this.Manager.State == SocketManager.States.Open)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns "" when there is no manager or handshake. With withPrefix, the sid is prefixed with
    /// "/#".
    /// </summary>
    public string getHandShakeSid(bool withPrefix)
    {

        string sid = "";
        if (this.Manager != null && this.Manager.Handshake != null)
        {
            if (withPrefix)
            {
                sid = "/#";
            }
            sid = sid + this.Manager.Handshake.Sid;

        }
        return sid;
    }
    #endregion
}
