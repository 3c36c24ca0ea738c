/*
 * Sends a battle invitation to one friend for a given room. SetParameter places the friend's
 * viewer id, the room rule (sent as room_type) and the room id into the param object. Parse keeps
 * no data and returns the base result unchanged.
 */
namespace Wizard
{
    using LitJson;

    public class InviteFriendTask : BaseTask
    {
        public InviteFriendTask()
        {
            type = ApiType.Type.InviteFriend;
        }

        public class InviteFriendTaskParam : BaseParam
        {
            public int      friend_viewer_id;
            public int      room_type;
            public string   room_id;
        }

        public void SetParameter(int friendViewerId, int roomRule, string roomId)
        {
            var param = new InviteFriendTaskParam();
            param.friend_viewer_id  = friendViewerId;
            param.room_type         = roomRule;
            param.room_id           = roomId;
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
