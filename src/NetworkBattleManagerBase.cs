using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Phase;
using Wizard.Battle.Recovery;
using Wizard.Battle.View.Vfx;
using Wizard.BattleMgr;

/// <summary>
/// A battle against another player over the realtime server. This side's turns are played here
/// and sent (NetworkSender); the opponent's come in as messages (the receiver) and are replayed
/// as operations. The connection of both sides is watched, and a battle that lost its connection
/// can be rebuilt (recovery).
/// </summary>
public abstract partial class NetworkBattleManagerBase : BattleManagerBase
{
    /// <summary>Seconds a received emote stays on screen.</summary>
    private const float CHAT_STAMP_SHOW_TIME = 2f;

    /// <summary>The field fought on when none was chosen.</summary>
    private const int DEFAULT_STAGE_ID = 1;

    protected readonly IBattleMgrContentsCreator _contentsCreator;

    public bool IsShowDisconnectPanel { get; protected set; }
    public bool IsShowOpponentDisconnectPanel { get; protected set; }

    /// <summary>Received cards that differ from the ones held here (a mismatch of the two sides).</summary>
    public List<ReplaceReceivedCard.CardIdAndIndex> NotReplaceCardList { get; protected set; }
    protected List<ValidateSkillData> validateSkillIndexList;
    public RegisterActionManager RegisterActionManager { get; protected set; }
    public List<RegisterUnapproved> RegisterUnapprovedList { get; protected set; }
    protected List<int> registerSelectTypeSkillIndexList;
    protected SendKeyActionDataManager sendKeyActionDataManager;
    protected NetworkTouchControl networkTouchControl;

    public NetworkBattleReceiver.RESULT_CODE JudgeResultReceiveCode { get; set; }

    public NetworkBattleData networkBattleData;
    protected NetworkBattleReceiver networkReceiver;
    public OperateReceive OperateReceive { get; protected set; }
    protected NetworkConsistency networkConsistency;
    public NetworkBattleSetupCardEvent _networkBattleSetupCardEventBase;
    protected OperateReceiveChecker operateReceiveChecker;
    protected List<NetworkBattleIntervalCheckerBase> _intervalCheckList = new List<NetworkBattleIntervalCheckerBase>();

    protected OpponentRecoveryToDispChecker opponentRecoveryToDispChecker;
    protected RecoveryToDispChecker recoveryToDispChecker;
    public DisconnectToDispChecker disconnectToDispChecker;
    public DisconnectToLoseChecker disconnectToLoseChecker;
    protected NotMulliganEndToJudgeChecker notMulliganEndToJudgeChecker;
    protected NotTurnEndToLoseChecker notTurnEndToLoseChecker;
    protected ReceiveTurnEndToJudgeResult receiveTurnEndToJudgeResult;
    protected NotTurnStartToLoseChecker notTurnStartToLoseChecker;
    protected TurnEndTimeController turnEndTimeController;

    public SendIntervalTrigger SendIntervalTriggerMain { get; protected set; }
    public NetworkBattleSender NetworkSender { get; protected set; }

    /// <summary>The special win effect waiting to play once a rebuilt battle is shown.</summary>
    public VfxBase _specialWinVfx;
    /// <summary>The rebuilding of this battle after a reconnect, while it runs.</summary>
    public RecoveryController _recoveryController;
    /// <summary>The last message received, answered again (Echo) when a rebuilt battle resumes.</summary>
    public NetworkBattleReceiver.ReceiveData _lastReceivedData;

    /// <summary>The interval checkers are held while the battle loads, is rebuilt or has ended.</summary>
    public bool IsStopIntervalCheck { get; set; }
    public bool IsSkillSelectTiming { get; private set; }
    /// <summary>A rebuilt turn starts with no action yet: its time runs down from the recorded start.</summary>
    protected bool _isTimeDecrement;
    /// <summary>Set while this side waits for the opponent's answer (Echo) to a sent operation.</summary>
    private bool _isEchoWait;
    private bool _isReceiveStop;
    private bool _isNetworkBattleEnd;

    protected NetworkBattleManagerBase(IBattleMgrContentsCreator contentsCreator)
        : base(contentsCreator)
    {
        _contentsCreator = contentsCreator;
        IsStopIntervalCheck = true;
        NetworkBattleManagerSetup();
        if (ToolboxGame.RealTimeNetworkAgent != null)
        {
            ToolboxGame.RealTimeNetworkAgent.SetNetworkBattleMgr(this);
        }
    }

