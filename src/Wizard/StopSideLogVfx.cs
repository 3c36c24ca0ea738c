/*
 * Removes a card's side log entry in three timed steps: HideLog, a 0.2 s wait, then RemoveLog,
 * with isTransformSelect passed to both calls.
 */
using UnityEngine;

namespace Wizard
{
    namespace Battle.View.Vfx
    {
        /// <summary>
        /// ログ表示停止.
        /// </summary>
        public class StopSideLogVfx : SequentialVfxPlayer
        {
            public StopSideLogVfx(BattleCardBase card, SideLogControl sideLogControl, bool isTransformSelect = false)
            {
                // During recovery or for a null card nothing is registered, so the player has no
                // steps.
                if (BattleManagerBase.GetIns().IsRecovery)
                {
                    return;
                }

                if (card == null)
                {
                    return;
                }

                Register(InstantVfx.Create(() =>
                 {
                     sideLogControl.HideLog(card, isTransformSelect);
                 }));

                // Leaves 0.2 s between hiding the entry and removing it.
                Register(WaitVfx.Create(0.2f));

                Register(InstantVfx.Create(() =>
                 {
                     sideLogControl.RemoveLog(card, isTransformSelect);
                 }));
            }
        }
    }
}
