/*
 * Runs a battle against a locally driven AI opponent on top of the networked battle manager. It
 * reuses the network sender, receivers and interval checkers, while an AITurnControl and a
 * RankMatchEnemyAI play the enemy's turns. Setup picks recovery or replay objects, or live ones.
 * RecoveryEnd later swaps the recovery objects for live ones, carrying over the mulligan flags and
 * received data. Turn-start and game-end sequences wait in two fields, and Update hands them to
 * VfxMgr only while the player's connection is alive, so a disconnect delays them rather than
 * dropping them. InitiateGameEndSequence reports the result once, and FinishBattleEffect uses the
 * stored result to play the losing death and the end sequence.
 */
using System.Collections.Generic;
using Wizard.Battle.Phase;
using Wizard.Battle.View.Vfx;

namespace Wizard
{
    /// <summary>
    /// AI戦用のバトルマネージャクラス
    /// </summary>
    public class AINetworkBattleManager : NetworkBattleManagerBase
    {
        /// <summary>
        /// Created at the end of NetworkBattleManagerSetup. Update runs the enemy's turn through
        /// it, and the enemy's turn-start and turn-end events start and stop its turn timer outside
        /// virtual battles.
        /// </summary>
        private AITurnControl _aiTurnControl;/// ターンコントロールクラス

        /// <summary>ターンエンドした時にターンスタート時の演出を起動するメソッド</summary>
        private System.Func<VfxBase> _turnTransitionFunc = null;

        /// <summary>ゲームが終わる流れにしたいときに起動するメソッド。通信が切れてもメソッドが起動される。</summary>
        private VfxBase _initiateGameEndFunc = null;

        /// <summary>バトル接続終了フラグ</summary>
        private bool _sendFinshBattleTask;

        /// <summary>勝敗</summary>
        private bool _isWin;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AINetworkBattleManager(Wizard.BattleMgr.IBattleMgrContentsCreator contentsCreator)
            : base(contentsCreator)
        {
        }

