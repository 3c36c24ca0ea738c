// Stand-in for the game server's answers to the screens my page opens that no other part of the
// stand-in keeps: friend battle invitations.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddScreenApis()
        {
            _sessionApis["friend_battle/invitation_list"] = InvitationList;
        }

        /// <summary>
        /// friend_battle/invitation_list: the friends whose battle invitations wait for the user;
        /// the stand-in's players send none, so the list is empty.
        /// </summary>
        private JsonObject InvitationList(Request request, User user)
        {
            JsonObject answer = Result(OK, user, null);
            answer["data"] = new JsonArray();
            return answer;
        }
    }
}
