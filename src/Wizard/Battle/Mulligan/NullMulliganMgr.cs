using System;
using System.Collections.Generic;

namespace Wizard.Battle.Mulligan
{
    public class NullMulliganMgr : IMulliganMgr
    {
        /// <summary>
        /// Only stored: nothing in this class ever invokes the assigned callback.
        /// </summary>
        public Action OnSubmit { get; set; }
        /// <summary>
        /// Always null here, so callers must null-check before touching either mulligan controller.
        /// </summary>
        public Wizard.Battle.Mulligan.PlayerMulliganCtrl PlayerMlgCtrl { get { return null; } }
        public Wizard.Battle.Mulligan.OpponentMulliganCtrl OpponentMlgCtrl { get { return null; } }
        /// <summary>
        /// The deal index lists and the skill processor are not read, so no cards are dealt.
        /// </summary>
        public Wizard.Battle.View.Vfx.VfxBase StartDeal(List<int> playerDealIdxList, List<int> oppoDealIdxList, SkillProcessor skillProcessor)
        {
            return Wizard.Battle.View.Vfx.NullVfx.GetInstance();
        }
        public Wizard.Battle.View.Vfx.VfxBase InitMulligan(MulliganInfoControl mulliganInfo, Wizard.Battle.View.IPlayerView view)
        {
            return Wizard.Battle.View.Vfx.NullVfx.GetInstance();
        }
        public Wizard.Battle.View.Vfx.VfxBase Submit(BattleManagerBase m_BtlMgrIns)
        {
            return Wizard.Battle.View.Vfx.NullVfx.GetInstance();
        }
        public Wizard.Battle.View.Vfx.VfxBase EnemyChangeCardVfx(BattleManagerBase btlMgrIns)
        {
            return Wizard.Battle.View.Vfx.NullVfx.GetInstance();
        }
        public Wizard.Battle.View.Vfx.VfxBase CompleteMulligan(BattleManagerBase m_BtlMgrIns)
        {
            return Wizard.Battle.View.Vfx.NullVfx.GetInstance();
        }
        public Wizard.Battle.View.Vfx.VfxBase MulliganStartDraw(bool firstAttack, SkillProcessor skillProcessor)
        {
            return Wizard.Battle.View.Vfx.NullVfx.GetInstance();
        }
        public Wizard.Battle.View.Vfx.VfxBase RecoverMulligan(bool didPlayerSubmitMulligan, BattleManagerBase battleMgr)
        {
            return Wizard.Battle.View.Vfx.NullVfx.GetInstance();
        }
        /// <summary>
        /// Null here, unlike the VfxBase methods, so callers must check the result.
        /// </summary>
        public MulliganInfoControl GetMulliganInfo()
        {
            return null;
        }
    }
}