        /// <summary>初期セットアップ</summary>
        protected override void NetworkBattleManagerSetup()
        {
            DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
            dataMgr.SetDeckMaxCount(40, true);
            dataMgr.SetDeckMaxCount(40, false);

            this.IsShowDisconnectPanel = false;
            this.IsShowOpponentDisconnectPanel = false;

            this.NotReplaceCardList = new List<ReplaceReceivedCard.CardIdAndIndex>();
            this.validateSkillIndexList = new List<ValidateSkillData>();

            this.RegisterActionManager = new RegisterActionManager(this);
            this.RegisterUnapprovedList = new List<RegisterUnapproved>();
            this.registerSelectTypeSkillIndexList = new List<int>();
            this.sendKeyActionDataManager = new SendKeyActionDataManager();

            this.TouchControl = new NetworkTouchControl(this, this._battleCamera, this._backGround);

            this.networkTouchControl = this.TouchControl as NetworkTouchControl;

            // No judge result has been received yet, so it starts as NotFinish.
            this.JudgeResultReceiveCode = NetworkBattleReceiver.RESULT_CODE.NotFinish;

            // Recovery and replay share one branch. Touch is disabled, recovery data and the
            // replay receiver are used, the index-change seeds come from the recorded info, and
            // the enemy AI is switched off.
            if (this.IsRecovery || GameMgr.GetIns().IsReplayBattle)
            {
                this.networkTouchControl.SetDisableTouch();
                this.networkBattleData = new NetworkRecoveryBattleData(this);
                this.networkReceiver = new NetworkReplayBattleReceiver(this);
                this.OperateReceive = new RecoveryOperateReceive(this, this.RegisterActionManager, this.OperateMgr, this.networkBattleData);

                // リプレイ再生の場合はリプレイデータからシードを取得
                int mySeed = this.IsRecovery ? this._contentsCreator.RecoveryManager.IdxChangeSeed : Data.ReplayBattleInfo.IdxChangeSeed;
                // Example: with IsRecovery set and no replay, mySeed is the recovery manager's
                // seed and oppoSeed is -1. In a replay without recovery, both come from
                // ReplayBattleInfo.
                int oppoSeed = GameMgr.GetIns().IsReplayBattle ? Data.ReplayBattleInfo.OppoIdxChangeSeed : -1;
                CreateXorShift(mySeed, oppoSeed);

                // Stays false until RecoveryEnd sets it to true, because SetupEnemyAI also leaves
                // it off while IsRecovery is set.
                this.BattleEnemy.EnableEnemyAI = false;
            }
            else
            {
                this.networkBattleData = new NetworkBattleData(this);
                this.networkReceiver = new NetworkBattleReceiver(this);
                this.OperateReceive = new OperateReceive(this, this.RegisterActionManager, this.OperateMgr, this.networkBattleData);
            }
            // Uses the touch control created above, which exists in both branches.
            this.OperateMgr.SetTouchControl(this.TouchControl);

            this.networkConsistency = new NetworkConsistency(this);
            // The card-event setup keeps this networkBattleData, and RecoveryEnd hands it the
            // replacement through OverwriteNetworkBattleData.
            this._networkBattleSetupCardEventBase = new NetworkAIBattleSetupCardEvent(this, this.RegisterActionManager, this.networkBattleData);

            this.operateReceiveChecker = new OperateReceiveChecker(this, this.networkBattleData);
            // Four checkers are added to this list: disconnect-display, disconnect-to-lose,
            // not-turn-end and not-turn-start. The recovery-display, mulligan-end and
            // turn-end-judge objects are created but not added.
            this._intervalCheckList = new List<NetworkBattleIntervalCheckerBase>();

            // 確認ダイアログ表示用情報
            this.opponentRecoveryToDispChecker = new OpponentRecoveryToDispChecker();

            // 切断時処理用情報
            this.disconnectToDispChecker = new DisconnectToDispChecker();
            this._intervalCheckList.Add(this.disconnectToDispChecker);
            this.disconnectToLoseChecker = new DisconnectToLoseChecker();
            // A disconnect loss goes through the DisconnectLose override below, which shows the
            // judge error dialog.
            this.disconnectToLoseChecker.OnDisconnectLose += () =>
            {
                this.DisconnectLose();
            };
            this.disconnectToLoseChecker.OnBeforeDisconnectLose += () =>
            {
                this.BeforeDisconnectLose();
            };
            this._intervalCheckList.Add(this.disconnectToLoseChecker);

            // マリガン終了待ちチェッカー
            this.notMulliganEndToJudgeChecker = new NullNotMulliganEndToJudgeChecker();

            // ターン終了待ちチェッカー
            this.notTurnEndToLoseChecker = new NullNotTurnEndToLoseChecker(this);

            // The mulligan-end, turn-end and turn-start waiting checkers and the turn-end judge
            // all use their Null variants in AI battles.
            this.receiveTurnEndToJudgeResult = new NullReceiveTurnEndToJudgeResult();
            this._intervalCheckList.Add(this.notTurnEndToLoseChecker);

            // ターン開始待ちチェッカー
            this.notTurnStartToLoseChecker = new NullNotTurnStartToLoseChecker();
            this._intervalCheckList.Add(this.notTurnStartToLoseChecker);

            this.SendIntervalTriggerMain = new AISendIntervalTrigger();

            this.NetworkSender = new NetworkBattleSender(
                this,
                this.RegisterActionManager, this.RegisterUnapprovedList, this.networkConsistency);

            // AIターンコントローラー
            this._aiTurnControl = new AITurnControl();
            // Only a fresh battle starts opponent-alive events, interval checks, the
            // prepared-start timer and recovery recording here. A recovered battle gets the alive
            // events and interval checks in RecoveryEnd.
            if (!this.IsRecovery)
            {
                this.SettingOpponentAliveEvent();
                this.IsStopIntervalCheck = false;
                ToolboxGame.RealTimeNetworkAgent.StartPreparedStartTimer(System.DateTime.Now);
                ToolboxGame.RealTimeNetworkAgent.StartRecoveryRecording();
            }
        }

