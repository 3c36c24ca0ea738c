/*
 * Fetches the invitation list into the same Data.FriendInfo cache the friend list request uses,
 * resetting it first and adding one UserFriend per element. Here the data value itself is the
 * array, not a friends field inside it, and servertime comes from the headers.
 */
namespace Wizard
{
    using LitJson;

    public class InviteGetListTask : BaseTask
    {
        public InviteGetListTask()
        {
            type = ApiType.Type.InviteGetList;
        }

        public class InviteGetListTaskParam : BaseParam
        {
        }

        public void SetParameter()
        {
            var param = new InviteGetListTaskParam();
            Params = param;
        }

        protected override int Parse()
        {
            var ret = base.Parse();
            if (ret != 1) { return ret; }

            Data.FriendInfo.Initialize();

            var jsonList = ResponseData["data"];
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
