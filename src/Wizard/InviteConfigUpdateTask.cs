/*
 * Sends the player's invitation and friend-request reception settings. SetParameter turns each of
 * the four flags into 1 for true and 0 for false in the matching field, so the request carries
 * integers rather than booleans. Parse stores nothing and returns the base result as it is.
 */
namespace Wizard
{
    public class InviteConfigUpdateTask : BaseTask
    {
        public InviteConfigUpdateTask()
        {
            type = ApiType.Type.InviteConfigUpdate;
        }

        public class InviteConfigUpdateTaskParam : BaseParam
        {
            public int receive_invitation;              //知人マッチ受信設定
            public int receive_invitation_in_battle;    //バトル中受信設定
            public int receive_invitation_in_offline;   //一人プレイ中受信設定
            public int receive_friend_apply;            //フレンド承認を許可
        }

        public void SetParameter(bool receiveInvite, bool receiveInviteInBattle, bool receiveInviteInOffline, bool receiveFriendApply)
        {
            var param = new InviteConfigUpdateTaskParam();
            // For example, SetParameter(true, false, true, false) sends 1, 0, 1 and 0 in field
            // order.
            param.receive_invitation = receiveInvite ? 1 : 0;
            param.receive_invitation_in_battle = receiveInviteInBattle ? 1 : 0;
            param.receive_invitation_in_offline = receiveInviteInOffline ? 1 : 0;
            param.receive_friend_apply = receiveFriendApply ? 1 : 0;
            Params = param;
        }

        protected override int Parse()
        {
            var ret = base.Parse();
            if (ret != 1) { return ret; }

            return ret;
        }
    }
}
