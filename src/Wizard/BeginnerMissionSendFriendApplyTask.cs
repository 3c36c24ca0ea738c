/*
 * Builds the request for the beginner mission friend apply call; SetParameter stores the target
 * friend id as friend_id, and the response is handled by BaseTask alone.
 */
using LitJson;

namespace Wizard
{
    public class BeginnerMissionSendFriendApplyTask : BaseTask
    {
        public class BeginnerMissionSendFriendApplyTaskParam : BaseParam
        {
            public int friend_id;
        }

        public BeginnerMissionSendFriendApplyTask()
            : base()
        {
            type = ApiType.Type.BeginnerMissionSendApply;
        }

        public void SetParameter(int friend_id)
        {
            BeginnerMissionSendFriendApplyTaskParam paramData = new BeginnerMissionSendFriendApplyTaskParam();
            paramData.friend_id = friend_id;

            Params = paramData;
        }

    }
}
