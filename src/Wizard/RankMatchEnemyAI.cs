/*
 * Enemy AI for rank matches: it suppresses emotes, runs a per-turn timer coroutine and keeps
 * _isStackAction in step with the operation queue. Each frame, the timer measures elapsed time
 * with a Stopwatch. It adds to thinking time and counts down the thinking interval only once the
 * VFX manager reports finished. After more than 7 seconds outside weak logic with an empty queue,
 * it calls ChangeWeakLogic. Play, evolve and target-select operations start a random thinking
 * interval. Queue changes and finished operations recompute the stack flag, and retiring or ending
 * the turn stops the timer coroutine.
 */
using System.Collections;   // IEnumerator使用に必要
using System.Collections.Generic;   // List操作
using System.Diagnostics;
using UnityEngine;  // Random使用に必要
using static ClassCharaPrm;    // CharacterのenumのEmotionTypeを使用
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.View.Anim;
using Wizard.Memory;

namespace Wizard
{
    public class RankMatchEnemyAI : EnemyAI
    {
        public override bool IsStackAction { get { return this._isStackAction; } }
        public override bool IsConnectNetwork { get { return this._isConnectNetwork; } }

        /// <summary>
        /// Reset and restarted each time the timer coroutine begins, so it times the current run
        /// only.
        /// </summary>
        Stopwatch _turnTimeStopWatch = new Stopwatch();

        public RankMatchEnemyAI()
        {
            IsRankMatchAI = true;
        }

        //常に空のVfxBaseを返すようにする（リプレイ操作が存在しないので絵文字処理を一部抑制する）
        public override VfxBase GetEmote(AIEmoteCmdType cmdType, AISituationInfo situation = null, ClassCharaPrm.EmotionType receivedEmoteType = EmotionType.NULL, int emoteInput = -1)
        {
            return NullVfx.GetInstance();
        }

        // virtual防衛タイマー（忙しさで無限ループしないようにする）
        protected override IEnumerator WeakLogicTimerCoroutine()
        {
            // elapsedTimeMilliSec holds seconds per frame and currentMilliSec holds total
            // milliseconds, as computed below.
            float elapsedTimeMilliSec = 0;
            float currentMilliSec = 0;
            float _timeOverLogicSec2 = 0;
            float currentTimeOverLogicSec = 0;

            _elapsedThinkingTime = 0;
            _currentThinkingIntervalTime = 0;

            _isRunTurnEndLimitTimer = false;
            _turnStartVfxFinishTime = 0;
            _elapsedTurnTimeAfterTurnStartVfx = 0;

            _turnTimeStopWatch.Reset();
            _turnTimeStopWatch.Start();

            while (true)
            {
                yield return null;

                if (IsBattleEnd)
                {
                    yield break;
                }

                // Example: 2000 ms on the last frame and 2016.7 ms now give 0.0167 s for this
                // frame.
                elapsedTimeMilliSec = (float)(_turnTimeStopWatch.Elapsed.TotalMilliseconds - currentMilliSec) / 1000;
                currentMilliSec     =  (float)_turnTimeStopWatch.Elapsed.TotalMilliseconds;

                // Total seconds since the stopwatch started, on the same scale as
                // _turnStartVfxFinishTime.
                _timeOverLogicSec2 = currentMilliSec / 1000;

                if (_isRunTurnEndLimitTimer){
                    _elapsedTurnTimeAfterTurnStartVfx = _timeOverLogicSec2 - _turnStartVfxFinishTime;
                }
                
                if (battleMgr.VfxMgr.IsEnd){// TurnStartVFX中は思考出来ないので、TurnStartVFX再生終了まで思考時間Timerを加算しない。
                    
                    if (_enabledThinkingCounter){
                        _elapsedThinkingTime += elapsedTimeMilliSec;
                    }

                    if (IsThinkingInterval){
                    _currentThinkingIntervalTime -= elapsedTimeMilliSec;    // 経過時間を減算
                    }

                    // Records the first frame on which the VFX manager has ended, once per timer
                    // run; later frames measure _elapsedTurnTimeAfterTurnStartVfx from this point.
                    if (_isRunTurnEndLimitTimer == false){
                        _turnStartVfxFinishTime = _timeOverLogicSec2;
                        _isRunTurnEndLimitTimer = true;
                    }
                }

                // サボってると自動OP
                if (!IsRunWeakLogic)
                {
                    // This counter grows even while VFX plays; only the check below waits for VFX
                    // to end.
                    currentTimeOverLogicSec += elapsedTimeMilliSec;

                    // The value is truncated, so 7.9 s gives 7 and does not pass the check, while
                    // 8.0 s does.
                    _timeOverLogicSec = (int)currentTimeOverLogicSec;

                    if (_timeOverLogicSec > 7)
                    {
                        if(battleMgr.VfxMgr.IsEnd){// TurnStartVFX中に忙しく出来るはずがないので、TurnStartVFX再生終了まで忙しさ判定Timerを加算しない。

                            //アクションスタックが「ない状態」で、一定時間保持したら忙しさフラグを下げる
                            if (AIOperationQueue.Count <= 0)
                            {
                                ChangeWeakLogic();
                                // The counter resets only after ChangeWeakLogic; while the queue
                                // is non-empty, it keeps growing and fires as soon as the queue
                                // drains.
                                currentTimeOverLogicSec = 0;
                            }
                        }
                    }
                }
            }
        }

