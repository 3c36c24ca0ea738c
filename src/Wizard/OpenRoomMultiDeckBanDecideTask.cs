/*
 * Sends the deck chosen in a multi-deck ban step; SetParameter puts the deck's GetDeckID value
 * into entry_num, and the reply goes through BaseTask unchanged.
 */
namespace Wizard
{
    public class OpenRoomMultiDeckBanDecideTask : BaseTask
    {
        public class OpenRoomMultiDeckBanDecideTaskParam : BaseParam
        {
            public int entry_num;
        }

        public OpenRoomMultiDeckBanDecideTask()
        {
            type = ApiType.Type.OpenRoomMultiDeckBanDecideBan;
        }

        public void SetParameter(DeckData deck)
        {
            OpenRoomMultiDeckBanDecideTaskParam param = new OpenRoomMultiDeckBanDecideTaskParam();
            param.entry_num = deck.GetDeckID();
            Params = param;
        }
    }
}
