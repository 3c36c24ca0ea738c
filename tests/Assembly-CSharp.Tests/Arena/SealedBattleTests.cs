using System.Linq;
using LitJson;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// Two players of sealed runs, each with its run's whole deck, are paired by sealed's matching;
    /// each reports the battle's end, which goes into its run's wins or losses, once; a battle the
    /// server did not pair is refused.
    /// </summary>
    public sealed class SealedBattleTests
    {
        [Fact]
        public void ASealedBattlesFinishGoesIntoEachPlayersRun()
        {
            using (var session = new ServerSession())
            {
                GameServer.User first = session.User;
                GameServer.User second = session.Server.Users.SignUp("second-udid", u => { });
                Wizard.Data.Load.data = new LoadDetail();
                Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject(
                    "{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));
                foreach (GameServer.User user in new[] { first, second })
                {
                    // a run of the class with its deck built of its cards
                    const int cardId = 100011010;
                    session.Server.Users.Update(user, u => u.Sealed = new GameServer.SealedRun
                    {
                        IsJoin = true,
                        ClassId = user == first ? 1 : 2,
                        Cards = { new GameServer.SealedCard { CardId = cardId, Number = GameServer.Apis.DECK_CARD_NUM } },
                        DeckCardIds = Enumerable.Repeat(GameServer.SealedRun.SEALED_CARD_ID_OFFSET + cardId, GameServer.Apis.DECK_CARD_NUM).ToList(),
                    });
                }

                // no battle paired: its finish is refused
                var unpaired = new SealedBattleFinishTask();
                unpaired.SettingFinishBattleParameter(1, 7, 0, 0, 1, 0);
                session.Connect(unpaired);
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);

                foreach (GameServer.User user in new[] { first, second })
                {
                    session.SignInAs(user);
                    session.ConnectOk(new SealedBattleDoMatchingTask(1, 1, 0));
                }
                Assert.Equal(first.ViewerId, session.Server.Matching.Opponent(second.ViewerId).ViewerId);
                Assert.Equal(2, session.Server.Matching.PlayerInfo(second.ViewerId)["classId"].GetValue<int>());

                // the second's leader fell, the first's stood
                foreach (GameServer.User user in new[] { second, first })
                {
                    session.SignInAs(user);
                    var finish = new SealedBattleFinishTask();
                    finish.SettingFinishBattleParameter(user.Sealed.ClassId, 7, 0, 0, user == first ? 1 : 0, 0);
                    session.ConnectOk(finish);
                    Assert.Equal(user == first ? BattleManagerBase.BATTLE_RESULT_TYPE.WIN : BattleManagerBase.BATTLE_RESULT_TYPE.LOSE,
                        Wizard.Data.ArenaBattleFinish.data.battleResult);
                    Assert.Equal(user == first ? 1 : 0, user.Sealed.WinCount);
                    Assert.Equal(user == first ? 0 : 1, user.Sealed.LoseCount);
                }

                // the battle is over: its finish goes in once
                var again = new SealedBattleFinishTask();
                again.SettingFinishBattleParameter(first.Sealed.ClassId, 7, 0, 0, 1, 0);
                session.Connect(again);
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);
                Assert.Equal(1, first.Sealed.WinCount + first.Sealed.LoseCount);
            }
        }
    }
}