    /// <summary>
    /// Builds what a battle against a player needs: the registered actions, the touch control,
    /// the received data, the connection checkers and the sender.
    /// </summary>
    protected virtual void NetworkBattleManagerSetup()
    {
        IsShowDisconnectPanel = false;
        IsShowOpponentDisconnectPanel = false;

        NotReplaceCardList = new List<ReplaceReceivedCard.CardIdAndIndex>();
        validateSkillIndexList = new List<ValidateSkillData>();
        RegisterActionManager = new RegisterActionManager(this);
        RegisterUnapprovedList = new List<RegisterUnapproved>();
        registerSelectTypeSkillIndexList = new List<int>();
        sendKeyActionDataManager = new SendKeyActionDataManager();

        TouchControl = new NetworkTouchControl(this, _battleCamera, _backGround);
        networkTouchControl = TouchControl as NetworkTouchControl;

        JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.NotFinish;

        if (IsRecovery)
        {
            networkTouchControl.SetDisableTouch();
            networkBattleData = new NetworkRecoveryBattleData(this);
            OperateReceive = new RecoveryOperateReceive(this, RegisterActionManager, OperateMgr, networkBattleData);
        }
        else
        {
            networkBattleData = new NetworkBattleData(this);
            OperateReceive = new OperateReceive(this, RegisterActionManager, OperateMgr, networkBattleData);
        }
        networkReceiver = new NetworkBattleReceiver(this);
        OperateMgr.SetTouchControl(TouchControl);

        networkConsistency = new NetworkConsistency(this);
        _networkBattleSetupCardEventBase = new NetworkBattleSetupCardEvent(this, RegisterActionManager, networkBattleData);
        operateReceiveChecker = new OperateReceiveChecker(this, networkBattleData);

        opponentRecoveryToDispChecker = new OpponentRecoveryToDispChecker();
        disconnectToDispChecker = new DisconnectToDispChecker();
        _intervalCheckList.Add(disconnectToDispChecker);
        disconnectToLoseChecker = new DisconnectToLoseChecker();
        disconnectToLoseChecker.OnDisconnectLose += () => DisconnectLose();
        disconnectToLoseChecker.OnBeforeDisconnectLose += () => BeforeDisconnectLose();
        _intervalCheckList.Add(disconnectToLoseChecker);

        notMulliganEndToJudgeChecker = new NullNotMulliganEndToJudgeChecker();
        notTurnEndToLoseChecker = new NullNotTurnEndToLoseChecker(this);
        _intervalCheckList.Add(notTurnEndToLoseChecker);
        receiveTurnEndToJudgeResult = new ReceiveTurnEndToJudgeResult();
        receiveTurnEndToJudgeResult.OnIntervalTime += () => NetworkSender.SendJudge();
        _intervalCheckList.Add(receiveTurnEndToJudgeResult);
        notTurnStartToLoseChecker = new NullNotTurnStartToLoseChecker();
        _intervalCheckList.Add(notTurnStartToLoseChecker);

        SendIntervalTriggerMain = new SendIntervalTrigger();
        NetworkSender = new NetworkBattleSender(this, RegisterActionManager, RegisterUnapprovedList, networkConsistency);

        if (!IsRecovery)
        {
            SettingOpponentAliveEvent();
        }
    }

    public NetworkBattleReceiver GetNetworkBattleReceiver()
    {
        return networkReceiver;
    }

    /// <summary>No more received messages are played (the battle is over or given up).</summary>
    public void ReceiveStop()
    {
        _isReceiveStop = true;
        if (networkReceiver != null)
        {
            networkReceiver.Stop();
        }
    }

    public bool IsEchoWait()
    {
        return _isEchoWait;
    }

    public void SetIsSkillSelectTiming(bool flag)
    {
        IsSkillSelectTiming = flag;
    }

    public void SetTimeDecrementFlag(bool flag)
    {
        _isTimeDecrement = flag;
    }

    /// <summary>Whether the next turn to start is this side's (the opponent's turn is the one running).</summary>
    public bool IsBeforePlayerTurn
    {
        get { return !BattlePlayer.IsSelfTurn && (BattleEnemy.IsSelfTurn || IsTurnEnd && GameMgr.GetIns().GetNetworkUserInfoData().TurnState != 0); }
    }

    #region connection

    /// <summary>Hooks the opponent's connection state (from the keep-alive) to the checkers.</summary>
    public void SettingOpponentAliveEvent()
    {
        RealTimeNetworkAgent agent = ToolboxGame.RealTimeNetworkAgent;
        if (agent == null || agent.OpponentNetworkStatus == null)
        {
            return;
        }
        agent.OpponentNetworkStatus.OnAlive += OpponentAliveCallback;
        agent.OpponentNetworkStatus.OnDisconnect += OpponentDisconnectCallback;
        agent.OpponentNetworkStatus.OnOffLine += OpponentDisconnectCallback;
    }

    protected virtual void OpponentAliveCallback()
    {
        if (IsShowOpponentDisconnectPanel)
        {
            IsShowOpponentDisconnectPanel = false;
            opponentRecoveryToDispChecker.EraseDisp();
        }
    }

    protected virtual void OpponentDisconnectCallback()
    {
        if (!IsShowOpponentDisconnectPanel && !IsBattleEnd)
        {
            IsShowOpponentDisconnectPanel = true;
            opponentRecoveryToDispChecker.CreateDisp();
        }
    }

    /// <summary>While this side's connection is lost, touches are off and the panel says so.</summary>
    protected virtual void ControlDisconnectOffTouchAndView(bool flag)
    {
        IsShowDisconnectPanel = flag;
        if (networkTouchControl != null)
        {
            if (flag)
            {
                networkTouchControl.SetDisableTouch();
            }
            else if (!IsRecovery)
            {
                networkTouchControl.SetEnableTouch();
            }
        }
    }

