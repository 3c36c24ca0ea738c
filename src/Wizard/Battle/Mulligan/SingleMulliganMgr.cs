using System.Collections.Generic;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// The mulligan against the computer: the user puts back the cards in AbandonList and draws as
    /// many; the computer puts back what its AI chooses. When the time to choose runs out, the
    /// choice so far is submitted.
    /// </summary>
    public class SingleMulliganMgr : MulliganMgrBase
    {
        /// <summary>The cards the user puts back (the user's control's list).</summary>
        public List<BattleCardBase> AbandonList { get { return PlayerMlgCtrl.AbandonList; } }

        public SingleMulliganMgr()
        {
            InitMulligan(null, null);
        }

        public override VfxBase InitMulligan(MulliganInfoControl mulliganInfo, IPlayerView view)
        {
            var battleMgr = BattleManagerBase.GetIns();
            if (_mulliganInfo != null)
            {
                _mulliganInfo.OnTimeUp -= SubmitOnTimeUp;
            }
            _mulliganInfo = mulliganInfo;
            if (_mulliganInfo != null)
            {
                _mulliganInfo.OnTimeUp += SubmitOnTimeUp;
            }
            PlayerMlgCtrl = new PlayerMulliganCtrl(battleMgr.BattlePlayer, mulliganInfo, view);
            _opponentMulliganControl = new OpponentMulliganCtrl(battleMgr.BattleEnemy, mulliganInfo, false);
            return NullVfx.GetInstance();
        }

        private void SubmitOnTimeUp()
        {
            BattleManagerBase.GetIns().MulliganSubmit();
        }

        /// <summary>The user's marked cards are swapped, and the swap recorded.</summary>
        public override VfxBase PlayerChangeCardVfx(BattleManagerBase btlMgrIns)
        {
            List<BattleCardBase> changeCardList = null;
            List<int> abandonPosIndex = null;
            PlayerMlgCtrl.GetAbandonCardList(btlMgrIns, ref changeCardList, ref abandonPosIndex);
            var vfx = PlayerMlgCtrl.SubmitMulliganVfx(changeCardList);
            btlMgrIns.BattlePlayer.CallRecordingMulligan(changeCardList, PlayerMlgCtrl.GetMulliganAfterCardIndexList());
            return vfx;
        }

        /// <summary>The computer puts back the cards its AI chooses (with no AI it keeps its hand).</summary>
        public override VfxBase EnemyChangeCardVfx(BattleManagerBase btlMgrIns)
        {
            if (btlMgrIns.EnemyAI != null)
            {
                var chosen = new List<BattleCardBase>();
                btlMgrIns.EnemyAI.Mulligan(chosen, btlMgrIns.BattleEnemy, btlMgrIns.BattlePlayer);
                foreach (var card in chosen)
                {
                    _opponentMulliganControl.RegisterAbandonCard(card);
                }
            }
            List<BattleCardBase> changeCardList = null;
            List<int> abandonPosIndex = null;
            _opponentMulliganControl.GetAbandonCardList(btlMgrIns, ref changeCardList, ref abandonPosIndex);
            var vfx = _opponentMulliganControl.SubmitMulliganVfx(changeCardList);
            btlMgrIns.BattleEnemy.CallRecordingMulligan(changeCardList, _opponentMulliganControl.GetMulliganAfterCardIndexList());
            return vfx;
        }

        protected override void StartTimeout()
        {
            if (_mulliganInfo != null)
            {
                _mulliganInfo.ShowTimerUI();
            }
        }

        protected override void StopTimeout()
        {
            if (_mulliganInfo != null)
            {
                _mulliganInfo.SetPlayerReady();
            }
        }
    }
}
