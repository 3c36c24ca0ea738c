/*
 * Describes one scripted tutorial step: its kind, up to two card IDs to match, delay values and
 * callbacks a caller can hook. The constructor subscribes SetupTargetCards to
 * OnBecomeCurrentAction, so invoking that delegate turns the IDs into live card GameObjects taken
 * from the battle state at that moment. Which collections are searched depends on actionType.
 */
using System;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Tutorial {
    public class TutorialAction {
        public enum ActionType {
            ATTACK,
            PLAY,
            MULLIGAN_DRAG,
            MULLIGAN_SUBMIT,
            EVOLVE_DRAG,
            EVOLVE_OPEN_DIALOGUE,
            EVOLVE,
            SELECT_SELF,
            SELECT_ENEMY,
            OPEN_DETAIL,
            POPUP,
            WAIT,
            NO_ACTION
        }

        /// <summary>
        /// Set only in the constructor; it chooses which card lists SetupTargetCards searches.
        /// </summary>
        public ActionType actionType { get; private set; }

        /// <summary>
        /// Compared against BaseParameter.BaseCardId; -1 is the constructor default. targetCardID2
        /// is read only for ATTACK.
        /// </summary>
        public int targetCardID1;
        public int targetCardID2;
        /// <summary>
        /// These stay null until SetupTargetCards finds a match.
        /// </summary>
        public GameObject targetCardObject1;
        public GameObject targetCardObject2;

        public float callNextActionDelayTime = 3;
        public float defaultDelayTime = 1;

        public System.Func<VfxBase> OnBecomeCurrentActionFunc;
        public Action OnBecomeCurrentAction;
        public Action OnActionSuccess;
        public Action OnActionStart;
        public Action OnActionCancel;

        // 強制表示
        public bool isNeedForceShowPopup = false;
        // 遅延表示
        public bool isNeedDelayShowArrow = false;

        public TutorialAction(ActionType actionType, int targetCardID1 = -1, int targetCardID2 = -1) {
            this.actionType = actionType;
            this.targetCardID1 = targetCardID1;
            this.targetCardID2 = targetCardID2;

            targetCardObject1 = null;
            targetCardObject2 = null;

            // Added with += so the lookup runs when the action becomes current; assigning
            // OnBecomeCurrentAction with = afterwards would drop it.
            OnBecomeCurrentAction += SetupTargetCards;
        }

        /// <summary>
        /// Uses the BattleManagerBase singleton, so it must run while a battle exists. If several
        /// cards share an ID, FirstOrDefault picks the first in list order.
        /// </summary>
        public void SetupTargetCards() {
            BattleCardBase targetCard1 = null;
            BattleCardBase targetCard2 = null;
            BattlePlayer battlePlayer = BattleManagerBase.GetIns().BattlePlayer;
            BattleEnemy battleEnemy = BattleManagerBase.GetIns().BattleEnemy;

            switch (actionType) {
                case ActionType.ATTACK:
                    // The attacker must also be Attackable, so an ID match that cannot attack yet
                    // leaves targetCard1 null.
                    targetCard1 = battlePlayer.InPlayCards.FirstOrDefault(card => card.BaseParameter.BaseCardId == targetCardID1 && card.Attackable);
                    targetCard2 = battleEnemy.ClassAndInPlayCardList.FirstOrDefault(card => card.BaseParameter.BaseCardId == targetCardID2);
                    break;
                case ActionType.PLAY:
                    targetCard1 = battlePlayer.HandCardList.FirstOrDefault(card => card.BaseParameter.BaseCardId == targetCardID1);
                    break;
                case ActionType.SELECT_SELF:
                    targetCard1 = battlePlayer.ClassAndInPlayCardList.FirstOrDefault(card => card.BaseParameter.BaseCardId == targetCardID1);
                    break;
                case ActionType.SELECT_ENEMY:
                    targetCard1 = battleEnemy.ClassAndInPlayCardList.FirstOrDefault(card => card.BaseParameter.BaseCardId == targetCardID1);
                    break;
                case ActionType.EVOLVE_DRAG:
                case ActionType.EVOLVE_OPEN_DIALOGUE:
                case ActionType.EVOLVE:
                case ActionType.OPEN_DETAIL:
                    targetCard1 = battlePlayer.InPlayCards.FirstOrDefault(card => card.BaseParameter.BaseCardId == targetCardID1);
                    break;
                case ActionType.MULLIGAN_DRAG:
                    // Mulligan targets come from the player's first-draw list rather than the
                    // hand.
                    targetCard1 = BattleManagerBase.GetIns().MulliganMgr.PlayerMlgCtrl.GetFirstDrawList().FirstOrDefault(card => card.BaseParameter.BaseCardId == targetCardID1);
                    break;
                // POPUP, WAIT and NO_ACTION have no cards to find, and MULLIGAN_SUBMIT matches no
                // case, so each of these resolves nothing.
                case ActionType.POPUP:
                    break;
                case ActionType.WAIT:
                    break;
                case ActionType.NO_ACTION:
                    break;
            }

            // With no match the earlier object is kept, so a repeated call never clears a target.
            if (targetCard1 != null) {
                targetCardObject1 = targetCard1.BattleCardView.GameObject;
            }

            if (targetCard2 != null) {
                targetCardObject2 = targetCard2.BattleCardView.GameObject;
            }
        }
    }
}
