/*
 * Short evolve chain with no lift, shake or spin: image swap, attack and health refresh, in-play
 * mask, then the evolve point display. The player's count and wait turns are read when this vfx is
 * constructed.
 */
using static Cute.Toolbox;
using UnityEngine;

using BattleIns     = global::BattleManagerBase;
using BattleLoad    = Wizard.Battle.Load;
using BattleFx      = Wizard.Battle.Fx;
using BattleResource  = Wizard.Battle.Resource;
namespace Wizard.Battle.View.Vfx
{
    public class RecoveryEvolveVfx : Vfx.EvolveVfxBase
    {
        public RecoveryEvolveVfx(BattleCardBase card,BattleResource.IBattleResourceMgr resourceMgr)
        {
            Register (new EvolveImageChangeVfx (card,resourceMgr));
            Register (RefreshAttackAndHealthAfterEvolve (card));
			Register (new EvolveUnitMaskCardInPlayVfx (card.BattleCardView, true));
            BattlePlayerBase player = card.SelfBattlePlayer;
            Register (new UpdateEpVfx (player.BattleView,
                        (int)player.CurrentEpCount,
                        player.EvolveWaitTurnCount));
        }
    }
}
