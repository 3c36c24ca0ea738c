/*
 * Sends a friend request as one user, approves it while signed in as the other, then signs back in
 * and reads the friend list through the friend info task. The ServerSession holds the server and
 * the signed-in user, and SignInAs changes which user the following tasks run as.
 */
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>The friend list: a request the other player approves makes a friend on both sides.</summary>
    public sealed class FriendListTests
    {
        [Fact]
        public void AnApprovedRequestPutsTheFriendInTheList()
        {
            using (var session = new ServerSession(u => u.Name = "Self"))
            {
                GameServer.User other = session.Server.Users.SignUp("other-device", u => u.Name = "Other");
                var send = new FriendApplySendTask();
                send.SetParameter(other.ViewerId);
                session.ConnectOk(send);

                // The other player approves from their own session.
                session.SignInAs(other);
                var approve = new FriendApplyApproveTask();
                // The approval names the apply id stored on the receiving user, which exists only
                // once the request above has succeeded.
                approve.SetParameter(Assert.Single(other.ReceivedApplies).ApplyId);
                session.ConnectOk(approve);

                session.SignInAs(session.User);
                var info = new FriendInfoTask();
                info.SetParameter();
                session.ConnectOk(info);
                UserFriend friend = Assert.Single(Wizard.Data.FriendInfo.data.friendList);
                Assert.Equal(other.ViewerId, friend.viewerId);
                Assert.Equal("Other", friend.name);
                // One friend gives a count of 1, and the name is the one the other user signed up
                // with.
                Assert.Equal(1, Wizard.Data.FriendInfo.data.friendCount);
            }
        }
    }
}
