/*
 * Sets up a month-old player with a friend who has asked to be recruited by it, then opens the
 * friend recruit page. It switches to the requests tab with _sureTg, waits for a row whose accept
 * button is shown, accepts and confirms the dialog. It then checks that the server links the two
 * players, that the request is gone, and that the page's info counts one recruit and marks the
 * first mission ready to claim. The static recruit info is reset afterwards.
 */
using System;
using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The friend recruit page: an old player accepts its friend's request to be recruited.</summary>
    public sealed class FriendRecruitAcceptTests
    {
        /// <summary>
        /// Sends OnClick through UICamera.Notify, as a tap would.
        /// </summary>
        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        [Fact]
        public void AnAcceptedRequestIsCountedOnTheOldPlayersPage()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    // an old player and a new player, friends, the new one having asked to be recruited
                    GameServer.User newPlayer = game.Session.Server.Users.SignUp("recruit-asking-player", u => u.Name = "Newcomer");
                    // The friendship is added on both accounts, as it is between real friends.
                    game.Session.Server.Users.Update(newPlayer, u => u.Friends.Add(game.User.ViewerId));
                    game.Session.Server.Users.Update(game.User, u =>
                    {
                        // Moving CreatedAt 30 days back makes this account the old player of the
                        // pair.
                        u.CreatedAt -= (long)TimeSpan.FromDays(30).TotalSeconds;
                        u.Friends.Add(newPlayer.ViewerId);
                        // The pending request the page lists under its requests tab.
                        u.RecruitApplies.Add(newPlayer.ViewerId);
                    });

                    NtFriendRecruitActivity page = game.Open<NtFriendRecruitActivity>(UIManager.ViewScene.NtFriendRecruitActivity);
                    NtFriendRecruitActivityInfo info = Wizard.Data.NtFriendRecruitActivityInfo;
                    // Nobody has been recruited before the accept.
                    Assert.Equal(0, info.InviteNum);
                    NtFriendRecruitActivityContentUI content = PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(page, "_activityContent");
                    Tap(PrefabBuilder.Get<UIToggle>(content, "_sureTg").gameObject);
                    NtFriendRecruitPlayerItem row = null;
                    // Rows are filled in after the tab switch, so Settle polls until one shows its
                    // accept button and keeps it in row.
                    game.Settle(() => (row = PrefabBuilder.Get<UITable>(content, "_sureWrapContent").GetComponentsInChildren<NtFriendRecruitPlayerItem>()
                        .FirstOrDefault(item => PrefabBuilder.Get<GameObject>(item, "AcceptBt").activeInHierarchy)) != null);
                    Assert.Equal("Newcomer", PrefabBuilder.Get<UILabel>(row, "FriendName").text);

                    Tap(PrefabBuilder.Get<GameObject>(row, "AcceptBt"));
                    game.Settle(() => UIManager.GetInstance().NowOpenDialog != null);
                    // Button1 of the confirmation dialog accepts.
                    Tap(UIManager.GetInstance().NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject);
                    // Waits for the page's info to be reloaded with one recruit before the server
                    // state is read.
                    game.Settle(() => Wizard.Data.NtFriendRecruitActivityInfo.InviteNum == 1);

                    Assert.Equal(game.User.ViewerId, newPlayer.Recruiter);
                    // Accepting removes the request from the old player's list.
                    Assert.Empty(game.User.RecruitApplies);
                    // the first recruit mission is done, to be claimed
                    Assert.Equal(1, Wizard.Data.NtFriendRecruitActivityInfo.MissionInfoList.First().Status);
                }
                finally
                {
                    // Reset in finally so later tests do not see this recruit.
                    Wizard.Data.NtFriendRecruitActivityInfo = new NtFriendRecruitActivityInfo();
                }
            }
        }
    }
}
