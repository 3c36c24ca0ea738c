/*
 * Keeps a heartbeat with the battle server over a Socket.IO socket: a ConnectionReporter hosted on
 * the agent calls EmitGungnir every five seconds, sending the agent's highest message sequence
 * and, when enabled, the action sequence. Each acknowledgement and each accepted server Gungnir
 * packet refreshes LastSuccessTime through Tick and raises OnAlive. ReceiveGungnir reads the
 * server's view of both players: it may ask for a resend from a sequence number, mark a self or
 * opponent disconnect, and raise the opponent callbacks. Start must be called to begin emitting;
 * Stop or Dispose end it.
 */
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using UnityEngine;
using System.Collections;
using Cute;
using Wizard;

/// <summary>
/// オンラインバトルでの通信有無を確認する為のクラス
/// </summary>
public class Gungnir : IDisposable {
    /// <summary>
    /// Sent as the URI of each emitted payload; incoming packets are checked against
    /// NetworkBattleDefine.NetworkBattleURI.Gungnir instead.
    /// </summary>
    public const string URI = "Gungnir";
    private const string EMIT_ALIVE = "alive";
    private const string CURRENT_SEQUENCE = "currentSeq";
    public const string ACTION_SEQ = "actionSeq";

    /// <summary>
    /// Server payload key for the opponent's ConnectingStatus; SCS_KEY holds this client's own
    /// status.
    /// </summary>
    private const string OCS_KEY = "ocs";
    private const string SCS_KEY = "scs";
    /// <summary>
    /// Sequence number from which OnResendEmitData resends; it is only read when reqResend is
    /// present.
    /// </summary>
    private const string CLIENT_PUB_SEQ_KEY = "clientPubSeq";
    private const string CLIENT_REQ_RESEND_KEY = "reqResend";

    public enum DisconnectStatus {
        NOT,
        SELF_DISCONNECT,
        OPPONENT_DISCONNECT
    }

    /// <summary>
    /// Set by ReceiveGungnir and OpponentOffLine only while the battle has started; once set, this
    /// class does not set it back to NOT.
    /// </summary>
    public DisconnectStatus _DisconnectStatus { get; private set; }

    private RealTimeNetworkAgent _agent;

    // Reporter
    private const float REPORT_INTERVAL = 5f;
    private ConnectionReporter _connectionReporter;
    public Action OnAlive;
    public Action OnOpponentAlive;
    public Action OnOpponentDisconnect;
    public Action OnOpponentOffLine;
    public Action OnOpponentTimeOut;
    public Action<int> OnResendEmitData;

    /// <summary>
    /// When true, EmitGungnir sends nothing, although the reporter keeps calling it.
    /// </summary>
    public bool _isNotEmit = false;

    /// <summary>Gungnirタイムアウト時のコールバックを呼ぶ場合はtrue</summary>
    public bool IsEnableTimeoutCallBack { get; set; } = true;

    public List<int> _actionSeqPubSeqList = new List<int>();

    /// <summary>
    /// Counts reqResend values of 0 since the last resend; it is reset only when a resend is
    /// triggered.
    /// </summary>
    private int _receiveReSendZeroNum = 0;

    public int _actionSequenceNum = 0;

    public long LastSuccessTime { get; private set; }

    /// <summary>行動シーケンスを送信する場合はtrueを設定する</summary>
    public bool IsSendActionSequenceNum { get; private set; }

    #region LocalLog
    /// <summary>
    /// Seconds added up by GungnirLogAckCheck; OnAckPacket resets it to zero.
    /// </summary>
    private float _gungnirLogWaitTimer = 0f;
    private Coroutine _gungnirAckCheckCoroutine = null;
    #endregion LocalLog

    /// <summary>
    /// The agent also hosts the reporter's coroutine, and Tick gives LastSuccessTime a value before
    /// any reply arrives.
    /// </summary>
    public Gungnir(RealTimeNetworkAgent agent) {
        _agent = agent;
        _connectionReporter = new ConnectionReporter(agent, EmitGungnir, REPORT_INTERVAL);
        Tick();
        _DisconnectStatus = DisconnectStatus.NOT;
    }

