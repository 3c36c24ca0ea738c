using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>
    /// A realtime battle rebuilt after its mulligan: the phase lasts while the recorded operations
    /// are played again, then the turns go on where they were.
    /// </summary>
    public class RecoveryAfterMulliganPhase : PhaseBase
    {
        private readonly System.Func<IPhase> _createNext;

        public RecoveryAfterMulliganPhase(BattleManagerBase battleMgr, System.Func<IPhase> createNext) : base(battleMgr)
        {
            _createNext = createNext;
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            return _battleMgr.IsRecovery ? Stay() : GoTo(_createNext());
        }

        /// <summary>The battle screen of the running turns: the mulligan's screen goes, the turn end button shows whose turn it is.</summary>
        public static VfxBase RestoreUI(BattleManagerBase battleMgr)
        {
            return InstantVfx.Create(() =>
            {
                MulliganInfoControl mulliganInfo = battleMgr.MulliganMgr != null ? battleMgr.MulliganMgr.GetMulliganInfo() : null;
                if (mulliganInfo != null)
                {
                    mulliganInfo.HideMulliganTitle();
                    mulliganInfo.HideMulliganCenterUI();
                    mulliganInfo.HideMulliganOpponentCenterUI();
                }
                if (battleMgr.BattlePlayer.PlayerBattleView != null && battleMgr.BattlePlayer.PlayerBattleView.TurnEndButtonUI != null)
                {
                    battleMgr.BattlePlayer.PlayerBattleView.TurnEndButtonUI.ChangeButtonView(battleMgr.BattlePlayer.IsSelfTurn);
                }
            });
        }
    }

    /// <summary>
    /// A realtime battle rebuilt before this side submitted its mulligan: it waits for the rebuild
    /// (RecoveryEnd), then the mulligan goes on.
    /// </summary>
    public class RecoveryNetworkBeforeSubmitMulliganPhase : PhaseBase
    {
        private readonly System.Func<IPhase> _createNext;
        private bool _isRecoveryEnd;

        public RecoveryNetworkBeforeSubmitMulliganPhase(BattleManagerBase battleMgr, System.Func<IPhase> createNext) : base(battleMgr)
        {
            _createNext = createNext;
        }

        public void RecoveryEnd()
        {
            _isRecoveryEnd = true;
        }

        public override VfxWith<IPhase> Update(float dt)
        {
            return _isRecoveryEnd ? GoTo(_createNext()) : Stay();
        }
    }
}
