/*
 * Accepts a battle invitation from the friend with the given viewer id. On a result of 1, Parse
 * stores the matching room id and a BattleParameter built from the whole data object into
 * Data.InviteFriendBattle. On any other result that state is left unchanged.
 */
namespace Wizard
{
    using LitJson;

    public class InviteAcceptTask : BaseTask
    {
        public InviteAcceptTask()
        {
            type = ApiType.Type.InviteAccept;
        }

        public class InviteAcceptTaskParam : BaseParam
        {
            public int friend_viewer_id;
        }

        public void SetParameter(int friendViewerId)
        {
            var param = new InviteAcceptTaskParam();
            param.friend_viewer_id = friendViewerId;
            Params = param;
        }

        protected override int Parse()
        {
            var ret = base.Parse();

            if(ret == 1)
            {
                // フレンドバトルでのマッチングID
                Data.InviteFriendBattle.RoomId      = ResponseData["data"]["room_id"].ToString();

                // バトルパラメータ
                Data.InviteFriendBattle.BattleParameterInstance     = BattleParameter.JsonToBattleParameter(ResponseData["data"]);
            }

            return ret;
        }
    }
}
