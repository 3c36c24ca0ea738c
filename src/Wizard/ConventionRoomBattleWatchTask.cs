/*
 * Requests to watch a tournament room. On success it keeps the reply's tournament block as a
 * ConventionInfo, on top of what RoomBattleWatchTaskBase parses.
 */
using System;
using LitJson;

namespace Wizard
{
    public class ConventionRoomBattleWatchTask : RoomBattleWatchTaskBase
    {
        public ConventionInfo ConventionInfo { get; private set; }
        
        public class ConventionRoomBattleWatchTaskParam : BaseParam
        {
            public string room_id;
            public string tournament_id;
        }

        public ConventionRoomBattleWatchTask()
        {
            type = ApiType.Type.EventRoomBattleWatch;
        }

        public void SetParameter(string room_id, string conventionId)
        {
            ConventionRoomBattleWatchTaskParam param = new ConventionRoomBattleWatchTaskParam();
            param.room_id = room_id;
            param.tournament_id = conventionId;
            this.Params = param;
        }

        /// <summary>
        /// 通信結果を受け取る
        /// </summary>
        protected override int Parse()
        {
            int eResult = base.Parse();

            if (eResult != SUCCESS)
            {
                return eResult;
            }

            // data.tournament must be present, because it is passed straight to ConventionInfo.
            ConventionInfo = new ConventionInfo(ResponseData["data"]["tournament"]);
            return eResult;
        }
    }
}