        /// <summary>切断判定</summary>
        protected override void DisconnectLose()
        {
            // Reached from the OnDisconnectLose handler registered in NetworkBattleManagerSetup.
            this.JudgeErrorDialog(false);
        }

        /// <summary>
        /// フェーズを変更する
        /// </summary>
        public override VfxBase ChangePhase(IPhase phase)
        {
            // Disconnect display handlers are attached when the mulligan phase starts, or when a
            // recovered battle enters the main phase. Each such call adds one more pair with +=.
            if (phase is NetworkMulliganPhase || (phase is MainPhase && this.IsRecovery))
            {
                this.notMulliganEndToJudgeChecker.StartChecker();

                this.disconnectToDispChecker.OnDisp += () =>
                {
                    this.ControlDisconnectOffTouchAndView(true);
                };
                this.disconnectToDispChecker.OnErase += () =>
                {
                    this.ControlDisconnectOffTouchAndView(false);
                };
            }

            // RecoveryEnd sends the second report.
            if (phase is OpeningPhase)
            {
                // j(w^ω^)し＜通信チェックの同時スタート 1回目
                ConnectionReportTrigger.ConnectionReport(this);
            }
            return base.ChangePhase(phase);
        }

        /// <summary>
        /// 毎フレームの更新
        /// </summary>
        public override void Update(float dt)
        {
            base.Update(dt);

            // A pending turn-start sequence is queued only while the player's connection is alive.
            // Otherwise it stays in the field and is tried again on later frames.
            if (this._turnTransitionFunc != null
                && ToolboxGame.RealTimeNetworkAgent != null
                && ToolboxGame.RealTimeNetworkAgent.PlayerNetworkStatus.IsAlive)
            {
                VfxMgr.RegisterSequentialVfx(this._turnTransitionFunc.GetAllFuncVfxResults());
                this._turnTransitionFunc = null;
            }

            // Same delay for the end sequence parked by InitiateGameEndSequence. Once queued, it
            // calls that method again, this time on the alive path.
            if (this._initiateGameEndFunc != null
                && ToolboxGame.RealTimeNetworkAgent != null
                && ToolboxGame.RealTimeNetworkAgent.PlayerNetworkStatus.IsAlive)
            {
                VfxMgr.RegisterSequentialVfx(this._initiateGameEndFunc);
                this._initiateGameEndFunc = null;
            }

            // The AI acts only when no turn transition is pending, the battle has not ended and it
            // is the enemy's turn. So it does not start before its turn-start sequence has been
            // queued.
            if (ToolboxGame.RealTimeNetworkAgent != null
                && this._turnTransitionFunc == null
                && !this.IsBattleEnd
                && this.BattleEnemy.IsSelfTurn)
            {
                this._aiTurnControl.Update(this.EnemyAI);
            }
        }
        /// <summary>
        /// 戦闘プレイヤーのイベント設定
        /// </summary>
        public override void SetupBattlePlayersEvent()
        {
            // 共通部分は親クラスで呼ぶため当クラスから呼ばない
            this.BattlePlayer.OnSetupCardEvent += this.SetupCardEvent;
            this.BattleEnemy.OnSetupCardEvent += this.SetupCardEvent;

            this.BattlePlayer.OnSetupClassEvent += this.SetupPlayerClassEvent;
            this.BattleEnemy.OnSetupClassEvent += this.SetupOpponentClassEvent;

            this.BattlePlayer.Setup(this.BattleEnemy);
            this.BattleEnemy.Setup(this.BattlePlayer);

            // プレイヤーのターン終了時に演出をキャンセルするイベントを登録.
            this.BattlePlayer.OnTurnEnd += (SkillProcessor skillProcessor) =>
            {
                // When the player's turn ends, running effects are cancelled and nothing is added
                // to the sequence.
                VfxMgr.Cancel();
                return NullVfx.GetInstance();
            };
        }

