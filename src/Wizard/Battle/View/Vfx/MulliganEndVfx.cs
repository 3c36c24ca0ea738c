/*
 * Closes the mulligan in order. It hides the mulligan title and both center UIs, plays the
 * player's end-draw and each player hand card's cost effect, and waits 0.4 seconds. It then loads
 * the opponent's hand card resources and moves those cards to the hand.
 */
using System.Collections.Generic;
using Wizard.Battle.Mulligan;

namespace Wizard.Battle.View.Vfx
{
  public class MulliganEndVfx : SequentialVfxPlayer
  {
    private readonly MulliganInfoControl m_MlgInfoCtrl;
    private readonly BattlePlayerBase _battlePlayer;
    private readonly BattlePlayerBase _battleEnemy;

    public MulliganEndVfx(MulliganInfoControl mulliganControl, BattlePlayerBase battlePlayer, BattlePlayerBase battleEnemy)
    {
      m_MlgInfoCtrl = mulliganControl;
      _battlePlayer = battlePlayer;
      _battleEnemy = battleEnemy;
      Register(HideMulliganCenterUI());
      Register(HandCardReady());
    }
    private VfxBase HideMulliganCenterUI()
    {
      return InstantVfx.Create(() =>
      {
        m_MlgInfoCtrl.HideMulliganTitle();
        m_MlgInfoCtrl.HideMulliganCenterUI();
        m_MlgInfoCtrl.HideMulliganOpponentCenterUI();
      });
    }

    private VfxBase HandCardReady()
    {
      SequentialVfxPlayer EndMulliganHandDeckVfx = SequentialVfxPlayer.Create();
      EndMulliganHandDeckVfx.Register(new PlayerEndDrawVfx(_battlePlayer.HandCardList));
      foreach (BattleCardBase card in _battlePlayer.HandCardList)
        EndMulliganHandDeckVfx.Register(card.CalcHandCost(true).Vfx);
      EndMulliganHandDeckVfx.Register(WaitVfx.Create(0.4f));
      // The enemy hand is read when this step runs, and the load effects are registered onto this
      // same sequential player at that moment.
      EndMulliganHandDeckVfx.Register(InstantVfx.Create(() =>
      {
        foreach (BattleCardBase battlefieldModelData in _battleEnemy.HandCardList)
        {
          VfxBase vfx = battlefieldModelData.LoadResource();
          EndMulliganHandDeckVfx.Register(vfx);
        }
      }));
      // A copy of the enemy hand list is passed, so later changes to the hand do not alter which
      // cards this effect animates.
      EndMulliganHandDeckVfx.Register(new OpponentDrawCardToHandVfx(new List<BattleCardBase>(_battleEnemy.HandCardList), 0.3f, false));
      return EndMulliganHandDeckVfx;
    }
  }
}
