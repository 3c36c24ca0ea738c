/*
 * Drives a spectator's view of a networked room or competition battle. Received operations are
 * replayed through watch versions of the receiver, battle data, operate receiver and operation
 * collections, all set up in the constructor, while the turn-end button stays forced off and no
 * turn end is ever sent. Two checkers, one for the watcher's own connection and one for a
 * competitor leaving, share one dialog whose OK button ends the battle and returns to the
 * gathering scene, the room match or convention page, or the fast-competition scene. Hand cards
 * picked by either side are lifted with short tweens and put back when the card is played,
 * destroyed or otherwise moved. A result code is resolved only on the first FinishBattleSend and
 * turned into end sequences queued on the vfx manager.
 */
using UnityEngine;
using System.Collections.Generic;
using Wizard;
using Wizard.Battle.View.Vfx;
using Wizard.RoomMatch;
using Wizard.Battle;

public class NetworkWatchBattleMgr : NetworkBattleManagerBase
{
    /// <summary>
    /// Built in SetUpDisconnectCheck; its display event opens the disconnection dialog and its
    /// erase event closes it.
    /// </summary>
    public WatcherDisconnectChecker watcherDisconnectChecker;
    /// <summary>
    /// Started when the opponent is reported disconnected and finished when it is reported alive
    /// again; its display event opens the competitor-left dialog.
    /// </summary>
    public WatcherLeaveChecker watcherLeaveChecker;
    /// <summary>
    /// Holds whichever of the two dialogs is open, so an erase from either checker closes the
    /// dialog currently shown.
    /// </summary>
    public DialogBase disconnectDialog;
    /// <summary>
    /// Copied from the game manager's one-shot flag in the constructor, which resets that flag
    /// there; cleared again on dispose.
    /// </summary>
    public bool IsHandCardInvisible = false;
    /// <summary>
    /// Hand card the owner side has lifted, or null when none; at most one per side, replaced on
    /// each new selection.
    /// </summary>
    private SelectObjectHandCard _cardSelectedByOwner = null;
    /// <summary>
    /// Hand card the guest side has lifted; its lift offset is negative on y.
    /// </summary>
    private SelectObjectHandCard _cardSelectedByGuest = null;
    /// <summary>
    /// Read from the room connection controller at construction; selects the convention menu
    /// instead of room match as the my-page return index.
    /// </summary>
    private bool _isConventionWatch = false;
	/// <summary>
	/// Also read at construction; when set, the dialog and retire paths go to the gathering scene
	/// instead of my page.
	/// </summary>
	private bool _isGathering = false;
    /// <summary>
    /// Set on the first FinishBattleSend so later calls return before judging or queueing anything.
    /// </summary>
    protected bool isResultDone;
	
	/// <summary>
	/// Room match for ordinary room watching, convention when the connection controller reported a
	/// convention.
	/// </summary>
	private int MyPageReturnIndex
	{
		get
		{
			if ( _isConventionWatch == false )
			{
				return (int)MyPageMenu.MENU_INDEX.ROOMMATCH;
			}
			return (int)MyPageMenu.MENU_INDEX.CONVENTION;
		}
	}

