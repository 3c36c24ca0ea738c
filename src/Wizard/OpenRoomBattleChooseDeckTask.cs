/*
 * Builds a request that registers several decks for a room in one call. It sends the room id, the
 * API form of the format and the id of each given deck.
 */
using System.Collections.Generic;
namespace Wizard
{
    using Wizard.RoomMatch;

    public class OpenRoomBattleChooseDeckTask : BaseTask
    {
        public int result_reason;

        public OpenRoomBattleChooseDeckTask()
        {
            type = ApiType.Type.OpenRoomMultiDeckSet;
        }

        public void SetParameter(string room_id, List<DeckData> deckList, Format format)
        {
            var param = new OpenRoomBattleChooseDeckTaskParam();
            param.room_id = room_id;
            // The Format value is converted through Data.FormatConvertApi because the request
            // carries the format as an integer.
            param.deck_format = Data.FormatConvertApi(format);

            // リスト数分のデッキ指定情報を作る.
            var deckIDList = new int[deckList.Count];
            // The order of deck_no_list matches deckList. An empty list sends an empty array, and
            // a null list throws before Params is set.
            for (int i = 0; i < deckList.Count; ++i)
            {
                deckIDList[i] = deckList[i].GetDeckID();
            }
            param.deck_no_list = deckIDList;

            Params = param;
        }

        public class OpenRoomBattleChooseDeckTaskParam : BaseParam
        {
            public string room_id;
            public int[] deck_no_list;
            public int deck_format;
        }
    }
}
