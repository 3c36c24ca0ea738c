/*
 * Moves the drawn cards into the hand through their owning player, then clears their drawing flag
 * once that move step has finished.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;
namespace Wizard.Battle.View.Vfx
{
    public class PlayerEndDrawVfx : SequentialVfxPlayer
    {
        public PlayerEndDrawVfx(IEnumerable<BattleCardBase> drawCards)
        {
            if (!drawCards.Any())
            {
                return;
            }

            var cards = drawCards.ToList();
            // The first card's SelfBattlePlayer moves every card, so all cards are expected to
            // share one owner.
            Register(cards[0].SelfBattlePlayer.MoveToHand(cards));
            Register(InstantVfx.Create(() =>
            {
                foreach (var card in drawCards)
                {
                   // drawCards is enumerated again here, when the step plays, not at construction.
                   card.SetOnDraw(false);
                }
            }));
        }
    }
}
