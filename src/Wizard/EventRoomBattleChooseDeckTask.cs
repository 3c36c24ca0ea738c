/*
 * Submits the decks chosen for an event room. The deck list is sent as a JSON object that maps
 * each deck ID to its 1-based position.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
    public class EventRoomBattleChooseDeckTask : BaseTask
    {
        public class EventRoomBattleChooseDeckTaskParam : BaseParam
        {
            public string room_id;
            public string deck_no_list;
        }

        public int result_reason;

        private bool _isEventMode = false;

        public EventRoomBattleChooseDeckTask()
        {
            type = ApiType.Type.EventRoomMultiDeckSet;
        }
        
        public void SetParameter(string room_id, List<DeckData> deckList)
        {
            EventRoomBattleChooseDeckTaskParam param = new EventRoomBattleChooseDeckTaskParam();

            param.room_id = room_id;
            
            var dic = new Dictionary<string, string>();
            // The inner loop finds the first list index with the same deck ID. Example: IDs [7, 3]
            // give {"7":"1","3":"2"}. A repeated ID would make Dictionary.Add throw
            // ArgumentException. An empty list sends "{}".
            for (int i = 0; i < deckList.Count; i++)
            {
                var deckNo = deckList[i].GetDeckID();
                var strategyNo = 0;
                for (int j = 0; j < deckList.Count; j++)
                {
                    if (deckList[j].GetDeckID() == deckNo)
                    {
                        strategyNo = j + 1;
                        break;
                    }
                }
                dic.Add(deckNo.ToString(), strategyNo.ToString());
            }
            param.deck_no_list = JsonMapper.ToJson(dic);
            Params = param;
        }
    }
}
