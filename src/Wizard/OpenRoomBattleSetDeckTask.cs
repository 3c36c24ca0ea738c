/*
 * Sends the chosen deck number to the convention, gathering or open-room set-deck endpoint,
 * testing them in that order. SetParameter fills deck_no, and the response yields only the base
 * result code.
 */
using RoomMatch = Wizard.RoomMatch;
using System;

namespace Wizard
{
    public class OpenRoomBattleSetDeckTask : BaseTask
    {
        #region classes
        public class OpenRoomBattleSetDeckTaskParam : BaseParam
        {
            public int deck_no;
        }
        #endregion

        #region methods
        public OpenRoomBattleSetDeckTask(RoomMatch.RoomConnectController roomConnectController)
        {
            if (roomConnectController.IsConvention)
            {
                type = ApiType.Type.EventRoomBattleSetDeck;
            }
            else if(roomConnectController.IsGathering)
            {
                type = ApiType.Type.GatheringRoomBattleSetDeck;
            }
            else
            {
                type = ApiType.Type.OpenRoomBattleSetDeck;
            }
        }

        /// <summary>
        /// deck_no is sent as given, with no check against local decks. Each call replaces Params.
        /// </summary>
        public void SetParameter(int deck_no)
        {
            var param = new OpenRoomBattleSetDeckTaskParam();
            param.deck_no = deck_no;
            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            // NOTE:: room_result 参照無し
            return result;
        }
        #endregion
    }
}
