/*
 * Records which cards were registered for an attached event at a given timing, and later answers
 * whether a card and timing pair was registered. A card is kept by its side and card index, not by
 * reference, and the list is created only on the first registration.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class AIAttachedEventRecordCollection
    {

        private struct CardIdInfo{
            public bool IsAlly;
            public int CardIndex;
            public AIScriptTokenArgType Timing;
        }
        private List<CardIdInfo> _attachedEventCardList;


        public void RegisterCard(AIVirtualCard card, AIScriptTokenArgType timing)
        {
            if(_attachedEventCardList == null)
            {
                _attachedEventCardList = new List<CardIdInfo>();
            }
            // Duplicates are not filtered, so registering the same card and timing twice stores
            // two entries; a lookup still just returns true.
            _attachedEventCardList.Add(new CardIdInfo(){IsAlly= card.IsAlly, CardIndex = card.CardIndex, Timing = timing});
        }

        /// <summary>
        /// A card counts as registered when side, card index and timing all match. With nothing
        /// registered, the result is always false.
        /// </summary>
        public bool IsRegisterdCard(AIVirtualCard card, AIScriptTokenArgType timing)
        {
            if (_attachedEventCardList == null)
            {
                return false;
            }

            for(int i=0; i < _attachedEventCardList.Count; i++)
            {
                var cardInfo = _attachedEventCardList[i];
                if(cardInfo.IsAlly == card.IsAlly && cardInfo.CardIndex == card.CardIndex && cardInfo.Timing == timing)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
