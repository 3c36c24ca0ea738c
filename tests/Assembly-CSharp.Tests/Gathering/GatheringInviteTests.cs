/*
 * Uses one ServerSession throughout and switches its signed-in user between the owner and a
 * friend. InvitedFriend makes the owner's gathering, signs the friend up as a mutual friend,
 * invites it from the friend list and leaves the session signed in as the friend. One test has the
 * friend join from its received list, which empties the received list and the owner's sent list.
 * The other has the friend reject the invite, then the owner invite again and cancel, which leaves
 * both lists empty.
 */
using System;
using System.Linq;
using Cute;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Gathering
{
    /// <summary>
    /// A gathering's invites through the game's own tasks, sent by NetworkManager.Connect to the
    /// game server stand-in: the owner invites a friend from its friend list, the friend sees the
    /// invite among those received and joins from it, or rejects it; the owner may cancel it.
    /// </summary>
    public sealed class GatheringInviteTests : IDisposable
    {
        /// <summary>
        /// A new session for each test, since xUnit builds a new instance per test and disposes it
        /// afterwards.
        /// </summary>
        private readonly ServerSession _session = new ServerSession();

        public void Dispose()
        {
            _session.Dispose();
            // Called after the session is disposed.
            Certification.InitializeFileds();
        }

        /// <summary>The owner's gathering made, a friend signed up; the owner's friend list, the friend invited; the friend signed in.</summary>
        private GameServer.User InvitedFriend(out GatheringInfo made)
        {
            // The gathering rule is read from PlayerPrefs and passed to GatheringCreateTask with
            // null as its second argument.
            GatheringRule rule = new GatheringRule();
            rule.LoadFromPlayerPrefs();
            GatheringCreateTask create = new GatheringCreateTask();
            create.SetParameter(rule, null);
            _session.ConnectOk(create);
            GatheringGetSelfInfoTask self = new GatheringGetSelfInfoTask(true);
            _session.ConnectOk(self);
            // The made gathering is read back through the self-info task, which supplies the Id
            // later checked against the invite.
            made = self.Info;
            GameServer.User owner = _session.User;
            GameServer.User friend = _session.Server.Users.SignUp("gathering-friend", u => u.Name = "Friend");
            // The friendship is added on both server accounts directly.
            owner.Friends.Add(friend.ViewerId);
            friend.Friends.Add(owner.ViewerId);

            GatheringFriendListTask friends = new GatheringFriendListTask();
            _session.ConnectOk(friends);
            // The friend must be the only entry and not yet invited.
            GatheringFriendListTask.InviteFriendData listed = Assert.Single(friends.InviteFriendList);
            Assert.Equal(friend.ViewerId, listed.ViewerId);
            Assert.False(listed.IsInvited);
            GatheringInviteTask invite = new GatheringInviteTask();
            invite.SetParameter(listed.ViewerId.ToString());
            _session.ConnectOk(invite);
            // The same task is run again to reload the list, which must now mark the friend
            // invited.
            _session.ConnectOk(friends);
            Assert.True(Assert.Single(friends.InviteFriendList).IsInvited);
            // Callers continue as the friend, so the owner must be kept before calling.
            _session.SignInAs(friend);
            return friend;
        }

        /// <summary>The invites the signed-in player received.</summary>
        private GatheringGetReceiveInviteTask Received()
        {
            // Loads the received invites of whoever is signed in at the time.
            GatheringGetReceiveInviteTask received = new GatheringGetReceiveInviteTask();
            _session.ConnectOk(received);
            return received;
        }

        [Fact]
        public void AnInviteSentShowsInTheFriendsReceivedListAndJoiningFromItSeatsTheMember()
        {
            // Read before InvitedFriend signs in as the friend.
            GameServer.User owner = _session.User;
            GameServer.User friend = InvitedFriend(out GatheringInfo made);
            GatheringGetSelfInfoTask self = new GatheringGetSelfInfoTask(true);
            _session.ConnectOk(self);
            Assert.True(self.HasInvite);
            GatheringGetReceiveInviteTask.UserInfo invite = Assert.Single(Received().InviteList);
            Assert.Equal(made.Id, invite.GatheringId);
            Assert.Equal(owner.ViewerId, invite.GatherintUserInfo.ViewerId);
            // The received invite also sets IsInviteGathering in the loaded data.
            Assert.True(Wizard.Data.Load.data.IsInviteGathering);

            GatheringEntryTask entry = new GatheringEntryTask();
            entry.SetParameter(invite.GatheringId);
            _session.ConnectOk(entry);
            // Joining uses up the invite, so the friend's received list is empty.
            Assert.Empty(Received().InviteList);
            _session.SignInAs(owner);
            _session.ConnectOk(self);
            // The owner is listed first, the joined friend second.
            Assert.Equal(new[] { owner.ViewerId, friend.ViewerId }, self.Info.MemberList.Select(m => m.ViewerId));
            GatheringInviteUserListTask sent = new GatheringInviteUserListTask();
            _session.ConnectOk(sent);
            // The joined friend's invite no longer appears in the owner's sent list.
            Assert.Empty(sent.InviteUserInfoList);
        }

        [Fact]
        public void ARejectedInviteLeavesTheReceivedListAndACancelledOneTooTheOwnersSentListEmptied()
        {
            GameServer.User owner = _session.User;
            GameServer.User friend = InvitedFriend(out GatheringInfo made);
            GatheringInviteRejectTask reject = new GatheringInviteRejectTask();
            // Rejecting is done by the invite's InviteId, not by the gathering.
            reject.SetParameter(Assert.Single(Received().InviteList).InviteId);
            _session.ConnectOk(reject);
            Assert.Empty(Received().InviteList);
            // With no invite left, IsInviteGathering is cleared.
            Assert.False(Wizard.Data.Load.data.IsInviteGathering);

            // invited again, the owner withdraws it by the invite its sent list names
            _session.SignInAs(owner);
            GatheringInviteTask invite = new GatheringInviteTask();
            invite.SetParameter(friend.ViewerId.ToString());
            _session.ConnectOk(invite);
            GatheringInviteUserListTask sent = new GatheringInviteUserListTask();
            _session.ConnectOk(sent);
            Assert.Equal(friend.ViewerId, Assert.Single(sent.InviteUserInfoList).userInfo.ViewerId);
            GatheringInviteCancelTask cancel = new GatheringInviteCancelTask();
            // The cancel takes the invite id that the sent list gives for the friend's ViewerId.
            cancel.SetParameter(sent.GetInviteIdFromViewerId(friend.ViewerId));
            _session.ConnectOk(cancel);
            // A new task instance is used to read the sent list again after the cancel.
            sent = new GatheringInviteUserListTask();
            _session.ConnectOk(sent);
            Assert.Empty(sent.InviteUserInfoList);
            _session.SignInAs(friend);
            // The cancelled invite is also gone from the friend's received list.
            Assert.Empty(Received().InviteList);
        }
    }
}