    /// <summary>This side stayed disconnected too long: the battle is lost.</summary>
    protected virtual void DisconnectLose()
    {
        JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.DisconnectLose;
        FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS.Disconnect, false, true);
    }

    protected virtual void BeforeDisconnectLose()
    {
        BattleFinishToStopIntervalChecker();
    }

    /// <summary>
    /// The battle ends on a connection error: judged a win or a loss by disconnection and reported
    /// without retrying; the result is shown when the report is answered.
    /// </summary>
    protected void JudgeErrorDialog(bool isWin)
    {
        JudgeResultReceiveCode = isWin ? NetworkBattleReceiver.RESULT_CODE.DisconnectWin : NetworkBattleReceiver.RESULT_CODE.DisconnectLose;
        FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS.Disconnect, isWin, true);
    }

    /// <summary>The server could not keep the battle: it ends with no contest.</summary>
    public void NodeErrorToNocontest()
    {
        JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.NoContest;
        BattleFinishToStopIntervalChecker();
        BattleFinishToEffectClear();
        ReceiveStop();
        if (ToolboxGame.RealTimeNetworkAgent != null)
        {
            ToolboxGame.RealTimeNetworkAgent.FinishBattleTask();
        }
    }

    public void BattleFinishToStopIntervalChecker()
    {
        IsStopIntervalCheck = true;
        foreach (NetworkBattleIntervalCheckerBase checker in _intervalCheckList)
        {
            checker.FinishChecker();
        }
    }

    public void BattleFinishToEffectClear()
    {
        VfxMgr.Cancel();
    }

    #endregion

    #region setup

    protected override void SetupEvent()
    {
        base.SetupEvent();
        SetupNetworkEvent(IsRecovery);
        SetupNetworkActionProcessorEvent(OperateMgr.GetActionProcessor(true), true);
        SetupNetworkActionProcessorEvent(OperateMgr.GetActionProcessor(false), false);
    }

    public override void SetupBattlePlayersEvent()
    {
        base.SetupBattlePlayersEvent();
        SetupBattlePlayerRegisterEvents(BattlePlayer);
        SetupBattlePlayerRegisterEvents(BattleEnemy);
    }

    public override void SetupCardEvent(BattleCardBase card)
    {
        base.SetupCardEvent(card);
        if (_networkBattleSetupCardEventBase != null)
        {
            _networkBattleSetupCardEventBase.SetupCardEvent(this, RegisterActionManager, card, RegisterUnapprovedList);
        }
    }

    /// <summary>The leaders get the events of any card of their side (BattlePlayerBase.OnSetupClassEvent).</summary>
    protected void SetupPlayerClassEvent(BattleCardBase classCard)
    {
        SetupCardEvent(classCard);
    }

    protected void SetupOpponentClassEvent(BattleCardBase classCard)
    {
        SetupCardEvent(classCard);
    }

    /// <summary>
    /// Whether the cards made now are only virtual (without objects): while a battle is rebuilt
    /// from its record.
    /// </summary>
    protected bool IsCreateVirtualBattleCard { get; private set; }

    protected void SetupCreateBattleCardFunc(bool isRecovery)
    {
        IsCreateVirtualBattleCard = isRecovery;
    }

    /// <summary>
    /// The streams of chance that change the card indexes, one a side, seeded from the record so
    /// that a rebuilt battle or a replay repeats them; null where no seed was recorded.
    /// </summary>
    public System.Random PlayerIdxChangeRandom { get; private set; }
    public System.Random OpponentIdxChangeRandom { get; private set; }

    protected void CreateXorShift(int mySeed, int oppoSeed)
    {
        PlayerIdxChangeRandom = mySeed >= 0 ? new System.Random(mySeed) : null;
        OpponentIdxChangeRandom = oppoSeed >= 0 ? new System.Random(oppoSeed) : null;
    }

    /// <summary>
    /// This side's turn events: its turn start and end are sent, the turn timer runs while it
    /// plays.
    /// </summary>
    protected virtual void SetupNetworkEvent(bool isRecovery)
    {
        BattlePlayer.OnPlayerActive += () =>
        {
            if (turnEndTimeController != null)
            {
                turnEndTimeController.StartCountDown("OnPlayerActive");
            }
        };
        BattlePlayer.OnTurnEndComplete += () =>
        {
            if (turnEndTimeController != null)
            {
                turnEndTimeController.EndCountDown("OnTurnEndComplete");
            }
            SendTurnEndAction();
        };
    }

    /// <summary>What a side does that the opponent must see is registered for sending.</summary>
    protected virtual void SetupBattlePlayerRegisterEvents(BattlePlayerBase battlePlayer)
    {
        if (!battlePlayer.IsPlayer)
        {
            return;
        }
        battlePlayer.OnShortageDeck += () => RegisterActionManager.Add(new RegisterShortageDeckWin(false));
    }

    /// <summary>This side's plays, attacks and evolutions are registered and sent as they run.</summary>
    protected virtual void SetupNetworkActionProcessorEvent(ActionProcessor processor, bool isPlayer)
    {
        if (!isPlayer)
        {
            return;
        }
        processor.OnPlayCard += (card, targets) => RegisterAndSend(new RegisterPlayCard(RegisterTool.OrderListParameter.playCard, card, targets));
        processor.OnAttack += (attacker, target) => RegisterAndSend(new RegisterPlayCard(RegisterTool.OrderListParameter.attack, attacker, new[] { target }));
        processor.OnEvolve += (card, targets) => RegisterAndSend(new RegisterPlayCard(RegisterTool.OrderListParameter.evolution, card, targets));
    }

    private void RegisterAndSend(RegisterActionBase action)
    {
        if (IsVirtualBattle || IsRecovery || GameMgr.GetIns().IsWatchBattle)
        {
            return;
        }
        RegisterActionManager.Add(action);
        if (!_isEchoWait)
        {
            SendPlayAction();
        }
    }

    /// <summary>What was registered to send while the battle was replayed is dropped: it was sent before.</summary>
    protected void ClearRegisterCardList()
    {
        RegisterActionManager.Clear();
        RegisterUnapprovedList.Clear();
    }

    /// <summary>The field of a rebuilt battle (the AI battle restores its views here).</summary>
    public virtual void SetupFieldAndHandAfterRecovery(Action onEndRecoveryCallback, RecoveryOperationInfo aiBattleRecoveryData = null)
    {
        VfxMgr.RegisterSequentialVfx(SequentialVfxPlayer.Create(new VfxBase[]
        {
            BattlePlayer.BattleView.Recovery(false),
            BattleEnemy.BattleView.Recovery(false),
            InstantVfx.Create(() => onEndRecoveryCallback.Call()),
        }));
    }

    /// <summary>The cards of a rebuilt battle load what they show again.</summary>
    protected void RecreateCardViews(IEnumerable<BattleCardBase> cards)
    {
        var parallel = ParallelVfxPlayer.Create(Array.Empty<VfxBase>());
        foreach (BattleCardBase card in cards)
        {
            if (card != null && card.BattleCardView != null)
            {
                parallel.Register(card.LoadResource());
            }
        }
        VfxMgr.RegisterSequentialVfx(parallel);
    }

    protected virtual void FirstRecoverySetting()
    {
        if (!IsRecovery)
        {
            StartRecoveryRecording();
        }
    }

    /// <summary>
    /// Both screens make the decks in seat order, the first player's first, so that each card has
    /// the same index, and the shared seed shuffles both decks alike, on both.
    /// </summary>
    protected override bool IsPlayerDeckMadeFirst
    {
        get { return GameMgr.GetIns().GetNetworkUserInfoData() == null || GameMgr.GetIns().GetNetworkUserInfoData().TurnState == 0; }
    }

    /// <summary>Both sides load the field the server chose.</summary>
    protected override int CreateBackgroundId()
    {
        return GameMgr.GetIns().GetNetworkUserInfoData().GetFieldId();
    }

    /// <summary>The field of a battle no server chose one for: the one set for battles against the computer.</summary>
    protected int CalculationRandomStage()
    {
        int fieldId = GameMgr.GetIns().GetDataMgr().GetSoroPlay3DFieldID();
        return fieldId > 0 ? fieldId : DEFAULT_STAGE_ID;
    }

    public virtual void RecoveryRecordSkillTarget(IEnumerable<BattleCardBase> targetCards)
    {
        _contentsCreator.RecoveryRecordManager.RecordSkillTarget(targetCards);
    }

    #endregion

    #region battle flow

    /// <summary>The server says who goes first (turnState 0: this side).</summary>
    public override void StartOpening(int FirstAttack)
    {
        base.StartOpening(GameMgr.GetIns().GetNetworkUserInfoData().TurnState == 0 ? 0 : 1);
        if (BattlePlayer.PlayerBattleView != null)
        {
            turnEndTimeController = new TurnEndTimeController(this, BattlePlayer, BattlePlayer.PlayerBattleView.TurnEndButtonUI);
        }
        FirstRecoverySetting();
    }

    public override VfxBase ChangePhase(IPhase phase)
    {
        if (phase is MainPhase && !IsRecovery)
        {
            IsStopIntervalCheck = false;
        }
        return base.ChangePhase(phase);
    }

    /// <summary>The turns begin (after both mulligans): the main phase, and the first turn if it is this side's.</summary>
    public override VfxBase StartBattle()
    {
        SequentialVfxPlayer play = SequentialVfxPlayer.Create();
        play.Register(ChangePhase(PhaseCreator.CreateMainPhase()));
        play.Register(IsFirst ? ControlTurnStartPlayer() : NullVfx.GetInstance());
        return play;
    }

    /// <summary>Starts this side's turn and tells the opponent.</summary>
    public override VfxBase ControlTurnStartPlayer()
    {
        if (BattleEnemy.IsExtraTurn)
        {
            BattleEnemy.IsExtraTurn = false;
            return TurnStart(BattleEnemy);
        }
        if (!IsRecovery)
        {
            NetworkSender.SendTurnStart();
        }
        return TurnStart(BattlePlayer);
    }

    /// <summary>Starts the opponent's turn; its operations come in as messages.</summary>
    public override VfxBase ControlTurnStartOpponent()
    {
        if (BattlePlayer.IsExtraTurn)
        {
            BattlePlayer.IsExtraTurn = false;
            return ControlTurnStartPlayer();
        }
        return TurnStart(BattleEnemy);
    }

    public virtual void SendTurnEnd()
    {
        SendTurnEndAction();
    }

    /// <summary>This side's turn ended: what it did goes to the opponent, then the turn end itself.</summary>
    protected void SendTurnEndAction()
    {
        if (IsVirtualBattle || IsRecovery)
        {
            return;
        }
        bool isFinal = IsBattleEnd;
        NetworkSender.SendTurnEnd(isFinal, false);
        if (isFinal)
        {
            BattleFinishToTurnEndFinal(true);
        }
    }

    /// <summary>What this side did since the last send goes to the opponent; its answer is awaited.</summary>
    public void SendPlayAction()
    {
        if (IsVirtualBattle || IsRecovery || RegisterActionManager.Count == 0)
        {
            return;
        }
        _isEchoWait = true;
        NetworkSender.SendPlayActions();
    }

    public void SendJudge()
    {
        NetworkSender.SendJudge();
    }

    public void SendEcho(int playCardIndex, NetworkBattleDefine.PlayActionType actionType, bool isTurnEnd, bool isRecovery)
    {
        NetworkSender.SendEcho(playCardIndex, actionType, isTurnEnd, isRecovery);
    }

    /// <summary>Answers the last received operation again once a rebuilt battle resumes.</summary>
    public void SendEchoRecovery(NetworkBattleReceiver.ReceiveData receiveData)
    {
        if (receiveData == null)
        {
            return;
        }
        NetworkSender.SendEcho(receiveData.playCardIndex, receiveData.actionType, receiveData.Uri == NetworkBattleDefine.NetworkBattleURI.TurnEndActions, true);
    }

    /// <summary>A turn end that ended the battle: the judgement is asked for and awaited.</summary>
    public void BattleFinishToTurnEndFinal(bool isSelfTurnEnd)
    {
        BattleFinishToStopIntervalChecker();
        if (isSelfTurnEnd)
        {
            receiveTurnEndToJudgeResult.StartChecker("TurnEndFinal");
        }
        else
        {
            NetworkSender.SendJudge();
        }
    }

    /// <summary>The opponent's turn is played by its messages, not here.</summary>
    public override void UpdateEnemyTurn(float dt)
    {
    }

    /// <summary>Whether the realtime connection is open; touches wait while it is not.</summary>
    protected virtual bool isNetworkOepn()
    {
        return ToolboxGame.RealTimeNetworkAgent != null && ToolboxGame.RealTimeNetworkAgent.IsOpen();
    }

    public override void Update(float dt)
    {
        if (TouchControl != null)
        {
            TouchControl.IsDisconnect = !isNetworkOepn();
        }
        base.Update(dt);
        if (turnEndTimeController != null && !IsPaused)
        {
            turnEndTimeController.Update(dt);
        }
    }

    public override void PlayRetire()
    {
        if (!IsRecovery)
        {
            NetworkSender.SendRetire();
        }
        JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.RetireLose;
        base.PlayRetire();
        // the battle given up is reported as this side's retire
        FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS.Retire);
    }

    #endregion

    #region received

    public virtual void ReceiveBattleStart(NetworkBattleReceiver.ReceiveData receiveData)
    {
    }

    /// <summary>The opponent's opening hand: checked against the cards this side made for it.</summary>
    public virtual void ReceiveDeal(NetworkBattleReceiver.ReceiveData receiveData)
    {
        networkBattleData.CheckReceivedCards(receiveData.cards, receiveData.IsPlayer, NotReplaceCardList);
    }

    /// <summary>A side's mulligan swap: kept until the mulligan phase makes both swaps in turn order.</summary>
    public virtual void ReceiveSwap(NetworkBattleReceiver.ReceiveData receiveData)
    {
        if (receiveData.IsPlayer)
        {
            networkBattleData.playerSwapIndexes = receiveData.swapIndexes;
            networkBattleData.isPlayerMulliganEnd = true;
        }
        else
        {
            networkBattleData.oppoSwapIndexes = receiveData.swapIndexes;
            networkBattleData.isOppoMulliganEnd = true;
        }
        networkBattleData.CheckReceivedCards(receiveData.cards, receiveData.IsPlayer, NotReplaceCardList);
    }

    public virtual void ReceiveTurnStart(NetworkBattleReceiver.ReceiveData receiveData)
    {
        if (receiveData.IsPlayer)
        {
            // a watched (or replayed) battle's player side starts its turn as its message says
            if (GameMgr.GetIns().IsWatchBattle && !BattlePlayer.IsSelfTurn)
            {
                VfxMgr.RegisterSequentialVfx(TurnStart(BattlePlayer));
            }
            return;
        }
        notTurnStartToLoseChecker.FinishChecker();
        if (!BattleEnemy.IsSelfTurn)
        {
            VfxMgr.RegisterSequentialVfx(ControlTurnStartOpponent());
        }
    }

    /// <summary>The opponent's operations (or, while watching, either side's): replayed here.</summary>
    public virtual void ReceiveOperation(NetworkBattleReceiver.ReceiveData receiveData)
    {
        networkBattleData.SettingReceiveData(receiveData);
        if (!IsOperateReceiveCheck() && !operateReceiveChecker.IsReceivable(receiveData))
        {
            return;
        }
        NetworkOperationCollectionBase operations = CreateNetworkOperationCollection(receiveData, receiveData.IsPlayer);
        VfxMgr.RegisterSequentialVfx(operations.Execute());
        if (!receiveData.IsPlayer && !GameMgr.GetIns().IsWatchBattle && !IsRecovery)
        {
            VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => NetworkSender.SendEcho(receiveData.playCardIndex, receiveData.actionType, receiveData.Uri == NetworkBattleDefine.NetworkBattleURI.TurnEndActions, false)));
        }
    }

    protected virtual NetworkOperationCollectionBase CreateNetworkOperationCollection(NetworkBattleReceiver.ReceiveData receivedData, bool isPlayer)
    {
        return new NetworkOperationCollection(this, OperateMgr, receivedData, networkBattleData, isPlayer);
    }

    /// <summary>Whether a received operation is applied without checking it against this side's state.</summary>
    protected virtual bool IsOperateReceiveCheck()
    {
        return false;
    }

    /// <summary>The opponent's turn ended: this side's turn starts, or the battle is judged.</summary>
    public virtual void ReceiveTurnEnd(NetworkBattleReceiver.ReceiveData receiveData)
    {
        BattlePlayerBase ended = GetBattlePlayer(receiveData.IsPlayer);
        if (receiveData.Uri == NetworkBattleDefine.NetworkBattleURI.TurnEndFinal)
        {
            VfxMgr.RegisterSequentialVfx(TurnEnd(ended));
            BattleFinishToTurnEndFinal(false);
            return;
        }
        VfxMgr.RegisterSequentialVfx(TurnEnd(ended));
        if (!receiveData.IsPlayer && !GameMgr.GetIns().IsWatchBattle)
        {
            VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => VfxMgr.RegisterSequentialVfx(ControlTurnStartPlayer())));
        }
    }

    public virtual void ReceiveTurnEndReady(NetworkBattleReceiver.ReceiveData receiveData)
    {
    }

    /// <summary>The opponent replayed what this side sent: the next operation may go.</summary>
    public virtual void ReceiveEcho(NetworkBattleReceiver.ReceiveData receiveData)
    {
        _isEchoWait = false;
        if (RegisterActionManager.Count > 0 && BattlePlayer.IsSelfTurn)
        {
            SendPlayAction();
        }
    }

    /// <summary>The opponent asks for the judgement: this side answers with what it sees.</summary>
    public virtual void ReceiveJudge(NetworkBattleReceiver.ReceiveData receiveData)
    {
        NetworkSender.SendJudgeResult(NetworkBattleSender.JUDGE_RESULT_STATUS.Normal);
    }

    /// <summary>The server's judgement; a battle not over yet goes on.</summary>
    public virtual void ReceiveJudgeResult(NetworkBattleReceiver.ReceiveData receiveData)
    {
        receiveTurnEndToJudgeResult.FinishChecker();
        NetworkBattleReceiver.RESULT_CODE result = (NetworkBattleReceiver.RESULT_CODE)receiveData.GetInt(NetworkBattleDefine.NetworkParameter.result, 0);
        if (result == NetworkBattleReceiver.RESULT_CODE.NotFinish)
        {
            return;
        }
        // The result is told from the sender's side; the opponent's win is this side's loss.
        JudgeResultReceiveCode = receiveData.IsPlayer || GameMgr.GetIns().IsWatchBattle ? result : Mirror(result);
        FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS.Normal, IsWinResult(JudgeResultReceiveCode));
    }

    public virtual void ReceiveRetire(bool isWin)
    {
        JudgeResultReceiveCode = isWin ? NetworkBattleReceiver.RESULT_CODE.RetireWin : NetworkBattleReceiver.RESULT_CODE.RetireLose;
        FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS.Retire, isWin);
    }

    public virtual void ReceiveSpecialWin(bool isWin)
    {
        JudgeResultReceiveCode = isWin ? NetworkBattleReceiver.RESULT_CODE.SpecialWin : NetworkBattleReceiver.RESULT_CODE.SpecialLose;
        FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS.SpecialWin, isWin);
    }

    public virtual void ReceiveBattleFinish(NetworkBattleReceiver.ReceiveData receiveData)
    {
        bool isWin = receiveData.GetInt(NetworkBattleDefine.NetworkParameter.isWin, 0) != 0;
        FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS.Normal, receiveData.IsPlayer ? isWin : !isWin);
    }

    public virtual void ReceiveChatStamp(NetworkBattleReceiver.ReceiveData receiveData)
    {
        ClassCharaPrm.EmotionType emotion = (ClassCharaPrm.EmotionType)receiveData.GetInt(NetworkBattleDefine.NetworkParameter.stampId, 0);
        VfxMgr.RegisterSequentialVfx(GetBattlePlayer(receiveData.IsPlayer).Emotion.PlayEmotion(emotion, CHAT_STAMP_SHOW_TIME));
    }

    public virtual void ReceiveOpponentDisconnect()
    {
        OpponentDisconnectCallback();
    }

    public virtual void ReceiveTouch(NetworkBattleReceiver.ReceiveData receiveData)
    {
        OperateReceive.ReceiveTouch(receiveData);
    }

    #endregion

    #region end of battle

    public override bool IsBattleEnd
    {
        get { return base.IsBattleEnd || _isNetworkBattleEnd; }
    }

    /// <summary>The result as this side sees it, from the board: not over yet is NotStatus.</summary>
    public NetworkBattleReceiver.RESULT_CODE JudgeCurrentFinishStatus()
    {
        bool playerDead = BattlePlayer.Class != null && BattlePlayer.Class.IsDead;
        bool enemyDead = BattleEnemy.Class != null && BattleEnemy.Class.IsDead;
        if (playerDead && enemyDead)
        {
            return BattlePlayer.IsSelfTurn ? NetworkBattleReceiver.RESULT_CODE.LifeLose : NetworkBattleReceiver.RESULT_CODE.LifeWin;
        }
        if (playerDead)
        {
            return NetworkBattleReceiver.RESULT_CODE.LifeLose;
        }
        if (enemyDead)
        {
            return NetworkBattleReceiver.RESULT_CODE.LifeWin;
        }
        if (BattlePlayer.IsShortageDeckLose)
        {
            return NetworkBattleReceiver.RESULT_CODE.DeckoutLose;
        }
        if (BattleEnemy.IsShortageDeckLose)
        {
            return NetworkBattleReceiver.RESULT_CODE.DeckoutWin;
        }
        return NetworkBattleReceiver.RESULT_CODE.NotStatus;
    }

    /// <summary>The cards of a network battle have the network forms of their skills.</summary>
    public override SkillCreator CreateSkillCreator(BattleCardBase ownerCard, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer, Wizard.Battle.Resource.IBattleResourceMgr resourceMgr)
    {
        return new NetworkSkillCreator(ownerCard, selfBattlePlayer, opponentBattlePlayer, resourceMgr);
    }

    /// <summary>
    /// What the result screen tells beside the win or loss: a battle stopped by consistency is
    /// marked a draw there. A retire (WIN or LOSE here) is told by its finish type (RETIRE), which
    /// the end sequence shows, so nothing more is set for it.
    /// </summary>
    protected void SettingResultUI_SpecialResultTypeText(BATTLE_RESULT_TYPE resultType)
    {
        if (BattleResultControl == null)
        {
            return;
        }
        if (resultType == BATTLE_RESULT_TYPE.CONSISTENCY)
        {
            BattleResultControl.SetBattleFinishConsistency();
        }
    }

    public FINISH_TYPE GetFinishTypeByStatus()
    {
        switch (JudgeResultReceiveCode)
        {
            case NetworkBattleReceiver.RESULT_CODE.DeckoutWin:
            case NetworkBattleReceiver.RESULT_CODE.DeckoutLose:
                return FINISH_TYPE.DECK_OUT;
            case NetworkBattleReceiver.RESULT_CODE.RetireWin:
            case NetworkBattleReceiver.RESULT_CODE.RetireLose:
                return FINISH_TYPE.RETIRE;
            case NetworkBattleReceiver.RESULT_CODE.SpecialWin:
            case NetworkBattleReceiver.RESULT_CODE.SpecialLose:
                return FINISH_TYPE.SPECIAL_WIN;
            case NetworkBattleReceiver.RESULT_CODE.DisconnectWin:
            case NetworkBattleReceiver.RESULT_CODE.DisconnectLose:
            case NetworkBattleReceiver.RESULT_CODE.TurnendWin:
            case NetworkBattleReceiver.RESULT_CODE.TurnendLose:
            case NetworkBattleReceiver.RESULT_CODE.TurnstartWin:
            case NetworkBattleReceiver.RESULT_CODE.TurnstartLose:
                return FINISH_TYPE.DISCONNECT;
            default:
                return FINISH_TYPE.CLASS_DEAD;
        }
    }

    private static bool IsWinResult(NetworkBattleReceiver.RESULT_CODE code)
    {
        switch (code)
        {
            case NetworkBattleReceiver.RESULT_CODE.LifeWin:
            case NetworkBattleReceiver.RESULT_CODE.DeckoutWin:
            case NetworkBattleReceiver.RESULT_CODE.RetireWin:
            case NetworkBattleReceiver.RESULT_CODE.SpecialWin:
            case NetworkBattleReceiver.RESULT_CODE.DisconnectWin:
            case NetworkBattleReceiver.RESULT_CODE.FirstcardWin:
            case NetworkBattleReceiver.RESULT_CODE.TurnendWin:
            case NetworkBattleReceiver.RESULT_CODE.TurnstartWin:
                return true;
            default:
                return false;
        }
    }

    /// <summary>The same result told from the other side.</summary>
    private static NetworkBattleReceiver.RESULT_CODE Mirror(NetworkBattleReceiver.RESULT_CODE code)
    {
        string name = code.ToString();
        NetworkBattleReceiver.RESULT_CODE mirrored;
        if (name.EndsWith("Win") && Enum.TryParse(name.Substring(0, name.Length - 3) + "Lose", out mirrored))
        {
            return mirrored;
        }
        if (name.EndsWith("Lose") && Enum.TryParse(name.Substring(0, name.Length - 4) + "Win", out mirrored))
        {
            return mirrored;
        }
        return code;
    }

    /// <summary>The battle is decided: the end sequence plays once, for the result received or judged.</summary>
    protected virtual void FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS log, bool isWin = false, bool isNotRetry = false)
    {
        if (_isNetworkBattleEnd)
        {
            return;
        }
        _isNetworkBattleEnd = true;
        BattleFinishToStopIntervalChecker();
        if (JudgeResultReceiveCode == NetworkBattleReceiver.RESULT_CODE.NotFinish || JudgeResultReceiveCode == NetworkBattleReceiver.RESULT_CODE.NotStatus)
        {
            JudgeResultReceiveCode = isWin ? NetworkBattleReceiver.RESULT_CODE.DisconnectWin : NetworkBattleReceiver.RESULT_CODE.DisconnectLose;
        }
        VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(isWin)));
    }

    /// <summary>The battle result went to the server: nothing more is sent or received.</summary>
    public void SettingNetworkBattleEnd()
    {
        _isNetworkBattleEnd = true;
        ReceiveStop();
        BattleFinishToStopIntervalChecker();
    }

    /// <summary>
    /// The battle has a result on the board (a leader fell, a deck ran dry): judged from the board
    /// and reported, once, by the finish task, whose answer shows the result.
    /// </summary>
    public override void FinishBattle()
    {
        if (JudgeResultReceiveCode == NetworkBattleReceiver.RESULT_CODE.NotFinish || JudgeResultReceiveCode == NetworkBattleReceiver.RESULT_CODE.NotStatus)
        {
            JudgeResultReceiveCode = JudgeCurrentFinishStatus();
        }
        if (RealTimeNetworkAgent.FinishTaskBase != null && ToolboxGame.RealTimeNetworkAgent != null && !GameMgr.GetIns().IsWatchBattle && !GameMgr.GetIns().IsReplayBattle)
        {
            ToolboxGame.RealTimeNetworkAgent.FinishBattleTask(this);
        }
    }

    public override void InitiateGameEndSequence(bool hasWon)
    {
        if (ToolboxGame.RealTimeNetworkAgent != null && !GameMgr.GetIns().IsWatchBattle && !GameMgr.GetIns().IsReplayBattle)
        {
            ToolboxGame.RealTimeNetworkAgent.FinishBattleTask(this);
        }
        base.InitiateGameEndSequence(hasWon);
    }

    /// <summary>The end shown after the result is reported: the loser's leader falls.</summary>
    public virtual void FinishBattleEffect(bool classDead = false)
    {
        bool isWin = IsWinResult(JudgeResultReceiveCode);
        VfxMgr.RegisterSequentialVfx(DeadClass(!isWin, GetFinishTypeByStatus()));
        ShowResultUI(isWin);
    }

    /// <summary>The battle view shows the result screen of the battle's type (as a single battle does), started after the leader falls.</summary>
    private void ShowResultUI(bool isWin)
    {
        DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
        string path = dataMgr.IsColosseumBattleType() ? BattleResultUIController.ColosseumBattleResultObjectPass
            : dataMgr.m_BattleType == DataMgr.BattleType.RankBattle ? BattleResultUIController.RankMatchBattleResultObjectPass : BattleResultUIController.BattleResultObjectPass;
        if (!CreateBattleResultControl(path))
        {
            return;
        }
        VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => BattleResultControl.StartUI(isWin, Camera)));
    }

    public override void DisposeBattleGameObj()
    {
        BattleFinishToStopIntervalChecker();
        ReceiveStop();
        base.DisposeBattleGameObj();
    }

    #endregion

    #region recovery

    /// <summary>The rebuilt battle is shown: live play goes on from here.</summary>
    public virtual void RecoveryEnd()
    {
        IsRecovery = false;
        SettingOpponentAliveEvent();
        IsStopIntervalCheck = false;
        if (networkTouchControl != null)
        {
            networkTouchControl.SetEnableTouch();
        }
        NetworkBattleData recovered = networkBattleData;
        networkBattleData = new NetworkBattleData(this);
        networkBattleData.isPlayerMulliganEnd = recovered.isPlayerMulliganEnd;
        networkBattleData.isOppoMulliganEnd = recovered.isOppoMulliganEnd;
        networkBattleData.isEnemyFirstTurn = recovered.isEnemyFirstTurn;
        networkBattleData.SetReceiveData(recovered.GetReceiveData());
        _networkBattleSetupCardEventBase.OverwriteNetworkBattleData(networkBattleData);
        OperateReceive = new OperateReceive(this, RegisterActionManager, OperateMgr, networkBattleData);
        operateReceiveChecker = new OperateReceiveChecker(this, networkBattleData);
        networkReceiver = new NetworkBattleReceiver(this);
        StartRecoveryRecording();
    }

    /// <summary>The time left of the mulligan or the running turn, after a rebuild (extendTime is negative when time passed).</summary>
    public virtual void RecoveryTimeOutSetting(float extendTime, bool isMulliganEnd, long startTime = -1)
    {
        if (!isMulliganEnd)
        {
            return;
        }
        if (BattlePlayer.IsSelfTurn && turnEndTimeController != null)
        {
            if (!turnEndTimeController.IsCountdownRunning())
            {
                turnEndTimeController.StartCountDown("RecoveryTimeOutSetting");
            }
            turnEndTimeController.SetExtendTime(_isTimeDecrement ? extendTime : 0f);
        }
    }

    /// <summary>After a rebuild the turn panel shows whose turn it is again.</summary>
    public void ReinitializeTurnPanelControl()
    {
        if (TurnPanelControl != null)
        {
            TurnPanelControl.Initialize(BattlePlayer.IsSelfTurn);
        }
    }

    #endregion
}
