/*
 * Uses the same setup as the accept test, a month-old player with a friend's pending request, but
 * refuses the request instead. It taps the row's refuse button and confirms the dialog titled
 * Nt_FriendRecruit_0022. It then checks that nobody is recruited on either account or in the
 * page's info, and that no row stays visible in the requests table.
 */
using System;
using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The friend recruit page: an old player turns down its friend's request to be recruited.</summary>
    public sealed class FriendRecruitRefuseTests
    {
        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        [Fact]
        public void ARefusedRequestLeavesTheRecruitedCountUnchanged()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    // an old player and a new player, friends, the new one having asked to be recruited
                    GameServer.User newPlayer = game.Session.Server.Users.SignUp("recruit-refused-player", u => u.Name = "Newcomer");
                    // The friendship is added on both accounts.
                    game.Session.Server.Users.Update(newPlayer, u => u.Friends.Add(game.User.ViewerId));
                    game.Session.Server.Users.Update(game.User, u =>
                    {
                        // 30 days back from sign-up makes this account the old player.
                        u.CreatedAt -= (long)TimeSpan.FromDays(30).TotalSeconds;
                        u.Friends.Add(newPlayer.ViewerId);
                        u.RecruitApplies.Add(newPlayer.ViewerId);
                    });

                    NtFriendRecruitActivity page = game.Open<NtFriendRecruitActivity>(UIManager.ViewScene.NtFriendRecruitActivity);
                    NtFriendRecruitActivityContentUI content = PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(page, "_activityContent");
                    Tap(PrefabBuilder.Get<UIToggle>(content, "_sureTg").gameObject);
                    NtFriendRecruitPlayerItem row = null;
                    // Polls until a row shows its refuse button, keeping it in row.
                    game.Settle(() => (row = PrefabBuilder.Get<UITable>(content, "_sureWrapContent").GetComponentsInChildren<NtFriendRecruitPlayerItem>()
                        .FirstOrDefault(item => PrefabBuilder.Get<GameObject>(item, "RefuseBt").activeInHierarchy)) != null);

                    Tap(PrefabBuilder.Get<GameObject>(row, "RefuseBt"));
                    UIManager ui = UIManager.GetInstance();
                    // Waits for the refusal's own dialog by its title, so a different dialog is
                    // not confirmed by mistake.
                    game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetTitleLabelStr() == "Nt_FriendRecruit_0022");
                    Tap(ui.NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject);
                    // Waits both for the dialog to close and for the server to drop the request,
                    // so the checks below see the finished refusal.
                    game.Settle(() => ui.NowOpenDialog == null && game.User.RecruitApplies.Count == 0);

                    // nobody recruited, on the server or the page; the request gone from the list
                    Assert.Empty(game.User.Recruited);
                    // A Recruiter of 0 means the new player has no recruiter.
                    Assert.Equal(0, newPlayer.Recruiter);
                    Assert.Equal(0, Wizard.Data.NtFriendRecruitActivityInfo.InviteNum);
                    Assert.Empty(Wizard.Data.NtFriendRecruitActivityInfo.SurePlayerDataInfoListForActiver);
                    // Rows can remain as hidden objects, so only rows still active in the
                    // hierarchy count.
                    Assert.DoesNotContain(PrefabBuilder.Get<UITable>(content, "_sureWrapContent").GetComponentsInChildren<NtFriendRecruitPlayerItem>(), item => item.gameObject.activeInHierarchy);
                }
                finally
                {
                    // Reset in finally so later tests do not see this page state.
                    Wizard.Data.NtFriendRecruitActivityInfo = new NtFriendRecruitActivityInfo();
                }
            }
        }
    }
}
