/*
 * Runs the player's mulligan opening in order: draws the cards, waits 0.5 seconds, shows the
 * mulligan UI, waits 0.1 seconds, shows the timer UI, then waits once more.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.Mulligan;

namespace Wizard.Battle.View.Vfx
{
  public class PlayerMulliganDrawVfx : SequentialVfxPlayer
  {
    private const float MULLIGAN_WAIT_TIME = 1f;
    private const float TIMER_WAIT_TIME = 0.1f;
    public PlayerMulliganDrawVfx(IEnumerable<BattleCardBase> cardsDrawn, MulliganInfoControl mulliganInfoControl)
    {
      var drawVfx = new PlayerMulliganDrawCardVfx(cardsDrawn);
      Register(drawVfx);
      Register(WaitVfx.Create(MULLIGAN_WAIT_TIME / 2));
      Register(InstantVfx.Create(() => { mulliganInfoControl.ShowMulliganUI(); }));
      Register(WaitVfx.Create(TIMER_WAIT_TIME));
      Register(InstantVfx.Create(() => { mulliganInfoControl.ShowTimerUI(); }));
      // MULLIGAN_WAIT_TIME / 4 * 1.6 is 0.25 * 1.6 = 0.4 seconds after the timer appears.
      Register(WaitVfx.Create((MULLIGAN_WAIT_TIME / 4) * 1.6f));
    }
  }
}
