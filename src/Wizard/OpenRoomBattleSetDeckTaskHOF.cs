/*
 * Sends a deck number to the open-room set-deck endpoint for the Hof format. Parse returns only
 * the base result code.
 */
using System;

namespace Wizard
{
    public class OpenRoomBattleSetDeckTaskHOF : BaseTask
    {
        #region classes
        public class OpenRoomBattleSetDeckTaskHOFParam : BaseParam
        {
            public int deck_no;
        }
        #endregion

        #region methods
        public OpenRoomBattleSetDeckTaskHOF()
        {
            type = ApiType.Type.OpenRoomSetDeckHof;
        }

        public void SetParameter(int deck_no)
        {
            var param = new OpenRoomBattleSetDeckTaskHOFParam();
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
