/*
 * Enters a tournament room by room id and tournament id. After the base entry parse has filled the
 * opponent data and BattleID, it reads the room id and display room id from the reply.
 */
using System;
using LitJson;

namespace Wizard
{
    public class ConventionRoomBattleEnterRoomTask : BaseRoomBattleEnterRoomTask
    {
        public class ConventionRoomBattleEnterRoomTaskParam : BaseParam
        {
            public string room_id;
            public string tournament_id;
        }

        public string RoomID { get; private set; }
        public string DisplayRoomID { get; private set; }

        public ConventionRoomBattleEnterRoomTask()
        {
            type = ApiType.Type.EventRoomBattleEnterRoom;
        }

        public void SetParameter(string room_id, string conventionId)
        {
            ConventionRoomBattleEnterRoomTaskParam param = new ConventionRoomBattleEnterRoomTaskParam();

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
            
            // This runs whenever the base returns SUCCESS, which also includes a non-zero
            // result_reason. Both keys must be present, and unlike the create task,
            // display_room_id is not optional here.
            RoomID = ResponseData["data"]["room_id"].ToString();
            DisplayRoomID = ResponseData["data"]["display_room_id"].ToString();

            return eResult;
        }
    }
}
