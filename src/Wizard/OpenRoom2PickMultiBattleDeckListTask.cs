/*
 * Fetches the deck list for a multi-deck two-pick room by room id. On success, it replaces
 * Data.RoomTwoPickMultiDeckInfo with a new object filled from the whole data node.
 */
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.RoomMatch;
namespace Wizard
{
    public class OpenRoom2PickMultiBattleDeckListTask : BaseTask
    {
        public OpenRoom2PickMultiBattleDeckListTask()
        {
            type = ApiType.Type.OpenRoom2PickMultiBattleDeckList;
        }

        public void SetParameter(string roomId)
        {
            var param = new OpenRoom2PickMultiBattleDeckListTaskParam();
            param.room_id = roomId;
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            if (result == RESULT_SUCCEEDED)
            {
                var data = ResponseData["data"];
                var deckInfo = new RoomTwoPickMultiDeckInfo();
                deckInfo.SetDeckList(data);

                // The shared object is swapped only after SetDeckList has filled it. On a
                // non-success result, the earlier deck list stays in place.
                Data.RoomTwoPickMultiDeckInfo = deckInfo;
            }

            return result;
        }

        public class OpenRoom2PickMultiBattleDeckListTaskParam : BaseParam
        {
            public string room_id;
        }
    }
}
