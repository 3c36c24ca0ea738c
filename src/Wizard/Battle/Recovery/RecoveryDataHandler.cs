/*
 * Rebuilds a network battle after a reconnect, taking one of two paths chosen in the constructor.
 * For a human opponent it reads the recorded recovery file and lets OnBattleReceived stock the
 * server's sequenced messages. StockDataPlayer then replays those messages one per frame through
 * the battle receiver, tracking the last outcome-relevant URI, its sender, the logged times and
 * the no-action flag. For an AI opponent, AIStockDataPlayer redoes the mulligan and runs the
 * recorded operation commands instead. Each path ends in a finish step that rebuilds the field,
 * queues result and turn-start effects, restores the turn timer from the elapsed time and tells
 * the server recovery has ended. On the human path CompleteRecovery may first replay the file's
 * local operations through StockRecoveryPlayer, and arranges for OnCompleteRecovery through an ack
 * handler, a timeout or a direct call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cute;
using LitJson;
using UnityEngine;
using Wizard.Battle.Mulligan;
using Wizard.Battle.Operation;
using Wizard.Battle.Phase;
using Wizard.Battle.Touch;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Recovery
{
    public class RecoveryDataHandler
    {
        /// <summary>
        /// Keys read from each stocked server message: the sender's viewer id (compared by
        /// isOwner), the URI name parsed into NetworkBattleURI, and the logged time passed to
        /// GetCulculateWaitTime.
        /// </summary>
        protected const string DATA_PARAM_VID = "vid";
        protected const string DATA_PARAM_URI = "uri";
        protected const string DATA_PARAM_TIME = "time";

        protected bool isEmitEnterRoom = false;

        /// <summary>
        /// Battle manager that every step works through; set only by Setup or AISetup, so it stays
        /// null when the constructor opens the recovery-failed dialog instead.
        /// </summary>
        protected NetworkBattleManagerBase _networkBattleMgr;

        /// <summary>リカバリデータ解析用コルーチン</summary>
        protected Coroutine _coroutineInBattle = null;

        /// <summary>
        /// Last outcome-relevant URI seen while replaying, with its sender kept in _isPlayerSend.
        /// OppoDisconnect, RecoveryStart, RecoveryEnd, URIs in RecoveryExceptUriList and a
        /// JudgeResult whose result is 0 leave both unchanged. CompleteRecovery branches on it to
        /// decide what to send next.
        /// </summary>
        private NetworkBattleDefine.NetworkBattleURI _hasSequenceUri;
        /// <summary>
        /// Result field of the latest JudgeResult message; 0 means that JudgeResult neither becomes
        /// _hasSequenceUri nor triggers the battle-finish branch in CompleteRecovery.
        /// </summary>
        private int _hasSequenceResult;
        private bool _isPlayerSend;
        /// <summary>
        /// Recomputed on each opponent message: true when the network agent reports the opponent
        /// disconnected or the message itself is OppoDisconnect. A later ordinary opponent message
        /// therefore clears it unless the agent flag is still set.
        /// </summary>
        private bool _isOpponentDisconnect = false;
        /// <summary>
        /// Handle of the timeout coroutine started by StartTimeOut; null when none is running.
        /// </summary>
        private Coroutine _timeOutCoroutine;

        /// <summary>
        /// Time window of the replayed log. _firstTime marks where the current timed span started
        /// and _lastTime the newest timed message; OpenRecovery turns them into _pastTime, the
        /// seconds already used, for the turn timer. _battleStartDate comes from the BattleStart
        /// message and keeps its default value if none was replayed.
        /// </summary>
        private bool isFirstTimeSet;
        private DateTime _firstTime;
        private DateTime _lastTime;
        private float _pastTime;
        private DateTime _battleStartDate;

        /// <summary>
        /// Seconds StartTimeOutCorutine waits for an ack before completing recovery on its own.
        /// </summary>
        private const int TIMEOUT_TIME = 10;

        /// <summary>
        /// Highest seq seen in the watch playlist; it only ever rises, when a larger seq arrives.
        /// </summary>
        public int receivedMaxSequenceNum { get; protected set; }

        /// <summary>
        /// URIs still replayed for timing, ownership and emote-count bookkeeping, but never handed
        /// to the battle receiver nor recorded as _hasSequenceUri.
        /// </summary>
        private readonly List<NetworkBattleDefine.NetworkBattleURI> RecoveryExceptUriList =
            new List<NetworkBattleDefine.NetworkBattleURI>
            {
                NetworkBattleDefine.NetworkBattleURI.ChatStamp,
                NetworkBattleDefine.NetworkBattleURI.Touch,
                NetworkBattleDefine.NetworkBattleURI.TurnEndReady,
                NetworkBattleDefine.NetworkBattleURI.SelectSkill,
                NetworkBattleDefine.NetworkBattleURI.SlideObject,
                NetworkBattleDefine.NetworkBattleURI.SelectObject,
            };

        /// <summary>
        /// Holds received messages keyed by their "seq" field; StockDataPlayer pulls them out in
        /// strict order by asking for SequenceAlreadyNumber + 1.
        /// </summary>
        protected StockReceiveMgr stockReceiveMessageMgr = new StockReceiveMgr("seq");

        /// <summary>
        /// Parsed recovery file, set only on the human path when the file exists;
        /// RecoveryCreateRegisterAction reads its "operations" array.
        /// </summary>
        private LitJson.JsonData jsonObject;

        /// <summary>
        /// Signals that the replayed log has been handed over; OpenRecovery, AIOpenRecovery and the
        /// no-file branch of RecoveryCreateRegisterAction each invoke it.
        /// </summary>
        private Action OnFinishRecoveryLogSync;

        /// <summary>
        /// Raised by AckToComplete or AckBattleFinish, whether either is reached by a server ack or
        /// by the timeout.
        /// </summary>
        public event Action OnCompleteRecovery;

        /// <summary>
        /// True when the player's latest counted message was TurnStart, meaning no player action
        /// followed it; passed to SetTimeDecrementFlag when the turn timer is restored.
        /// </summary>
        private bool isTurnStartWithNoAction = false;

        /// <summary>
        /// Overlay that blocks card touches while logged operations are replayed. It is created
        /// once, then ended by the post-replay callback or by the last step of the AI finish chain.
        /// </summary>
        private CanNotTouchCardVfx _canNotTouchCardVfx;

        /// <summary>
        /// Card index strings gathered from every "abandoned_cards" entry of the recovery file,
        /// consumed by the mulligan operation during replay.
        /// </summary>
        private List<object> _mulliganList = new List<object>();

        /// <summary>
        /// Chooses the recovery path. AI network battles need the passed recovery data, and others
        /// need the recovery file on disk. If the needed source is missing, the failure dialog
        /// opens and no replay coroutine starts.
        /// </summary>
        public RecoveryDataHandler(NetworkBattleManagerBase networkbattleManager, Action onFinishRecoveringData, Action onFinishRecoveryLogSync, RecoveryOperationInfo aiBattleRecoveryData = null)
        {
            OnFinishRecoveryLogSync = onFinishRecoveryLogSync;

            if (GameMgr.GetIns().IsAINetwork)
            {
                if (aiBattleRecoveryData != null) AISetup(networkbattleManager, onFinishRecoveringData, aiBattleRecoveryData);
                else RecoveryManagerBase.OpenRecoveryFailedDialog();
            }
            else
            {
                // The file location is the operation recorder's directory joined with the network
                // recovery wrapper name by plain string concatenation.
                string path = OperationRecorderBase.RecordDirectoryPath + RecoveryRecordManagerBase.NetworkRecoveryWrapper;
                if (File.Exists(path))
                {
                    jsonObject = RecoveryOperationInfo.ReadRecoveryFile(path);
                    Setup(networkbattleManager, onFinishRecoveringData);
                }
                else
                {
                    RecoveryManagerBase.OpenRecoveryFailedDialog();
                }
            }
        }

        /// <summary>
        /// Starts StockDataPlayer on the battle coroutine runner and keeps its handle so Stop can
        /// halt it.
        /// </summary>
        private void Setup(NetworkBattleManagerBase networkbattleManager, Action onFinishRecoveringData)
        {
            _networkBattleMgr = networkbattleManager;
            _coroutineInBattle = BattleCoroutine.GetInstance().StartCoroutine(StockDataPlayer(onFinishRecoveringData));
        }

        /// <summary>
        /// Same as Setup, but runs AIStockDataPlayer with the recorded AI battle data.
        /// </summary>
        private void AISetup(NetworkBattleManagerBase networkbattleManager, Action onFinishRecoveringData, RecoveryOperationInfo aiBattleRecoveryData)
        {
            _networkBattleMgr = networkbattleManager;
            _coroutineInBattle = BattleCoroutine.GetInstance().StartCoroutine(AIStockDataPlayer(onFinishRecoveringData, aiBattleRecoveryData));
        }

        /// <summary>
        /// 最後にReceiveしたデータからゲームを開始する処理の停止
        /// </summary>
        public virtual void Stop()
        {
            // StockDataPlayer never leaves its while loop by itself, so this call, made from
            // CompleteRecovery, is what ends the replay.
            BattleCoroutine.GetInstance().StopCoroutine(_coroutineInBattle);
        }

        /// <summary>
        /// 遅れて来た Battle情報 パケット消費処理
        /// </summary>
        public void OnBattleReceived()
        {
            // Only a play list whose "uri" is "Watch" is parsed; any other play list, or a missing
            // one, is ignored.
            var battleRecoveryInfo = Data.BattleRecoveryInfo;
            var playlist = battleRecoveryInfo.play_list;
            if (playlist != null && playlist.ContainsKey(DATA_PARAM_URI))
            {
                var uri = playlist[DATA_PARAM_URI].ToString();
                if (uri == "Watch")
                {
                    ParseBattleWatchData(playlist);
                }
            }
        }

        /// <summary>
        /// Expects the log entries under "playlist", each a dictionary with a "seq" value. Entries
        /// that StockReceiveMgr accepts are stocked for StockDataPlayer, and receivedMaxSequenceNum
        /// tracks the largest seq. Example: entries with seq 3, 5 and 4 leave it at 5.
        /// </summary>
        private void ParseBattleWatchData(Dictionary<string, object> received)
        {
            if (received.TryGetValue("playlist", out object howOldObject))
            {
                if (howOldObject is List<object> logInfoList)
                {
                    for (var i = 0; i < logInfoList.Count; i++)
                    {
                        var log = logInfoList[i] as Dictionary<string, object>;

                        var tmpSeq = int.Parse(log[SEQ_KEY].ToString());
                        if (receivedMaxSequenceNum < tmpSeq)
                        {
                            receivedMaxSequenceNum = int.Parse(log[SEQ_KEY].ToString());
                        }

                        // CheckStockData decides which entries are stocked; the max seq above is
                        // updated even for entries it rejects.
                        if (stockReceiveMessageMgr.CheckStockData(log))
                        {
                            stockReceiveMessageMgr.StockData(log);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// End point of the replay: StockDataPlayer finishes once the handled sequence equals this
        /// maximum over the stocked messages.
        /// </summary>
        public int GetWatchSequenceNum()
        {
            return stockReceiveMessageMgr.GetMaxSequenceNumber();
        }

        /// <summary>
        /// Sequence number of the last message consumed through NextStockReceive.
        /// </summary>
        public int GetCurrentSequenceNumber()
        {
            return stockReceiveMessageMgr.SequenceAlreadyNumber;
        }

        /// <summary>
        /// Replays stocked messages in sequence order, one per frame, for the human network path.
        /// Each message updates the timing, no-action and disconnect bookkeeping, then goes to the
        /// battle receiver as a recovery message unless its URI is excluded. Reaching the stocked
        /// maximum finishes recovery with an ack wait. A TurnEndFinal, BattleFinish or Retire
        /// finishes it immediately, without one.
        /// </summary>
        protected IEnumerator StockDataPlayer(Action onFinishRecoveringData)
        {
            // the battle's messages are handed on once the handler is made (OnBattleReceived): they are waited for a frame
            yield return null;
            // Waits frame by frame while the network agent exists and is not ready to play
            // received data; when there is no agent, the check is skipped.
            while (true)
            {
                if (ToolboxGame.RealTimeNetworkAgent)
                {
                    if (!ToolboxGame.RealTimeNetworkAgent.IsPlayReceiveDataOk())
                    {
                        yield return null;
                        continue;
                    }
                }

                // All stocked messages are consumed, e.g. SequenceAlreadyNumber 42 with a stocked
                // max of 42, so recovery finishes and waits for the server's ack. The loop itself
                // keeps running until CompleteRecovery calls Stop.
                if (stockReceiveMessageMgr.SequenceAlreadyNumber == GetWatchSequenceNum())
                {
                    CallRecoveryFinish(onFinishRecoveringData, true);
                }

                // 送られてくる最初のデータを探す
                var frontData = stockReceiveMessageMgr.FindData(stockReceiveMessageMgr.SequenceAlreadyNumber + 1);
                // A gap, where the next seq is not yet stocked, just waits a frame and tries
                // again.
                if (frontData != null)
                {
                    // isOwner compares the vid with the local viewer id, so true means the message
                    // came from this player.
                    var isPlayer = isOwner(frontData[DATA_PARAM_VID].ToString());
                    // Enum.IsDefined on a string checks for an exact member name. An unknown URI
                    // is consumed, and the loop moves to the next seq in the same frame without
                    // yielding.
                    if (!Enum.IsDefined(typeof(NetworkBattleDefine.NetworkBattleURI), frontData[DATA_PARAM_URI].ToString()))
                    {
                        NextStockReceive(frontData);
                        continue;
                    }

                    var uri = (NetworkBattleDefine.NetworkBattleURI)Enum.Parse(typeof(NetworkBattleDefine.NetworkBattleURI), frontData[DATA_PARAM_URI].ToString());

                    // Side effects per URI before dispatch: action-carrying URIs bump the agent's
                    // action sequence counter, BattleStart records the start date and flags the
                    // battle as started, and JudgeResult keeps its result code.
                    switch (uri)
                    {
                        case NetworkBattleDefine.NetworkBattleURI.PlayActions:
                        case NetworkBattleDefine.NetworkBattleURI.TurnStart:
                        case NetworkBattleDefine.NetworkBattleURI.TurnEndActions:
                        case NetworkBattleDefine.NetworkBattleURI.Echo:
                            ToolboxGame.RealTimeNetworkAgent.AddActionSequence();
                            LocalLog.AccumulateLastTraceLog("uri:" + uri + " ActionSeq:" + ToolboxGame.RealTimeNetworkAgent.GetActionSequenceCount() + " Recovery");
                            break;
                        case NetworkBattleDefine.NetworkBattleURI.BattleStart:
                            // The start date is the battleStartDate parameter read as DateTime
                            // ticks when present, otherwise the message's logged time converted by
                            // GetCulculateWaitTime.
                            var battleStartTime = frontData.ContainsKey(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.battleStartDate])
                                ? new DateTime(long.Parse(frontData[NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.battleStartDate]].ToString()))
                                : GetCulculateWaitTime(double.Parse(frontData[DATA_PARAM_TIME].ToString()));

                            _battleStartDate = battleStartTime;
                            ToolboxGame.RealTimeNetworkAgent.SetIsBattleStart(true);
                            break;
                        case NetworkBattleDefine.NetworkBattleURI.JudgeResult:
                            _hasSequenceResult = int.Parse(frontData[NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.result]].ToString());
                            break;
                    }

                    // This bookkeeping runs for every known URI, including the excluded ones.
                    RecordLogTime(frontData, uri);
                    CheckNoAction(isPlayer, uri);

                    // Only opponent messages update the disconnect flag, so it reflects the
                    // opponent's state as of their latest message.
                    if (!isPlayer)
                    {
                        // ターン開始すぐに相手が切断していないかを記録する
                        var networkTurnEndDisconnect = ToolboxGame.RealTimeNetworkAgent.IsOpponentDisconnected;
                        var packtOppeDisconect = uri == NetworkBattleDefine.NetworkBattleURI.OppoDisconnect;
                        _isOpponentDisconnect = networkTurnEndDisconnect || packtOppeDisconect;
                    }
                    // シーンクリアしている場合に復帰中の処理が残ってバグる場合があるので除外する
                    if (!RecoveryExceptUriList.Contains(uri))
                    {
                        // Decides whether this URI becomes the one CompleteRecovery branches on.
                        // Connection and recovery markers never do, a JudgeResult does only with a
                        // nonzero result, and every other URI does.
                        switch (uri)
                        {
                            case NetworkBattleDefine.NetworkBattleURI.OppoDisconnect:
                            case NetworkBattleDefine.NetworkBattleURI.RecoveryStart:
                            case NetworkBattleDefine.NetworkBattleURI.RecoveryEnd:
                            {
                                break;
                            }
                            case NetworkBattleDefine.NetworkBattleURI.JudgeResult:
                            {
                                if (_hasSequenceResult != 0)
                                {
                                    _hasSequenceUri = uri;
                                    _isPlayerSend = isPlayer;
                                }

                                break;
                            }
                            default:
                            {
                                _hasSequenceUri = uri;
                                _isPlayerSend = isPlayer;
                                break;
                            }
                        }

                        // The player's emote counter is reset at each of their turn starts and
                        // counted up by their ChatStamp messages below, so the replay rebuilds the
                        // count for the current turn.
                        if (uri == NetworkBattleDefine.NetworkBattleURI.TurnStart && isPlayer)
                        {
                            _networkBattleMgr.BattlePlayer.PlayerEmotion.ResetPlayCount();
                        }

                        // Hands the message to the receiver with the recovery flag set.
                        _networkBattleMgr.GetNetworkBattleReceiver().ReceivedMessage(uri, true, frontData, isPlayer);
                        // A battle-ending URI finishes recovery right away without an ack wait,
                        // even if stocked messages remain.
                        if (_hasSequenceUri == NetworkBattleDefine.NetworkBattleURI.TurnEndFinal ||
                            _hasSequenceUri == NetworkBattleDefine.NetworkBattleURI.BattleFinish ||
                            _hasSequenceUri == NetworkBattleDefine.NetworkBattleURI.Retire)
                        {
                            CallRecoveryFinish(onFinishRecoveringData, false);
                        }
                    }

                    // ChatStamp is in the excluded list, so its count update sits outside the
                    // dispatch block.
                    if (uri == NetworkBattleDefine.NetworkBattleURI.ChatStamp && isPlayer)
                    {
                        _networkBattleMgr.BattlePlayer.PlayerEmotion.AddPlayCount();
                    }

                    // 実施した結果をシーケンス番号の履歴に残すため最後に記録しておく
                    NextStockReceive(frontData);
                }

                yield return null;
            }
        }

        /// <summary>
        /// Advances SequenceAlreadyNumber to this message's seq and removes the message from the
        /// stock, so the next FindData looks for the seq after it.
        /// </summary>
        private void NextStockReceive(Dictionary<string, object> frontData)
        {
            // 記録した番号を記録しておいて被りの無いようにする
            stockReceiveMessageMgr.UpdateSequenceAlreadyNumber(frontData);
            stockReceiveMessageMgr.RemoveSelectData(frontData);
        }

        /// <summary>
        /// AI path. With mulligan info, it replays the player's mulligan through a fresh
        /// SingleMulliganMgr and then runs each recorded operation command, one per frame, starting
        /// the other side's turn after each turn end. Without mulligan info it only waits a frame.
        /// In both cases AICallRecoveryFinish follows.
        /// </summary>
        protected IEnumerator AIStockDataPlayer(Action onFinishRecoveringData, RecoveryOperationInfo aiBattleRecoveryData)
        {
            // マリガンだけ戻す試合で中断した場合
            if (!aiBattleRecoveryData.SetupInfo.HasMulliganInfo)
            {
                yield return null;
                AICallRecoveryFinish(onFinishRecoveringData, true, aiBattleRecoveryData);
            }
            else
            {
                // The mulligan is redone from the recorded data: cards are drawn for the recorded
                // turn order, the recorded replace indexes are matched against the hand and
                // abandoned, and the player is marked ready.
                var mulliganSingleControl = new SingleMulliganMgr();
                var mulliganInfo = GameMgr.GetIns().GetGameObjMgr()
                    .AddUIContainerChildPrefab("Prefab/UI/MulliganInfo").GetComponent<MulliganInfoControl>();
                mulliganSingleControl.InitMulligan(mulliganInfo, _networkBattleMgr.BattlePlayer.PlayerBattleView);

                var skillProcessor = new SkillProcessor();
                mulliganSingleControl.MulliganStartDraw(aiBattleRecoveryData.SetupInfo.DidPlayerGoFirst,
                    skillProcessor);
                foreach (var cardIndex in aiBattleRecoveryData.SetupInfo.PlayerMulliganReplaceCards)
                {
                    // SingleOrDefault returns null when no hand card has the index, and that index
                    // is then skipped; it throws if more than one card matches.
                    var replacingCard =
                        _networkBattleMgr.BattlePlayer.HandCardList.SingleOrDefault(c => c.Index == cardIndex);
                    if (replacingCard != null)
                    {
                        mulliganSingleControl.AbandonList.Add(replacingCard);
                    }
                }

                mulliganSingleControl.Submit(BattleManagerBase.GetIns());
                mulliganSingleControl.GetMulliganInfo().SetPlayerReady();

                // 動かす処理
                var _commands = aiBattleRecoveryData.ActionCommands;
                // The AI's virtual field is refreshed after each operation so that it follows the
                // rebuilt board.
                var ai = BattleManagerBase.GetIns().EnemyAI as EnemyAI;
                while (_commands.Any())
                {
                    var first = _commands.FirstOrDefault();
                    if (first != null)
                    {
                        // Whose turn it was is read before the operation runs, so after a
                        // TurnEndOperationCommand the turn passes to the other side: the player's
                        // turn leads to the opponent's turn start, and the reverse.
                        var isSelfTurn = _networkBattleMgr.BattlePlayer.IsSelfTurn;
                        first.Operation(_networkBattleMgr);
                        ai.UpdateAICurrentVirtualField();
                        if (first is TurnEndOperationCommand && !_networkBattleMgr.IsBattleEnd)
                        {
                            if (isSelfTurn)
                            {
                                _networkBattleMgr.ControlTurnStartOpponent();
                            }
                            else
                            {
                                _networkBattleMgr.ControlTurnStartPlayer();
                            }

                            ai.UpdateAICurrentVirtualField();
                        }
                    }

                    // Advances by wrapping the sequence in Skip(1); the loop ends once no items
                    // remain, and null entries are passed over.
                    _commands = _commands.Skip(1);
                    yield return null;
                }

                if (_networkBattleMgr.BattlePlayer.IsSelfTurn)
                {
                    _networkBattleMgr.BattlePlayer.TurnStartEffectEnd();
                }

                AICallRecoveryFinish(onFinishRecoveringData, true, aiBattleRecoveryData);
            }

            yield return null;
        }

        private void CheckNoAction(bool isPlayer, NetworkBattleDefine.NetworkBattleURI uri)
        {
            if (isPlayer)
            {
                if (uri != NetworkBattleDefine.NetworkBattleURI.OppoDisconnect &&
                    uri != NetworkBattleDefine.NetworkBattleURI.RecoveryStart &&
                    uri != NetworkBattleDefine.NetworkBattleURI.RecoveryEnd)
                {
                    if (uri != NetworkBattleDefine.NetworkBattleURI.TurnStart)
                    {
                        isTurnStartWithNoAction = false;
                    }
                    else
                    {
                        isTurnStartWithNoAction = true;
                    }
                }
            }
        }

        private void RecordLogTime(Dictionary<string, object> frontData, NetworkBattleDefine.NetworkBattleURI uri)
        {
            if (frontData.ContainsKey(DATA_PARAM_TIME))
            {
                if (!_networkBattleMgr._recoveryController.IsMariganFinished)
                {
                    if (!isFirstTimeSet)
                    {
                        isFirstTimeSet = true;
                        _firstTime = GetCulculateWaitTime(double.Parse(frontData[DATA_PARAM_TIME].ToString()));
                    }
                }
                else if (uri == NetworkBattleDefine.NetworkBattleURI.TurnStart || uri == NetworkBattleDefine.NetworkBattleURI.Ready)
                {
                    isFirstTimeSet = true;
                    _firstTime = GetCulculateWaitTime(double.Parse(frontData[DATA_PARAM_TIME].ToString()));
                }

                _lastTime = GetCulculateWaitTime(double.Parse(frontData[DATA_PARAM_TIME].ToString()));
            }
        }

        /// <summary>
        /// Human-path finish: signals the caller, then rebuilds field and hand, and runs
        /// CompleteRecovery with the ack choice only from that rebuild's callback.
        /// </summary>
        private void CallRecoveryFinish(Action onFinishRecoveringData, bool waitForAck)
        {
            onFinishRecoveringData.Call();
            _networkBattleMgr.SetupFieldAndHandAfterRecovery(() => {CompleteRecovery(waitForAck);});
        }

        /// <summary>
        /// AI-path finish: signals the caller, clears the recovery controller and builds one
        /// sequential effect chain. Without mulligan info the chain recovers the mulligan and ends
        /// the recovery phase. With it, the field and hand are rebuilt and the chain plays both
        /// players' recovery, hides the enemy's hand meshes, refreshes playability, runs the
        /// current turn's start and sets up the current phase. AIOpenRecovery sets the timers
        /// immediately, while the unlock, RecoveryEnd and the result judgment run at the end of the
        /// chain.
        /// </summary>
        private void AICallRecoveryFinish(Action onFinishRecoveringData, bool waitForAck, RecoveryOperationInfo aiBattleRecoveryData)
        {
            onFinishRecoveringData.Call();
            _networkBattleMgr._recoveryController = null;

            var mulliganEndVfx =  SequentialVfxPlayer.Create();
            // アクションが何も入ってない時はここで全て終わっている
            if (!aiBattleRecoveryData.SetupInfo.HasMulliganInfo)
            {
                if (!aiBattleRecoveryData.SetupInfo.HasMulliganInfo)
                {
                    mulliganEndVfx = SequentialVfxPlayer.Create(
                        _networkBattleMgr.MulliganMgr.RecoverMulligan(false, _networkBattleMgr),
                        InstantVfx.Create(() =>
                        {
                            // The phase is checked by type when the effect runs, so RecoveryEnd is
                            // called only if the battle is still in
                            // RecoveryNetworkBeforeSubmitMulliganPhase at that moment.
                            if (_networkBattleMgr.GetCurrentPhase() is RecoveryNetworkBeforeSubmitMulliganPhase recoveryPhase)
                            {
                                recoveryPhase.RecoveryEnd();
                            }
                        }));
                }
            }
            else
            {
                _networkBattleMgr.ReinitializeTurnPanelControl();
                _networkBattleMgr.BattlePlayer.PlayerBattleView.ClearPlayQueue();
                if (_networkBattleMgr.BattlePlayer.IsSelfTurn)
                {
                    _networkBattleMgr.BattlePlayer.TurnStartEffectEnd();
                }

                _networkBattleMgr.SetupFieldAndHandAfterRecovery(null, aiBattleRecoveryData);

                var afterRecoveryResultVfx = ParallelVfxPlayer.Create(
                    InstantVfx.Create(() =>
                    {
                        GameMgr.GetIns().GetBattleCtrl().StartCoroutine(FontChanger.FontChange(null));
                    }),
                    _networkBattleMgr.BattlePlayer.Recovery(),
                    _networkBattleMgr.BattleEnemy.Recovery());
                // The turn-start effect comes from the enemy's view on the enemy's turn, otherwise
                // from the player's view.
                IBattlePlayerView startBattleOrCurrentTurnStart = _networkBattleMgr.BattleEnemy.IsSelfTurn
                    ? _networkBattleMgr.BattleEnemy.BattleView
                    : _networkBattleMgr.BattlePlayer.BattleView;
                mulliganEndVfx.Register(afterRecoveryResultVfx);
                mulliganEndVfx.Register(HandViewBase.CreateHideCardMeshesVfx(_networkBattleMgr.BattleEnemy.HandCardList));
                mulliganEndVfx.Register(InstantVfx.Create(() =>
                {
                    _networkBattleMgr.BattlePlayer.UpdateHandCardsPlayability(false);
                }));
                mulliganEndVfx.Register(startBattleOrCurrentTurnStart.RecoveryTurnStart());
                mulliganEndVfx.Register(_networkBattleMgr.GetCurrentPhase().Setup());
            }

            AIOpenRecovery(aiBattleRecoveryData);
            mulliganEndVfx.Register(
                InstantVfx.Create(() =>
                {
                    // Runs last in the chain, after every recovery effect: it restores touch, ends
                    // the touch-blocking overlay and closes recovery on the manager, the network
                    // agent and the loading screen.
                    _networkBattleMgr.BattlePlayer.PlayerBattleView.ResetTouchable();
                    if (_canNotTouchCardVfx != null)
                    {
                        _canNotTouchCardVfx.End(false);
                        _canNotTouchCardVfx = null;
                    }

                    _networkBattleMgr.RecoveryEnd();
                    ToolboxGame.RealTimeNetworkAgent.EndRecovery();
                    ToolboxGame.UIManager.CloseInSceneLoadingBattle();
                })
            );
            mulliganEndVfx.Register(_networkBattleMgr.JudgeBattleResult());
            _networkBattleMgr.VfxMgr.RegisterSequentialVfx(mulliganEndVfx);
        }

        /// <summary>
        /// Human-path completion, run after the field and hand are rebuilt. It stops the replay and
        /// any timeout, judges the battle state and builds afterRecoveryResultVfx from the judge
        /// status and the last tracked URI. It then queues the UI restore and sends whatever the
        /// server needs next. When waitForAck is true it waits for an ack, or for the TIMEOUT_TIME
        /// timeout, before raising OnCompleteRecovery; otherwise it raises it at once. The
        /// battle-finish branch returns before that step.
        /// </summary>
        private void CompleteRecovery(bool waitForAck)
        {
            Stop();
            _networkBattleMgr.RecoveryEnd();
            StopTimeOut();
            var judgeStatus = _networkBattleMgr.JudgeCurrentFinishStatus();

            var afterRecoveryResultVfx = SequentialVfxPlayer.Create();
            // When the battle is already over, hiding the turn-end button is the first step of the
            // result chain.
            if (_networkBattleMgr.IsBattleEnd)
            {
                afterRecoveryResultVfx.Register(InstantVfx.Create(() =>
                {
                    _networkBattleMgr.BattlePlayer.PlayerBattleView.HideTurnEndButton();
                }));
            }

            // isFinishBattleByBattleOn is set when a judge was sent for an intervened turn end;
            // the plain RecoveryEnd send below is then held back until AckTurnStartToRecoveryEnd
            // sees its ack. isCheckTimeOutTurnEnd becomes false only after an extra turn start is
            // forced from Judge, which skips both the 80-second check and the turn-timer restore.
            var isFinishBattleByBattleOn = false;
            var isCheckTimeOutTurnEnd = true;
            switch (judgeStatus)
            {
                case NetworkBattleReceiver.RESULT_CODE.DeckoutWin:
                {
                    CheckDeckoutResult(afterRecoveryResultVfx, true);
                    break;
                }
                case NetworkBattleReceiver.RESULT_CODE.DeckoutLose:
                {
                    CheckDeckoutResult(afterRecoveryResultVfx, false);
                    break;
                }
                // The battle is still running. A pending special win takes priority; otherwise the
                // last tracked URI decides what is resent to resume the exchange.
                case NetworkBattleReceiver.RESULT_CODE.NotFinish:
                    if (_networkBattleMgr._specialWinVfx != null)
                    {
                        RegisterSpecialWin(afterRecoveryResultVfx);
                    }
                    else
                    {
                        switch (_hasSequenceUri)
                        {
                            // Interrupted during a turn end with actions. The player's own turn
                            // end is resent. An opponent's is acknowledged by marking it received
                            // and echoing the last received card index and action type.
                            case NetworkBattleDefine.NetworkBattleURI.TurnEndActions:
                            {
                                if (_isPlayerSend)
                                {
                                    GameMgr.GetIns().GetNetworkUserInfoData().TurnState = 0;
                                    _networkBattleMgr.SendTurnEnd();
                                }
                                else
                                {
                                    _networkBattleMgr.networkBattleData.isReceiveTurnEndAction = true;
                                    _networkBattleMgr.SendEcho(
                                        _networkBattleMgr.networkBattleData.GetReceiveData().playCardIndex,
                                        _networkBattleMgr.networkBattleData.GetReceiveData().actionType,
                                        true,
                                        false);
                                }
                            }
                                break;
                            // TurnEnd counts as intervened when the opponent sent it, or when the
                            // player sent it during their extra turn while the opponent was still
                            // connected. In that case a judge is sent and RecoveryEnd waits for
                            // the matching ack.
                            case NetworkBattleDefine.NetworkBattleURI.TurnEnd:
                            {
                                GameMgr.GetIns().GetNetworkUserInfoData().TurnState = 0;
                                var isIntervened = false;
                                if (!_isPlayerSend)
                                {
                                    isIntervened = true;
                                }
                                else
                                {
                                    if (_networkBattleMgr.BattlePlayer.IsExtraTurn && _isOpponentDisconnect == false)
                                    {
                                        // 送った側が切断している場合は介入によるバトル終了がのぞめないので除外
                                        isIntervened = true;
                                    }
                                }

                                if (isIntervened)
                                {
                                    // ターンエンドをおくったが、終了が最後に受けて介入しなければならない状態
                                    _networkBattleMgr.SendJudge();
                                    isFinishBattleByBattleOn = true;
                                    ToolboxGame.RealTimeNetworkAgent.OnAck += AckTurnStartToRecoveryEnd;
                                }
                            }
                                break;
                            case NetworkBattleDefine.NetworkBattleURI.Ready:
                                // 準備完了直後でまだスタートしていないので入れる
                                afterRecoveryResultVfx.Register(_networkBattleMgr.StartBattle());
                                break;
                            // Resuming at a turn start. A deck shortage on either side, with the
                            // player checked first, ends the battle through SendDeckShortage.
                            // Otherwise, if the opponent sent the TurnStart during the player's
                            // extra turn, it is echoed. TurnState becomes 0 on the player's turn
                            // and 1 otherwise.
                            case NetworkBattleDefine.NetworkBattleURI.TurnStart:
                                if (_networkBattleMgr.BattlePlayer.IsShortageDeck)
                                {
                                    afterRecoveryResultVfx.Register(SendDeckShortage(_networkBattleMgr.BattlePlayer));
                                }
                                else if (_networkBattleMgr.BattleEnemy.IsShortageDeck)
                                {
                                    afterRecoveryResultVfx.Register(SendDeckShortage(_networkBattleMgr.BattleEnemy));
                                }
                                else
                                {
                                    if (!_isPlayerSend && _networkBattleMgr.BattlePlayer.IsExtraTurn)
                                    {
                                        _networkBattleMgr.SendEcho(
                                            _networkBattleMgr.networkBattleData.GetReceiveData().playCardIndex,
                                            _networkBattleMgr.networkBattleData.GetReceiveData().actionType,
                                            false,
                                            false);
                                    }
                                }

                                GameMgr.GetIns().GetNetworkUserInfoData().TurnState = _networkBattleMgr.BattlePlayer.IsSelfTurn
                                    ? 0
                                    : 1;

                                break;
                            // After a Judge, an extra turn pushes the opponent-turn start straight
                            // onto the effect manager and drops the turn-timeout handling.
                            // Otherwise IsBeforePlayerTurn chooses which turn starts, and
                            // TurnState is set to match.
                            case NetworkBattleDefine.NetworkBattleURI.Judge:
                            {
                                if (_networkBattleMgr.BattlePlayer.IsExtraTurn)
                                {
                                    // 追加ターンなら強制的に始める
                                    _networkBattleMgr.VfxMgr.RegisterSequentialVfx(_networkBattleMgr.ControlTurnStartOpponent());
                                    GameMgr.GetIns().GetNetworkUserInfoData().TurnState = 0;
                                    isCheckTimeOutTurnEnd = false;
                                }
                                else
                                {
                                    if (_networkBattleMgr.IsBeforePlayerTurn)
                                    {
                                        afterRecoveryResultVfx.Register(_networkBattleMgr.ControlTurnStartPlayer());
                                        GameMgr.GetIns().GetNetworkUserInfoData().TurnState = 0;
                                    }
                                    else
                                    {
                                        afterRecoveryResultVfx.Register(_networkBattleMgr.ControlTurnStartOpponent());
                                        GameMgr.GetIns().GetNetworkUserInfoData().TurnState = 1;
                                    }
                                }
                            }
                                break;
                            // Any other URI only syncs TurnState, and only once the mulligan has
                            // finished.
                            default:
                                if (_networkBattleMgr._recoveryController.IsMariganFinished)
                                {
                                    GameMgr.GetIns().GetNetworkUserInfoData().TurnState = _networkBattleMgr.BattlePlayer.IsSelfTurn
                                        ? 0
                                        : 1;
                                }

                                break;
                        }
                    }

                    break;
                // The battle was decided by other means: each dead class plays its destroy effect,
                // both in parallel when both are dead.
                default:
                {
                    if (_networkBattleMgr.IsBattleEnd)
                    {
                        var player = _networkBattleMgr.BattlePlayer;
                        var enemy = _networkBattleMgr.BattleEnemy;
                        var classKillWaitForEndVfx = ParallelVfxPlayer.Create();
                        if (player.Class.IsDead)
                        {
                            classKillWaitForEndVfx.Register(player.Class.DestroyInPlay(new SkillProcessor(), true, null));
                        }

                        if (enemy.Class.IsDead)
                        {
                            classKillWaitForEndVfx.Register(enemy.Class.DestroyInPlay(new SkillProcessor(), true, null));
                        }

                        afterRecoveryResultVfx.Register(classKillWaitForEndVfx);
                    }

                    break;
                }
            }

            // Queued ahead of the result chain: restores touch, ends recovery on the agent and
            // clears the controller. It then either replays the logged local operations first (on
            // the player's turn, or before the mulligan ended) or opens recovery directly.
            // afterRecoveryResultVfx plays after this step.
            _networkBattleMgr.VfxMgr.RegisterSequentialVfx(
                SequentialVfxPlayer.Create(
                    InstantVfx.Create(() =>
                    {
                        _networkBattleMgr.BattlePlayer.PlayerBattleView.ResetTouchable();
                        ToolboxGame.RealTimeNetworkAgent.EndRecovery();
                        _networkBattleMgr._recoveryController = null;
                        if (_networkBattleMgr.BattlePlayer.IsSelfTurn || !Data.BattleRecoveryInfo.IsMulliganEnd)
                        {
                            // Runs once the logged operations are replayed: re-enables and shows
                            // the turn-end button unless the battle ended, sends Deal if it was
                            // never received, removes the touch-blocking overlay and opens
                            // recovery.
                            RecoveryCreateRegisterAction(() =>
                            {
                                if (!_networkBattleMgr.IsBattleEnd)
                                {
                                    var view = _networkBattleMgr.BattlePlayer.PlayerBattleView;
                                    view.TurnEndButtonUI._isButtonForcedOff = false;
                                    _networkBattleMgr.BattlePlayer.TurnStartEffectEnd();
                                    view.ShowTurnEndButton(true);
                                }

                                if (!Data.BattleRecoveryInfo.IsReceivedDeal)
                                {
                                    _networkBattleMgr.NetworkSender.SendDeal();
                                }

                                if (_canNotTouchCardVfx != null)
                                {
                                    _canNotTouchCardVfx.End(false);
                                    _canNotTouchCardVfx = null;
                                }

                                OpenRecovery(isCheckTimeOutTurnEnd);
                            });
                        }
                        else
                        {
                            OpenRecovery(isCheckTimeOutTurnEnd);
                        }

                        if (Data.BattleRecoveryInfo.IsMulliganEnd)
                        {
                            _networkBattleMgr.BattleUIContainer.Battery.SetActive(true);
                            _networkBattleMgr.BattlePlayer.StatusPanelControl.ShowStatusPanelAlways();
                            _networkBattleMgr.BattleEnemy.StatusPanelControl.ShowStatusPanelAlways();
                        }

                        ToolboxGame.UIManager.CloseInSceneLoadingBattle();
                    }),
                    afterRecoveryResultVfx));

            // Cleared synchronously, before any of the queued effects run.
            ToolboxGame.RealTimeNetworkAgent._isNotPlayReceivingData = false;

            // A TurnEndFinal with a decided result is followed by a judge. A special win on the
            // player's turn is followed by a turn end sent with its third flag set.
            if (_hasSequenceUri == NetworkBattleDefine.NetworkBattleURI.TurnEndFinal && judgeStatus != NetworkBattleReceiver.RESULT_CODE.NotFinish)
            {
                _networkBattleMgr.SendJudge();
            }
            else if (_hasSequenceUri == NetworkBattleDefine.NetworkBattleURI.SpecialWin &&
                     _networkBattleMgr.BattlePlayer.IsSelfTurn)
            {
                _networkBattleMgr.NetworkSender.SendTurnEnd(false, false, true);
            }

            // Battle-finish branch, for a nonzero JudgeResult or a BattleFinish. When the opponent
            // sent it, a step is queued that subscribes AckBattleFinish, starts the TIMEOUT_TIME
            // timeout and finishes the battle from this side. RecoveryEnd is sent and the method
            // returns, so the waitForAck step below is skipped.
            if (_hasSequenceUri == NetworkBattleDefine.NetworkBattleURI.JudgeResult && _hasSequenceResult != 0 ||
            _hasSequenceUri == NetworkBattleDefine.NetworkBattleURI.BattleFinish)
            {
                if (!_isPlayerSend)
                {
                    // コントローラー側では処理を受け付けないので受けた側でバトル終了させる
                    _networkBattleMgr.VfxMgr.RegisterSequentialVfx(
                        SequentialVfxPlayer.Create(
                            InstantVfx.Create(() =>
                            {

                                ToolboxGame.RealTimeNetworkAgent.OnAck += AckBattleFinish;
                                StartTimeOut(TIMEOUT_TIME, true);
                                _networkBattleMgr.BattleFinishToTurnEndFinal(false);
                            })));
                }

                _networkBattleMgr.NetworkSender.SendRecoveryEnd();
                return;
            }
            else if (isCheckTimeOutTurnEnd && _networkBattleMgr.BattlePlayer.IsSelfTurn &&
            TimeUtil.GetElapsedTime(_firstTime, _lastTime.AddSeconds(TimeNativePlugin.GetDeviceOperatingTime())) >= 80)
            {
                // 80秒以上経過していたらこっち側もOK返して待つ
                if (judgeStatus != NetworkBattleReceiver.RESULT_CODE.NotFinish)
                {
                    _networkBattleMgr.BattleFinishToTurnEndFinal(_networkBattleMgr.BattlePlayer.IsSelfTurn);
                    ToolboxGame.RealTimeNetworkAgent.OnAck += AckTurnEndFinalToRecoveryEnd;
                }
                else
                {
                    ToolboxGame.RealTimeNetworkAgent.OnAck += AckTurnEndToRecoveryEnd;
                }
            }
            else if (!isFinishBattleByBattleOn)
            {
                _networkBattleMgr.NetworkSender.SendRecoveryEnd();
            }

            // waitForAck is true when the replay caught up with the stock and false when a
            // battle-ending URI cut it short; in the latter case completion is raised at once.
            if (waitForAck)
            {
                ToolboxGame.RealTimeNetworkAgent.OnAck += AckToComplete;
                StartTimeOut(TIMEOUT_TIME);
            }
            else
            {
                AckToComplete(null);
            }
        }

        /// <summary>
        /// Ignores acks for other URIs and stays subscribed; on the TurnEnd ack it unsubscribes
        /// itself and sends RecoveryEnd.
        /// </summary>
        private void AckTurnEndToRecoveryEnd(Dictionary<string, object> objs)
        {
            if (NetworkBattleGenericTool.FindDictionaryURI(objs) == NetworkBattleDefine.NetworkBattleURI.TurnEnd.ToString())
            {
                ToolboxGame.RealTimeNetworkAgent.OnAck -= AckTurnEndToRecoveryEnd;
                _networkBattleMgr.NetworkSender.SendRecoveryEnd();
            }
        }

        /// <summary>
        /// Waits for the TurnEndFinal ack, then unsubscribes and sends the judge result with the
        /// recovery battle-finish status.
        /// </summary>
        private void AckTurnEndFinalToRecoveryEnd(Dictionary<string, object> objs)
        {
            if (NetworkBattleGenericTool.FindDictionaryURI(objs) ==
            NetworkBattleDefine.NetworkBattleURI.TurnEndFinal.ToString())
            {
                ToolboxGame.RealTimeNetworkAgent.OnAck -= AckTurnEndFinalToRecoveryEnd;
                _networkBattleMgr.NetworkSender.SendJudgeResult(NetworkBattleSender.JUDGE_RESULT_STATUS
                .RecoveryBattleFinishToJudge);
            }
        }

        /// <summary>
        /// Accepts the TurnStart ack, and also the Judge ack when the enemy has an extra turn and
        /// was still connected. The first match unsubscribes the handler and sends RecoveryEnd.
        /// </summary>
        private void AckTurnStartToRecoveryEnd(Dictionary<string, object> objs)
        {
            // 相手追加ターンから始まる場合はジャッジの後に入ってくるので Judge をまつ
            if (_networkBattleMgr.BattleEnemy.IsExtraTurn && !_isOpponentDisconnect)
            {
                if (NetworkBattleGenericTool.FindDictionaryURI(objs) == NetworkBattleDefine.NetworkBattleURI.Judge.ToString())
                {
                    ToolboxGame.RealTimeNetworkAgent.OnAck -= AckTurnStartToRecoveryEnd;
                    _networkBattleMgr.NetworkSender.SendRecoveryEnd();
                    return;
                }
            }

            if (NetworkBattleGenericTool.FindDictionaryURI(objs) ==
            NetworkBattleDefine.NetworkBattleURI.TurnStart.ToString())
            {
                ToolboxGame.RealTimeNetworkAgent.OnAck -= AckTurnStartToRecoveryEnd;
                _networkBattleMgr.NetworkSender.SendRecoveryEnd();
            }
        }

        /// <summary>
        /// Shared by the ack and the timeout. Whichever comes first stops the timer and
        /// unsubscribes, so the other no longer reaches this handler. Any ack is accepted, and its
        /// URI is not checked.
        /// </summary>
        private void AckToComplete(Dictionary<string, object> objs)
        {
            StopTimeOut();
            ToolboxGame.RealTimeNetworkAgent.OnAck -= AckToComplete;
            OnCompleteRecovery.Call();
        }

        /// <summary>
        /// Deck-out result: a pending special win takes priority. Otherwise, while no result screen
        /// shows, the shortage is sent for the player GetBattlePlayer returns for isDeckoutWin if
        /// that player is short of deck and has the shortage-win skill flag, and for the other
        /// player in every other case.
        /// </summary>
        private void CheckDeckoutResult(SequentialVfxPlayer afterRecoveryResultVfx, bool isDeckoutWin)
        {
            if (_networkBattleMgr._specialWinVfx != null)
            {
                RegisterSpecialWin(afterRecoveryResultVfx);
            }
            else
            {
                if (_networkBattleMgr != null && _networkBattleMgr.BattleResultControl != null && !_networkBattleMgr.BattleResultControl.IsResultOn)
                {
                    if (_networkBattleMgr.GetBattlePlayer(isDeckoutWin).IsShortageDeck && _networkBattleMgr.GetBattlePlayer(isDeckoutWin).Class.SkillApplyInformation.IsShortageDeckWin)
                    {
                        afterRecoveryResultVfx.Register(SendDeckShortage(_networkBattleMgr.GetBattlePlayer(isDeckoutWin)));
                    }
                    else
                    {
                        afterRecoveryResultVfx.Register(SendDeckShortage(_networkBattleMgr.GetBattlePlayer(!isDeckoutWin)));
                    }
                }
            }
        }

        /// <summary>
        /// Appends the stored special-win effect, followed by an echo of the last received data
        /// when the last tracked message came from the opponent.
        /// </summary>
        private void RegisterSpecialWin(SequentialVfxPlayer afterRecoveryResultVfx)
        {
            afterRecoveryResultVfx.Register(SequentialVfxPlayer.Create(
                _networkBattleMgr._specialWinVfx,
                InstantVfx.Create(() =>
                {
                    if (!_isPlayerSend)
                    {
                        _networkBattleMgr.SendEchoRecovery(_networkBattleMgr._lastReceivedData);
                    }
                })));
        }

        /// <summary>
        /// Battle-finish counterpart of AckToComplete, reached either by an ack or by the
        /// battle-finish timeout.
        /// </summary>
        private void AckBattleFinish(Dictionary<string, object> objs)
        {
            StopTimeOut();
            ToolboxGame.RealTimeNetworkAgent.OnAck -= AckBattleFinish;
            OnCompleteRecovery.Call();
        }

        /// <summary>
        /// Restores timers after the human-path replay. _pastTime is passed negated along with
        /// whether the mulligan ended, e.g. 25 seconds used is passed as -25. Without any timed
        /// message _pastTime keeps its previous value, initially 0.
        /// </summary>
        private void OpenRecovery(bool isSetTurnTimeoutTimer)
        {
            OnFinishRecoveryLogSync.Call();

            if (isFirstTimeSet)
            {
                _pastTime = (float)TimeUtil.GetElapsedTime(_firstTime, _lastTime.AddSeconds(TimeNativePlugin.GetDeviceOperatingTime()));
            }

            if (isSetTurnTimeoutTimer)
            {
                _networkBattleMgr.RecoveryTimeOutSetting(-_pastTime, Data.BattleRecoveryInfo.IsMulliganEnd, -1L);
                _networkBattleMgr.SetTimeDecrementFlag(isTurnStartWithNoAction);
            }

            // _battleStartDate keeps its default value when no BattleStart message was replayed.
            ToolboxGame.RealTimeNetworkAgent.StartPreparedStartTimer(_battleStartDate);
        }

        /// <summary>
        /// AI-path timer restore. Elapsed seconds are the Unix time now minus the recorded turn
        /// start; without mulligan info the mulligan start is used, and the opening start when that
        /// value is 0. Example: now 1000 and target 940 give 60, which is passed as -60, and the
        /// start timer is set 60 seconds before now.
        /// </summary>
        private void AIOpenRecovery(RecoveryOperationInfo aiBattleRecoveryData)
        {
            OnFinishRecoveryLogSync.Call();

            // The local wall-clock ticks are given a zero offset before conversion to Unix
            // seconds.
            var now = new DateTimeOffset(DateTime.Now.Ticks, new TimeSpan(0, 0, 0));
            long nowTimeStamp = now.ToUnixTimeSeconds();

            long targetTimeStamp =
                aiBattleRecoveryData.SetupInfo.HasMulliganInfo ? aiBattleRecoveryData.TurnStartTime : aiBattleRecoveryData.MulliganStartTime;
            if (targetTimeStamp == 0)
            {
                // Action がEmpty な戻し方
                targetTimeStamp = aiBattleRecoveryData.OpeningStartTime;
            }

            // The turn timer is restored only if the battle has not ended; the start timer is set
            // in both cases.
            if (!_networkBattleMgr.IsBattleEnd)
            {
                _networkBattleMgr.RecoveryTimeOutSetting(-(nowTimeStamp - targetTimeStamp), aiBattleRecoveryData.SetupInfo.HasMulliganInfo, targetTimeStamp);
                _networkBattleMgr.SetTimeDecrementFlag(isTurnStartWithNoAction);
            }

            ToolboxGame.RealTimeNetworkAgent.StartPreparedStartTimer(
                DateTime.Now.AddSeconds(-(nowTimeStamp - targetTimeStamp)));
        }

        /// <summary>
        /// Replays the local operations saved in the recovery file, then runs callback. Without a
        /// parsed file it only signals log sync, and callback never runs; without the "operations"
        /// key it opens the failure dialog. Each operation is copied into a dictionary of its
        /// JsonData values, and every "abandoned_cards" array is gathered into _mulliganList for
        /// the mulligan operation.
        /// </summary>
        private void RecoveryCreateRegisterAction(Action callback)
        {
            if (jsonObject == null)
            {
                OnFinishRecoveryLogSync.Call();
                return;
            }

            if (!jsonObject.Keys.Contains(RECOVERY_KEY))
            {
                RecoveryManagerBase.OpenRecoveryFailedDialog();
                return;
            }

            JsonData operations = jsonObject[RECOVERY_KEY];
            List<Dictionary<string, object>> operationList = new List<Dictionary<string, object>>();
            for (int i = 0; i < operations.Count; i++)
            {
                Dictionary<string, object> operationDictionary = new Dictionary<string, object>();
                foreach (string key in operations[i].Keys)
                {
                    if (key == MULLIGAN_ABANDON)
                    {
                        var mulliganArray = operations[i][MULLIGAN_ABANDON];
                        for (int j = 0; j < mulliganArray.Count; j++)
                        {
                            _mulliganList.Add(mulliganArray[j]);
                        }
                    }
                    
                    operationDictionary.Add(key, operations[i][key]);
                }
                operationList.Add(operationDictionary);
            }

            // The turn-end button is forced off and card touches are blocked until the replay's
            // callback turns them back on; the overlay is created only once even if this runs
            // again.
            _networkBattleMgr.BattlePlayer.PlayerBattleView.TurnEndButtonUI._isButtonForcedOff = true;
            _networkBattleMgr.BattlePlayer.PlayerBattleView.TurnEndButtonUI.DisableButton();

            if (this._canNotTouchCardVfx == null)
            {
                this._canNotTouchCardVfx = new CanNotTouchCardVfx(true, false);
                _networkBattleMgr.VfxMgr.RegisterImmediateVfx(this._canNotTouchCardVfx);

            }

            // The replay runs on the UI manager's coroutine runner, not the battle one, so Stop
            // does not halt it.
            UIManager.GetInstance().StartCoroutine(StockRecoveryPlayer(operationList, callback));
        }

        /// <summary>
        /// AI-network counterpart: blocks the turn-end button and card touches the same way, but
        /// has no file to replay and runs callback at once.
        /// </summary>
        private void AINetworkRecoveryCreateRegisterAction(Action callback)
        {
            _networkBattleMgr.BattlePlayer.PlayerBattleView.TurnEndButtonUI._isButtonForcedOff = true;
            _networkBattleMgr.BattlePlayer.PlayerBattleView.TurnEndButtonUI.DisableButton();

            if (this._canNotTouchCardVfx == null)
            {
                this._canNotTouchCardVfx = new CanNotTouchCardVfx(true, false);
                _networkBattleMgr.VfxMgr.RegisterImmediateVfx(this._canNotTouchCardVfx);

            }


            callback.Call();
        }

        /// <summary>
        /// Replays one logged operation per frame, tracked by the field playIndex, which starts at
        /// 0 and is not reset here. Operations whose seq is not above Pub_seq are skipped but still
        /// take a frame. Each handled operation registers its effects on the battle's effect
        /// manager. An exception in any step logs the operation, runs callback and ends the replay.
        /// </summary>
        protected virtual IEnumerator StockRecoveryPlayer(List<Dictionary<string, object>> recoveryDictList, Action callback)
        {
            while (playIndex < recoveryDictList.Count)
            {
                if (ToolboxGame.RealTimeNetworkAgent)
                {
                    if (!ToolboxGame.RealTimeNetworkAgent.IsPlayReceiveDataOk())
                    {
                        yield return null;
                        continue;
                    }
                }

                try
                {
                    Dictionary<string, object> jsonData = recoveryDictList[playIndex];

                    List<BattleCardBase> skillTargetList = new List<BattleCardBase>();
                    object jsonSkillTargetObj = null;
                    bool isSkillTargetSelectSkill = false;

                    BattleCardBase changeTargetCard = null;
                    bool isVfxSkip = false;

                    // Only operations newer than Data.BattleRecoveryInfo.Pub_seq are redone.
                    if (Convert.ToInt32(jsonData[SEQ_KEY].ToString()) > Data.BattleRecoveryInfo.Pub_seq)
                    {
                    string operation = jsonData[OPERATION_KEY].ToString();
                    BattleCardBase card;
                    VfxBase skillTargetVfx;
                    BattleCardBase attackCard;
                    BattleCardBase statusTargetCard;
                    BattleCardBase evolveCard;
                    int mulliganIndex;
                    switch (operation)
                    {
                        // Play: the card set-up effect is queued, followed by the play itself,
                        // with skill targets when the log has them.
                        case PLAY_KEY:
                            card = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            if (jsonData.ContainsKey(SKILL_TARGET_KEY))
                            {
                                jsonSkillTargetObj = jsonData[SKILL_TARGET_KEY];
                            }

                            isSkillTargetSelectSkill = jsonSkillTargetObj != null;
                            skillTargetVfx = this._networkBattleMgr.OperateMgr.InitSetCard(card, true,
                                isSkillTargetSelectSkill, false, false, false, true, false);
                            skillTargetList = CreateSkillTargetListFromJsonData(isSkillTargetSelectSkill, jsonSkillTargetObj);
                            this._networkBattleMgr.VfxMgr.RegisterSequentialVfx(
                                SequentialVfxPlayer.Create(skillTargetVfx,
                                    this._networkBattleMgr.OperateMgr.PlayCard(card, true, skillTargetList, true)));
                            break;
                        // Attack: the pair is registered with the player's attack select control,
                        // then the attack effect is queued.
                        case ATTACK_KEY:
                            attackCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            statusTargetCard = this.GetCardBaseByPrefix(jsonData[TARGET_KEY].ToString());
                            this.RegisterPairToAttackSelectControl(attackCard, statusTargetCard);
                            this._networkBattleMgr.VfxMgr.RegisterSequentialVfx(
                                this._networkBattleMgr.OperateMgr.Attack(attackCard, statusTargetCard, true));
                            break;
                        case EVOLVE_KEY:
                            evolveCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            if (jsonData.ContainsKey(SKILL_TARGET_KEY))
                            {
                                jsonSkillTargetObj = jsonData[SKILL_TARGET_KEY];
                            }

                            isSkillTargetSelectSkill = jsonSkillTargetObj != null;
                            skillTargetList = CreateSkillTargetListFromJsonData(isSkillTargetSelectSkill, jsonSkillTargetObj);
                            this._networkBattleMgr.VfxMgr.RegisterSequentialVfx(
                                this._networkBattleMgr.OperateMgr.EvolutionCard(evolveCard, true, skillTargetList, null)
                            );
                            break;
                        // The mulligan is skipped once the player's mulligan has ended; otherwise
                        // every card in _mulliganList is registered as abandoned before
                        // submitting.
                        case MULLIGAN_KEY:
                            if (this._networkBattleMgr.networkBattleData.isPlayerMulliganEnd)
                            {
                                break;
                            }
                                
                             for (mulliganIndex = 0; mulliganIndex < _mulliganList.Count; mulliganIndex++)
                            {
                                BattleCardBase handCard = this.GetCardBaseByPrefix(_mulliganList[mulliganIndex].ToString());
                                this._networkBattleMgr.MulliganMgr.PlayerMlgCtrl.RegisterAbandonCard(handCard);
                            }
                            this._networkBattleMgr.VfxMgr.RegisterSequentialVfx(this._networkBattleMgr.MulliganMgr.Submit(this._networkBattleMgr));
                            break;
                        // Select and choice operations go through EmitHandUtility.SendSelectSkill;
                        // a "bool" value of 1 skips their effects, and any other number keeps
                        // them.
                        case START_SELECT_KEY:
                            changeTargetCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            isVfxSkip = int.Parse(jsonData[BOOL_KEY].ToString()) == 1;
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.StartSelect, this._networkBattleMgr, changeTargetCard, isVfxSkip);
                            break;
                        case SELECT_KEY:
                            changeTargetCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            isVfxSkip = int.Parse(jsonData[BOOL_KEY].ToString()) == 1;
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.SelectCard, this._networkBattleMgr, changeTargetCard, isVfxSkip);
                            break;
                        case COMP_SELECT_KEY:
                            changeTargetCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            isVfxSkip = int.Parse(jsonData[BOOL_KEY].ToString()) == 1;
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteSelect, this._networkBattleMgr, changeTargetCard, isVfxSkip);
                            break;
                        case CANCEL_SELECT_KEY:
                            isVfxSkip = int.Parse(jsonData[BOOL_KEY].ToString()) == 1;
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CancelSelect, this._networkBattleMgr, null, isVfxSkip);
                            break;
                        case START_CHOICE_KEY:
                            changeTargetCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            isVfxSkip = int.Parse(jsonData[BOOL_KEY].ToString()) == 1;
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.StartChoiceSelect, this._networkBattleMgr, changeTargetCard, isVfxSkip);
                            break;
                        case COMP_CHOICE_KEY:
                            changeTargetCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            isVfxSkip = int.Parse(jsonData[BOOL_KEY].ToString()) == 1;
                            if (jsonData.ContainsKey(SKILL_TARGET_KEY))
                            {
                                jsonSkillTargetObj = jsonData[SKILL_TARGET_KEY];
                            }

                            isSkillTargetSelectSkill = jsonSkillTargetObj != null;
                            skillTargetList = CreateSkillTargetListFromJsonData(isSkillTargetSelectSkill, jsonSkillTargetObj);
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteChoiceSelect, this._networkBattleMgr, changeTargetCard, isVfxSkip, skillTargetList);
                            break;
                        case CANCEL_CHOICE_KEY:
                            isVfxSkip = int.Parse(jsonData[BOOL_KEY].ToString()) == 1;
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CancelChoiceSelect, this._networkBattleMgr, null, isVfxSkip);
                            break;
                        case START_FUSION_KEY:
                            changeTargetCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.StartFusionSelect, this._networkBattleMgr, changeTargetCard, false);
                            break;
                        case CANCEL_FUSION_KEY:
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CancelSelect, this._networkBattleMgr, null, false);
                            break;
                        // Fusion completes the selection first, then queues the fusion effect with
                        // any skill targets.
                        case COMP_FUSION:
                            changeTargetCard = this.GetCardBaseByPrefix(jsonData[INDEX_KEY].ToString());
                            if (jsonData.ContainsKey(SKILL_TARGET_KEY))
                            {
                                jsonSkillTargetObj = jsonData[SKILL_TARGET_KEY];
                            }

                            isSkillTargetSelectSkill = jsonSkillTargetObj != null;
                            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteFusionSelect, this._networkBattleMgr, changeTargetCard, false);
                            skillTargetList = CreateSkillTargetListFromJsonData(isSkillTargetSelectSkill, jsonSkillTargetObj);
                            this._networkBattleMgr.VfxMgr.RegisterSequentialVfx(
                                this._networkBattleMgr.OperateMgr.FusionCard(changeTargetCard, true, skillTargetList));
                            break;
                        // Turn end only queues an empty instant effect.
                        case TURN_END_KEY:
                            this._networkBattleMgr.VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => { }));
                            break;
                        // Unknown operations are logged and skipped, and the replay continues with
                        // the next one.
                        default:
                            Debug.LogError("Auto test \"" + operation + "\" is not supported.");
                            break;
                    }
                    }
                    playIndex++;
                }
                catch
                {
                    // A failure stops the whole replay but still runs callback, so the caller's
                    // restore step happens.
                    LocalLog.AccumulateTraceLog("Recovery: Failed to recover actions during disconnection. Force quit recovery.:" + recoveryDictList[playIndex]);
                    callback.Call();
                    yield break;
                }

                yield return null;
            }

            callback.Call();
        }

        /// <summary>送られてきた複数ターゲットオブジェクトをListのデータに変更</summary>
        private List<BattleCardBase> CreateSkillTargetListFromJsonData(bool isTargetSelectSkill, object jsonDataObject)
        {
            // Returns null, not an empty list, when the operation had no target key. Otherwise
            // each entry is resolved by prefix. An entry with no matching card is treated as a
            // card id: a transform card is created for the side marked by "p" if the id exists in
            // the card master, and the entry is dropped otherwise. Example: "p105" with no player
            // card at index 105 creates card 105 for the player if the master has it.
            if (!isTargetSelectSkill)
            {
                return null;
            }

            List<BattleCardBase> skillTargetList = new List<BattleCardBase>();
            // A target value that is not enumerable yields an empty list.
            if (jsonDataObject is IEnumerable skillTargetIndexes)
            {
                foreach (var skillTargetIndex in skillTargetIndexes)
                {
                    var indexString = skillTargetIndex.ToString();
                    var changeTargetCard = GetCardBaseByPrefix(indexString);
                    if (changeTargetCard == null)
                    {
                        var isPlayer = indexString.Contains("p");
                        var cardId = Convert.ToInt32(indexString.Replace(isPlayer ? "p" : "e", ""));
                        if (CardMaster.GetInstanceForBattle().CardExists(cardId))
                        {
                            changeTargetCard = this._networkBattleMgr.CreateTransformCardRegisterVfx(null, cardId, isPlayer);
                        }
                        else
                        {
                            continue;
                        }
                    }

                    if (changeTargetCard != null)
                    {
                        skillTargetList.Add(changeTargetCard);
                    }
                }
            }

            return skillTargetList;
        }

        /// <summary>対象選択スキルのターゲットをVFX上で登録する</summary>
        private void RegisterTarget(Dictionary<string, object> jsonData, BattleCardBase actionCard)
        {
            // ターゲット選択系スキルは使った時にターゲットが入っている
            if (jsonData.ContainsKey(SKILL_TARGET_KEY))
            {
                // Single target: the value is one prefixed index, and a selection effect is queued
                // only if it resolves to a card.
                var targetIndex = jsonData[SKILL_TARGET_KEY].ToString();
                var card = GetCardBaseByPrefix(targetIndex);
                if (card != null)
                {
                    this._networkBattleMgr.VfxMgr.RegisterSequentialVfx(
                        this._networkBattleMgr.OperateMgr.BattleCardSelect(actionCard, card, true, true));
                }
            }
        }

        /// <summary>
        /// Maps a prefixed index to a card: "p" means the player's side and "e" the enemy's, with
        /// "p" tested first. Every occurrence of the letter is removed before parsing, e.g. "e7" is
        /// enemy index 7. Strings with neither letter give null.
        /// </summary>
        private BattleCardBase GetCardBaseByPrefix(string idxString)
        {
            BattleCardBase card = null;
            if (idxString.Contains("p"))
            {
                var cardIndex = Convert.ToInt32(idxString.Replace("p", ""));
                card =
                    NetworkBattleGenericTool.GetIndexToCardBase(this._networkBattleMgr, this._networkBattleMgr.BattlePlayer, cardIndex);
            }
            else if (idxString.Contains("e"))
            {
                var cardIndex = Convert.ToInt32(idxString.Replace("e", ""));
                card =
                    NetworkBattleGenericTool.GetIndexToCardBase(this._networkBattleMgr, this._networkBattleMgr.BattleEnemy, cardIndex);
            }

            return card;
        }

        /// <summary>攻撃対象と攻撃者を攻撃選択コントローラに登録する</summary>
        /// <param name="attackCard">攻撃を促した側のカードビュー</param>
        /// <param name="targetCard">攻撃を受ける側のカードビュー</param>
        private void RegisterPairToAttackSelectControl(BattleCardBase attackCard, BattleCardBase targetCard)
        {
            // The target counts as ready when the attack select control cannot move its view.
            AttackSelectControl.AttackPair attackPair = new AttackSelectControl.AttackPair(attackCard.BattleCardView, targetCard.BattleCardView);
            AttackSelectControl attackSelectControl = _networkBattleMgr.BattlePlayer.BattleView.AttackSelectControl;

            attackPair.IsTargetReady = !attackSelectControl.IsCardTranslatable(targetCard.BattleCardView);
            attackSelectControl.RegisterAttackPair(attackPair);
        }

        /// <param name="player">デッキ切れを起こしたプレイヤー</param>
        private VfxBase SendDeckShortage(BattlePlayerBase player)
        {
            // Sends the shortage and moves the battle to TurnEndFinal at call time, not when the
            // returned effect plays.
            var surrenderVfb = player.SendShortageDeck();
            _networkBattleMgr.BattleFinishToTurnEndFinal(_networkBattleMgr.BattlePlayer.IsSelfTurn);
            return surrenderVfb;
        }

        /// <summary>
        /// Replaces any running timeout, so only one counts down at a time.
        /// </summary>
        private void StartTimeOut(int timer, bool isBattleFinish = false)
        {
            StopTimeOut();
            _timeOutCoroutine = UIManager.GetInstance().StartCoroutine(StartTimeOutCorutine(timer, isBattleFinish));
        }

        /// <summary>
        /// Counts whole seconds since the start with NetworkUtility.GetTimeSpanSecond, checking
        /// once per frame. With timer 10 it fires once 10 seconds have passed, then calls the
        /// matching completion handler with no ack data.
        /// </summary>
        private IEnumerator StartTimeOutCorutine(int timer, bool isBattleFinish = false)
        {
            var oldTimer = TimeUtil.GetAbsoluteTime().Ticks;
            while (timer - NetworkUtility.GetTimeSpanSecond(oldTimer) > 0)
            {
                yield return null;
            }

            StopTimeOut();
            if (isBattleFinish)
            {
                AckBattleFinish(null);
            }
            else
            {
                AckToComplete(null);
            }
        }

        /// <summary>
        /// Does nothing when no timeout is running.
        /// </summary>
        private void StopTimeOut()
        {
            if (_timeOutCoroutine != null)
            {
                UIManager.GetInstance().StopCoroutine(_timeOutCoroutine);
                _timeOutCoroutine = null;
            }
        }

        /// <summary>
        /// Truncates the fractional part before conversion, e.g. 12.9 becomes 12.
        /// </summary>
        protected DateTime GetCulculateWaitTime(double time)
        {
            return TimeUtil.MicroTimeToFromUnixTime((long) time);
        }

        /// <summary> id と渡された idStr が一致するか </summary>
        public bool isOwner(string idStr)
        {
            // vid must be numeric, since Convert.ToInt32 throws otherwise.
            return Convert.ToInt32(idStr) == GameMgr.GetIns().GetNetworkUserInfoData().GetSelfViewerId();
        }

        #region record key values

        /// <summary>
        /// Field names in the recovery file. "operations" holds the list, and each entry has
        /// "operation" naming one of the keys below, "seq" for comparison with Pub_seq, and
        /// operation-specific fields such as "index", "target", "skill_target" and "bool".
        /// </summary>
        private const string RECOVERY_KEY = "operations";
        private const string OPERATION_KEY = "operation";
        private const string SEQ_KEY = "seq";
        private const string PLAY_KEY = "play";
        private const string BOOL_KEY = "bool";
        private const string INDEX_KEY = "index";
        private const string SKILL_TARGET_KEY = "skill_target";
        private const string TARGET_KEY = "target";
        private const string ATTACK_KEY = "attack";
        private const string EVOLVE_KEY = "evolve";
        private const string MULLIGAN_KEY = "mulligan";
        private const string MULLIGAN_ABANDON = "abandoned_cards";
        private const string TURN_END_KEY = "turn_end";
        private const string START_CHOICE_KEY = "start_choice";
        private const string START_SELECT_KEY = "start_select";
        public const string START_FUSION_KEY = "start_fusion";
        private const string SELECT_KEY = "select";
        private const string CANCEL_SELECT_KEY = "cancel_select";
        private const string CANCEL_CHOICE_KEY = "cancel_choice";
        public const string CANCEL_FUSION_KEY = "cancel_fusion";
        private const string COMP_CHOICE_KEY = "comp_choice";
        private const string COMP_SELECT_KEY = "comp_select";
        public const string COMP_FUSION = "comp_fusion";
        #endregion

        /// <summary>
        /// Index of the next logged operation for StockRecoveryPlayer; only that loop increments
        /// it, and the value persists between runs.
        /// </summary>
        private int playIndex = 0;
    }
}
