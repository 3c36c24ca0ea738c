using System;
using System.Collections.Generic;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// The opening hand and its one swap: deal, let each side pick cards to put back, then draw as
    /// many again.
    /// </summary>
    public interface IMulliganMgr
    {
        Action OnSubmit { get; set; }
        PlayerMulliganCtrl PlayerMlgCtrl { get; }
        OpponentMulliganCtrl OpponentMlgCtrl { get; }
        VfxBase StartDeal(List<int> playerDealIdxList, List<int> oppoDealIdxList, SkillProcessor skillProcessor);
        VfxBase InitMulligan(MulliganInfoControl mulliganInfo, IPlayerView view);
        VfxBase Submit(BattleManagerBase m_BtlMgrIns);
        VfxBase EnemyChangeCardVfx(BattleManagerBase btlMgrIns);
        VfxBase CompleteMulligan(BattleManagerBase m_BtlMgrIns);
        VfxBase MulliganStartDraw(bool firstAttack, SkillProcessor skillProcessor);
        VfxBase RecoverMulligan(bool didPlayerSubmitMulligan, BattleManagerBase battleMgr);
        MulliganInfoControl GetMulliganInfo();
    }
}
