/*
 * Provides two short PP display steps, each ending with a 0.1 s wait. PpChangeVfx sets the status
 * panel to the PP values read at construction and, for the player only, refreshes the hand's cost
 * display. PpIncreaseVfx plays the panel's increase animation from oldPp to newPp.
 */
using Wizard.Battle.View.Vfx;
namespace Wizard.Battle.View.Vfx
{
    public class PpChangeVfx : SequentialVfxPlayer
    {
        public PpChangeVfx(BattlePlayerBase battlePlayer)
        {
            {
                //クロージャに詰める値はローカルに。
                int currentPp = battlePlayer.Pp;
                int maxPp = battlePlayer.PpTotal;
                
                // Both values were copied at construction, so the panel shows PP as it was when
                // the VFX was built even if the player's PP changes before it plays.
                Register(InstantVfx.Create(() =>
                {
                    battlePlayer.StatusPanelControl.SetPp(currentPp, maxPp);
                }));
            }
            //プレイヤーだったら、手札を光らせる
            if(battlePlayer.IsPlayer)
            {
                // Only the player's hand is refreshed; it runs after the PP set and before the
                // wait.
                Register(battlePlayer.UpdateHandCardsCost());
            }
            Register(WaitVfx.Create(0.1f));

        }
    }

    public class PpIncreaseVfx : SequentialVfxPlayer
    {
        public PpIncreaseVfx(BattlePlayerBase battlePlayerBase,int oldPp,int newPp)
        {
            // The panel call is deferred until play; oldPp and newPp are whatever the caller
            // passed.
            Register(InstantVfx.Create(() =>
            {
                battlePlayerBase.StatusPanelControl.PlayIncreasePpAnimation(oldPp,newPp);
            }));
            Register(WaitVfx.Create(0.1f));
        }
    }
}
