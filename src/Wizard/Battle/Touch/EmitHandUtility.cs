using System.Collections.Generic;
using System.Linq;

namespace Wizard.Battle.Touch
{
    /// <summary>
    /// Tells the opponent's screen what this side's hand is doing: the card it touches, the steps
    /// of a skill's target choice and the card it drags onto a target. Only a network battle of
    /// this side's own sends anything; a battle against the computer, a watched battle or a replay
    /// sends nothing.
    /// </summary>
    public static class EmitHandUtility
    {
        /// <summary>The card index sent when no card is meant.</summary>
        private const int NO_CARD = -1;

        private static BattleCardBase _slideCard;
        private static BattleCardBase _slideTarget;
        private static bool _isSlideSent;

        private static NetworkBattleSender GetSender(BattleManagerBase battleMgr)
        {
            var networkBattleMgr = battleMgr as NetworkBattleManagerBase;
            if (networkBattleMgr == null || GameMgr.GetIns().IsWatchBattle)
            {
                return null;
            }
            return networkBattleMgr.NetworkSender;
        }

        private static int IndexOf(BattleCardBase card)
        {
            return card != null ? card.Index : NO_CARD;
        }

        /// <summary>The card this side touches (null: none).</summary>
        public static void SendSelectObject(BattleManagerBase battleMgr, BattleCardBase card)
        {
            var sender = GetSender(battleMgr);
            if (sender == null)
            {
                return;
            }
            sender.SendSelectObject(IndexOf(card), card == null || card.IsPlayer);
        }

        /// <summary>
        /// A step of a skill's target choice. The cards of a choice are tokens made for it, so
        /// they go by card id; every other card goes by its index in the battle.
        /// </summary>
        public static void SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION operation, BattleManagerBase battleMgr, BattleCardBase card = null, bool isEvolve = false, List<BattleCardBase> selectedCards = null)
        {
            var sender = GetSender(battleMgr);
            if (sender == null)
            {
                return;
            }
            bool isChoice = operation == NetworkBattleSender.SELECT_SKILL_OPERATION.SelectChoiceCard
                || operation == NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteChoiceSelect;
            int cardValue = card == null ? NO_CARD : isChoice ? card.CardId : card.Index;
            List<object> selected = selectedCards == null ? null : selectedCards.Select(c => (object)(isChoice ? c.CardId : c.Index)).ToList();
            sender.SendSelectSkill(operation, isEvolve ? 1 : 0, cardValue, selected);
        }

        /// <summary>
        /// The card this side drags and the target it is over; the same pair is sent once until
        /// the drag starts again.
        /// </summary>
        public static void SendSlideObject(BattleManagerBase battleMgr, NetworkBattleSender.SLIDE_OBJECT_TYPE type, BattleCardBase targetCard = null, BattleCardBase actCard = null)
        {
            var sender = GetSender(battleMgr);
            if (sender == null)
            {
                return;
            }
            if (_isSlideSent && _slideCard == actCard && _slideTarget == targetCard)
            {
                return;
            }
            _isSlideSent = true;
            _slideCard = actCard;
            _slideTarget = targetCard;
            sender.SendSlideObject(type, IndexOf(actCard), IndexOf(targetCard));
        }

        /// <summary>A new drag starts: the next slide is sent whatever was sent before.</summary>
        public static void ResetSelectedSlideCard(BattleManagerBase battleMgr)
        {
            _isSlideSent = false;
            _slideCard = null;
            _slideTarget = null;
        }
    }
}
