using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.Mulligan;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>
    /// The mulligan of a realtime battle. This side's choice is sent when submitted; the other
    /// side's comes as a message. Once both are known the two swaps are made, the first player's
    /// first (so both screens draw alike), and the turns start.
    /// </summary>
    public class NetworkMulliganPhase : PhaseBase
    {
        protected readonly NetworkBattleManagerBase _networkBattleMgr;
        private bool _isPlayerSubmitted;
        private bool _isCompleted;

        public NetworkMulliganPhase(NetworkBattleManagerBase battleMgr) : base(battleMgr)
        {
            _networkBattleMgr = battleMgr;
        }

        private MulliganMgrBase MulliganMgr
        {
            get { return _battleMgr.MulliganMgr as MulliganMgrBase; }
        }

        public override VfxBase Setup()
        {
            MulliganEventSetting();
            return MulliganMgr.MulliganStartDraw(_battleMgr.IsFirst, new SkillProcessor());
        }

        /// <summary>Hooks the user's submit (again, after a rebuilt battle went live).</summary>
        public void MulliganEventSetting()
        {
            _battleMgr.OnSubmitMulligan -= Submit;
            _battleMgr.OnSubmitMulligan += Submit;
        }

        /// <summary>The user's choice is final: it is sent, and kept until the other side's comes.</summary>
        private void Submit()
        {
            if (_isPlayerSubmitted)
            {
                return;
            }
            _isPlayerSubmitted = true;
            List<int> swapIndexes = MulliganMgr.PlayerMlgCtrl.AbandonList.Where(c => _battleMgr.BattlePlayer.HandCardList.Contains(c)).Select(c => c.Index).ToList();
            NetworkBattleData data = _networkBattleMgr.networkBattleData;
            data.playerSwapIndexes = swapIndexes;
            data.isPlayerMulliganEnd = true;
            if (!_battleMgr.IsRecovery && _networkBattleMgr.NetworkSender != null)
            {
                _networkBattleMgr.NetworkSender.SendSwap(swapIndexes);
            }
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            NetworkBattleData data = _networkBattleMgr.networkBattleData;
            if (_isCompleted || !data.isPlayerMulliganEnd || !data.isOppoMulliganEnd || data.playerSwapIndexes == null || data.oppoSwapIndexes == null)
            {
                return Stay();
            }
            _isCompleted = true;
            SequentialVfxPlayer sequence = SequentialVfxPlayer.Create();
            MarkAbandon(MulliganMgr.PlayerMlgCtrl, _battleMgr.BattlePlayer, data.playerSwapIndexes);
            if (!_battleMgr.IsFirst)
            {
                // The opponent went first: its swap is made before this side's.
                MarkAbandon(MulliganMgr.OpponentMlgCtrl, _battleMgr.BattleEnemy, data.oppoSwapIndexes);
                sequence.Register(MulliganMgr.EnemyChangeCardVfx(_battleMgr));
            }
            else
            {
                MarkAbandon(MulliganMgr.OpponentMlgCtrl, _battleMgr.BattleEnemy, data.oppoSwapIndexes);
            }
            sequence.Register(MulliganMgr.Submit(_battleMgr));
            sequence.Register(MulliganMgr.CompleteMulligan(_battleMgr));
            sequence.Register(_battleMgr.StartBattle());
            // StartBattle moved the battle on to its turns; this phase names no next one.
            return new VfxWith<IPhase>(sequence, null);
        }

        /// <summary>Marks the cards of the given indexes (and only those) to be put back.</summary>
        private static void MarkAbandon(MulliganCtrlBase control, BattlePlayerBase side, List<int> indexes)
        {
            foreach (BattleCardBase card in control.AbandonList.ToList())
            {
                control.RegisterAbandonCard(card);
            }
            foreach (BattleCardBase card in side.HandCardList.Where(c => indexes.Contains(c.Index)).ToList())
            {
                control.RegisterAbandonCard(card);
            }
        }

        public override VfxBase Teardown()
        {
            _battleMgr.OnSubmitMulligan -= Submit;
            return NullVfx.GetInstance();
        }
    }
}