    /// <summary>
    /// Replaces the base's touch control, battle data, receiver and setup-card event with watch
    /// versions. OperateReceive is made after networkBattleData because CreateOperateReceive casts
    /// that field to NetworkWatchBattleData.
    /// </summary>
    public NetworkWatchBattleMgr(Wizard.BattleMgr.IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
	{
		TouchControl = new WatchTouchControl(this, _battleCamera, _backGround);
		OperateMgr.SetTouchControl(TouchControl);
		networkBattleData = new NetworkWatchBattleData(this);
        networkReceiver = new NetworkWatchBattleReceiver(this);
        _networkBattleSetupCardEventBase = new NetworkWatchBattleSetupCardEvent(this, RegisterActionManager, networkBattleData);
		recoveryToDispChecker = new RecoveryToDispChecker();
		OperateReceive = CreateOperateReceive();
		// These hooks call ControlDisconnectOffTouchAndView, which is empty here, so the base
		// disconnect checker does not change the watcher's touch or view.
		disconnectToDispChecker.OnDisp += () => { ControlDisconnectOffTouchAndView( true ); };
		disconnectToDispChecker.OnErase += () => { ControlDisconnectOffTouchAndView( false ); };
		
		BattleFinishToStopIntervalChecker();
		
		// Read once and reset at once, so a later battle does not inherit hidden hands.
		IsHandCardInvisible = GameMgr.GetIns().IsWatchHandInvisible;
		GameMgr.GetIns().IsWatchHandInvisible = false;

		// With no connection controller both flags stay false, so returns go to the room match
		// menu on my page.
		RoomConnectController connectController = RoomBase.ConnectController;
		if(connectController != null)
		{
			_isConventionWatch = connectController.IsConvention;
			_isGathering = connectController.IsGathering;
        }

        // Creates both checkers; OpponentAliveCallback, OpponentDisconnectCallback and the dialog
        // methods dereference them, so they rely on this having run.
        SetUpDisconnectCheck();
    }

    /// <summary>
    /// A competitor is back, so any running leave check is finished.
    /// </summary>
    protected override void OpponentAliveCallback()
    {
        base.OpponentAliveCallback();
        watcherLeaveChecker.FinishChecker();
    }

    /// <summary>
    /// Starts the leave check only when not already running, so repeated disconnect reports keep
    /// the one check in progress.
    /// </summary>
    protected override void OpponentDisconnectCallback()
    {
        base.OpponentDisconnectCallback();
        watcherLeaveChecker.StartCheckerIfNotStarted();
    }

    /// <summary>
    /// Empty override: the base disconnect display and erase leave touch and view as they are for a
    /// watcher.
    /// </summary>
    protected override void ControlDisconnectOffTouchAndView( bool flag )
    {
    }

    /// <summary>
    /// Stops every coroutine on the battle coroutine runner, then finishes each checker that
    /// exists; a subclass overriding SetUpDisconnectCheck may leave either null.
    /// </summary>
    public override void DisposeBattleGameObj()
	{
		base.DisposeBattleGameObj();
        BattleCoroutine.GetInstance().StopAllCoroutines();
        if (watcherDisconnectChecker != null)
        {
            watcherDisconnectChecker.FinishChecker();
        }
        if (watcherLeaveChecker != null)
        {
            watcherLeaveChecker.FinishChecker();
        }
        IsHandCardInvisible = false;
    }

    /// <summary>
    /// Virtual so subclasses can supply other checkers; each routes display to its dialog method
    /// with true and erase with false.
    /// </summary>
    protected virtual void SetUpDisconnectCheck()
    {
        watcherDisconnectChecker = new WatcherDisconnectChecker();
        watcherDisconnectChecker.OnDisp += () => { StartWatcherDisconnect(true); };
        watcherDisconnectChecker.OnErase += () => { StartWatcherDisconnect(false); };
        
        watcherLeaveChecker = new WatcherLeaveChecker();
        watcherLeaveChecker.SetBattleMgr(this);
        watcherLeaveChecker.OnDisp += () => { StartCompetitorLeave(true); };
        watcherLeaveChecker.OnErase += () => { StartCompetitorLeave(false); };
    }

    /// <summary>
    /// Scene params for going back to my page with the card motion cut. Example: a convention watch
    /// gives the CONVENTION index and no finish callback, while room match also opens the room
    /// match screen once the change finishes.
    /// </summary>
    private UIManager.ChangeViewSceneParam GetMyPageReturnParam()
    {
        var myPageParam = new UIManager.ChangeViewSceneParam();
        myPageParam.MyPageMenuIndex = MyPageReturnIndex;
        myPageParam.IsCutCardMotion = true;
        if(MyPageReturnIndex == (int)MyPageMenu.MENU_INDEX.ROOMMATCH)
        {
            myPageParam.OnFinishChangeView = () =>
            {
                MyPageMenu.Instance.GoToRoomMatch();
            };
        }
        
        return myPageParam;
    }

    /// <summary>
    /// Stops the checker on both show and erase, then either opens the dialog and stores it in
    /// disconnectDialog or closes the stored one.
    /// </summary>
    private void StartWatcherDisconnect(bool flag)
    {
        watcherDisconnectChecker.StopChecker();
        if (flag)
        {
            BattleUIContainer.ButtonControl.HideAllMenu(true);
            disconnectDialog = UIManager.GetInstance().CreateDialogClose(true);
            disconnectDialog.SetSize(DialogBase.Size.M);
            disconnectDialog.SetTitleLabel(SystemText.Get("Common_0021"));
            disconnectDialog.SetText(SystemText.Get("RoomBattle_0049"), false);
            disconnectDialog.AddButton(DialogBase.ButtonType.OK, true, null);
            disconnectDialog.SetPanelDepth(6000);
            disconnectDialog.SetFadeButtonEnabled(false);
            // OK ends the battle through a coroutine run on the UI manager; its callback goes to
            // the gathering scene when _isGathering, otherwise to my page with
            // GetMyPageReturnParam.
            disconnectDialog.onPushButton1 += () =>
            {
                UIManager.GetInstance().StartCoroutine(GetBattleControl().BattleEnd(() =>
                {
                    var myPageParam = GetMyPageReturnParam();
                    if(_isGathering)
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Gathering, null, null);
                        return;
                    }
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, myPageParam, null);
                }));
            };
        }
        else
        {
            // Covers an erase with no dialog open, or with one already closed by the other
            // checker's erase.
            if (disconnectDialog != null)
            {
                disconnectDialog.Close();
                disconnectDialog = null;
            }
        }
    }

    /// <summary>
    /// Same show and close flow as StartWatcherDisconnect with the competitor-left text, but OK
    /// branches on fast-competition watch or replay.
    /// </summary>
    private void StartCompetitorLeave(bool flag)
    {
        watcherLeaveChecker.StopChecker();

        if (flag)
        {
            BattleUIContainer.ButtonControl.HideAllMenu(true);
            disconnectDialog = UIManager.GetInstance().CreateDialogClose(true);
            disconnectDialog.SetSize(DialogBase.Size.M);
            disconnectDialog.SetTitleLabel(SystemText.Get("Common_0021"));
            disconnectDialog.SetText(SystemText.Get("RoomBattle_0098"), false);
            disconnectDialog.AddButton(DialogBase.ButtonType.OK, true, null);
            disconnectDialog.SetPanelDepth(6000);
            disconnectDialog.SetFadeButtonEnabled(false);
            disconnectDialog.onPushButton1 += () =>
            {
                // Fast-competition watch or replay ends through the game manager's battle control
                // and returns to that scene; room info is not destroyed on this branch.
                if (OCFastCompetitionManager.GetInstance().IsWatchBattle || OCFastCompetitionManager.GetInstance().IsReplayBattle)
                {
                    UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
                    {
                        OCFastCompetitionManager.GetInstance().returnToOCFastScene();
                    }));
                }
                else
                {
                    UIManager.GetInstance().StartCoroutine(GetBattleControl().BattleEnd(() =>
                    {
                        var myPageParam = GetMyPageReturnParam();
                        if(_isGathering)
                        {
                            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Gathering, null, null);
                            return;
                        }
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, myPageParam, null);
                    }));

                    // Called as soon as the coroutine is started, without waiting for BattleEnd to
                    // complete.
                    RoomBase.DestroyMyRoomInfo();
                }
            };
        }
        else
        {
            if (disconnectDialog != null)
            {
                disconnectDialog.Close();
                disconnectDialog = null;
            }
        }
    }

    /// <summary>
    /// The messages stored while the watcher was away are played: the watch goes on live, and
    /// the screen is put right before onEnd runs.
    /// </summary>
    public void OfflineWatchRecoveryEnd(System.Action onEnd)
    {
        // Recovery is marked over before anything plays; both sides' recovery views then run in
        // order with opposite first-turn flags, and onEnd runs last inside an instant vfx.
        IsRecovery = false;
        VfxMgr.RegisterSequentialVfx(SequentialVfxPlayer.Create(
            BattlePlayer.BattleView.Recovery(IsFirst),
            BattleEnemy.BattleView.Recovery(!IsFirst),
            InstantVfx.Create(() => Cute.EventExtension.Call(onEnd))));
    }

    /// <summary>
    /// Empty, so the base first-recovery setup does nothing while watching.
    /// </summary>
    protected override void FirstRecoverySetting()
	{
        // 完全なる放置
    }

    public override void RecoveryRecordSkillTarget(IEnumerable<BattleCardBase> targetCards)
	{
        // 無視
    }
	
	/// <summary>
	/// The background id is taken from the network user info's field id.
	/// </summary>
	protected override int CreateBackgroundId()
	{
        return GameMgr.GetIns().GetNetworkUserInfoData().GetFieldId();
	}

    public override void SetBattleMenuBtnVisibility()
    {
        // アイコンボタン非表示を無視
    }

    /// <summary>
    /// After the base opening, the turn-end button is forced off and disabled, and the turn-end
    /// timer is replaced by a watch version built on that same button.
    /// </summary>
    public override void StartOpening(int FirstAttack)
    {
        base.StartOpening(FirstAttack);
        ITurnEndButtonUI buttonUI = BattlePlayer.PlayerBattleView.TurnEndButtonUI;

        // 絶対にターン終了ボタンを押させない
        buttonUI._isButtonForcedOff = true;
        buttonUI.DisableButton();
        turnEndTimeController = new WatchTurnEndTimeController(this, BattlePlayer, buttonUI);

        // 情報表示(PC用）ボタンを表示
        if (GameMgr.GetIns().IsAdminWatch)
        {
            // The side log control is shown only for admin watching.
            ESelectSkillSideLogControl.gameObject.SetActive(true);
        }
    }

    protected override void SetupEvent()
    {
        base.SetupEvent();
    }
    /// <summary>
    /// A no-op, so a watcher never sends a turn end.
    /// </summary>
    public override void SendTurnEnd() {  }

    /// <summary>
    /// Every card also gets handlers that return a lifted hand card: play snaps it back at once,
    /// while destroy, banish, return, metamorphose and get-on queue a reset tween.
    /// </summary>
    public override void SetupCardEvent(BattleCardBase card)
	{
		base.SetupCardEvent( card );
        // カード使用・破壊・移動・並び変え時に持ち主及び相手の手札の位置をリセット
        card.OnPlay += () =>
        {
            // ブーストコスト数を隠す
            if (card.HasSpellCharge)
            {
                // Only spell-charge cards are checked for this child; the null check covers a view
                // without it.
                GameObject boostCountObj = card.BattleCardView.GetChild("SpellBoostCount");
                if (boostCountObj != null)
                {
                    boostCountObj.SetActive(false);
                }
            }

            // The snap needs no vfx, so a null vfx is returned and nothing is queued for it.
            ResetPositionHandCard(card);
            return NullVfx.GetInstance();
        };
        card.OnDestroy += CreateVfxResetPositionByCardBase;
        card.OnBanish += CreateVfxResetPositionByCardBase;
        card.OnReturnCard += CreateVfxResetPositionByCardBase;
        card.OnMetamorphose += CreateVfxResetPositionByCardBase;
        card.OnGetOn += CreateVfxResetPositionByCardBase;
    }

    /// <summary>
    /// Stops any tween and snaps the card to its zero local position, for owner and guest
    /// selections alike; a card selected by neither is untouched, and the selection fields stay
    /// set.
    /// </summary>
    private void ResetPositionHandCard(BattleCardBase card)
    {
        if (_cardSelectedByOwner != null && card == _cardSelectedByOwner.CardBase)
        {
            _cardSelectedByOwner.ResetOriginalPosition();
        }
        if (_cardSelectedByGuest != null && card == _cardSelectedByGuest.CardBase)
        {
            _cardSelectedByGuest.ResetOriginalPosition();
        }
    }

    /// <summary>
    /// Returns a parallel player with at most one reset tween. The owner is checked first, so a
    /// card selected by both sides resets only the owner's lift; an unselected card gives an empty
    /// player. The skill argument is not read.
    /// </summary>
    public VfxBase CreateVfxResetPositionByCardBase(BattleCardBase card, SkillProcessor skill = null)
    {
        var vfxPlayer = ParallelVfxPlayer.Create();
        if (_cardSelectedByOwner != null && _cardSelectedByOwner.CardBase == card)
        {
            vfxPlayer.Register(_cardSelectedByOwner.CreateVfxResetPos());
        }
        else if (_cardSelectedByGuest != null && _cardSelectedByGuest.CardBase == card)
        {
            vfxPlayer.Register(_cardSelectedByGuest.CreateVfxResetPos());
        }

        return vfxPlayer;
    }

    /// <summary>
    /// Applies one side's hand-card selection. Null clears that side and queues its card's return;
    /// the same card again does nothing; a different card queues the old card's return, then the
    /// new card's lift, in that order.
    /// </summary>
    public void ToggleSelectHandCardMove(BattleCardBase selectedCard, bool isOwner)
    {
        if (selectedCard == null)
        {
            SelectObjectHandCard selectedObj = null;
            if (isOwner)
            {
                selectedObj = _cardSelectedByOwner;
                _cardSelectedByOwner = null;
            }
            else
            {
                selectedObj = _cardSelectedByGuest;
                _cardSelectedByGuest = null;
            }

            if (selectedObj != null)
            {
                VfxMgr.RegisterSequentialVfx(selectedObj.CreateVfxResetPos());
            }

            return;
        }

        // On the selecting side's own turn, any slide in progress is cancelled before the lift.
        if (BattleManagerBase.GetIns().GetBattlePlayer(isOwner).IsSelfTurn)
        {
            SlideObjectReceiveCtrl.CancelSlide();
        }

        if (isOwner)
        {
            if (_cardSelectedByOwner != null)
            {
                // A repeated selection returns here, so no second lift is queued.
                if (_cardSelectedByOwner.CardBase == selectedCard)
                {
                    return;
                }
                VfxMgr.RegisterSequentialVfx(_cardSelectedByOwner.CreateVfxResetPos());
            }

            // A new wrapper is made per selection; the old one is dropped once its reset is
            // queued.
            _cardSelectedByOwner = new SelectObjectHandCard(selectedCard, isOwner);
            VfxMgr.RegisterSequentialVfx(_cardSelectedByOwner.CreateVfxSelectMove());
        }
        else
        {
            if (_cardSelectedByGuest != null)
            {
                if (_cardSelectedByGuest.CardBase == selectedCard)
                {
                    return;
                }
                VfxMgr.RegisterSequentialVfx(_cardSelectedByGuest.CreateVfxResetPos());
            }

            _cardSelectedByGuest = new SelectObjectHandCard(selectedCard, isOwner);
            VfxMgr.RegisterSequentialVfx(_cardSelectedByGuest.CreateVfxSelectMove());
        }
    }

    /// <summary>
    /// Wraps one selected card and builds tweens that move its wrap object between zero and the
    /// lift offset in local space.
    /// </summary>
    private class SelectObjectHandCard
    {
        /// <summary>
        /// Lift distance: owner cards move to y = 45, guest cards to y = -45.
        /// </summary>
        private const float SELECT_CARD_MOVE_POS_Y = 45.0f;
        private Vector3 _selectedPos = Vector3.zero;

        public BattleCardBase CardBase { get; private set; }

        public SelectObjectHandCard(BattleCardBase cardBase, bool isOwner)
        {
            CardBase = cardBase;
            if (isOwner)
            {
                _selectedPos = new Vector3(0, SELECT_CARD_MOVE_POS_Y, 0);
            }
            else
            {
                // 画面を反転しているので
                _selectedPos = new Vector3(0, -SELECT_CARD_MOVE_POS_Y, 0);
            }
        }

        public VfxBase CreateVfxSelectMove()
        {
            return CreateVfxMoveHandCard(CardBase.BattleCardView.CardWrapObject, _selectedPos);
        }

        public VfxBase CreateVfxResetPos()
        {
            return CreateVfxMoveHandCard(CardBase.BattleCardView.CardWrapObject, Vector3.zero);
        }

        /// <summary>
        /// Stops the tween on the wrap object before zeroing it, so a running lift does not move it
        /// again afterward.
        /// </summary>
        public void ResetOriginalPosition()
        {
            iTween.Stop(CardBase.BattleCardView.CardWrapObject);
            CardBase.BattleCardView.CardWrapObject.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// The tween is deferred until the vfx runs; a wrap object destroyed by then compares equal
        /// to null under Unity's object check and is skipped. Each move takes 0.2 seconds.
        /// </summary>
        private VfxBase CreateVfxMoveHandCard(GameObject cardObj, Vector3 position)
        {
            return InstantVfx.Create(() =>
            {
                if (cardObj == null)
                {
                    return;
                }

                // 移動させる時だけ、localPosition指定の座標
                iTween.MoveTo(cardObj, iTween.Hash(
                    "position", position,
                    "time", 0.2f,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeInOutExpo
                ));
            });
        }
    }

    /// <summary>
    /// Adds the retire handler after the base player events.
    /// </summary>
    public override void SetupBattlePlayersEvent()
    {
        base.SetupBattlePlayersEvent();
        SetUpRetireEvent();
    }

    /// <summary>
    /// Virtual so subclasses can replace the retire handling. Fast-competition watch or replay ends
    /// through a coroutine and returns to that scene. Otherwise queued vfx are cleared and the
    /// battle ends to the gathering scene, or to my page, where the menu changes to the return
    /// index and opens room match when that index is room match.
    /// </summary>
    protected virtual void SetUpRetireEvent()
    {
        BattlePlayer.PlayerBattleView.OnRetire += () =>
        {
            if (OCFastCompetitionManager.GetInstance().IsWatchBattle || OCFastCompetitionManager.GetInstance().IsReplayBattle)
            {
                UIManager.GetInstance().StartCoroutine(GameMgr.GetIns().GetBattleCtrl().BattleEnd(() =>
                {
                    OCFastCompetitionManager.GetInstance().returnToOCFastScene();
                }));
            }
            else
            {
                VfxMgr.Clear();
                if(_isGathering)
                {
                    GetBattleControl().BattleEnd(UIManager.ViewScene.Gathering, null, (param) =>
                    {
                        param.IsUpdateFooterMenuTexture = true;
                    }, null);
                    RoomBase.DestroyMyRoomInfo();
                    return;
                }

                GetBattleControl().BattleEnd(UIManager.ViewScene.MyPage, () =>
                {
                    if (MyPageMenu.Instance != null)
                    {
                        MyPageMenu.Instance.ChangeMenu(MyPageReturnIndex, false);
                        if(MyPageReturnIndex == (int)MyPageMenu.MENU_INDEX.ROOMMATCH)
                        {
                            MyPageMenu.Instance.GoToRoomMatch();
                        }
                    }
                }, null, null);
            }
            // Reached on both the fast-competition branch and the my-page branch.
            RoomBase.DestroyMyRoomInfo();
        };
    }

    /// <summary>
    /// The battle starts by changing straight to a main phase, wrapped in a sequential player.
    /// </summary>
    public override VfxBase StartBattle()
    {
        var sequentialPlayer = SequentialVfxPlayer.Create();
        sequentialPlayer.Register(ChangePhase(PhaseCreator.CreateMainPhase()));
        return sequentialPlayer;
    }

    /// <summary>
    /// Both sides' received data are wrapped in watch operation collections sharing the operate
    /// manager and battle data.
    /// </summary>
    protected override NetworkOperationCollectionBase CreateNetworkOperationCollection(NetworkBattleReceiver.ReceiveData receivedData, bool isPlayer)
    {
        return new WatchOperationCollection(
            this,
            OperateMgr,
            receivedData,
            networkBattleData,
            isPlayer);
    }

    /// <summary>
    /// Returns true unconditionally.
    /// </summary>
    protected override bool IsOperateReceiveCheck()
    {
        return true;
    }

    /// <summary>
    /// Stores the retire result code and shows the special result text; both branches call
    /// FinishBattleEffect(true).
    /// </summary>
    public override void ReceiveRetire(bool isWin)
    {
        if (isWin)
        {
            JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.RetireWin;
            SettingResultUI_SpecialResultTypeText(BATTLE_RESULT_TYPE.WIN);
            FinishBattleEffect(true);
        }
        else
        {
            JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.RetireLose;
            SettingResultUI_SpecialResultTypeText(BATTLE_RESULT_TYPE.LOSE);
            FinishBattleEffect(true);
        }
    }

    /// <summary>
    /// Stores the special result code; FinishBattleSpecialEffect then maps WIN to true and LOSE to
    /// false.
    /// </summary>
    public override void ReceiveSpecialWin(bool isWin)
    {
        if (isWin)
        {
            JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.SpecialWin;
            FinishBattleSpecialEffect(BATTLE_RESULT_TYPE.WIN);
        }
        else
        {
            JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.SpecialLose;
            FinishBattleSpecialEffect(BATTLE_RESULT_TYPE.LOSE);
        }
    }

    /// <summary>
    /// Runs once because of isResultDone. With no received code the board state is judged; if still
    /// undecided, isWin picks a disconnect result. Example: NotStatus, then NotStatus again, with
    /// isWin false gives DisconnectLose, which kills the player's class when its life is at least 1
    /// and then queues InitiateGameEndSequence(false).
    /// </summary>
    protected override void FinishBattleSend(NetworkBattleSender.JUDGE_RESULT_STATUS log, bool isWin = false, bool isNotRetry = false)
    {
        if(isResultDone)
        {
            return;
        }

        isResultDone = true;
        
        if (JudgeResultReceiveCode == NetworkBattleReceiver.RESULT_CODE.NotStatus)
        {
            JudgeResultReceiveCode = JudgeCurrentFinishStatus();
            if (JudgeResultReceiveCode == NetworkBattleReceiver.RESULT_CODE.NotStatus)
            {
                LocalLog.AccumulateLastTraceLog("FinishBattleSend NotStatus" + isWin);
				if (isWin)
				{
					JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.DisconnectWin;
				}
				else
				{
					JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.DisconnectLose;
				}
            }
        }

        // Codes that call RegisterDestryoy queue the losing side's class death (true means player)
        // before the end sequence. Life, deck-out, special and max-turn results queue only the end
        // sequence, Consistency shows its own text, and a code not listed queues nothing.
        switch (JudgeResultReceiveCode)
        {
            case NetworkBattleReceiver.RESULT_CODE.LifeLose:
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.DeckoutLose:
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.RetireLose:
                RegisterDestryoy(true);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;

            case NetworkBattleReceiver.RESULT_CODE.LifeWin:
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(true)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.DeckoutWin:
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(true)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.RetireWin:
                RegisterDestryoy(false);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(true)));
                break;
            
            case NetworkBattleReceiver.RESULT_CODE.SpecialLose:
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.SpecialWin:
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(true)));
                break;

            case NetworkBattleReceiver.RESULT_CODE.DisconnectLose:
                RegisterDestryoy(true);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.DisconnectWin:
                RegisterDestryoy(false);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(true)));
                break;

            case NetworkBattleReceiver.RESULT_CODE.FirstcardLose:
                RegisterDestryoy(true);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.FirstcardWin:
                RegisterDestryoy(false);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(true)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.MaxTurnLose:
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.TurnendLose:
                RegisterDestryoy(true);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.TurnendWin:
                RegisterDestryoy(false);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(true)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.TurnstartLose:
                RegisterDestryoy(true);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(false)));
                break;
            case NetworkBattleReceiver.RESULT_CODE.TurnstartWin:
                RegisterDestryoy(false);
                VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(true)));
                break;

            case NetworkBattleReceiver.RESULT_CODE.Consistency:
                SettingResultUI_SpecialResultTypeText(BATTLE_RESULT_TYPE.CONSISTENCY);
				FinishBattleEffect(false);
                break;
        } 
    }

    /// <summary>
    /// Only a class at 1 life or more is flagged and killed; at 0 or below nothing is queued.
    /// </summary>
    protected void RegisterDestryoy(bool isPlayer)
    {
        var playerClass = GetBattlePlayer(isPlayer).Class;
        if (playerClass.Life >= 1)
        {
            playerClass.FlagCardAsDestroyedByKiller();
            var finishType = GetFinishTypeByStatus();
            VfxMgr.RegisterSequentialVfx(DeadClass(isPlayer, finishType));
        }
    }

    /// <summary>
    /// WIN gives true and LOSE false; CONSISTENCY marks the result control and uses true, as does
    /// any other value.
    /// </summary>
    public void FinishBattleSpecialEffect(BATTLE_RESULT_TYPE battleResult)
    {
        bool isPlayer = true;
        switch (battleResult)
        {
            case BATTLE_RESULT_TYPE.WIN:
                isPlayer = true;
                break;
            case BATTLE_RESULT_TYPE.LOSE:
                isPlayer = false;
                break;
            case BATTLE_RESULT_TYPE.CONSISTENCY:
                BattleResultControl.SetBattleFinishConsistency();
                isPlayer = true;
                break;
        }

        // ゲーム終了プレゼンを登録
        VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => InitiateGameEndSequence(isPlayer)));
    }

    /// <summary>The watched battle's end judged from the board: the result screen shows whether the watched side won.</summary>
    public override void FinishBattle()
    {
        base.FinishBattle();
        ShowWatchResult(IsPlayerWin);
    }

    /// <summary>
    /// This and FinishBattle both reach ShowWatchResult after their base calls.
    /// </summary>
    public override void InitiateGameEndSequence(bool hasWon)
    {
        base.InitiateGameEndSequence(hasWon);
        ShowWatchResult(hasWon);
    }

    /// <summary>
    /// The result screen of a watched room's battle, made once and started once the end's effects
    /// have played; it leads the watcher back to the room. (A replay shows the recorded result.)
    /// </summary>
    private void ShowWatchResult(bool isWin)
    {
        if (!GameMgr.GetIns().IsReplayBattle && CreateBattleResultControl(BattleResultUIController.BattleResultObjectPass))
        {
            VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => BattleResultControl.StartUI(isWin, Camera)));
        }
    }

    /// <summary>
    /// Virtual factory, called in the constructor after networkBattleData is set, because the cast
    /// needs the watch data.
    /// </summary>
    protected virtual OperateReceive CreateOperateReceive()
    {
		return new WatchOperateReceive(this, RegisterActionManager, OperateMgr, (NetworkWatchBattleData)networkBattleData);
	}
	/// <summary>
	/// Ordinary watching ends the battle, returns to room match on my page and destroys room info;
	/// a fast-competition watch goes straight back to that scene without ending the battle here.
	/// </summary>
	private void ReturnFromWatchBattle()
    {
        if(OCFastCompetitionManager.GetInstance().IsWatchBattle == false)
        {
            UIManager.GetInstance().StartCoroutine(GetBattleControl().BattleEnd(() =>
            {
                var myPageParam = new UIManager.ChangeViewSceneParam();
                myPageParam.MyPageMenuIndex = (int)MyPageMenu.MENU_INDEX.ROOMMATCH;
                myPageParam.IsCutCardMotion = true;
                myPageParam.OnFinishChangeView = () =>
                {
                    MyPageMenu.Instance.GoToRoomMatch();
                };
                
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, myPageParam, null);
            }));
            RoomBase.DestroyMyRoomInfo();
        }
        else
        {
            OCFastCompetitionManager.GetInstance().returnToOCFastScene();
        }
    }
}
