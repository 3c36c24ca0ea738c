/*
 * Sends the room battle finish request for an event, gathering or open room and stores the battle
 * result in shared RoomMatchFinish data.
 */
using LitJson;

namespace Wizard
{
    public class RoomBattleFinishTask : FinishTaskBase
    {

        public RoomBattleFinishTask(bool isConvention,bool isGathering)
            : base()
        {
            if (isConvention)
            {
                type = ApiType.Type.EventRoomMatchFinish;
            }
            else if (isGathering)
            {
                type = ApiType.Type.GatheringRoomBattleFinish;
            }
            else
            {
                type = ApiType.Type.OpenRoomMatchFinish;
            }
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (IsEffectiveErrorCode(ret))
            {
                return ret;
            }

            if (IsResponseDataExist(ResponseData) == false)
            {
                return ret;
            }

            // A new record, with class character experience and level preset to 0, replaces the
            // old one before the shared finish processing fills it from the response.
            Data.RoomMatchFinish.data = new RoomMatchFinishDetail();
            Data.RoomMatchFinish.data.class_chara_experience = 0;
            Data.RoomMatchFinish.data.class_chara_level = 0;
            new BattleFinishResponsProcessing().Processing(ResponseData, Data.RoomMatchFinish.data);

            return ret;
        }
    }
}
