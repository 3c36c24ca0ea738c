/*
 * Gathering room deck entry. It sends the chosen decks' IDs as an int array in list order.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Wizard
{
    public class GatheringRoomDeckEntryTask : BaseTask
    {
        public class GatheringRoomDeckEntryTaskParam : BaseParam
        {
            public int[] deck_no_list;
        }

        public GatheringRoomDeckEntryTask()
        {
            type = ApiType.Type.GatheringRoomDeckEntry;
        }
        
        public void SetParameter(List<DeckData> deckList)
        {
            GatheringRoomDeckEntryTaskParam param = new GatheringRoomDeckEntryTaskParam();

            // The list order is kept, and an empty list sends an empty array.
            param.deck_no_list = deckList.Select(deck => deck.GetDeckID()).ToArray();
            
            Params = param;
        }
    }
}
