/*
 * Drives a spectator's view of a room match, with one controller for the owner side and one for
 * the guest side, both fed by watch messages from the real-time network agent. On each connect,
 * the owner-side instance starts StartWatch, which sends initWatch and resends it until OnReceived
 * reports the reply, then polls the watch endpoint with the last sequence number. OnReceived hands
 * watch replies to ParseWatchData and ReceivedWatch, which turn them into room entry, leave, ready
 * and load changes on the two Player objects. When both controllers report state 400, the owner
 * waits for the battle scene, calls the do-watch API and creates a WatchDataHandler; from then on
 * polling sends only that handler's sequence. Server calls go through ConnectAPI, with failures
 * sent to ServerError, and timeout coroutines destroy the agent and change scene. Two-pick and
 * multi-deck messages rebuild deck and candidate-card state, part of it held on the owner
 * controller's TwoPickData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cute;

using UnityEngine;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// Watching-side PlayerController. It never creates a room, because CreateRoomServer is empty,
    /// and Init and EnterRoomBattleServer only report SUCCESS. Its player data therefore comes from
    /// the results of the watch-room API and from watch messages.
    /// </summary>
    public class PlayerControllerForWatching : PlayerController
    {
        /// <summary>
        /// Poll interval in StartWatch, compared with the time measured since the last poll. It is
        /// restored on every connect and on every ResetWatchHandler call.
        /// </summary>
        private const float WATCH_INTERVAL = 2f; //observer/watch_battle呼び出し間隔
        /// <summary>
        /// Used in place of WATCH_INTERVAL once the battle opening starts, if GameMgr reports
        /// HasAuthAdmin. 2 divided by 0.2 means admin watchers poll ten times as often.
        /// </summary>
        private const float ADMIN_WATCH_INTERVAL = 0.2f; //接続管理者の場合の呼び出し間隔
        /// <summary>
        /// Length given to StartTimeOut when the owner side reaches LOADEND or BATTLE with battle
        /// info present. If the do-watch API has not answered before it runs out, the timeout
        /// coroutine destroys the network agent and leaves the room.
        /// </summary>
        private const int LOADING_TIMER = 30; //何もアクションを起こさない場合のタイムアウト
        /// <summary>
        /// Threshold for _roomTimeOutCounter in StartWatch. Reaching it sets _isTimeOutSelf, and
        /// while the state is READY or lower the watcher exits the room. Every parsed watch reply
        /// zeroes the counter, so it only reaches this value while replies stop arriving.
        /// </summary>
        protected const int ROOM_TIME_OUT = 30; //ルーム準備画面でのタイムアウト
        /// <summary>
        /// Resend threshold for initWatch. Once NetworkUtility.GetTimeSpanSecond(startTick) reaches
        /// it and no InitWatch reply has arrived, startTick is reset and initWatch is sent again.
        /// </summary>
        private const float INIT_WATCH_TIME_OUT_MILLI_SECOND = 15;

        public const string MULTI_DECK_KEY_REMATCH = "MultiDeckRematch";
        /// <summary>
        /// Room states that the server reports per viewer id in roomInfo. The code compares these
        /// values with &lt; and &gt;=, so their numeric order matters. MAX has the same value as
        /// BATTLE, so any check against MAX is a check for the battle state.
        /// </summary>
        public enum STATE
        {
            /// <summary>
            /// Starting value of _currentState. ParseWatchData also reports it when roomInfo does
            /// not list this player. ReceivedWatch does not treat a move from INIT to PREPARATION
            /// as a cancel.
            /// </summary>
            INIT                = -1,
            PREPARATION         = 200,  //デッキ選択の合図
            READY               = 201,
            LOAD                = 202,
            LOADEND             = 310,  //バトルロード終了
            BATTLE              = 400,
            MAX                 = 400,
        }
        /// <summary>
        /// The member names are the 'uri' strings that OnReceived matches with Enum.IsDefined and
        /// Enum.Parse, which are case-sensitive. They are also the keys into
        /// RoomParamKey.WatchUriNames for emits. OnReceived acts only on InitWatch, Watch and
        /// GetDeck; any other defined name reaches the empty default case.
        /// </summary>
        public enum SEND_PARAMETER
        {
            InitWatch,
            Watch,      //監視駆動
            GetDeck,    //マルチデッキルール用
            users,      //自分が送るパラメータ
            wSeq,
            pRSeq,
        }

        //プラットフォーム監視用
        private bool _isBattleWatchStart;
        /// <summary>
        /// Set by OnReceived when an InitWatch reply arrives, and cleared on every connect.
        /// StartWatch keeps resending initWatch and does not start polling until this becomes true.
        /// </summary>
        public bool IsReceivedInitWatch { get; private set; }
        /// <summary>
        /// Last room state that ReceivedWatch stored for this player. It is compared with the
        /// previous value so that Ready and CancelReady fire only on a change. It is also read from
        /// both controllers to detect that both have reached 400.
        /// </summary>
        private int _currentState = (int)STATE.INIT;
        /// <summary>
        /// Becomes true once ParseWatchData has passed the uinfoList battle info to GameMgr. In the
        /// LOADEND and BATTLE states, ReceivedWatch only calls ReadyRoom, starts the timeout and
        /// checks for the battle start while this is set.
        /// </summary>
        private bool isExistBattle;
        /// <summary>
        /// False until the first successful watch-room result. OnSuccessWatchRoom therefore skips
        /// base.EnterRoomServer the first time and calls it on every later success.
        /// </summary>
        private bool isEmitEnterRoom;
        /// <summary>
        /// Current poll interval in StartWatch. It holds WATCH_INTERVAL during the room phase and
        /// switches to ADMIN_WATCH_INTERVAL or WATCH_INTERVAL when the battle opening starts.
        /// </summary>
        private float _watchEmitInterval = WATCH_INTERVAL;
        /// <summary>
        /// Sent as wSeq in room-phase polls. It is zeroed on connect, and again when
        /// ParseLeaveCount finds a leave, directly and through resetSeq on the owner controller.
        /// </summary>
        public int SeqenceNo { get; set; } //最後に受信したイベントのマックスシーケンスが入っている
        /// <summary>
        /// The battle manager cast to NetworkWatchBattleMgr at the start of the opening. It is
        /// passed into the WatchDataHandler built at the same time.
        /// </summary>
        private NetworkWatchBattleMgr _networkBattleMgr = null;
        public bool IsExistBattleReceiver { get { return _watchDataHandler != null; } } 
        /// <summary>
        /// While this is null, StartWatch sends room-phase polls and OnReceived dispatches by uri.
        /// Once it is set, it receives battle events through NetworkAgent.OnReceivedEvent and
        /// OnReceived stops dispatching by uri.
        /// </summary>
        private WatchDataHandler _watchDataHandler;
        /// <summary>
        /// While true, room-phase polls leave out wSeq. A connect clears it, and ResetWatchHandler
        /// sets it again.
        /// </summary>
        public bool isRoomEmitWait = true;

        /// <summary>
        /// Handle of this owner instance's StartWatch coroutine on the network agent. It is stopped
        /// before a reconnect starts a new loop, so two polling loops do not run from this
        /// instance.
        /// </summary>
        private UnityEngine.Coroutine _coroutineBeforeBattle;
        /// <summary>
        /// Wait time received through ReceiveWaitTime. It is kept until the battle opens and then
        /// passed to the WatchDataHandler constructor.
        /// </summary>
        private float _constWaitTime;
        /// <summary>
        /// Loading timeout started by ReceivedWatch. The null check there keeps a second one from
        /// starting while this one runs. WaitTillBattleCreate stops it once the do-watch API
        /// answers.
        /// </summary>
        private Coroutine _timeOutCoroutine;                       //ルームタイムアウト
        /// <summary>
        /// Result-phase timeout started by ResetWatchHandler. StartTimeOutCorutine checks whether
        /// it is set to choose between showing the error dialog and changing scene.
        /// </summary>
        private Coroutine _timeOutResultCoroutine;                 //ルームタイムアウト
        /// <summary>
        /// Sum of the times StartWatch measures between polls. ParseWatchData and ResetWatchHandler
        /// set it back to 0.
        /// </summary>
        private float _roomTimeOutCounter;
        /// <summary>
        /// Recomputed at each poll: it becomes true when _roomTimeOutCounter has reached
        /// ROOM_TIME_OUT and false otherwise.
        /// </summary>
        protected bool _isTimeOutSelf;
        /// <summary>
        /// False until uinfoList battle info has been parsed. While it is false, room-phase polls
        /// also send resendBattleData.
        /// </summary>
        private bool _receivedBattleInfo;
        /// <summary>
        /// Set on the owner controller by ParseLeaveCount. At its next room-phase poll that
        /// includes wSeq, StartWatch zeroes SeqenceNo and clears this flag.
        /// </summary>
        private bool resetSeq;

        /// <summary>
        /// Two-pick state for this controller. TwoPickReset replaces the instance on the owner
        /// controller, not the one on the controller that calls it.
        /// </summary>
        public TwoPickWatchData TwoPickData;
        /// <summary>
        /// Card ids of the two-pick deck as of the last recorded pick. The cards of the next pick
        /// are found by removing these ids from the new deck. Half of its count is the current pick
        /// turn.
        /// </summary>
        private List<int> _saveTwoPickDeck = new List<int>();
        /// <summary>
        /// Last accepted leave counts from leaveCount, where index 0 is the owner and index 1 is
        /// the guest. ParseLeaveCount compares new counts with these two values to detect a leave.
        /// </summary>
        private int _leaveCountOwner;
        private int _leaveCountGuest;
        
        /// <summary>
        /// Side chosen on each pick turn, either the left or the right candidate pair.
        /// ParseTwoPickSelectCard appends entries in turn order, and GetTwoPickSelectSide reads
        /// them by turn index.
        /// </summary>
        private List<TwoPickCardSelectBase.PICK_SIDE> _selectPickSide = new List<TwoPickCardSelectBase.PICK_SIDE>();

        /// <summary>
        /// Subscribes to OnConnectDone, so every connect and reconnect resets the watch flags. Only
        /// the owner-side instance restarts StartWatch. Before it does, it stops the old loop and
        /// detaches any old WatchDataHandler from the agent's event.
        /// </summary>
        public PlayerControllerForWatching(Player target, RoomConnectController room)
            :base(target,room)
        {
            isRoomEmitWait = true;
            _isBattleWatchStart = false;
            _roomConnectController.OnConnectDone += () =>
            {
                ToolboxGame.RealTimeNetworkAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.Room);
                _watchEmitInterval = WATCH_INTERVAL;
                isExistBattle = false;//バトル情報を受け取っているか
                IsReceivedInitWatch = false; //watchインスタンスを所得しているか
                // Only the owner-side instance runs the StartWatch polling loop.
                if (Target.IsOwner)
                {
                    if(_coroutineBeforeBattle != null)
                    {
                        _roomConnectController.NetworkAgent.StopCoroutine(_coroutineBeforeBattle);
                        _coroutineBeforeBattle = null;
                    }
                    if (_watchDataHandler != null)
                    {
                        _watchDataHandler.Stop();
                        // The handler is removed from OnReceivedEvent before the reference is
                        // dropped, so the stale handler stops getting battle events after the
                        // reconnect.
                        _roomConnectController.NetworkAgent.OnReceivedEvent -= _watchDataHandler.OnBattleReceived;
                        _watchDataHandler = null;
                    }
                    _coroutineBeforeBattle =  _roomConnectController.NetworkAgent.StartCoroutine(StartWatch());
                }
                // Resets the room controller's watch event dispatch for the new connection.
                _roomConnectController.InitializeWatchEventDispatch();
                isRoomEmitWait = false;   
                SeqenceNo = 0;
            };
        }
        /// <summary>
        /// Returns to room-phase polling after a battle. Dropping the WatchDataHandler makes
        /// StartWatch send room polls again, and the room timeout counter and battle flag are
        /// zeroed. On the owner side it starts a 30-unit result timeout, which ResetReceiveEvent
        /// stops. Setting isRoomEmitWait keeps wSeq out of polls until the next connect clears it.
        /// </summary>
        public void ResetWatchHandler()
        {
            _watchEmitInterval = WATCH_INTERVAL;
            _watchDataHandler = null;
            _roomTimeOutCounter = 0;
            isExistBattle = false;
            _roomConnectController.InitializeWatchEventDispatch();
            if (Target.IsOwner)
            {
                StartResultTimeOut(30);
            }
            isRoomEmitWait = true;

        }

        public void ResetReceiveEvent()
        {
            // Stops the result timeout that ResetWatchHandler started. It does nothing on the
            // guest side.
            if (Target.IsOwner)
            {
                StopResultTimeOut();
            }
        }

        /// <summary>
        /// watchにおけるステートと通信状態変更
        /// </summary>
        /// <returns></returns>
        public int GetCurrentState()
        {
            // Returns the raw int read from roomInfo, which can be a value that is not a STATE
            // member.
            return _currentState;
        }

        /// <summary>
        /// オブザーバ情報を要求
        /// </summary>
        /// <returns></returns>
        IEnumerator StartWatch()
        {
            // Waits for RoomBase, sends initWatch, and resends it after each timeout until
            // OnReceived sets IsReceivedInitWatch. It then loops until the network agent goes
            // away. Room-phase polls carry users, resendBattleData and wSeq. Battle-phase polls
            // carry only the handler's sequence and go out only when the handler has caught up.
            LocalLog.AccumulateLastTraceLog("StartWatch");
            //プラットホーム間の時間切れチェックを防ぐために、開始時間を
            //再適時、リセットする。ただし、一定時間経っても initWatch に
            //対するレスポンスが帰ってこなかったら、再度 initWatch を送信する。
            while (RoomBase.GetInstance() == null)
            {
                yield return null;
            }
            LocalLog.AccumulateLastTraceLog("Instance End");
            var nowTime = TimeUtil.GetAbsoluteTime();    // 通信基準時間
            // startTick marks the last initWatch send and is used for the resend check.
            var startTick = nowTime.Ticks;
            {
                // In fast-competition watch mode, the first request also carries roomId and
                // redis_index.
                if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
                {
                    var initData = CreateInitWatchData();
                    initData.Add("roomId", _roomConnectController.RoomID);
                    initData.Add("redis_index", (OCFastCompetitionManager.GetInstance().redis_index));
                    _roomConnectController.NetworkAgent.EmitMsgPack(RoomParamKey.WatchUriNames[SEND_PARAMETER.InitWatch], RealTimeNetworkAgent.EmitCategory.watch, initData);
                }
                else
                {
                    _roomConnectController.NetworkAgent.EmitMsgPack(RoomParamKey.WatchUriNames[SEND_PARAMETER.InitWatch],
                    RealTimeNetworkAgent.EmitCategory.watch, CreateInitWatchData());
                }
            }

            while (IsReceivedInitWatch == false)
            {
                if (NetworkUtility.GetTimeSpanSecond(startTick) >= INIT_WATCH_TIME_OUT_MILLI_SECOND)
                {
                    if (_roomConnectController.NetworkAgent != null)
                    {
                        startTick = TimeUtil.GetAbsoluteTime().Ticks;
                        if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
                        {
                            // Resends in this mode carry only roomId and redis_index, without the
                            // stage fields that CreateInitWatchData adds.
                            var initData = new Dictionary<string, object>();
                            initData.Add("roomId", _roomConnectController.RoomID);
                            initData.Add("redis_index", (OCFastCompetitionManager.GetInstance().redis_index));
                            _roomConnectController.NetworkAgent.EmitMsgPack(RoomParamKey.WatchUriNames[SEND_PARAMETER.InitWatch], RealTimeNetworkAgent.EmitCategory.watch, initData);
                        }
                        else
                        {
                            _roomConnectController.NetworkAgent.EmitMsgPack(RoomParamKey.WatchUriNames[SEND_PARAMETER.InitWatch], RealTimeNetworkAgent.EmitCategory.watch,
                                CreateInitWatchData());
                        }
                    }
                }
                yield return null;
            }

            // aliveSendTimer marks the last poll. It uses DateTime.Now ticks, while startTick
            // above uses TimeUtil's absolute time.
            long aliveSendTimer = System.DateTime.Now.Ticks;
            LocalLog.AccumulateLastTraceLog("Watch EmitStart");
            while (true)
            {
                // The loop ends when the agent has been destroyed, for example by a timeout
                // coroutine. Polling only starts again when a new connect starts a new StartWatch.
                if (_roomConnectController.NetworkAgent == null)
                {
                    LocalLog.AccumulateLastTraceLog("Watch Loop Break");
                    break;
                }

                float time = NetworkUtility.GetTimeSpanMilliSecond(aliveSendTimer);
                // Example: with interval 2, a frame where 2.1 has passed sends one poll, resets
                // aliveSendTimer and adds 2.1 to _roomTimeOutCounter. After 15 such polls with no
                // watch reply the counter is 31.5, which is at least 30, so _isTimeOutSelf is set.
                if (time >= _watchEmitInterval)
                {
                    nowTime = TimeUtil.GetAbsoluteTime();
                    aliveSendTimer = System.DateTime.Now.Ticks;

                    //時定数更新
                    _isTimeOutSelf = false;
                    _roomTimeOutCounter += time;
                    if ((int)_roomTimeOutCounter >= ROOM_TIME_OUT)
                    {
                        _isTimeOutSelf = true;
                    }
                    #region watchEmit
                    // Room phase, before any battle handler exists.
                    if (_watchDataHandler == null)
                    {
                        //全部降ってきているなら要らないけど、エミットに除外対象として含まれているため。
                        List<int> users = new List<int>();
                        // Own viewer id first, then the opponent's. Both controllers must already
                        // have a Target.
                        users.Add(_roomConnectController.OwnCtrl.Target.ViewerId);
                        users.Add(_roomConnectController.OppoCtrl.Target.ViewerId);

                        var param = new Dictionary<string, object>()
                    {
                        {"users", users.ToArray()},
                    };
                        // Asks the server to resend battle info until uinfoList has been parsed.
                        if(_receivedBattleInfo == false)
                        {
                            param.Add("resendBattleData", "1");
                        }

                        if(isRoomEmitWait == false)
                        {
                            if (resetSeq == true)
                            {
                                //前のタイミングで処理済みだと、置き換わるはずだから、ここは逐次動いているはず。
                                SeqenceNo = 0;
                                resetSeq = false;
                            }
                            //シーケンス送信
                            param.Add("wSeq", SeqenceNo);
                        }

                        _roomConnectController.NetworkAgent.EmitMsgPack(RoomParamKey.WatchUriNames[SEND_PARAMETER.Watch],
                            RealTimeNetworkAgent.EmitCategory.watch, param, null, false);

                        //watchでタイムアウトしているときは、一度ルームをExitする。
                        if(_isTimeOutSelf && GetCurrentState() <= (int)STATE.READY)
                        {
                            // Marks the disconnect as self-caused before leaving. It only applies
                            // while the state is READY or lower, so a room that is loading or in
                            // battle is not exited here.
                            _roomConnectController.IsDisconnectSelf = true;
                            ExitRoom(_roomConnectController.RoomID);
                        }
                    }
                    else if(_isBattleWatchStart)
                    {
                        //通信が途切れているのでとりあえずwatchが降ってこないと次に行かない。
                        //その間にウィンドウはログアウトするので正常
                        if(_watchDataHandler.IsSetFirstCards && 
                            !ToolboxGame.RealTimeNetworkAgent.IsPlayReceiveDataOk())
                        {
                            // Yields one frame and then carries on in the same pass.
                            yield return null;
                        }

                        // Checked again because the agent can be destroyed during the frame
                        // yielded above.
                        if (_roomConnectController.NetworkAgent == null)
                        {
                            LocalLog.AccumulateLastTraceLog("Watch Loop Break");
                            break;
                        }
                        //引数なしだと、中身はwSeqのみ　特別なコードは呼ばない

                        if (_watchDataHandler.GetCurrentSequenceNumber() == _watchDataHandler.receivedMaxSequenceNum)
                        {
                            //あくまで最新
                            var watchParam = new Dictionary<string, object>()
                        {
                            {"wSeq", _watchDataHandler.GetWatchSequenceNum()},
                        };

                            // Polls only when the handler's current sequence equals the highest
                            // sequence received, meaning all received events have been applied.
                            // Otherwise this interval passes without a poll.
                            _roomConnectController.NetworkAgent.EmitMsgPack(RoomParamKey.WatchUriNames[SEND_PARAMETER.Watch],
                                RealTimeNetworkAgent.EmitCategory.watch, watchParam, null, false);
                        }
                    }
                    #endregion

                }
                // One frame per pass. The interval check decides when a poll is actually sent.
                yield return null;
            }
        }

        /// <summary>
        /// initWatchで送るパラメータを作成
        /// </summary>
        Dictionary<string, object> CreateInitWatchData()
        {
            // Builds the viewer's stage preferences for initWatch: the list of excluded stages and
            // the simple-stage flag. It adds isConvention = 1 when the battle type is
            // OfflineEvent.
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("excludedFieldList", PlayerPrefsWrapper.CreateServerSendStageOffList());
            result.Add("isSimpleField", PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SIMPLE_STAGE));
            if (_roomConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.OfflineEvent)
            {
                result.Add("isConvention", 1);
            }
            return result;
        }

        public override void Init(bool isRecovery)
        {
            // A watcher has nothing to set up, so it reports SUCCESS and the connect flow carries
            // on.
            _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
        }

        public override void EnterRoomBattleServer()
        {
            _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
        }

        public override void InitilizeRoomBattleServer(string roomId)
        {
            // Stores the room id. Under multi-deck rules it fetches match history with the task
            // for the room kind (convention, gathering or open room) before reporting success.
            // Other rules report success at once.
            _roomConnectController.RoomID = roomId;
            if (_roomConnectController.IsMultiDeckRule)
            {
                RoomBattleGetHistoryTaskBase getHistoryTask = null;
                if (_roomConnectController.IsConvention)
                {
                    ConventionRoomBattleGetHistoryTask conventionRoomWatchTask = new ConventionRoomBattleGetHistoryTask();
                    conventionRoomWatchTask.SetParameter(roomId, _roomConnectController.ConventionInfo.Id);
                    getHistoryTask = conventionRoomWatchTask;
                }
                else if (_roomConnectController.IsGathering)
                {
                    GatheringRoomGetHistoryTask gatheringRoomWatchRoomTask = new GatheringRoomGetHistoryTask();
                    gatheringRoomWatchRoomTask.SetParameter(roomId);
                    getHistoryTask = gatheringRoomWatchRoomTask;
                }
                else
                {
                    OpenRoomBattleGetHistoryTask initRoomTask = new OpenRoomBattleGetHistoryTask();
                    initRoomTask.SetParameter(roomId, _roomConnectController.WatchOwnerID);
                    getHistoryTask = initRoomTask;
                }

                ConnectAPI(getHistoryTask, () => {
                    _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
                    PlayerController own = _roomConnectController.OwnCtrl;
                    PlayerController opp = _roomConnectController.OppoCtrl;
                    // Each player's result map is converted against the other player's viewer id,
                    // so both viewer ids must be set before this callback runs.
                    own.Target.MultiDeckWinClassList = PlayerControllerForOwn.ConvertResultMap(getHistoryTask.OwnResultMap, opp.Target.ViewerId);
                    opp.Target.MultiDeckWinClassList = PlayerControllerForOwn.ConvertResultMap(getHistoryTask.OppoResultMap, own.Target.ViewerId);
                });
            }
            else
            {
                _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
            }
        }

        public override void EnterRoomServer(string roomId)
        {
            // Calls the watch-room API chosen by room kind and copies its battle parameters and
            // two-pick sleeve. Under multi-deck rules it also fetches history. It then calls
            // OnSuccessWatchRoom; in fast-competition watch mode this happens only after the
            // danmaku room join completes.
            _roomConnectController.RoomID = roomId;
            RoomBattleWatchTaskBase task = null;
            // Typed handles, so the callback can tell which task kind ran.
            ConventionRoomBattleWatchTask conventionRoomWatchTask = null;
            GatheringRoomWatchRoomTask gatheringRoomWatchRoomTask = null;

            if (_roomConnectController.IsConvention)
            {
                conventionRoomWatchTask = new ConventionRoomBattleWatchTask();
                conventionRoomWatchTask.SetParameter(roomId, _roomConnectController.ConventionInfo.Id);
                task = conventionRoomWatchTask;
            }
            else if (_roomConnectController.IsGathering)
            {
                gatheringRoomWatchRoomTask = new GatheringRoomWatchRoomTask();
                gatheringRoomWatchRoomTask.SetParameter(roomId);
                task = gatheringRoomWatchRoomTask;
            }
            else
            {
                OpenRoomBattleWatchTask openRoomWatchTask = new OpenRoomBattleWatchTask(_roomConnectController.IsOfflineWatch);
                openRoomWatchTask.SetParameter(roomId, _roomConnectController.WatchOwnerID);
                task = openRoomWatchTask;
            }

            //WatchRoom呼び出し完了までは、通信のタイムアウトjudegeを動かさないことに相当
            _isWhileCreateOrEnterRoomServer = true;
            ConnectAPI(task, () =>
            {
                // The battle parameters are copied here and again in OnSuccessWatchRoom.
                _roomConnectController.BattleParameterInstance = task.BattleParameterInstance;
                if(conventionRoomWatchTask != null)
                {
                    _roomConnectController.SetConventionInfo(conventionRoomWatchTask);
                }else if (gatheringRoomWatchRoomTask != null)
                {
                    //２ピック用のスリーブID,郷会用のスリーブIDのセットは現状無し
                }
                
                //２ピック用のスリーブID
                if(task is OpenRoomBattleWatchTask)
                {
                    // Only open-room tasks supply a two-pick sleeve id, so convention and
                    // gathering rooms keep the previous value.
                    _roomConnectController.SelfSleeveIdForTwoPick = (task as OpenRoomBattleWatchTask).OwnerSleeveIdForTwoPick;
                }

                if (_roomConnectController.IsMultiDeckRule)
                {
                    RoomBattleGetHistoryTaskBase getHistoryTask = null;
                    if (_roomConnectController.IsConvention)
                    {
                        ConventionRoomBattleGetHistoryTask getHisTask = new ConventionRoomBattleGetHistoryTask();
                        getHisTask.SetParameter(roomId, _roomConnectController.ConventionInfo.Id);
                        getHistoryTask = getHisTask;
                    }
                    else if (_roomConnectController.IsGathering)
                    {
                        GatheringRoomGetHistoryTask getHisTask = new GatheringRoomGetHistoryTask();
                        getHisTask.SetParameter(roomId);
                        getHistoryTask = getHisTask;
                    }
                    else
                    {
                        OpenRoomBattleGetHistoryTask getHisTask = new OpenRoomBattleGetHistoryTask();
                        getHisTask.SetParameter(roomId, _roomConnectController.WatchOwnerID);
                        getHistoryTask = getHisTask;
                    }

                    ConnectAPI(getHistoryTask, () =>
                    {
                        // In fast-competition watch mode, OnSuccessWatchRoom waits for the danmaku
                        // join callback.
                        if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
                        {
                            OCBattleDanmakuSocketManager.GetInstance().JoinDanmakuRoom(() =>
                            {
                                OnSuccessWatchRoom(task, roomId);
                            });
                        }
                        else
                        {
                            OnSuccessWatchRoom(task, roomId);
                            PlayerController own = _roomConnectController.OwnCtrl;
                            PlayerController opp = _roomConnectController.OppoCtrl;
                            own.Target.MultiDeckWinClassList = PlayerControllerForOwn.ConvertResultMap(getHistoryTask.OwnResultMap, opp.Target.ViewerId);
                            opp.Target.MultiDeckWinClassList = PlayerControllerForOwn.ConvertResultMap(getHistoryTask.OppoResultMap, own.Target.ViewerId);
                        }
                    });
                }
                else
                {
                    if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
                    {
                        OCBattleDanmakuSocketManager.GetInstance().JoinDanmakuRoom(() =>
                        {
                            OnSuccessWatchRoom(task, roomId);
                        });
                    }
                    else
                    {
                        OnSuccessWatchRoom(task, roomId);
                    }
                }
                // Cleared when this outer callback ends. The nested history or danmaku calls may
                // still be pending at that point.
                _isWhileCreateOrEnterRoomServer = false;
            });
        }

        void OnSuccessWatchRoom(RoomBattleWatchTaskBase task, string roomId)
        {
            // The server's result_reason becomes the connect result. Only 0 leads on to filling
            // both players, setting the node server URL and, from the second success on, joining
            // the node room through the base class.
            _roomConnectController.ConnectRoomResultType = (RoomConnectController.ConnectRoomResult)task.result_reason;
            if ((int)_roomConnectController.ConnectRoomResultType == 0)
            {
                SetupUserInfo(task.owner_info, _roomConnectController.OwnCtrl.Target);
                SetupUserInfo(task.visitor_info, _roomConnectController.OppoCtrl.Target);

                //URLを決定 これもしかしたらサーバーから渡してもらうように修正が必要。
                Cute.CustomPreference.SetNodeServerURL(task.node_server_url);

                if (isEmitEnterRoom)
                {
                    //同じroomにつなごうとするエラーを防ぐためにこのタイミングにした.
                    base.EnterRoomServer(roomId);
                }
                isEmitEnterRoom = true;

                //オブジェクトをコピー
                _roomConnectController.BattleParameterInstance = task.BattleParameterInstance;

                //直前のフォーマットを本解析に設定
                if (task.BattleParameterInstance.DeckFormat != Format.Max)
                {
                    // Format.Max means no format was given, so the current format is kept.
                    Data.CurrentFormat = task.BattleParameterInstance.DeckFormat;//ClassIdクラスCSVの取得の時に、Card.csvよりもExtensionClassCSVの方が先に読み込まれる、本ファイルの読み込み順を　Card>Extension　の順に変えた場合、ここでの記述はいらない
                }
            }
        }

        /// <summary>
        /// 自分の情報を設定
        /// </summary>
        public void SetupUserInfo(RoomBattleWatchTaskBase.UserInfo receiveData, Player player)
        {
            // ViewerId is zeroed first, so null data leaves the player empty. ParseLeaveCount
            // relies on this when it passes null to clear a player who left; the other profile
            // fields keep their old values.
            player.ViewerId = 0;
            if (receiveData == null)
            {
                return;
            }
            player.ViewerId = receiveData.viewerId;
            // A watched player is always marked as not a friend.
            player.IsFriend = false;
            player.Name = receiveData.userName;
            player.Emblem = receiveData.emblemId;
            player.Degree = receiveData.degreeId;
            player.Country = receiveData.countryCode;
            player.BattlePoint = receiveData.battlePoint;
            player.Rank = receiveData.rank;
            player.IsOfficialUser = receiveData.IsOfficialUser;
            player.NtHonour = receiveData.ntHonourid;
        }

        private void ConnectAPI(BaseTask task, Action callback)
        {
            // Runs a server task on the BattleCoroutine host with Cute's automatic error popups
            // turned off. The success path calls callback whatever result code it gets, and errors
            // go to ServerError.
            System.Action<Cute.NetworkTask.ResultCode> onSuccess = (Cute.NetworkTask.ResultCode code) =>
            {
                callback.Call();
            };
            task.SkipAllCuteResultCodeCheckErrorPopup();
            BattleCoroutine.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,
                onSuccess,
                null,
                ServerError,
                true,
                false,
                true,
                true));
        }

        private void ServerError(int in_ErrorNo)
        {
            // Marks the connect as ERROR and shows a dialog chosen by error number. It then closes
            // the centre loading and quits matching if a matching class exists.
            _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.ERROR;

            // For errors that NeedGoToHomeRoomNotFoundError accepts, the dialog's button goes to
            // MyPage, ending a running battle first. 5304 and 5311 use OnGatheringError, with
            // MyPage and Gathering as the targets.
            if (NeedGoToHomeRoomNotFoundError(in_ErrorNo))
            {
                var dialog = Wizard.ErrorDialog.Dialog.Create(in_ErrorNo);
                dialog.SetButtonText(Data.SystemText.Get("System_0010"), null, null);//マイページヘと遷移する
                dialog.onPushButton1 = () => {
                    if (GameMgr.GetIns().GetBattleCtrl() != null)
                    {
                        UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(ChangeScene));
                    }
                    else
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, null);
                    }
                };
            }else if(in_ErrorNo == 5304)
            {
                OnGatheringError(in_ErrorNo, UIManager.ViewScene.MyPage);
            }
            else if(in_ErrorNo == 5311)
            {
                OnGatheringError(in_ErrorNo, UIManager.ViewScene.Gathering);
            }
            else
            {
                //終了
                Wizard.ErrorDialog.Dialog.Create(in_ErrorNo);
            }

            //ルーム生成に失敗したときは、ローディングを閉じたほうがいい
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            //マッチングを止める
            if (_roomConnectController.MatchingClass != null)
            {
                _roomConnectController.MatchingClass.QuitMatching(false);
            }
        }
        public void OnGatheringError(int resultCode, UIManager.ViewScene scene)
        {
            // Shows the dialog for the error code and changes scene when its first button is
            // pressed.
            var dialog = Wizard.ErrorDialog.Dialog.Create(resultCode);
            dialog.onPushButton1 = () => {
                ChangeViewScene(scene);
            };
        }
        public void OnGatheringError(string title, string text, UIManager.ViewScene scene)
        {
            // Same, but with a custom title and text: a small, OK-only dialog without the fade
            // button that changes scene when it closes.
            var dialog = _roomConnectController.RoomUIClass.CreateDialog(title,text);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetFadeButtonEnabled(false);
            dialog.OnClose = () =>
            {
                ChangeViewScene(scene);
            };
        }
        private void ChangeViewScene(UIManager.ViewScene scene)
        {
            //終了
            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            param.IsUpdateFooterMenuTexture = true;
            param.OnFinishChangeView = () =>
            {
                UIManager.GetInstance().CloseInSceneLoadingMatching();
                UIManager.GetInstance().CloseInSceneLoadingBattle();
            };            
            if (GameMgr.GetIns().GetBattleCtrl() != null)
            {
                UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(() => UIManager.GetInstance().ChangeViewScene(scene,param)));
            }
            else
            {
                UIManager.GetInstance().ChangeViewScene(scene, param);
            }
        }
        #region 受信処理
        public void OnReceived(Dictionary<string, object> received)
        {
            // Entry point for room-phase watch messages. Win count and turn selection are parsed
            // from every message, but dispatch by uri only happens while no WatchDataHandler
            // exists. Uris that are not SEND_PARAMETER names are ignored.
            ParseWinCount(received);
            ParseTurnSelect(received);
            if (_watchDataHandler == null)
            {
                // Requires an 'uri' key whose string matches an enum member name exactly.
                if(Enum.IsDefined(typeof(PlayerControllerForWatching.SEND_PARAMETER),received["uri"].ToString()))
                { 
                    switch(((PlayerControllerForWatching.SEND_PARAMETER)Enum.Parse(typeof(PlayerControllerForWatching.SEND_PARAMETER)
                        ,received["uri"].ToString())))
                    {
                        case PlayerControllerForWatching.SEND_PARAMETER.InitWatch:
                            IsReceivedInitWatch = true;
                            break;
                        case PlayerControllerForWatching.SEND_PARAMETER.Watch:
                            ReceivedWatch(received);
                            break;
                        case PlayerControllerForWatching.SEND_PARAMETER.GetDeck:
                            ReceivedGetDeck(received);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void ReceiveLeaveCount(Dictionary<string,object> received)
        {
            // leaveCount is a two-element list, with index 0 for the owner and index 1 for the
            // guest. Storing it sets the baseline, so the next ParseLeaveCount does not read these
            // counts as a new leave.
            List<object> count = received["leaveCount"] as List<object>;
            _leaveCountOwner = Convert.ToInt32(count[0]);
            _leaveCountGuest = Convert.ToInt32(count[1]);
        }

        /// <summary>
        /// バトルごとの待ち時間を制御
        /// </summary>
        public void ReceiveWaitTime(float waitTime)
        {
            _constWaitTime = waitTime;
        }

        /// <summary>
        ///バンデッキの受信後処理
        /// </summary>
        public void ReceiveBanDeckDecide(Dictionary<string,object> received,bool enableEventCall)
        {
            // Each viewer id key holds a list whose first element is a 1-based deck index. The
            // index under the opponent's id selects which of the own player's decks is banned, and
            // the index under the own id selects the opponent's. Example: an opponent entry of [2]
            // bans ownPlayer.DeckList[1].
            var ownPlayer = _roomConnectController.OwnCtrl.Target;
            var oppoPlayer = _roomConnectController.OppoCtrl.Target;

            List<object> oppoDeckList = received[oppoPlayer.ViewerId.ToString()] as List<object>;
            List<object> selfDeckList = received[ownPlayer.ViewerId.ToString()] as List<object>;

            int oppoDeckIndex = ConvertValue.ToInt(oppoDeckList[0]) - 1;
            int selfDeckIndex = ConvertValue.ToInt(selfDeckList[0]) - 1;

            DeckData selfDeckData = ownPlayer.DeckList[oppoDeckIndex];
            DeckData oppoDeckData = oppoPlayer.DeckList[selfDeckIndex];

            ownPlayer.BanDeck = selfDeckData;
            oppoPlayer.BanDeck = oppoDeckData;

            // The DecideBoth status is set only on the opponent player.
            oppoPlayer.BanDeckStatus = Player.eBanDeckStatus.DecideBoth;
            if (enableEventCall)
            {
                Target.EventHolder.OnBanDeckDecideWatch.Call(selfDeckData, oppoDeckData);
            }
        }

        public static bool IsChangeDeckList(List<DeckData> oldDeckData, List<DeckData> newDeckData)
        {
            // Reports a change when exactly one list is null, the counts differ, or any pair at
            // the same position differs in class id, raw skin id or sleeve id. Card contents are
            // not compared, and two empty lists count as unchanged.
            if(oldDeckData == null && newDeckData == null)
            {
                return false;
            }
            if (oldDeckData == null || newDeckData == null)
            {
                return true;
            }
            if(oldDeckData.Count != newDeckData.Count)
            {
                return true;
            }

            for (int i = 0; i < oldDeckData.Count; i++)
            {
                var bef = oldDeckData[i];
                var aft = newDeckData[i];
                if (bef.GetDeckClassID() != aft.GetDeckClassID() || bef.GetRawSkinId() != aft.GetRawSkinId() || bef.GetDeckSleeveID() != aft.GetDeckSleeveID())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 受信資料パース
        /// </summary>
        public void ReceiveInitWatchDeckList(Dictionary<string, object> received,bool enableEventCall)
        {
            // This controller's viewer id key must be present. The opponent's key is optional, and
            // if it is missing the opponent's deck list is set to null. The list under Target's id
            // is stored as the own player's deck list, and the list under the opponent
            // controller's id as the opponent's.
            var ownDeckList = PlayerControllerForOpponent.ParseDeckList(received[Target.ViewerId.ToString()] as List<object>, _roomConnectController);
            List<DeckData> oppoDeckList = null;
            string key = _roomConnectController.OppoCtrl.Target.ViewerId.ToString();
            if (received.TryGetValue(key, out object value))
            {
                oppoDeckList = PlayerControllerForOpponent.ParseDeckList(value as List<object>, _roomConnectController);
            }
            _roomConnectController.OwnCtrl.Target.DeckList = ownDeckList;
            _roomConnectController.OppoCtrl.Target.DeckList = oppoDeckList;
            if (enableEventCall)
            {
                Target.EventHolder.OnMultiDeckWatch.Call(ownDeckList, oppoDeckList);
            }
        }

        private void ReceivedWatch(Dictionary<string, object> received)
        {
            // Stores the parsed state and maps the change to player actions. PREPARATION reached
            // from another state cancels ready, READY and LOAD mark ready when they change, and
            // LOADEND and BATTLE mark ready every time. With battle info present, the owner starts
            // the loading timeout once. When both controllers are at 400, this side's watch
            // dispatch is removed, and the owner side also waits for the battle to be created.
            int state;
            ParseWatchData(received, out state);
            STATE oldState = (STATE)_currentState;
            _currentState = state;
            STATE currentState = (STATE)state;
            switch (currentState)
            {
                case STATE.PREPARATION:
                    //2017年5月ルームデュエルにてPREPARATION受信でデッキ選択を表示、READYでパーティーを表示による変更
                    {
                        // A first reply coming from INIT does not cancel ready.
                        if (oldState != currentState && oldState != STATE.INIT)
                        {
                            Target.CancelReady();
                        }
                    }
                    break;
                case STATE.READY:
                    {
                        if (oldState != currentState)
                        {
                            Target.Ready();
                        }
                    }
                    break;
                case STATE.LOAD:
                    {
                        if (oldState != currentState)
                        {
                            Target.Ready();
                        }
                    }
                    break;
                case STATE.LOADEND:
                case STATE.BATTLE:
                    {
                        Target.Ready();
                        if (isExistBattle)
                        {
                            Target.ReadyRoom(); //2017年5月ルームデュエルにてPREPARATION受信でデッキ選択を表示、READYでパーティーを表示による変更
                            if (Target.IsOwner && _timeOutCoroutine == null)
                            {
                                StartTimeOut(LOADING_TIMER);
                            }

                            PlayerControllerForWatching own = (PlayerControllerForWatching)_roomConnectController.OwnCtrl;
                            PlayerControllerForWatching opp = (PlayerControllerForWatching)_roomConnectController.OppoCtrl;

                            //State == 400になると以後Watch処理をした場合のオブジェクトが残るので、
                            //400が受信されたら、そのイベント受信処理を取り外す。
                            if (own.GetCurrentState() == (int)STATE.MAX && opp.GetCurrentState() == (int)STATE.MAX)
                            {
                                _roomConnectController.RemoveWatchEventDispath(Target.IsOwner);

                                if (Target.IsOwner)
                                {
                                    // Only the owner instance runs the battle-start sequence,
                                    // which makes the do-watch call.
                                    _roomConnectController.NetworkAgent.StartCoroutine(WaitTillBattleCreate());
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 対戦相手がデッキ作成を開始した。通知があることで60秒カウントが始まる。
        /// </summary>
        public void ReceiveOpponentBeginCreateDeck()
        {
            // The selected deck is cleared before OnSelectDeckOpen fires, so listeners see no
            // deck.
            this.Target.SelectedDeck = null;
            Target.EventHolder.OnSelectDeckOpen.Call();
        }

        /// <summary>
        /// 二人でデッキ構築の開始を受信
        /// </summary>
        public void ReceiveTwoPickBeginCreateDeck(Dictionary<string, object> getData)
        {
            // Reads three candidate classes and three characters from candidate_class_ids, using
            // keys with suffixes _1 to _3. In chaos format it also reads chaos ids and lists of
            // usable classes. Every one of these keys must be present. It then resets
            // deck-building state, and on the guest side it resets the notified deck number to 0.
            TwoPickData.CandidateClassIds = new int[3] { ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["class_id_1"]),
                ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["class_id_2"]),
                ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["class_id_3"])
            };
            TwoPickData.CandidateCharacterIds = new int[3]{
                ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["chara_id_1"]),
                ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["chara_id_2"]),
                ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["chara_id_3"])
            };

            // Converts a List<object> to an int array, so each usable-class entry must be a list.
            Func<object, int[]> GetIntArray = (oriList) => (oriList as List<object>).Select(ConvertValue.ToInt).ToArray();

            if (_roomConnectController.IsChaosFormat)
            {
                TwoPickData.CandidateChaosIds = new int[3]{
                    ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["chaos_id_1"]),
                    ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["chaos_id_2"]),
                    ConvertValue.ToInt((getData["candidate_class_ids"] as Dictionary<string, object>)["chaos_id_3"])
                };
                TwoPickData.CandidateChaosSourceClassIds = new int[3][]{
                    GetIntArray((getData["candidate_class_ids"] as Dictionary<string, object>)["usable_class_ids_1"]),
                    GetIntArray((getData["candidate_class_ids"] as Dictionary<string, object>)["usable_class_ids_2"]),
                    GetIntArray((getData["candidate_class_ids"] as Dictionary<string, object>)["usable_class_ids_3"])
                };
            }

            TwoPickData.IsBeginDeckStart = true;

            // マルチデッキルールのみリトライを使う
            if (_roomConnectController.IsMultiDeckRule)
            {
                TwoPickData.IsRetryDeckCreate = true;//進行中はリトライが存在する
            }
            // TwoPickDeckReset clears the deck and candidates but leaves the flags set above.
            TwoPickDeckReset();
            if (Target.IsOwner == false)
            {
                SetNotifyDeckCreateNumber(0);//ここでリセットする
            }
        }
        /// <summary>
        /// クラス選択後の内容を解析し、候補カードを設定する
        /// </summary>
        public void ReceiveTwoPickSelectClass(Dictionary<string, object> getData)
        {
            // class_info supplies the chosen class and character, plus the chaos id in chaos
            // format. The same message's candidate_card_list then fills the candidates for the
            // turn it names.
            TwoPickData.SelectedClassId = ConvertValue.ToInt((getData["class_info"] as Dictionary<string, object>)["selected_class_id"]);
            TwoPickData.SelectedCharacterId = ConvertValue.ToInt((getData["class_info"] as Dictionary<string, object>)["selected_chara_id"]);
            if (_roomConnectController.IsChaosFormat)
            {
                TwoPickData.SelectedChaosId = ConvertValue.ToInt((getData["class_info"] as Dictionary<string, object>)["selected_chaos_id"]);
            }

            //カードリスト
            TwoPickCandidateCardSet(getData);
        }

        private void ReceivedGetDeck(Dictionary<string,object> received)
        {
            // GetDeck replies go straight into the shared multi-deck info.
            Data.RoomTwoPickMultiDeckInfo.SetDeckList(received);
        }

        #region タイムアウト
        private void StartTimeOut(int timer)
        {
            // A new call replaces the running loading timeout, because any running one is stopped
            // first.
            StopTimeOut();
            _timeOutCoroutine = _roomConnectController.NetworkAgent.StartCoroutine(StartTimeOutCorutine(timer));
        }

        private void StopTimeOut()
        {
            if (_timeOutCoroutine != null)
            {
                _roomConnectController.NetworkAgent.StopCoroutine(_timeOutCoroutine);
                _timeOutCoroutine = null;
            }
        }

        private void StartResultTimeOut(int timer)
        {
            // Skipped when the network agent is already gone, because the coroutine would be
            // hosted on it.
            if (_roomConnectController.NetworkAgent != null)
            {
                StopResultTimeOut();
                _timeOutResultCoroutine = _roomConnectController.NetworkAgent.StartCoroutine(StartTimeOutCorutine(timer));
            }
        }

        private void StopResultTimeOut()
        {
            if (_timeOutResultCoroutine != null)
            {
                _roomConnectController.NetworkAgent.StopCoroutine(_timeOutResultCoroutine);
                _timeOutResultCoroutine = null;
            }
        }

        private IEnumerator StartTimeOutCorutine(int timer)
        {
            // Waits until timer seconds, as GetTimeSpanSecond measures them, have passed. It then
            // stops the loading timeout and destroys the network agent. Without a result-timeout
            // handle it shows the platform error dialog; with one it changes scene. Example: with
            // timer 30 it loops while 30 minus elapsed is above 0, so it fires on the first frame
            // at or past 30.
            long oldTimer = TimeUtil.GetAbsoluteTime().Ticks;
            while (timer - NetworkUtility.GetTimeSpanSecond(oldTimer) > 0)
            { 
                yield return null;
            }
            StopTimeOut();
            ToolboxGame.DestroyNetworkAgent();

            if (_timeOutResultCoroutine == null)
            {
                ShowErrorDialog();
            }
            else
            {
                Action callback = () =>
                {
                    UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                    param.OnChange = () => UIManager.GetInstance().CloseInSceneLoadingBattle();
                    //ResultのResultEndコールバック前に、required_apiで呼ばれる
                    PlayerControllerForWatching own = (PlayerControllerForWatching)_roomConnectController.OwnCtrl;
                    PlayerControllerForWatching opp = (PlayerControllerForWatching)_roomConnectController.OppoCtrl;
                    // Both controllers at 400 or higher means the battle had started, so the view
                    // goes to MyPage. Otherwise both sides' watch dispatch is removed and the view
                    // returns to Room.
                    if (own.GetCurrentState() >= (int)STATE.MAX && opp.GetCurrentState() >= (int)STATE.MAX)
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
                    }
                    else
                    {
                        _roomConnectController.RemoveWatchEventDispath(true);
                        _roomConnectController.RemoveWatchEventDispath(false);
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room, param);
                    }
                };
                //NodeServerとの通信が途絶えていない状態でシーンを変えるとき
                if (OCFastCompetitionManager.GetInstance().IsWatchBattle == false)
                {
                    if (GameMgr.GetIns().GetBattleCtrl() != null)
                    {
                        UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(callback));
                    }
                    else
                    {
                        UIManager.GetInstance().CloseInSceneLoadingBattle();
                        callback.Invoke();
                    }
                }
                else
                {
                    // Fast-competition watch mode goes back to its own scene instead.
                    OCFastCompetitionManager.GetInstance().returnToOCFastScene();
                }
            }
        }

        private void ShowErrorDialog()
        {
            // Small, OK-only dialog with a fixed depth and the cancel sound. Its button runs
            // ReturnScene.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetFadeButtonEnabled(false);
            dialog.SetPanelDepth(5400);
            dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
            dialog.SetTitleLabel(Data.SystemText.Get("Common_0021"));/*通信プラットフォームのエラー*/
            dialog.SetText(Data.SystemText.Get("RoomBattle_0049"), false);/*通信プラットフォームで障害が起きました。バトルに戻ります*/
            EventDelegate systemBtn1Delegate = new EventDelegate(ReturnScene);
            dialog.SetButtonDelegate(systemBtn1Delegate, null, null, null);
        }

        private void ReturnScene()
        {
            //FatalErrorだったとしても、多重呼びのケースがありそうな
            if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
            {
                OCFastCompetitionManager.GetInstance().returnToOCFastScene();
                return;
            }
            //Nodeとの接続切れによるタイムアウトでシーンを変えるときはロードを終わらせてからページ遷移をしたほうがいい
            UIManager.GetInstance().OffViewAll();
            if (GameMgr.GetIns().GetBattleCtrl() != null)
            {
                UIManager.GetInstance().StartCoroutine(BattleEndCoroutin(ChangeScene));
            }
            else
            {
                UIManager.GetInstance().CloseInSceneLoadingMatching();
                ChangeScene();
            }
        }

        private void ChangeScene()
        {
            // Gathering rooms return to the Gathering view. Other rooms go to MyPage with menu
            // index 3 for conventions and 2 otherwise, and rooms that are not conventions then
            // open room match.
            if (_roomConnectController.IsGathering)
            {
                UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                param.OnFinishChangeView = () =>
                {
                    UIManager.GetInstance().CloseInSceneLoadingMatching();
                    UIManager.GetInstance().CloseInSceneLoadingBattle();
                };
                param.IsUpdateFooterMenuTexture = true;
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Gathering, param);
            }
            else
            {
                //ルームとの場合
                var param = new UIManager.ChangeViewSceneParam();
                param.MyPageMenuIndex = _roomConnectController.IsConvention ? 3 : 2;

                param.IsCutCardMotion = true;
                param.OnFinishChangeView = () =>
                {
                    UIManager.GetInstance().CloseInSceneLoadingMatching();
                    UIManager.GetInstance().CloseInSceneLoadingBattle();
                    if (!_roomConnectController.IsConvention)
                    {
                        MyPageMenu.Instance.GoToRoomMatch();
                    }
                };

                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
            }
        }

        IEnumerator BattleEndCoroutin(Action callback)
        {
            // Waits one frame, then until the battle load finishes, then for the battle
            // controller's BattleEnd, and finally runs the callback. Callers start it only when
            // GetBattleCtrl() is not null.
            yield return null;
            SBattleLoad battleLoad = BattleManagerBase.GetIns().SBattleLoad;
            while (battleLoad.isLoadEnd == false)
            {
                yield return null;
            }
            yield return GameMgr.GetIns().GetBattleCtrl().BattleEnd();
            callback();
        }

        /// <summary>
        /// バトルが起動されるまで待機
        /// </summary>
        IEnumerator WaitTillBattleCreate()
        {
            // Owner-only sequence. It waits until the watch battle has loaded and calls the
            // do-watch API for the room kind. Once the API answers it stops the loading timeout,
            // starts the battle, and hooks OnStartOpening to switch from room polling to battle
            // polling.
            while (BattleManagerBase.GetIns() == null ||
                BattleManagerBase.GetIns().SBattleLoad == null ||
                BattleManagerBase.GetIns().SBattleLoad.isLoadEnd == false)
            {
                yield return null;
            }
            //バトル強制開始API(モンスター/0実行API)を呼び出し

            RoomDoWatchTaskBase task = null;
            if (_roomConnectController.IsConvention)
            {
                ConventionRoomDoWatchTask conventionRoomWatchTask = new ConventionRoomDoWatchTask();
                conventionRoomWatchTask.SetParameter(_roomConnectController.RoomID, _roomConnectController.ConventionInfo.Id);
                task = conventionRoomWatchTask;
            }else if (_roomConnectController.IsGathering)
            {
                GatheringRoomDoWatchTask gatheringDoWatchTask = new GatheringRoomDoWatchTask();
                gatheringDoWatchTask.SetParameter(_roomConnectController.RoomID);
                task = gatheringDoWatchTask;
            }
            else
            {
                OpenRoomDoWatchTask doWatchTask = new OpenRoomDoWatchTask();
                doWatchTask.SetParameter(_roomConnectController.RoomID, _roomConnectController.WatchOwnerID);
                task = doWatchTask;
            }

            // Set only by ConnectAPI's success callback. If the API fails, ServerError runs, this
            // stays false, and the loading timeout keeps running.
            bool recceiveDoWatchAPIResult = false;
            ConnectAPI(task, () =>
            {
                recceiveDoWatchAPIResult = true;
            });
            while (!recceiveDoWatchAPIResult)
            {
                yield return null;
            }
            //タイムアウト停止
            StopTimeOut();

            Target.StartBattle();
            //watchでトラックするインスタンス作成
            BattleManagerBase.GetIns().OnStartOpening += (bool flag) =>
            {
                // Admins poll at 0.2 instead of 2.
                _watchEmitInterval = GameMgr.GetIns().HasAuthAdmin ? ADMIN_WATCH_INTERVAL : WATCH_INTERVAL;

                _networkBattleMgr = BattleManagerBase.GetIns() as NetworkWatchBattleMgr;
                // Creating the handler switches StartWatch to battle polling and stops OnReceived
                // from dispatching by uri.
                _watchDataHandler = new WatchDataHandler(_networkBattleMgr, _roomConnectController, _constWaitTime);
                _roomConnectController.NetworkAgent.OnReceivedEvent += _watchDataHandler.OnBattleReceived;
                _isBattleWatchStart = true;
                _watchDataHandler.stockReceiveMessageMgr.IsStartOpen = true;
            };
        }
        #endregion

        /// <summary>
        /// 先行後攻をを決める
        /// </summary>
        /// <param name="id">Watch情報から取得した最初の攻撃者のID。</param>
        /// <returns>0なら自分、1なら相手</returns>
        private int DecideFirstUser(int id)
        {
            // Example: a firstTurn equal to the own player's viewer id gives 0. Any other id,
            // including an unknown one, gives 1.
            if (id == _roomConnectController.OwnCtrl.Target.ViewerId)
            {//自分警棒あり
                return 0;
            }
            else
            {
                return 1;
            }
        }


        /// <summary>
        /// 自分のインスタンスならtrue
        /// </summary>
        /// <param name="id">watch受信イベントを必ず設定しておくこと</param>
        private bool isOwner(int id)
        {
            // Compares only with the own player's viewer id.
            if (id == _roomConnectController.OwnCtrl.Target.ViewerId)
            {//自分だったら警棒が動く
                return true;
            }
            return false;
        }

        private void ParseWatchData(Dictionary<string, object> received, out int state)
        {
            // Parses one watch reply: users entering, this player's state from roomInfo, leaves,
            // room release, battle count, first turn (owner side only) and, from LOAD on, battle
            // info from uinfoList. state stays INIT when roomInfo does not list Target.
            state = (int)STATE.INIT; //状態

            {
                // Every parsed reply resets the room timeout counter that StartWatch accumulates.
                _roomTimeOutCounter = 0;
            }
            bool isEntryOpponent = false;//入場フラグ
            bool anyEnter = false;

            // userInfo is read on the guest side, or in fast-competition watch mode while the
            // owner's Target is not yet valid.
            if (!Target.IsOwner || (OCFastCompetitionManager.GetInstance().IsWatchBattle && !Target.IsValid))
            {
                //自分の情報
                object obj;
                if (received.TryGetValue("userInfo", out obj))
                {
                    //入場可能なのは自分か対戦相手のみ それ以外はnull
                    Dictionary<string, object> userInfo = obj as Dictionary<string, object>;
                    if (userInfo != null)
                    {
                        RoomBattleWatchTaskBase.UserInfo parseInfo = new RoomBattleWatchTaskBase.UserInfo(userInfo);
                        // isOwner equal to 1 sets up the entering user as the room owner on
                        // OwnCtrl. Any other value sets up this controller's Target as the guest.
                        if (Convert.ToInt32(userInfo["isOwner"]) == 1)
                        {
                            _roomConnectController.InitializeOwnPlayer();
                            PlayerControllerForWatching own = _roomConnectController.OwnCtrl as PlayerControllerForWatching;
                            own.Target.WinCount = 0;
                            own.SetupUserInfo(parseInfo, own.Target);
                            own.Target.EnterRoom();
                            anyEnter = true;
                        }
                        else
                        {
                            _roomConnectController.InitializeOpponentPlayer();
                            Target.WinCount = 0;
                            SetupUserInfo(parseInfo, Target);
                            //自分のwatchでDataが初期化されないケースがあるため
                            isEntryOpponent = true;
                            anyEnter = true;
                        }
                    }
                }
            }

            object objRoom;
            if (received.TryGetValue("roomInfo", out objRoom))
            {
                Dictionary<string, object> roomInfo = objRoom as Dictionary<string, object>;
                if (roomInfo != null)
                {
                    bool isEntry = false;
                    foreach (var item in roomInfo.Keys)
                    {
                        // Keys are viewer ids in string form. Only the key equal to
                        // Target.ViewerId is read.
                        int viewerId = Convert.ToInt32(item);
                        if (Target.ViewerId == viewerId)
                        {
                            state = Convert.ToInt32(roomInfo[item]);//入場してるユーザーのステートを読み込む
                            isEntry = true;
                            //状態が200以上だったら生存していると考える。早くしないとメモリリークする。
                            if (isEntryOpponent && state >= (int)STATE.PREPARATION)
                            {
                                // A guest who has just entered is only placed in the room once its
                                // state is PREPARATION (200) or higher.
                                Target.EnterRoom();
                            }
                        }
                    }
                    if (isEntry)
                    {
                        if (Target.IsOwner && state < (int)STATE.PREPARATION)
                        {
                            // If the owner is listed below PREPARATION, RoomBase shows the
                            // release-room dialog and parsing stops. Leaves, release and battle
                            // info in this reply are then skipped.
                            RoomBase.GetInstance().CreateReleaseRoomDialog();
                            return;
                        }
                    }
                    else if (Target.IsValid)
                    {
                        // Target is not listed but still valid, so it has left. The other player's
                        // decks and wins are cleared, and Target is reset, exited and given viewer
                        // id 0.
                        if (Target.IsOwner)
                        {
                            _roomConnectController.InitializeOwnPlayer();
                            _roomConnectController.OppoCtrl.Target.ClearDeckListAndWin();
                            _roomConnectController.OppoCtrl.Target.OnLeaveEnemy();
                        }
                        else
                        {
                            _roomConnectController.InitializeOpponentPlayer();
                            _roomConnectController.OwnCtrl.Target.ClearDeckListAndWin();
                            _roomConnectController.OwnCtrl.Target.OnLeaveEnemy();
                            _roomConnectController.FormatEventHandler.OnLeaveOpponent();
                        }
                        Target.ExitRoom();
                        Target.ViewerId = 0;
                    }
                }
            }

            if (!Target.IsOwner)
            {
                // Only the guest side tracks leave counts.
                ParseLeaveCount(received, state, anyEnter);
            }

            if (received.TryGetValue("release", out object release))
            {
                // On the guest side, assigning null removes every handler on the agent's
                // OnReceivedEvent, not only this controller's, and parsing stops.
                _roomConnectController.IsRelease = true;
                if (!Target.IsOwner)
                {
                    _roomConnectController.NetworkAgent.OnReceivedEvent = null;
                    Target.EventHolder.OnCloseRoom.Call();
                    return;
                }
            }
            object battleNum;
            if (received.TryGetValue("battleNum", out battleNum))
            {
                _roomConnectController.TotalBattleNum = Convert.ToInt32(battleNum);
            }

            if (Target.IsOwner)
            {
                object turn;
                //MaxPlayer以外のユーザーの人がこっちのコードを動かしていたとしても無視されるようになっていたので調整
                if (received.TryGetValue("firstTurn", out turn))
                {
                    int firstUser = Convert.ToInt32(turn);
                    GameMgr.GetIns().GetNetworkUserInfoData().TurnState = DecideFirstUser(firstUser);
                }
            }

            object uinfoList;
            // Battle info is only accepted once this player's state is LOAD (202) or later.
            if (state >= (int)STATE.LOAD &&
                received.TryGetValue("uinfoList", out uinfoList))
            {
                List<System.Object> list = uinfoList as List<System.Object>;
                if (list != null)
                {
                    // This also stops room-phase polls from sending resendBattleData.
                    _receivedBattleInfo = true;
                    Func<Player, Dictionary<string, object>> getParam = (player) =>
                    {
                        // Finds the entry by comparing the viewer ids as strings. It returns null
                        // if the player has no entry.
                        Dictionary<string, object> param = list.Find(entry => (entry as Dictionary<string, object>)["viewerId"].ToString() == player.ViewerId.ToString()) as Dictionary<string, object>;
                        if (param == null) return null;
                        object fieldId;
                        // The top-level fieldId and seed are copied into an entry only when the
                        // entry lacks them. With the simple-stage preference on, the copied field
                        // id becomes 9.
                        if (received.TryGetValue("fieldId", out fieldId))
                        {
                            if (!param.ContainsKey("fieldId"))
                            {
                                if (PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SIMPLE_STAGE))
                                {
                                    fieldId = 9;
                                }
                                param.Add("fieldId", fieldId);
                            }
                        }
                        object seed;
                        if (received.TryGetValue("seed", out seed))
                        {
                            if (!param.ContainsKey("seed"))
                            {
                                param.Add("seed", seed);
                            }
                        }
                        // Missing profile fields are filled from the Player set up earlier, so
                        // values already in the entry take priority.
                        if (!param.ContainsKey("rank"))
                        {
                            param.Add("rank", player.Rank);
                        }
                        if (!param.ContainsKey("degreeId"))
                        {
                            param.Add("degreeId", player.Degree);
                        }
                        if (!param.ContainsKey("honourId"))
                        {
                            param.Add("honourId", player.NtHonour);
                        }
                        if (!param.ContainsKey("emblemId"))
                        {
                            param.Add("emblemId", player.Emblem);
                        }
                        if (!param.ContainsKey("country_code"))
                        {
                            param.Add("country_code", player.Country);
                        }
                        if (!param.ContainsKey("userName"))
                        {
                            param.Add("userName", player.Name);
                        }
                        if (!param.ContainsKey("isOfficial"))
                        {
                            param.Add("isOfficial", player.IsOfficialUser);
                        }
                        return param;
                    };
                    //バトル情報セット
                    Dictionary<string, object> ownParam = getParam(_roomConnectController.OwnCtrl.Target);
                    GameMgr.GetIns().SettingSelfInfo(ownParam, true);
                    Dictionary<string, object> oppoParam = getParam(_roomConnectController.OppoCtrl.Target);
                    if (oppoParam != null)
                    {
                        GameMgr.GetIns().SettingOpponentInfo(oppoParam, true);
                    }
                    //DW,複数人nロールではClassIdを二人分取得する。
                    Data.RoomTwoPickBeforeBattleInfo.SelfInfoClasIdCopyTwoPickDraftData();
                    isExistBattle = true;
                }
            }
        }

        private void ParseLeaveCount(Dictionary<string,object> received,int state,bool anyEntry)
        {
            // Compares leaveCount [owner, guest] with the stored counts. In a reply that also
            // brought a user entering, a change only updates the baseline; otherwise it marks that
            // side as gone. Example: stored guest count 1, reply [0, 2] and no entry marks the
            // guest as left, and the stored counts end as [0, 2].
            bool isOpponentLeave = false;
            bool isLeave = false;

            object objLeaveCount;
            int leaveCountOwner = _leaveCountOwner;
            int leaveCountGuest = _leaveCountGuest;

            //roomStateが変わった参加者の退出カウントを更新。新規の場合は退出カウントの更新なし
            {
                if (received.TryGetValue("leaveCount", out objLeaveCount))
                {
                    List<object> count = objLeaveCount as List<object>;
                    leaveCountOwner = Convert.ToInt32(count[0]);
                    leaveCountGuest = Convert.ToInt32(count[1]);
                    if (_leaveCountGuest != leaveCountGuest)
                    {
                        if (anyEntry)
                        {
                            _leaveCountGuest = leaveCountGuest;
                        }
                        else
                        {
                            isOpponentLeave = true;
                        }
                    }
                    if (_leaveCountOwner != leaveCountOwner)
                    {
                        if (anyEntry)
                        {
                            _leaveCountOwner = leaveCountOwner;
                        }
                        else
                        {
                            isLeave = true;
                        }
                    }

                }
            }

            // A state below PREPARATION while RoomBase still shows an opponent also counts as the
            // guest leaving.
            if(state<(int)STATE.PREPARATION && RoomBase.GetInstance().IsExistOppo)
            {
                isOpponentLeave = true;
            }

            if(isOpponentLeave || isLeave)
            {
                // Read with 'as', so OwnCtrl must be a PlayerControllerForWatching here.
                var own = _roomConnectController.OwnCtrl as PlayerControllerForWatching;
                if (isOpponentLeave && Target.IsValid)
                {
                    _roomConnectController.InitializeOpponentPlayer();
                    _roomConnectController.OwnCtrl.Target.ClearDeckListAndWin();
                    _roomConnectController.OwnCtrl.Target.OnLeaveEnemy();
                    _roomConnectController.FormatEventHandler.OnLeaveOpponent();
                    Target.ExitRoom();
                }
                if (isLeave && own.Target.IsValid)
                {
                    _roomConnectController.InitializeOwnPlayer();
                    _roomConnectController.OppoCtrl.Target.ClearDeckListAndWin();
                    _roomConnectController.OppoCtrl.Target.OnLeaveEnemy();
                    own.Target.ExitRoom();
                }
                //Watch側が対応できていないので、置いておく
                SeqenceNo = 0;
                // Set on the owner controller because the StartWatch loop that sends wSeq runs
                // there.
                own.resetSeq = true;

                //一度退出すると次の対戦情報がくるまで見ることができない。
                OnLeaveGuest();

                if (_roomConnectController.IsTwoPick)
                {
                    TwoPickReset();
                }

                //ExitRoomがあるので意味無いかもしれない
                if (isLeave)
                {
                    // Passing null zeroes the viewer id and leaves the player's other fields as
                    // they were.
                    SetupUserInfo(null, own.Target);
                }
                if (isOpponentLeave)
                {
                    SetupUserInfo(null, Target);
                }

                // The baselines only update in this branch or above when an entry absorbed the
                // change. A changed count without a leave branch and without an entry cannot
                // happen, because a change without an entry always sets a leave flag.
                _leaveCountGuest = leaveCountGuest;
                _leaveCountOwner = leaveCountOwner;
            }
        }

        #region 二人でデッキ構築系
        public TwoPickCardSelectBase.PICK_SIDE GetTwoPickSelectSide(int pickTurn)
        {
            // Turns with no recorded side, whether negative or past the end of the list, default
            // to LEFT.
            if (pickTurn < 0 || pickTurn>= _selectPickSide.Count)
            {
                return TwoPickCardSelectBase.PICK_SIDE.LEFT;
            }
            else
            {
                return _selectPickSide[pickTurn];
            }
        }

        /// <summary>
        /// Unordered pair of picked card ids. The list constructor needs at least two elements, and
        /// the default value holds 0 and 0.
        /// </summary>
        public struct TwoPickChoice
        {
            int Card1;
            int Card2;
            public TwoPickChoice(List<int> cards)
            {
                Card1 = cards[0];
                Card2 = cards[1];
            }
            public bool IsExistCardNo(int cardNo)
            {
                return Card1 == cardNo || Card2 == cardNo;
            }
        }

        private void ParseTwoPickSelectCard(Dictionary<string, object> getData)
        {
            TwoPickCandidateCardSet(getData);////Watchデータの使いまわしで時間切れの場合抜けるため念のため
            Receive2PickSelectCardInfo(getData["deck_info"] as Dictionary<string, object>);

            // Removes one matching copy for each saved id, leaving the cards this pick added.
            // Example: saved [10, 20] and a new deck [10, 20, 30, 40] leave [30, 40] at turn 2 / 2
            // = 1.
            List<int> diffCard = new List<int>(TwoPickData.Deck.cardIds);
            int pickTurn = _saveTwoPickDeck.Count / 2;//現在のターン数
            for (int i = 0; i < _saveTwoPickDeck.Count; i++)
            {
                int removeIndex = diffCard.IndexOf(_saveTwoPickDeck[i]);
                diffCard.RemoveAt(removeIndex);
            }
            
            TwoPickChoice choice = new TwoPickChoice();
            if (diffCard.Count == 2)
            {
                choice = new TwoPickChoice(diffCard);//選んだカード2枚
            }
            else
            {
                // With 0 or 30 cards left, it returns without recording a side or updating the
                // saved deck. Any other count except 2 is logged and then compared using the
                // default, empty choice.
                if (diffCard.Count == 0 || diffCard.Count == 30)
                {
                    return;
                }
                Debug.LogError("未知の通信。2Pickで１度に選択されたカード数が２枚じゃありません(" + diffCard.Count + "枚");
            }

            const int Show2CarsLeftSide = 0;
            // LEFT is recorded when both cards of this turn's left candidate pair are in the
            // picked pair; otherwise RIGHT is recorded. The TwoPickCandidateCardSet call at the
            // top fills this turn's pair first.
            if (choice.IsExistCardNo(TwoPickData.CandidateCardIds[pickTurn, Show2CarsLeftSide][0])
                && choice.IsExistCardNo(TwoPickData.CandidateCardIds[pickTurn, Show2CarsLeftSide][1]))
            {
                _selectPickSide.Add(TwoPickCardSelectBase.PICK_SIDE.LEFT);
            }
            else
            {
                _selectPickSide.Add(TwoPickCardSelectBase.PICK_SIDE.RIGHT);
            }

            // The new deck becomes the baseline for the next pick.
            _saveTwoPickDeck = new List<int>(TwoPickData.Deck.cardIds);
            TwoPickData.IsSendCardPick = true;
            //for MultiDeck
            if (getData.ContainsKey("deckNumber") && Target.IsOwner == false)
            {
                SetNotifyDeckCreateNumber(ConvertValue.ToInt(getData["deckNumber"]));
            }
            if (getData.ContainsKey("isFinish"))
            {
                SelectDeckClose();
            }
        }
        /// <summary>
        /// 共通処理：使用するデータ「deck_info」を解析
        /// </summary>
        /// <param name="deckInfo"></param>
        private void Receive2PickSelectCardInfo(Dictionary<string, object> deckInfo)
        {
            // Rebuilds TwoPickData.Deck from classId, skinId and cardIds, then closes deck
            // selection.
            TwoPickData.Deck = new Deck();
            TwoPickData.Deck.classId = ConvertValue.ToInt(deckInfo["classId"]);
            TwoPickData.Deck.skinId = ConvertValue.ToInt(deckInfo["skinId"]);
            object[] listObj = (deckInfo["cardIds"] as List<object>).ToArray();
            TwoPickData.Deck.cardIds = new int[listObj.Length];
            for(int i = 0; i < listObj.Length; i++)
            {
                TwoPickData.Deck.cardIds[i] = ConvertValue.ToInt(listObj[i]);
            }

            SelectDeckClose();
        }

        /// <summary>
        /// 二人でデッキ構築用のカード選択情報を反映
        /// </summary>
        public void Receive2PickSelectCardSet(Dictionary<string, object> getData)
        {
            // Candidates and deck info are parsed here and again inside ParseTwoPickSelectCard.
            // The deck comes out the same, and the second pass records the pick.
            TwoPickCandidateCardSet(getData);//解析Getした候補カード情報を代入
            Receive2PickSelectCardInfo(getData["deck_info"] as Dictionary<string, object>);
            ParseTwoPickSelectCard(getData);
        }

        /// <summary>
        /// 共通処理：使用するデータ「deck_info」を解析
        /// </summary>
        /// <param name="deckInfo"></param>
        public void Receive2PickDeckInfo(Dictionary<string, object> deckInfo)
        {
            List<int> classId;
            List<int> skinId;
            List<int>[] tempCardIdList;
            // deckInfo holds parallel lists: classId, skinId, and cardIds per deck. Each entry
            // overwrites TwoPickData.Deck, so only the last deck remains. In chaos format, a
            // chaosId also fixes the selected class and character from that deck.
            Convert2PickDeckData(deckInfo, out classId, out skinId, out tempCardIdList);

            for(int i = 0; i < classId.Count; i++)
            {
                //TwoPick
                TwoPickData.Deck = new Deck();
                TwoPickData.Deck.classId = classId[i];
                TwoPickData.Deck.skinId = skinId[i];
                TwoPickData.IsReceiveDeck = true;

                //TwoPick
                TwoPickData.Deck.cardIds = new int[tempCardIdList[i].Count];
                for (int j = 0; j < tempCardIdList[i].Count; j++)
                {
                    //TwoPick
                    TwoPickData.Deck.cardIds[j] = ConvertValue.ToInt(tempCardIdList[i][j]);
                }
            }

            if (_roomConnectController.IsChaosFormat && deckInfo.TryGetValue("chaosId", out object chaosId))
            {
                TwoPickData.SelectedChaosId = Convert.ToInt32(chaosId);
                //神格確定時はこちらを更新
                TwoPickData.SelectedClassId = TwoPickData.Deck.classId;
                TwoPickData.SelectedCharacterId = TwoPickData.Deck.skinId;
            }

            SelectDeckClose();
        }

        public void ReceiveDraftDeckCreate(Dictionary<string, object> draftDeck)
        {
            List<int> newClassId;
            List<int> newSkinId;
            List<int>[] newCardIdList;
            // Builds a DeckData for each entry using the room's two-pick sleeve. Entry 0 goes to
            // the own player. Entry 1 goes to the opponent and to DataMgr's room two-pick deck.
            // Later entries are built but not assigned to anyone.
            Convert2PickDeckData(draftDeck, out newClassId, out newSkinId, out newCardIdList);

            for (int i = 0; i < newClassId.Count; ++i)
            {
                List<int> cardList = new List<int>();
                foreach (int cardId in newCardIdList[i])
                {
                    int id = ConvertValue.ToInt(cardId);
                    cardList.Add(id);
                }
                DeckData newDeck = new DeckData(Format.Max, DeckAttributeType.Invalid);
                newDeck.SetDeckClassID(newClassId[i]);
                newDeck.SetSkinId(newSkinId[i]);
                newDeck.SetCardIdList(cardList, false);
                newDeck.SetDeckSleeveID(_roomConnectController.SelfSleeveIdForTwoPick);

                if (i == 0)
                {
                    //MultiDeckFormatWatch側では、このデッキは使われていないため、2ピックのデッキを乗せているだけという認識は正しい
                    _roomConnectController.OwnCtrl.Target.SelectedDeck = newDeck;
                    _roomConnectController.OwnCtrl.Target.EventHolder.DraftDeck.Call(newDeck);
                }
                else if(i == 1)
                {
                    GameMgr.GetIns().GetDataMgr()._roomTwoPickDeckData = newDeck;
                    _roomConnectController.OppoCtrl.Target.SelectedDeck = newDeck;
                    _roomConnectController.OppoCtrl.Target.EventHolder.DraftDeck.Call(newDeck);
                }
            }
        }

        private void Convert2PickDeckData(Dictionary<string, object> draftDeck, out List<int> classId, out List<int> skinId, out List<int>[] tempCardIdList)
        {
            // Missing keys give empty id lists and a null card-list array. Callers index the card
            // lists for each class id, so cardIds must be present whenever classId is not empty.
            classId = new List<int>();
            if (draftDeck.ContainsKey("classId"))
            {
                foreach (var id in (draftDeck["classId"] as List<object>))
                {
                    classId.Add(ConvertValue.ToInt(id));
                }
            }
            skinId = new List<int>();
            if (draftDeck.ContainsKey("skinId"))
            {
                foreach (var id in (draftDeck["skinId"] as List<object>))
                {
                    skinId.Add(ConvertValue.ToInt(id));
                }
            }
            tempCardIdList = null;
            if (draftDeck.ContainsKey("cardIds"))
            {
                List<object> intercepCardIds = (draftDeck["cardIds"] as List<object>);
                tempCardIdList = new List<int>[intercepCardIds.Count];
                for (int i=0;i< intercepCardIds.Count; i++)
                {
                    List<int> cardList = new List<int>();
                    foreach (var cardId in (intercepCardIds[i] as List<object>))
                    {
                        cardList.Add(ConvertValue.ToInt(cardId));
                    }
                    tempCardIdList[i] = cardList;
                }
            }
        }

        /// <summary>
        /// 受け取った候補カード情報を設定する。
        /// </summary>
        protected void TwoPickCandidateCardSet(Dictionary<string, object> inGetData)
        {
            // The array holds 15 turns by 2 sides and is created on first use. The turn is read
            // from the first entry and is 1-based. Entries 0 and 1 give the left and right pairs
            // from cardId1 and cardId2. Example: turn 3 fills row 2 and sets PickGetTurn to 2.
            List<object> candidateCardList = inGetData["candidate_card_list"] as List<object>;
            if (TwoPickData.CandidateCardIds == null)
            {
                TwoPickData.CandidateCardIds = new List<int>[15, 2];
            }
            int pickCount = ConvertValue.ToInt((candidateCardList[0] as Dictionary<string, object>)["turn"]) - 1;
            for (int i = 0; i < 2; i++)
            {
                Dictionary<string, object> candidate = candidateCardList[i] as Dictionary<string, object>;
                TwoPickData.CandidateCardIds[pickCount, i] = new List<int> { ConvertValue.ToInt(candidate["cardId1"]), ConvertValue.ToInt(candidate["cardId2"]) };
            }
            TwoPickData.PickGetTurn = pickCount;
        }

        public void TwoPickReset()
        {
            // Replaces the owner controller's TwoPickData with a new instance flagged IsReset, and
            // clears the pick history on this controller.
            PlayerControllerForWatching own = _roomConnectController.OwnCtrl as PlayerControllerForWatching;
            own.TwoPickData = new TwoPickWatchData();
            own.TwoPickData.IsReset = true;
            _saveTwoPickDeck = new List<int>();
            _selectPickSide = new List<TwoPickCardSelectBase.PICK_SIDE>();
        }

        /// <summary>
        /// 枚数選択変更を通知
        /// </summary>
        /// <param name="getData"></param>
        public void ReceiveTwoPickSelectedCardNumber(Dictionary<string, object> getData)
        {
            // On the guest side the number is also forwarded through SetNotifyDeckCreateNumber.
            // isFinish closes deck selection.
            if (getData.ContainsKey("deckNumber"))
            {
                Target.DeckCreateNumber = ConvertValue.ToInt(getData["deckNumber"]);
                if (Target.IsOwner == false)
                {
                    SetNotifyDeckCreateNumber(this.Target.DeckCreateNumber);
                }
            }
            if (getData.ContainsKey("isFinish"))
            {
                SelectDeckClose();
            }
        }

        public void ReceiveRoomNotify(Dictionary<string, object> getData)
        {
            // retry_deck_create only has an effect on the owner controller. draftDeckReset raises
            // the opponent's OnTwoPickDeckReset event. If both keys are present, only
            // retry_deck_create is handled.
            var notify = getData["notify"] as Dictionary<string, object>;
            if (notify.ContainsKey("retry_deck_create") == true)
            {
                if (Target.IsOwner == true)
                {
                    TwoPickData.IsRetryDeckCreate = true;//２ピック監視側用
                    TwoPickDeckReset();
                }
            }
            else if (notify.ContainsKey("draftDeckReset"))
            {
                Cute.EventExtension.Call(_roomConnectController.OppoCtrl.Target.EventHolder.OnTwoPickDeckReset);
            }
        }

        //チャット
        public void ReceiveChatStamp(Dictionary<string, object> getData)
        {
            // The stamp id is stored before the emote plays.
            int id =  ConvertValue.ToInt((getData["chatStamp"] as Dictionary<string, object>)["stamp"]);
            Target.LastEmoteId = id;
            Emote(id);
        }

        protected void TwoPickDeckReset()
        {
            // Clears the state of the current two-pick build, resets the shared room two-pick deck
            // to an empty card array, and clears this player's selected deck. Flags such as
            // IsBeginDeckStart and IsRetryDeckCreate are left as they are.
            TwoPickData.SelectedClassId = 0;
            TwoPickData.SelectedCharacterId = 0;
            TwoPickData.Deck = null;
            TwoPickData.CandidateCardIds = null;
            //TwoPickで循環し、次の構築開始で使われなかった場合のドリフト防止としてリセット
            Data.RoomTwoPickInfo.deckData = new Deck();
            Data.RoomTwoPickInfo.deckData.cardIds = new int[0];
            _saveTwoPickDeck = new List<int>();
            _selectPickSide = new List<TwoPickCardSelectBase.PICK_SIDE>();
            Target.SelectedDeck = null;
        }
        #endregion 二人でデッキ構築系

        /// <summary>
        /// // ユーザーがルームに参加時にデッキリストが更新
        /// </summary>
        /// <param name="getData">取得したデータ</param>
        public void ReceiveDeckEntry(Dictionary<string, object> getData)
        {
            // Win-class lists are cleared before the new deck lists are stored and
            // OnMultiDeckWatch fires.
            _roomConnectController.OwnCtrl.Target.MultiDeckWinClassList = null;
            _roomConnectController.OppoCtrl.Target.MultiDeckWinClassList = null;
            ReceiveInitWatchDeckList(getData["deckList"] as Dictionary<string, object>, true);
            //ここでデッキリストの更新
        }

        public void ReceiveRematch()
        {
            // Only the guest-side instance handles the rematch.
            if (Target.IsOwner)
            {
                return;
            }

            Target.EventHolder.OnMultiDeckRematch.Call();
            Player ownPlayer = _roomConnectController.OwnCtrl.Target;
            Player oppoPlayer = _roomConnectController.OppoCtrl.Target;
            ownPlayer.ClearDeckListAndWin();
            oppoPlayer.ClearDeckListAndWin();

            _roomConnectController.FormatEventHandler.OnMultiDeckRematchDecide();
            _roomConnectController.OwnCtrl.Target.EventHolder.OnMultiDeckRematchDecide.Invoke();
        }

        public override void CreateRoomServer(RoomConnectController room)
        {

        }
        public void EmitGetDeck(int viewerId)
        {
            //デッキのフォーマットを取得
            _roomConnectController.NetworkAgent.EmitMsgPack(RoomParamKey.WatchUriNames[SEND_PARAMETER.GetDeck],
                RealTimeNetworkAgent.EmitCategory.watch, new Dictionary<string, object>());
        }

        public void OnLeaveGuest()
        {
            //一度退出すると次の対戦情報がくるまで見ることができない。
            Player ownPlayer = _roomConnectController.OwnCtrl.Target;
            Player oppoPlayer = _roomConnectController.OppoCtrl.Target;
            ownPlayer.MultiDeckWinClassList = null;
            oppoPlayer.MultiDeckWinClassList = null;
            oppoPlayer.DeckList = null;
            ownPlayer.BanDeck = null;
            oppoPlayer.BanDeck = null;
        }
        #endregion
    }
}
