using System;
using System.Collections.Generic;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// The mulligan of both sides: each draws its opening hand, marks cards to put back, and on
    /// submit both swap; then the battle's turns may start.
    /// </summary>
    public abstract class MulliganMgrBase : IMulliganMgr
    {
        protected MulliganInfoControl _mulliganInfo;
        protected OpponentMulliganCtrl _opponentMulliganControl;
        private bool _isSubmitted;

        public Action OnSubmit { get; set; }
        public PlayerMulliganCtrl PlayerMlgCtrl { get; protected set; }
        public OpponentMulliganCtrl OpponentMlgCtrl { get { return _opponentMulliganControl; } }

        public bool IsSubmitted { get { return _isSubmitted; } }

        /// <summary>Makes the two sides' controls for the screen and the user's view.</summary>
        public abstract VfxBase InitMulligan(MulliganInfoControl mulliganInfo, IPlayerView view);

        public abstract VfxBase PlayerChangeCardVfx(BattleManagerBase btlMgrIns);
        public abstract VfxBase EnemyChangeCardVfx(BattleManagerBase btlMgrIns);

        /// <summary>Starts and stops the time the user has to choose.</summary>
        protected abstract void StartTimeout();
        protected abstract void StopTimeout();

        public MulliganInfoControl GetMulliganInfo()
        {
            return _mulliganInfo;
        }

        /// <summary>Both sides draw their opening hands; the time to choose starts.</summary>
        public virtual VfxBase MulliganStartDraw(bool firstAttack, SkillProcessor skillProcessor)
        {
            _isSubmitted = false;
            var sequence = SequentialVfxPlayer.Create();
            sequence.Register(PlayerMlgCtrl.StartMulliganVfx(skillProcessor));
            sequence.Register(_opponentMulliganControl.StartMulliganVfx(skillProcessor));
            sequence.Register(InstantVfx.Create(StartTimeout));
            return sequence;
        }

        /// <summary>Deals each side the cards at the given places of its deck, as a replay does.</summary>
        public virtual VfxBase StartDeal(List<int> playerDealIdxList, List<int> oppoDealIdxList, SkillProcessor skillProcessor)
        {
            var battleMgr = BattleManagerBase.GetIns();
            Deal(battleMgr.BattlePlayer, playerDealIdxList);
            Deal(battleMgr.BattleEnemy, oppoDealIdxList);
            return NullVfx.GetInstance();
        }

        private static void Deal(BattlePlayerBase player, List<int> indexes)
        {
            var cards = new List<BattleCardBase>();
            foreach (int index in indexes)
            {
                var card = player.DeckCardList.Find(c => c.Index == index);
                if (card != null)
                {
                    cards.Add(card);
                }
            }
            player.MoveToHand(cards);
        }

        /// <summary>The user's choice is final: both sides swap their marked cards.</summary>
        public virtual VfxBase Submit(BattleManagerBase m_BtlMgrIns)
        {
            if (_isSubmitted)
            {
                return NullVfx.GetInstance();
            }
            _isSubmitted = true;
            StopTimeout();
            var sequence = SequentialVfxPlayer.Create();
            sequence.Register(PlayerChangeCardVfx(m_BtlMgrIns));
            sequence.Register(EnemyChangeCardVfx(m_BtlMgrIns));
            OnSubmit?.Invoke();
            return sequence;
        }

        /// <summary>The mulligan is over: the screen goes and the hands show their costs.</summary>
        public virtual VfxBase CompleteMulligan(BattleManagerBase m_BtlMgrIns)
        {
            var sequence = SequentialVfxPlayer.Create();
            if (_mulliganInfo != null)
            {
                var info = _mulliganInfo;
                sequence.Register(InstantVfx.Create(() =>
                {
                    info.HideMulliganTitle();
                    info.HideMulliganCenterUI();
                    info.HideMulliganOpponentCenterUI();
                }));
            }
            sequence.Register(m_BtlMgrIns.BattlePlayer.UpdateHandCardsCost(false));
            return sequence;
        }

        /// <summary>A resumed battle takes up the mulligan where it was.</summary>
        public virtual VfxBase RecoverMulligan(bool didPlayerSubmitMulligan, BattleManagerBase battleMgr)
        {
            _isSubmitted = didPlayerSubmitMulligan;
            return NullVfx.GetInstance();
        }
    }
}