    /// <summary>
    /// Watchdog started for each recorded emit: it adds frame time until two seconds pass without
    /// OnAckPacket stopping it, then logs OnGungnirLog if the LocalLog flag is not yet set, sets
    /// that flag and ends.
    /// </summary>
    IEnumerator GungnirLogAckCheck() {
        while (true) {
            _gungnirLogWaitTimer += Time.deltaTime;
            if (_gungnirLogWaitTimer >= 2f) {
                if (!LocalLog._isSendGungnirLog) {
                    _agent.NetworkLogger.LogInfo("OnGungnirLog");
                }
                LocalLog._isSendGungnirLog = true;
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Gungnir起動
    /// </summary>
    public void Start() {
        _agent.NetworkLogger.LogInfo("Gungnir: Start");
        // The reporter calls EmitGungnir right away, then every REPORT_INTERVAL seconds.
        _connectionReporter.StartReporter();
        LocalLog.InitGungnirLog();
        LocalLog.InitDisconnectLog();
    }

    /// <summary>
    /// Gungnir停止
    /// </summary>
    public void Stop() {
        _connectionReporter.StopReporter();
        _agent.NetworkLogger.LogInfo("Gungnir: Stop");
        LocalLog.AddGungnirLog("GungnirStopReporter ");
    }

    /// <summary>Gungnirで行動のシーケンスを送信するか設定する</summary>
    public void SetSendActionSequenceNumFlag(bool isActive) {
        // Logs only when the value actually changes, so repeated calls with the same value stay
        // silent.
        if (!isActive && IsSendActionSequenceNum) {
            _agent.NetworkLogger.LogInfo("GungnirSendActionSeq:OFF");
        }
        if (isActive && !IsSendActionSequenceNum) {
            _agent.NetworkLogger.LogInfo("GungnirSendActionSeq:ON");
        }

        IsSendActionSequenceNum = isActive;
    }

    /// <summary>
    /// Gungnir通知する
    /// </summary>
    public void EmitGungnir() {
        // Spectators never send heartbeats.
        if (GameMgr.GetIns().IsWatchBattle)
            return;

        if (_isNotEmit)
            return;

        if (_agent.IsOpen()) {
            // The server's acknowledgement of this emit is handled by OnAckPacket.
            _agent.SocketManager.Socket.Emit(EMIT_ALIVE, OnAckPacket, CreateEmitData());

            if (IsRecordGungnirLog()) {
                _gungnirAckCheckCoroutine = _agent.StartCoroutine(GungnirLogAckCheck());
            }

            LocalLog.AddGungnirLog("EmitGungnir");
        }
        else {
            LocalLog.AddGungnirLog("NotOpenEmitGungnir");
            // With no open socket, the missed heartbeat goes to the network logger while the flag
            // is unset; the flag is set only during a recorded battle, so outside a battle it can
            // be logged again on later emits.
            if (!LocalLog._isSendGungnirLog) {
                _agent.NetworkLogger.LogInfo("OnGungnirLog");
            }
            if (IsRecordGungnirLog()) {
                LocalLog._isSendGungnirLog = true;
            }
        }
    }

    /// <summary>
    /// True only for a battle that is not being watched and whose matching status is Prepared; a
    /// missing agent or GameMgr also gives false.
    /// </summary>
    private bool IsRecordGungnirLog() {
        // マッチング中Gungnirは止まるので、ログはバトルのみ
        if (_agent == null || _agent.CurrentMatchingStatus != RealTimeNetworkAgent.MatchingStatus.Prepared ||
            GameMgr.GetIns() == null || GameMgr.GetIns().IsWatchBattle) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 送信データ作成
    /// </summary>
    /// <returns>送信データ</returns>
    private byte[] CreateEmitData() {
        var sendData = _agent.CreateEmitData(URI);

        // Lets the server compare against the highest message sequence this client holds.
        sendData.Add(CURRENT_SEQUENCE, _agent.MaxMessageSequenceNumber);

        if (IsSendActionSequenceNum) {
            sendData.Add(ACTION_SEQ, _actionSequenceNum);
        }

        return _agent.CreatePackEmitData(sendData);
    }

    /// <summary>
    /// 受信応答
    /// </summary>
    /// <param name="socket"></param>
    /// <param name="originalPacket"></param>
    /// <param name="args"></param>
    private void OnAckPacket(Socket socket, Packet originalPacket, params object[] args) {
        // パトロールタイムアウト保存
        Tick();

        if (OnAlive != null)
            OnAlive();

        LocalLog.AddGungnirLog("GungnirOnAck");
        // Cancels the two-second watchdog and clears its timer, so the next emit counts from zero.
        if (_gungnirAckCheckCoroutine != null) {
            _agent.StopCoroutine(_gungnirAckCheckCoroutine);
        }
        _gungnirLogWaitTimer = 0f;
    }

    /// <summary>
    /// サーバーからGungnir受信
    /// </summary>
    /// <param name="originalPacket"></param>
    /// <param name="args"></param>
    public void ReceiveGungnir(Packet originalPacket, params object[] args) {

        // Decrypts the packet; an empty result is logged and dropped.
        var json = _agent.DeserializeEncryptedPacket(originalPacket);

        if (json.Count == 0) {
            LocalLog.AddGungnirLog("ReceiveGungnirDataZero");
            return;
        }

        var resultUri = json["uri"].ToString();

        // Gungnir以外の受信なら無視する
        if (resultUri != NetworkBattleDefine.NetworkBattleURI.Gungnir.ToString()) {
            LocalLog.AddGungnirLog("ReceiveGungnirNoUri[" + resultUri + "]");
            return;
        }

        // When the agent handles a node result code here, nothing more is done with this packet.
        if (_agent.HandleingNodeResultCodeIfNeeded(json)) {
            return;
        }

        if (_agent.IsExistTitleReturnError) {
            LocalLog.AddGungnirLog("ReceiveGungnirIsExistTitleReturnError");
            return;
        }

        // パトロールタイムアウト保存
        Tick();
        if (OnAlive != null)
            OnAlive();

        if (json.ContainsKey(NetworkBattleDefine.NetworkParameter.resultCode.ToString())) {
            // An OPPONENT_DISCONNECT result code ends processing before the resend and status
            // fields are read.
            if (int.Parse(json[NetworkBattleDefine.NetworkParameter.resultCode.ToString()].ToString()) == (int)NetworkBattleDefine.NodeResultCode.OPPONENT_DISCONNECT) {
                return;
            }
        }

        // 要求再送信
        if (json.ContainsKey(CLIENT_REQ_RESEND_KEY)) {
            // A flag of 1 triggers a resend at once; a 0 must arrive twice (counter 1, then 2)
            // first. Any trigger resets the counter, even when clientPubSeq is absent and nothing
            // is resent.
            var flag = int.Parse(json[CLIENT_REQ_RESEND_KEY].ToString());
            if (flag == 0) {
                _receiveReSendZeroNum++;
            }
            if (flag == 1 || _receiveReSendZeroNum >= 2) {
                _receiveReSendZeroNum = 0;
                if (json.ContainsKey(CLIENT_PUB_SEQ_KEY)) {
                    var resendStartSeq = int.Parse(json[CLIENT_PUB_SEQ_KEY].ToString());
                    EventExtension.Call(OnResendEmitData, resendStartSeq);
                }
            }
        }

        // 自分の通信有無
        var myStatus = (ConnectingStatus)Enum.Parse(typeof(ConnectingStatus), json[SCS_KEY].ToString());
        // A self-offline report ends processing, so the opponent status is not read.
        if (myStatus == ConnectingStatus.OFFLINE) {
            // coroutine内に継続不可能な変数Nullがはしるからバトル中だけ検知する
            if (_agent.IsBattleStart) {
                _DisconnectStatus = DisconnectStatus.SELF_DISCONNECT;
            }
            _agent.NetworkLogger.LogInfo("Gungnir: Self Offline");
            return;
        }

        // バトル通信確認
        var opponentStatus = (ConnectingStatus)Enum.Parse(typeof(ConnectingStatus), json[OCS_KEY].ToString());
        // WAITING only raises OnOpponentDisconnect, while OFFLINE and TIMEOUT also mark the
        // opponent disconnected.
        switch (opponentStatus) {
            case ConnectingStatus.ONLINE:
                EventExtension.Call(OnOpponentAlive);
                break;
            case ConnectingStatus.WAITING:
                _agent.NetworkLogger.LogInfo("Gungnir: Opponent Disconnect");
                EventExtension.Call(OnOpponentDisconnect);
                break;
            case ConnectingStatus.OFFLINE: {
                    OpponentOffLine();
                    _agent.NetworkLogger.LogInfo("Gungnir: Opponent Offline");
                    EventExtension.Call(OnOpponentOffLine);
                }
                break;
            case ConnectingStatus.TIMEOUT: {
                    OpponentOffLine();
                    _agent.NetworkLogger.LogInfo("Gungnir: Opponent TimeOut");
                    // A timeout can be kept from reaching callers while the disconnect status is
                    // still recorded.
                    if (IsEnableTimeoutCallBack) {
                        EventExtension.Call(OnOpponentTimeOut);
                    }
                }
                break;
            default:
                break;
        }
    }

    private void OpponentOffLine() {
        // coroutine内に継続不可能な変数Nullがはしるからバトル中だけ検知する
        if (_agent.IsBattleStart) {
            _DisconnectStatus = DisconnectStatus.OPPONENT_DISCONNECT;
        }
    }

    public void Tick() {
        LastSuccessTime = Cute.TimeUtil.GetAbsoluteTime().Ticks;
    }

    /// <summary>
    /// Both coroutines run on the agent, so they are stopped before the agent reference is cleared.
    /// </summary>
    public void Dispose() {
        if (_gungnirAckCheckCoroutine != null) {
            _agent.StopCoroutine(_gungnirAckCheckCoroutine);
        }
        _connectionReporter.StopReporter();
        _connectionReporter = null;
        _agent = null;
    }

    /// <summary>
    /// 接続状況
    /// </summary>
    enum ConnectingStatus {
        /// <summary>
        /// Filled from the scs and ocs fields with Enum.Parse, which throws when a value matches no
        /// member.
        /// </summary>
        ONLINE, WAITING, OFFLINE, TIMEOUT
    }
}
