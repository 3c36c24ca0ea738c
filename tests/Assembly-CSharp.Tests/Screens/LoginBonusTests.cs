/*
 * Runs the load task twice in one session: the first answer carries the day's login bonus and adds
 * one present, and the second has no bonus and adds nothing.
 */
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>The day's login bonus, shown with the first load of the day only.</summary>
    public sealed class LoginBonusTests
    {
        [Fact]
        public void TheFirstLoadOfTheDayCarriesTheLoginBonusAndTheNextDoesNot()
        {
            using (var session = new ServerSession())
            {
                // DeviceManager is a shared static, so it is set for the loads and cleared again
                // at the end.
                Cute.Toolbox.DeviceManager = new UnityEngine.GameObject("Device").AddComponent<Cute.DeviceManager>();
                var load = new LoadTask();
                load.SetParameter();
                session.ConnectOk(load);
                var bonus = Wizard.Data.Load.data.NormalLoginBonusData;
                Assert.NotNull(bonus);
                // Called before the bonus's title, reward index and reward list are read, which
                // the test expects it to fill.
                bonus.ConvertJsonData();
                Assert.Equal("Day 1", bonus.TitleSub);
                Assert.Equal(0, bonus.ThisTimeRewardIndex);
                // One reward per entry of the server's login bonus cycle, with the first day's
                // reward at index 0.
                Assert.Equal(GameServer.PresentBox.LoginBonusCycle.Length, bonus.RewardList.Count);
                Assert.Single(session.User.Presents);

                var again = new LoadTask();
                again.SetParameter();
                session.ConnectOk(again);
                Assert.Null(Wizard.Data.Load.data.NormalLoginBonusData);
                Assert.Single(session.User.Presents);
                Cute.Toolbox.DeviceManager = null;
            }
        }
    }
}
