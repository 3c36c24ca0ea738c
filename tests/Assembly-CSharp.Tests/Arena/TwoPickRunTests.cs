using System.Linq;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using Wizard.Scripts.Network.Task.Arena.TwoPick;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// Two players of take-two runs, each a battle short of the run's end, are paired by take
    /// two's matching; each one's finish counts its win or loss into its run and carries the run's
    /// record; the run over ends with the reward box of its wins (rupies a grade, red ether a win)
    /// into the player's holdings, and the other's by its retirement, likewise.
    /// </summary>
    public sealed class TwoPickRunTests
    {
        [Fact]
        public void TheLastBattleIsCountedAndTheRunEndsWithTheBoxOfItsWins()
        {
            using (var session = new ServerSession())
            {
                GameServer.User first = session.User;
                GameServer.User second = session.Server.Users.SignUp("second-udid", u => { });
                Wizard.Data.Load.data = new LoadDetail();
                Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject(
                    "{\"two_pick\":{\"is_join\":true,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));
                foreach (GameServer.User user in new[] { first, second })
                {
                    // a whole deck and four battles played: the first won two, the second one
                    session.Server.Users.Update(user, u => u.TwoPick = new GameServer.TwoPickRun
                    {
                        IsJoin = true,
                        ClassId = user == first ? 1 : 2,
                        CardIds = Enumerable.Repeat(100011010, GameServer.Apis.TWO_PICK_DECK_CARD_NUM).ToList(),
                        Results = user == first ? new() { true, false, true, false } : new() { false, true, false, false },
                    });
                }
                foreach (GameServer.User user in new[] { first, second })
                {
                    session.SignInAs(user);
                    var matching = new TwoPickDoMatchingTask();
                    matching.SetParameter(0, 1, 0);
                    session.ConnectOk(matching);
                }
                Assert.Equal(first.ViewerId, session.Server.Matching.Opponent(second.ViewerId).ViewerId);

                // the second's leader fell, the first's stood
                foreach (GameServer.User user in new[] { second, first })
                {
                    session.SignInAs(user);
                    var finish = new TwoPickFinishBattleTask();
                    finish.SettingFinishBattleParameter(user.TwoPick.ClassId, 7, 0, 0, user == first ? 1 : 0, 0);
                    session.ConnectOk(finish);
                    Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick.BattleResult record = Wizard.Data.ArenaBattleFinish.data.twoPickResult;
                    Assert.Equal(GameServer.Apis.TWO_PICK_BATTLE_NUM, record.resultList.Count);
                    Assert.Equal(user == first, record.resultList.Last());
                    Assert.Equal(user == first ? 3 : 1, new ArenaResultReporter().WinCount);
                }

                // the first's run is over: its finish gives the box of three wins
                Wizard.Data.TwoPickInfo = new TwoPickInfo();
                int rupy = first.Rupy;
                var runFinish = new FinishTask();
                runFinish.SetParameter();
                session.ConnectOk(runFinish);
                Assert.Equal(new[] { (3, 4 * GameServer.Apis.TWO_PICK_BOX_RUPY), (4, 3 * GameServer.Apis.TWO_PICK_WIN_RED_ETHER) },
                    Wizard.Data.TwoPickInfo.entryRewardList.Select(r => (r.reward_type, r.reward_count)));
                Assert.Equal(rupy + 4 * GameServer.Apis.TWO_PICK_BOX_RUPY, first.Rupy);
                Assert.Equal(first.Rupy, PlayerStaticData.UserRupyCount);
                Assert.Equal(first.RedEther, PlayerStaticData.UserRedEtherCount);
                Assert.False(first.TwoPick.IsJoin);

                // the second retires with its one win's box; a run ended is not ended again
                session.SignInAs(second);
                var retire = new RetireTask();
                retire.SetParameter();
                session.ConnectOk(retire);
                Assert.Equal(new[] { 2 * GameServer.Apis.TWO_PICK_BOX_RUPY, GameServer.Apis.TWO_PICK_WIN_RED_ETHER },
                    Wizard.Data.TwoPickInfo.entryRewardList.Select(r => r.reward_count));
                Assert.Equal(second.Rupy, PlayerStaticData.UserRupyCount);
                var again = new FinishTask();
                again.SetParameter();
                session.Connect(again);
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);

                Wizard.Data.TwoPickInfo = new TwoPickInfo();
                Wizard.Data.ArenaBattleFinish = null;
            }
        }
    }
}