        /// <summary>通信対人戦用のおまけイベントセットアップ</summary>
        protected override void SetupNetworkEvent(bool isRecovery)
        {
            // The countdown runs only if a controller exists. RecoveryTimeOutSetting creates one
            // when it is missing.
            this.BattlePlayer.OnPlayerActive += () =>
            {
                if (this.turnEndTimeController != null)
                {
                    this.turnEndTimeController.StartCountDown("AIOnPlayerActive");
                }
            };

            this.BattlePlayer.OnTurnEndComplete += () =>
            {
                if(this.turnEndTimeController != null)
                {
                    this.turnEndTimeController.EndCountDown("AIOnTurnEndComplete");
                }
                // The turn-end action is sent even when there is no countdown controller.
                this.SendTurnEndAction();
            };

            this.BattleEnemy.OnTurnStartBeforeDraw += (SkillProcessor _) =>
            {
                // Virtual battles leave the AI turn timer untouched at both the start and the end
                // of the enemy's turn.
                if (!this.IsVirtualBattle)
                {
                    this._aiTurnControl.StartTurnTimer();
                }
                return NullVfx.GetInstance();
            };

            this.BattleEnemy.OnTurnEndComplete += () =>
            {
                if (!this.IsVirtualBattle)
                {
                    this._aiTurnControl.StopTurnTimer();
                }
            };
        }

        /// <summary>バトル終了の演出に向かうメソッド</summary>
        public override void InitiateGameEndSequence(bool hasWon)
        {
            // With a live connection the result is reported once. _sendFinshBattleTask blocks
            // repeat calls. The result is stored for FinishBattleEffect, and effects and interval
            // checks are stopped before FinishBattleTask.
            if (ToolboxGame.RealTimeNetworkAgent != null
                && ToolboxGame.RealTimeNetworkAgent.PlayerNetworkStatus.IsAlive)
            {
                if (!this._sendFinshBattleTask)
                {
                    this._sendFinshBattleTask = true;
                    this._isWin = hasWon;
                    this.BattleFinishToEffectClear();
                    this.BattleFinishToStopIntervalChecker();

                    ToolboxGame.RealTimeNetworkAgent.FinishBattleTask(this);
                }
            }
            else
            {
                // Without a connection the call is wrapped and parked, and Update queues it once
                // the connection is alive. A later call replaces an earlier parked one.
                this._initiateGameEndFunc
                    = InstantVfx.Create(() => this.InitiateGameEndSequence(hasWon));
            }
        }

