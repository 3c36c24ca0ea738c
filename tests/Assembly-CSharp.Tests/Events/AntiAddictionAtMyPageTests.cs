using System;
using NtAas;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The anti-addiction check while an account with a daily allowance plays on my page.</summary>
    public sealed class AntiAddictionAtMyPageTests : IDisposable
    {
        // the manager a booted game's title left is not this account's
        public AntiAddictionAtMyPageTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            typeof(NtAasManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void MyPageShowsThePlayTimeLeftAndTheAllowanceRunningOutStopsThePlay()
        {
            using (var game = new GameAtMyPage())
            {
                game.Session.Server.Events.DailyPlaySeconds = 30;
                // as the title's check leaves it for an account with an allowance: the play counted
                // and reported, each answer checked
                NtAasManager manager = NtAasManager.GetInstance();
                manager.ReLoginGame();
                manager.AASinfoReturnCallback = manager.CheckAasInfo;
                manager.StartOnlinePing();
                game.Settle(() => manager.AASInfo != null);

                MyPageMenu menu = game.Open<MyPageMenu>(UIManager.ViewScene.MyPage);
                UIManager ui = UIManager.GetInstance();
                // my page's home, from its other page
                UICamera.Notify(ui._Footer._underButtons[(int)Footer.Kind.Other].gameObject, "OnClick", null);
                game.Settle(() => menu.OtherMenu.gameObject.activeInHierarchy);
                UICamera.Notify(ui._Footer._underButtons[(int)Footer.Kind.Home].gameObject, "OnClick", null);
                UILabel timeLeft = PrefabBuilder.Get<UILabel>(menu.HomeMenu, "_txtAasTime");
                game.Settle(() => timeLeft.gameObject.activeInHierarchy);
                Assert.StartsWith(Wizard.Data.SystemText.Get("Nt_AntiAddiction_003"), timeLeft.text);

                // the next report, a minute of play on, finds the day's allowance used up
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => ui.NowOpenDialog != null
                    && ui.NowOpenDialog.GetTitleLabelStr() == Wizard.Data.SystemText.Get("Nt_AntiAddiction_005"), 2 * GameServer.Apis.AAS_PING_INTERVAL));
                Assert.True(manager.IsOverTime());
                Assert.False(manager.pingComponent.enabled);
            }
        }
    }
}
