/*
 * Checks the title's anti-addiction step against a daily allowance set on the server's events
 * before play starts. Each test sets DailyPlaySeconds, runs the title until an NtAasProc ends,
 * then inspects the NtAasManager singleton. With time left, the step finishes and the ping keeps
 * running at the server's interval. With none, the step is cancelled, an over-time dialog is shown
 * and the ping is switched off.
 */
using System;
using NtAas;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The title's anti-addiction check against the server stand-in's daily allowance of play.</summary>
    public sealed class AntiAddictionTests : IDisposable
    {
        private readonly TitleEvents _title = new TitleEvents();

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this teardown
        /// runs once per test.
        /// </summary>
        public void Dispose()
        {
            _title.Dispose();
            // Sets the private static field instance of NtAasManager to null, so the manager this
            // test built is not left for the next test.
            typeof(NtAasManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void AnAccountWithTimeLeftPlaysOnAndKeepsReportingItsTime()
        {
            _title.Game.Server.Events.DailyPlaySeconds = 3600;

            NtAasProc check = _title.PlayThrough<NtAasProc>();

            Assert.True(check.IsFinished);
            NtAasManager manager = NtAasManager.GetInstance();
            Assert.True(manager.IsNeedAasControl());
            // The allowance is 3600 seconds and some of it may be used while the title plays
            // through, so up to 100 seconds less is accepted.
            Assert.InRange(manager.AASInfo.online_time_left, 3500, 3600);
            Assert.Equal(GameServer.Apis.AAS_PING_INTERVAL, manager.pingComponent.Ping_Interval);
            Assert.True(manager.pingComponent.enabled);
        }

        [Fact]
        public void AnAccountWithNoTimeLeftIsStoppedAtTheTitle()
        {
            _title.Game.Server.Events.DailyPlaySeconds = 0;

            NtAasProc check = _title.PlayThrough<NtAasProc>();

            Assert.True(check.IsCanceled);
            Assert.True(NtAasManager.GetInstance().IsOverTime());
            // Plays on until the open dialog's title equals the system text for key
            // Nt_AntiAddiction_005; only then is the ping component checked.
            _title.PlayUntil(() => UIManager.GetInstance().NowOpenDialog != null && UIManager.GetInstance().NowOpenDialog.GetTitleLabelStr() == Wizard.Data.SystemText.Get("Nt_AntiAddiction_005"));
            Assert.False(NtAasManager.GetInstance().pingComponent.enabled);
        }
    }
}