        /// <summary>通信対人戦用の勝敗時演出セットアップ</summary>
        /// <param name="classDead">クラスが倒れているかどうか</param>
        public override void FinishBattleEffect(bool classDead = false)
        {
            // 正直、切断が起きた時点で戦闘は終わるので
            // 本当はこのメソッドが呼ばれないかもしれない気持ち s(・´ω`・`)ｅ
            classDead = !this._isWin;

            // The parameter is ignored, because classDead comes from _isWin, so a loss takes this
            // branch. If the player's class (GetBattlePlayer(true)) still has life and is not
            // dead, it is flagged as destroyed and its death is played first.
            if (classDead)
            {
                BattleCardBase playerClass = this.GetBattlePlayer(classDead).Class;
                if (playerClass.Life >= 1
                    && !playerClass.IsDead)
                {
                    playerClass.FlagCardAsDestroyedByKiller();
                    FINISH_TYPE finishType = this.GetFinishTypeByStatus();
                    VfxMgr.RegisterSequentialVfx(this.DeadClass(classDead, finishType));
                }
            }
            // Queues the base end sequence rather than this class's override, so the finish report
            // is not sent again. A win passes true.
            VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => base.InitiateGameEndSequence(!classDead)));
        }

        /// <summary>今プレイヤーBattle,戦闘が終わるかどうかを判定</summary>
        public override VfxBase JudgeBattleResult()
        {
            // When both classes are dead, the side whose turn it is loses. Example: the player is
            // mid-turn, so !IsSelfTurn gives hasWon false.
            if (this.BattlePlayer.Class.IsDead && this.BattleEnemy.Class.IsDead)
            {
                return InstantVfx.Create(() => this.InitiateGameEndSequence(!this.BattlePlayer.IsSelfTurn));
            }
            else if (this.BattlePlayer.Class.IsDead)
            {
                return InstantVfx.Create(() => this.InitiateGameEndSequence(false));
            }
            else if (this.BattleEnemy.Class.IsDead)
            {
                return InstantVfx.Create(() => this.InitiateGameEndSequence(true));
            }

            // No class is dead, so there is nothing to play and the battle goes on.
            return NullVfx.GetInstance();
        }

        #region バトル開始セットアップードメソッド

        /// <summary>デッキ切れイベントを設定</summary>
        protected override void SetupEvent()
        {
            base.SetupEvent();

            this.BattlePlayer.OnShortageDeck += () => this.OnShortageDeck(this.BattlePlayer);
            this.BattleEnemy.OnShortageDeck += () => this.OnShortageDeck(this.BattleEnemy);

            // Turn transition events are registered here and again in RecoveryEnd. While
            // IsRecovery or IsVirtualBattle is set, the handlers return early.
            this.SetUpTurnTransitionEvent();
        }

        /// <summary>ターンを遷移するイベントのセットアップ</summary>
        private void SetUpTurnTransitionEvent()
        {
            this.BattlePlayer.OnTurnEndFinish += () =>
            {
                if (this.IsVirtualBattle || this.IsRecovery)
                {
                    return NullVfx.GetInstance();
                }
                // Resetting to null before += keeps a single delegate, so the opponent and player
                // transitions are never both pending. Update queues it and clears it.
                this._turnTransitionFunc = null;
                this._turnTransitionFunc += this.ControlTurnStartOpponent;
                return NullVfx.GetInstance();
            };

            this.BattleEnemy.OnTurnEndFinish += () =>
            {
                if (this.IsVirtualBattle || this.IsRecovery)
                {
                    return NullVfx.GetInstance();
                }
                this._turnTransitionFunc = null;
                this._turnTransitionFunc += this.ControlTurnStartPlayer;
                return NullVfx.GetInstance();
            };
        }

        /// <summary>
        /// 戦闘時プレイヤー生成時通信イベントをセットアップ
        /// </summary>
        protected override void SetupBattlePlayerRegisterEvents(BattlePlayerBase battlePlayer)
        {
            // Nothing to do
        }

        protected override void SetupNetworkActionProcessorEvent(Wizard.Battle.ActionProcessor processor, bool isPlayer)
        {
            // Noting to do
        }

        #endregion バトル開始セットアップードメソッド

        #region 再開周り

        /// <summary>フィールド・手札セットアップ</summary>
        public override void SetupFieldAndHandAfterRecovery(System.Action onEndRecoveryCallback, Wizard.Battle.Recovery.RecoveryOperationInfo aiBattleRecoveryData = null)
        {
            // Without mulligan info in the recovery data, nothing is rebuilt.
            if (!aiBattleRecoveryData.SetupInfo.HasMulliganInfo)
            {
                return;
            }

            // 消去
            this.BattlePlayer.PlayerBattleView.ClearPlayQueue();
            this.BattleEnemy.BattleEnemyView.ClearPlayQueue();
            // Views of every card in play, hand, deck and reserve are recreated for both players
            // before the board is refreshed.
            this.RecreateCardViews(this.BattlePlayer.InPlayCards);
            this.RecreateCardViews(this.BattlePlayer.HandCardList);
            this.RecreateCardViews(this.BattlePlayer.DeckCardList);
            this.RecreateCardViews(this.BattlePlayer.ReservedCardList);
            this.RecreateCardViews(this.BattleEnemy.InPlayCards);
            this.RecreateCardViews(this.BattleEnemy.HandCardList);
            this.RecreateCardViews(this.BattleEnemy.DeckCardList);
            this.RecreateCardViews(this.BattleEnemy.ReservedCardList);

            // 体力の表示を更新する
            VfxBase healthVfx1 = new RefreshHealthVfx(this.BattlePlayer);
            VfxBase healthVfx2 = new RefreshHealthVfx(this.BattleEnemy);

            ParallelVfxPlayer parallelVfxPlayer = ParallelVfxPlayer.Create(new VfxBase[] {
                this.BattlePlayer.BattleView.Recovery(false),
                this.BattleEnemy.BattleView.Recovery(false),
                healthVfx1,
                healthVfx2,
            });

            // 相手が考え中なら、踏ん反り返る演出を追加
            VfxBase vfx = this.BattleEnemy.IsSelfTurn ? this.BattleEnemy.CreateThinkingVfx(this) : NullVfx.GetInstance();

            // Order: the UI is restored, then board views and health refresh in parallel, then the
            // enemy's hand meshes are hidden, then the thinking effect plays if it is the enemy's
            // turn.
            SequentialVfxPlayer sequentialVfxPlayer = SequentialVfxPlayer.Create(new VfxBase[] {
                RecoveryAfterMulliganPhase.RestoreUI(this),
                parallelVfxPlayer,
                HandViewBase.CreateHideCardMeshesVfx(this.BattleEnemy.HandCardList),
                vfx,
            });
            VfxMgr.RegisterSequentialVfx(sequentialVfxPlayer);
        }

        /// <summary>復帰戦後の再セットアップ</summary>
        public override void RecoveryEnd()
        {
            // Once IsRecovery is cleared, the turn-transition handlers, both earlier and newly
            // added, stop returning early.
            this.IsRecovery = false;

            this.SettingOpponentAliveEvent();
            this.IsStopIntervalCheck = false;

            this.SetUpTurnTransitionEvent();

            this.networkTouchControl.SetEnableTouch();
            // The recovery data is replaced by a live NetworkBattleData. Both mulligan flags, the
            // received data and the enemy-first-turn flag are copied over, and the card-event
            // setup is pointed at the new object.
            var rec = this.networkBattleData;
            this.networkBattleData = new NetworkBattleData(this);
            this.networkBattleData.isPlayerMulliganEnd = rec.isPlayerMulliganEnd;
            this.networkBattleData.isOppoMulliganEnd = rec.isOppoMulliganEnd;
            this.networkBattleData.SetReceiveData(rec.GetReceiveData());
            this.networkBattleData.isEnemyFirstTurn = rec.isEnemyFirstTurn;
            this._networkBattleSetupCardEventBase.OverwriteNetworkBattleData(this.networkBattleData);

            this.SetupCreateBattleCardFunc(false);

            // A new operation manager takes over recovery events from the old one. OperateReceive
            // is rebuilt afterwards, so it uses the new manager.
            var tmpOperateMgr = this.OperateMgr;
            this.OperateMgr = this.CreateOperateMgr();
            this.OperateMgr.SetUpRecoveryEvent(tmpOperateMgr);
            this.StartRecoveryRecording();
            tmpOperateMgr = null;

            this.OperateReceive = new OperateReceive(this, this.RegisterActionManager, this.OperateMgr, this.networkBattleData);

            if (this._phase is NetworkMulliganPhase)
            {
                (this._phase as NetworkMulliganPhase).MulliganEventSetting();
            }

            // The checker and receiver are also switched from the recovery versions to the live
            // ones.
            this.operateReceiveChecker = new OperateReceiveChecker(this, this.networkBattleData);
            this.networkReceiver = new NetworkBattleReceiver(this);

            // イベントの再登録を行う
            this.SetupNetworkEvent(true);
            // The registered card list is cleared only when no special-win effect is set.
            if (this._specialWinVfx == null)
            {
                ClearRegisterCardList();
            }
            // 受信を受け付け始める
            this.BattleEnemy.EnableEnemyAI = true;

            // エモート有効化
            this.BattlePlayer.Emotion.Enable = true;
            this.BattleEnemy.Emotion.Enable = true;

            // If the enemy is mid-turn, its AI is stopped and started again so that it resumes
            // that turn.
            if (this.BattleEnemy.IsSelfTurn)
            {
                this.EnemyAI.StopEnemyAI();
                this.EnemyAI.ExecuteEnemyAI(true);
            }

            // j(w^ω^)し＜通信チェックの同時スタート 2回目
            ConnectionReportTrigger.ConnectionReport(this);

            return;
        }

        protected override void FirstRecoverySetting()
        {
            // Recording starts here only for a fresh battle; a recovered battle starts it in
            // RecoveryEnd.
            if (!this.IsRecovery)
            {
                this.StartRecoveryRecording();
            }
            return;
        }

        /// <summary>背景IDを作成　AI用</summary>
        protected override int CreateBackgroundId()
        {
            // A recovered battle reuses its saved background ID when it is zero or more. Example:
            // a saved ID of -1, or any other contents creator, falls through to a random stage.
            if (this._contentsCreator is Wizard.BattleMgr.RecoveryNetworkBattleMgrContentsCreator)
            {
                var info = ((Wizard.BattleMgr.RecoveryNetworkBattleMgrContentsCreator)this._contentsCreator).RecoveryControllerInstance.AIBattleRecoveryData;
                int fieldId = info.SetupInfo.BackGroundId;
                if (fieldId >= 0)
                {
                    return fieldId;
                }
            }
            return this.CalculationRandomStage();
        }

        /// <summary>Battle終了処理</summary>
        public override void FinishBattle()
        {
            // Finishing the battle only stops the enemy AI here.
            this.EnemyAI.StopEnemyAI();
        }
        #endregion ー再開周り

        public override void RecoveryTimeOutSetting(float extendTime, bool isMulliganEnd, long startTime = -1)
        {
            // Before the mulligan ends, only the mulligan timer is extended. After it, on the
            // enemy's turn, a startTime other than -1 is read as Unix seconds, converted to local
            // time, and passed to restart the AI turn timer.
            if (!isMulliganEnd)
            {
                // マリガンのタイマーを上書きして再開
                if (this.MulliganMgr != null)
                {
                    this.MulliganMgr.GetMulliganInfo().SetExtendTime(extendTime);
                }
            }
            else
            {
                // ターンエンドタイマーを上書きして再開
                if (!this.BattlePlayer.IsSelfTurn)
                {
                    // 相手ターンの場合
                    if (startTime != -1)
                    {
                        // AIの場合はタイムスタンプを渡すのだ
                        this._aiTurnControl.SetAndStartTurnTimer(System.DateTimeOffset.FromUnixTimeSeconds(startTime).LocalDateTime);
                    }
                }
                else
                {
                    // The controller is created from the turn-end button when missing. A countdown
                    // is started only if none is running, so a repeated call just extends the
                    // time.
                    if(this.turnEndTimeController == null)
                    {
                        TurnEndButtonUI turnEndButtonUI = this.SBattleLoad.m_TurnEndBtnUI.GetComponent<TurnEndButtonUI>();
                        this.turnEndTimeController = new TurnEndTimeController(this, this.BattlePlayer, turnEndButtonUI);
                    }
                    if (!this.turnEndTimeController.IsCountdownRunning())
                    {
                        this.turnEndTimeController.StartCountDown("SetTimeoutSetting");
                    }
                    this.turnEndTimeController.SetExtendTime(extendTime);
                }
            }
        }

        /// <summary>復帰戦時マリガンタイマー上書き用のイベントセットアップ</summary>
        public void SetupMulliganLaunchCompleteEvent()
        {
            this._contentsCreator.RecoveryRecordManager.SetupMulliganStartTimeRecorderEvent(this);
        }

        /// <summary>バトル開始時演出</summary>
        public override VfxBase StartBattle()
        {
            // ターン数は1で固定
            LocalLog.SetLastTraceLogTurn(1);
            // The main phase change is registered first, then the first turn of whichever side
            // goes first.
            SequentialVfxPlayer play = SequentialVfxPlayer.Create();
            play.Register(this.ChangePhase(PhaseCreator.CreateMainPhase()));

            if (this.IsFirst)
            {
                play.Register(this.BattlePlayer.StartTurnControl("AIFirst"));
            }
            else
            {
                play.Register(this.BattleEnemy.StartTurnControl());
            }

            return play;
        }

        public override void SetupEnemyAI()
        {
            // The AI loads buffered battle state before being bound to both players. While
            // recovering, it stays disabled until RecoveryEnd.
            EnemyAI enemyAi = new RankMatchEnemyAI();
            enemyAi.LoadBufferedBattleState();
            this.EnemyAI = enemyAi;
            this.EnemyAI.InitOnGame(this.BattleEnemy, this.BattlePlayer);
            if (!this.IsRecovery)
            {
                this.BattleEnemy.EnableEnemyAI = true;
            }
        }

        public override VfxWith<BattleCardBase> MetamorphoseCard(int cardId, bool isPlayer, int addIndex, SkillBase skill)
        {
            // A transformed card is created with placement state None. The third flag is set when
            // the skill's target filter is a chosen-cards filter.
            BattleManagerBase.CardCreateInfo cardCreateInfo = new BattleManagerBase.CardCreateInfo(
                cardId,
                isPlayer,
                skill.ApplyingTargetFilter is SkillTargetChosenCardsFilter,
                NetworkBattleDefine.NetworkCardPlaceState.None,
                false,
                skill);
            BattleManagerBase.IndexInfo indexInfo = new BattleManagerBase.IndexInfo(addIndex);

            return this.CreateBattleCardWithGameObject(cardCreateInfo, indexInfo);
        }

        public override VfxWith<BattleCardBase> CreateBattleCardWithGameObject(
            BattleManagerBase.CardCreateInfo info,
            BattleManagerBase.IndexInfo indexInfo,
            int repeatCount = -1,
            bool isVirtual = false,
            bool isActualCard = false)
        {
            CardParameter cardParameter = CardMaster.GetInstanceForBattle().GetCardParameterFromId(info.Id);

            BattlePlayerBase battlePlayer = this.GetBattlePlayer(info.IsPlayer);

            int index = this.SetupCardIndex(battlePlayer, indexInfo.AddIndex);
            
            // ゲームオブジェクト生成
            UnityEngine.GameObject cardObject = null;
            // The game object and materials are skipped only for virtual cards during recovery.
            // Any virtual card also skips resource loading and returns a null effect.
            if (!this.IsRecovery || !isVirtual)
            {
                cardObject = this.CreateBaseCardGameObject(cardParameter, info.IsPlayer, index);
            }

            BattleCardBase battleCard = this.CreateBattleCard(
                info.Id,
                info.IsPlayer,
                cardObject,
                cardParameter,
                battlePlayer,
                index);
            if (!this.IsRecovery || !isVirtual)
            {
                this.SetupCardObjectMaterials(cardObject, battleCard);
            }

            return new VfxWith<BattleCardBase>(
                isVirtual ? NullVfx.GetInstance() : battleCard.LoadResource(),
                battleCard);
        }

        /// <summary>
        /// The flag is set in InitiateGameEndSequence, so once the result is being sent, the
        /// disconnect display handlers from ChangePhase can no longer toggle touch and view.
        /// </summary>
        protected override void ControlDisconnectOffTouchAndView(bool flag)
        {
            // 最後の通信が始まったらフラグを切り替えないようにする
            if (this._sendFinshBattleTask)
            {
                return;
            }
            base.ControlDisconnectOffTouchAndView(flag);
        }

        /// <summary>リタイア</summary>
        public override void PlayRetire()
        {
            // AI通信戦復帰データファイルが存在するとき、復帰用データを読み込んでからファイルを削除する
            if (Wizard.Battle.Recovery.RecoveryRecordManagerBase.IsExistsAINetworkRecoveryFile())
            {
                GameMgr.GetIns().GetDataMgr().SetRecoveryData(
                   Wizard.Battle.Recovery.RecoveryOperationInfo.ReadRecoveryFile(
                        Wizard.Battle.Recovery.OperationRecorderBase.RecordDirectoryPath + Wizard.Battle.Recovery.RecoveryRecordManagerBase.DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME));

                Wizard.Battle.Recovery.RecoveryRecordManagerBase.DeleteRecoveryFile();
            }
            
            // Base retire runs whether or not a recovery file existed.
            base.PlayRetire();
        }
    }
}
