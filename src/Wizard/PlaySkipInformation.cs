/*
 * Keeps an optional list of evolution-permitted cards and checks a candidate evolve card against
 * it with IsSameCard. The list is null until the first add creates it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class PlaySkipInformation
    {
        public List<AIVirtualCard> EvolutionPermittedCards;

        public bool HasEvolutionPermittedCards {
            get
            {
                return EvolutionPermittedCards != null && EvolutionPermittedCards.Count > 0;
            }
        }

        public PlaySkipInformation ()
        {
            EvolutionPermittedCards = null;
        }

        //設定されている進化用カードリストにあるならtrue
        public bool IsEvoCardLegal(AIVirtualCard evoCard)
        {
            if (evoCard == null)
            {
                //進化カードが設定されていない場合は、進化可能情報との比較は行わない
                return true;
            }
            // For a non-null card, a null or empty list permits nothing, so the result is false.
            return (this.HasEvolutionPermittedCards && this.EvolutionPermittedCards.Any(c => c.IsSameCard(evoCard)));
        }

        public void AddEvolutionPermittedCards(List<AIVirtualCard> cards)
        {
            if(EvolutionPermittedCards == null)
            {
                EvolutionPermittedCards = new List<AIVirtualCard>();
            }

            // Duplicates are kept. A null cards argument makes AddRange throw
            // ArgumentNullException.
            EvolutionPermittedCards.AddRange(cards);
        }
    }
}
