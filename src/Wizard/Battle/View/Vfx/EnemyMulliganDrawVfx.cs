/*
 * Enemy mulligan draw effect that passes the drawn cards straight to the opponent mulligan draw
 * base.
 */
using System.Collections.Generic;

namespace Wizard.Battle.View.Vfx
{
  public class EnemyMulliganDrawVfx : OpponentMulliganDrawCardVfx
  {
    public EnemyMulliganDrawVfx(IEnumerable<BattleCardBase> drawCards, bool isHideCard) : base(drawCards) { }
  }
}
