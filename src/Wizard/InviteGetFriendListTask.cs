/*
 * Fetches the friend list used for battle invitations and rebuilds the shared friend cache from
 * it. After a result of 1, Data.FriendInfo is reset, one UserFriend is added per entry of
 * data.friends, and the header servertime is stored with them.
 */
namespace Wizard
{
    using LitJson;

    public class InviteGetFriendListTask : BaseTask
    {
        public InviteGetFriendListTask()
        {
            type = ApiType.Type.InviteGetFriendList;
        }

        public class InviteGetFriendListTaskParam : BaseParam
        {
        }

        public void SetParameter()
        {
            var param = new InviteGetFriendListTaskParam();
            Params = param;
        }

        protected override int Parse()
        {
            var ret = base.Parse();
            if(ret != 1)
            {
                return ret;
            }

            // The reset comes before the loop, so the list holds only this response's friends and
            // does not add to earlier ones.
            Data.FriendInfo.Initialize();

            var jsonList = ResponseData["data"]["friends"];
            for (int i = 0; i < jsonList.Count; i++)
            {
                var friend = new UserFriend(jsonList[i]);
                Data.FriendInfo.data.friendList.Add(friend);
            }
            Data.FriendInfo.servertime = ResponseData["data_headers"]["servertime"].ToInt();

            return ret;
        }
    }
}
