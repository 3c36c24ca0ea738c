using System.Collections.Generic;
using System.Linq;

namespace Wizard.Battle.View
{
    public static class BattleCardViewListExtension
    {
        /// <summary>The views of the cards, in the same order.</summary>
        public static List<IBattleCardView> ConvertToViewList(this IEnumerable<BattleCardBase> cards)
        {
            return cards.Select(c => c.BattleCardView).ToList();
        }
    }
}
