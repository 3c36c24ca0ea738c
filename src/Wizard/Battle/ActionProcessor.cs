using System;
using System.Collections.Generic;

namespace Wizard.Battle
{
    /// <summary>
    /// Tells what one side's actions were once they ran: a card played (with the targets it
    /// chose), an attack, an evolution. A realtime battle sends this side's to the opponent.
    /// </summary>
    public class ActionProcessor
    {
        public event Action<BattleCardBase, List<BattleCardBase>> OnPlayCard;
        public event Action<BattleCardBase, BattleCardBase> OnAttack;
        public event Action<BattleCardBase, List<BattleCardBase>> OnEvolve;

        public void PlayCard(BattleCardBase card, List<BattleCardBase> targets)
        {
            OnPlayCard?.Invoke(card, targets);
        }

        public void Attack(BattleCardBase attacker, BattleCardBase target)
        {
            OnAttack?.Invoke(attacker, target);
        }

        public void Evolve(BattleCardBase card, List<BattleCardBase> targets)
        {
            OnEvolve?.Invoke(card, targets);
        }
    }
}
