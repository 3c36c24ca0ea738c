/*
 * Opens the competitor info popup for three competitors and checks when the friend request button
 * shows. The test signs up a stranger and a friend and makes the friendship mutual on the server.
 * It then loads the player's friend list with InviteGetFriendListTask before the popup is built,
 * so Show can tell a friend from a stranger. Only the stranger gets the button: the player's own
 * entry and the friend get none, and the friend gets the friend icon.
 */
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.OfflineTournament
{
    /// <summary>A competitor's info from the tournament's result: a friend request button for another player not yet a friend alone.</summary>
    public sealed class CompetitorInfoTests
    {
        [Fact]
        public void OnlyAnotherPlayerNotAFriendCanBeAskedToBeFriends()
        {
            using (var game = new GameAtMyPage())
            {
                GameServer.User stranger = game.Session.Server.Users.SignUp("stranger", u => u.Name = "Stranger");
                // The friend lists the player, and the next line makes the player list the friend,
                // so the friendship holds both ways.
                GameServer.User friend = game.Session.Server.Users.SignUp("friend", u => u.Friends.Add(game.User.ViewerId));
                game.Session.Server.Users.Update(game.User, u => u.Friends.Add(friend.ViewerId));
                InviteGetFriendListTask friends = new InviteGetFriendListTask();
                friends.SetParameter();
                game.Session.ConnectOk(friends);
                GameObject prefab = Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/OfflineCompetition/OCFastCompetitorInfo", false);
                global::OfflineCompetition.OCMallCompetitionPopup info = Object.Instantiate(prefab).GetComponent<global::OfflineCompetition.OCMallCompetitionPopup>();

                // The same popup is shown again for each competitor, so each Show must set the
                // button again instead of keeping the last state.
                info.Show(new OCFastCompetitor { ViewerId = stranger.ViewerId, UserName = "Stranger" }, true);
                Assert.Equal("Stranger", info.TxtName.text);
                Assert.True(info.btnAddFriend.gameObject.activeSelf);

                info.Show(new OCFastCompetitor { ViewerId = game.User.ViewerId, UserName = "Player1" }, true);
                Assert.False(info.btnAddFriend.gameObject.activeSelf);

                info.Show(new OCFastCompetitor { ViewerId = friend.ViewerId, UserName = "Friend" }, true);
                Assert.False(info.btnAddFriend.gameObject.activeSelf);
                Assert.True(info.isFriendIcon.gameObject.activeSelf);
            }
        }
    }
}
