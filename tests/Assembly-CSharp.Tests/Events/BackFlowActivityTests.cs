/*
 * Makes a player who has built a deck count as a returning player by moving its last login a month
 * back and signing it in again. It then loads my page and opens the returning player's page. It
 * checks the activity info the page loaded, the present sent for day 1, and the finish marks and
 * mission labels drawn in the day grid. The static ActivityInfo is reset afterwards so later tests
 * start empty.
 */
using System;
using System.Linq;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The returning player's page: a player back after a long time away, its days, their missions and rewards.</summary>
    public sealed class BackFlowActivityTests
    {
        [Fact]
        public void APlayerBackAfterLongAwaySeesItsDaysMissionsAndTheFirstDaysRewardSent()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    // the player, who has built a deck, signs in again after a month away
                    game.Session.Server.Users.Update(game.User, u =>
                    {
                        u.Decks.Add(new GameServer.Deck { DeckNo = 1, ClassId = 1, Name = "Deck" });
                        // 30 days is 2,592,000 seconds, subtracted from the stored login time.
                        u.LastLoginAt -= (long)TimeSpan.FromDays(30).TotalSeconds;
                    });
                    // Signs up the same Udid and signs in as the account this returns, so the next
                    // login comes after the 30-day gap.
                    game.Session.SignInAs(game.Session.Server.Users.SignUp(game.User.Udid, u => { }));
                    var myPage = new MyPageTask();
                    myPage.SetParameter();
                    // Loading my page is what sets MyPage.data.IsBackFlowPlayer, which the next
                    // line requires.
                    game.Session.ConnectOk(myPage);
                    Assert.True(Wizard.Data.MyPage.data.IsBackFlowPlayer);

                    NtBackFlowActivity page = game.Open<NtBackFlowActivity>(UIManager.ViewScene.NtBackFlowActivity);
                    BackFlowActivityInfo info = BackFlowActivityTask.ActivityInfo;
                    // Only the day of this sign-in is counted, so day 1 is finished and days 2 and
                    // 3 are not.
                    Assert.Equal(1, info.accumulativeDays);
                    Assert.Equal(new[] { 1, 2, 3 }, info.dayInfoList.Select(d => d.id));
                    Assert.Equal(new[] { true, false, false }, info.dayInfoList.Select(d => d.isFinish));
                    // the second day's deck is built, but the day is not reached
                    Assert.Equal(new[] { "0/1", "1/1" }, info.dayInfoList[1].missionList.Select(m => m.finishProcess + "/" + m.needProcess));
                    // Only the day 1 present is sent; the later days' presents are not, because
                    // their days are not finished.
                    Assert.Equal(new[] { "Welcome back: day 1" }, game.User.Presents.Where(p => p.Message.StartsWith("Welcome")).Select(p => p.Message));

                    NtBackFlowDayItem[] days = PrefabBuilder.Get<UIGrid>(page, "_dayGrid").GetComponentsInChildren<NtBackFlowDayItem>();
                    // The drawn finish marks must follow the same true, false, false pattern as
                    // isFinish in the data.
                    Assert.Equal(new[] { true, false, false }, days.Select(d => PrefabBuilder.Get<UnityEngine.GameObject>(d, "_finishMark").activeSelf));
                    Assert.Equal(new[] { "Come to my page on day 2 0/1", "Build a deck of your own 1/1" },
                        PrefabBuilder.Get<UIGrid>(days[1], "_missionGrid").GetComponentsInChildren<UILabel>().Select(l => l.text));
                }
                finally
                {
                    // Runs even when an assertion fails, so the static info never leaks into other
                    // tests.
                    BackFlowActivityTask.ActivityInfo = new BackFlowActivityInfo();
                }
            }
        }
    }
}