        //リタイア処理
        public override void Retire()
        {
            //動いているコルーチンをすべて止める
            EnemyAICoroutine.GetInstance().StopAllCoroutines();
            BattleCoroutine battleCoroutine = BattleCoroutine.GetInstance();
            // Clearing the handle keeps OnBeforeTurnEnd from stopping the same coroutine again.
            if (this.weakLogicCoroutine != null){
                battleCoroutine.StopCoroutine(this.weakLogicCoroutine);   // 防衛タイマー停止
                this.weakLogicCoroutine = null;
            }

            // Registered before the death check, so it runs even when the own class is already
            // dead.
            battleMgr.VfxMgr.RegisterImmediateVfx(new CanNotTouchCardVfx(true, false));

            if (battleMgr.GetBattlePlayer(true).Class.IsDead){ return; }    //自キャラクターが死亡しているならReturn

            // Both are sequential, so the game-end sequence starts only after the retire death
            // VFX.
            battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.DeadClass(false, BattleManagerBase.FINISH_TYPE.RETIRE));

            // ゲーム終了演出フラグをセットする
            battleMgr.VfxMgr.RegisterSequentialVfx(Wizard.Battle.View.Vfx.InstantVfx.Create(() => { battleMgr.InitiateGameEndSequence(true); }));
        }

        // 通信切断
        public override void Disconnect()
        {
            // Read back through IsConnectNetwork.
            _isConnectNetwork = false;
        }

        // 再接続
        public override void Reconnect()
        {
            _isConnectNetwork = true;
        }

        public override void CleanupStackedAction()
        {
            // The stop flag is set before the queue is flushed; the overridden
            // ExecuteActionOperationQueue then recomputes the stack flag.
            IsStopThinkingLogic = true;
            ExecuteActionOperationQueue();
        }

        public override void RegistActionOperationQueue(System.Action action)
        {
            base.RegistActionOperationQueue(action);

            // Rechecked after the base call, so the flag reflects the action just queued.
            CheckIsStackAction();
        }

        public override void ExecuteActionOperationQueue()
        {
            base.ExecuteActionOperationQueue();

            CheckIsStackAction();
        }

        protected override void OnBeforeTurnEnd()
        {
            //防衛タイマーが動いているならば止める
            if(this.weakLogicCoroutine != null){
                BattleCoroutine.GetInstance().StopCoroutine(this.weakLogicCoroutine);
                this.weakLogicCoroutine = null;
            }
        }

        protected override void OprEvolutionAction(AIVirtualCard card)
        {
            this.SetupThinkingInterval();
            this.isUsedEvo = true;
            // Evolution uses the stored bestPlayPtn instead of a pattern passed in.
            this.SelectSkillTarget(card, AIOperationType.EVOLVE, this.bestPlayPtn);
        }

        protected override void OprPlayAction(AIVirtualCard card, List<int> playPtn)
        {
            SetupThinkingInterval();

            //プレイスキップロック解除
            this.IsLockPlaySkip = false;

            this._isSetCardReady = false;
            SelectSkillTarget(card, AIOperationType.PLAY, playPtn);
            this._isSetCardReady = true; // 被ライフ計算をセットカード前から考慮するため
        }

        protected override void OnFinishOprAttack()
        {
            CheckIsStackAction();
        }

        protected override void OnFinishOprTargetSelect()
        {
            SetupThinkingInterval();
            CheckIsStackAction();
        }

        /// <summary>
        /// True exactly when at least one operation is queued.
        /// </summary>
        protected override void CheckIsStackAction()
        {
            // 今回はランクマなので、カードアニメーションは見せない
            this._isStackAction = this.AIOperationQueue.Count > 0;
        }
        /// <summary>
        /// 思考のインターバルをセットアップする
        /// </summary>
        protected override void SetupThinkingInterval()
        {
            // While this is false, the timer coroutine does not add to _elapsedThinkingTime.
            _enabledThinkingCounter = false;

            float setTime = Random.Range(0.0f, 3.0f);
            
            // If the thinking time so far already covers the draw, there is no wait. A 2.4 s draw
            // after 3.1 s of thinking gives 0; after 1.0 s, the timer counts down 2.4 s.
            setTime = setTime <= _elapsedThinkingTime ? 0f:setTime;

            _currentThinkingIntervalTime = setTime;
        }
    }
}
