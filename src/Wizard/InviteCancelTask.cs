/*
 * Cancels a battle invitation identified by the receiving and inviting viewer ids sent in the
 * parameter object. Parse stores nothing and returns the base result unchanged, whether or not it
 * is 1.
 */
namespace Wizard
{
    public class InviteCancelTask : BaseTask
    {
        public InviteCancelTask()
        {
            type = ApiType.Type.InviteCancel;
        }

        public class InviteCancelTaskParam : BaseParam
        {
            public int receive_viewer_id;
            public int invite_viewer_id;
        }

        public void SetParameter(int receiveViewerId, int inviteViewerId)
        {
            var param = new InviteCancelTaskParam();
            param.receive_viewer_id = receiveViewerId;
            param.invite_viewer_id = inviteViewerId;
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
