using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// A sealed run ends by its last battle: once a run has played the lobby's battles it matches no
    /// more, and the lobby then ends it, with rupies for the run and each of its wins and the cards
    /// it offers to choose one of.
    /// </summary>
    public sealed class SealedRunTests
    {
        [Fact]
        public void TheRunsLastBattleEndsItWithItsRewardsByWins()
        {
            using (var game = new GameAtMyPage())
            {
                ServerSession session = game.Session;
                GameServer.User first = game.User;
                GameServer.User second = session.Server.Users.SignUp("second-udid", u => { });
                const int cardId = 100011010;
                foreach (GameServer.User user in new[] { first, second })
                {
                    // a run with its deck; the first's has played all its battles but the last (3 won, 1 lost)
                    session.Server.Users.Update(user, u => u.Sealed = new GameServer.SealedRun
                    {
                        IsJoin = true,
                        ClassId = 1,
                        Cards = { new GameServer.SealedCard { CardId = cardId, Number = GameServer.Apis.DECK_CARD_NUM } },
                        DeckCardIds = Enumerable.Repeat(GameServer.SealedRun.SEALED_CARD_ID_OFFSET + cardId, GameServer.Apis.DECK_CARD_NUM).ToList(),
                        WinCount = user == first ? 3 : 0,
                        LoseCount = user == first ? 1 : 0,
                    });
                }
                var cardMaster = new GetCardMasterTask("");
                session.ConnectOk(cardMaster);
                CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
                Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject("{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));

                // the last battle, paired with the other's run, won
                session.SignInAs(second);
                session.ConnectOk(new SealedBattleDoMatchingTask(1, 1, 0));
                session.SignInAs(first);
                session.ConnectOk(new SealedBattleDoMatchingTask(1, 1, 0));
                var finish = new SealedBattleFinishTask();
                finish.SettingFinishBattleParameter(1, 7, 0, 0, 1, 0);
                session.ConnectOk(finish);
                Assert.Equal(SealedUI.BATTLE_NUM_MAX, first.Sealed.WinCount + first.Sealed.LoseCount);

                int held = first.Rupy;

                // its battles played, the run matches no more
                session.Connect(new SealedBattleDoMatchingTask(1, 1, 0));
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);

                // the lobby ends it: the run's rupies and four wins', and the cards offered
                SealedUI lobby = game.Open<SealedUI>(UIManager.ViewScene.Sealed);
                game.Settle(() => lobby.Step == SealedUI.STEP.RESULT && PrefabBuilder.Get<GameObject>(lobby, "_rewardCardRoot").activeInHierarchy);
                Assert.False(PrefabBuilder.Get<GameObject>(lobby, "_runRoot").activeInHierarchy);
                int rupy = GameServer.Apis.SEALED_BASE_REWARD_RUPY + 4 * GameServer.Apis.SEALED_WIN_REWARD_RUPY;
                Assert.Equal(held + rupy, first.Rupy);
                Assert.Equal(first.Rupy, PlayerStaticData.UserRupyCount);
                ReceivedReward reward = Assert.Single(PrefabBuilder.Get<List<ReceivedReward>>(lobby, "_rewardList"));
                Assert.Equal(rupy, reward.reward_count);
                Assert.Equal(first.Sealed.RewardCardCandidates, Wizard.Data.ArenaData.SealedData.RewardCardCandidates);
                Assert.Equal(GameServer.Apis.SEALED_REWARD_CANDIDATE_NUM, PrefabBuilder.Get<NguiObjs[]>(lobby, "_rewardCardObjs").Count(card => card.gameObject.activeSelf));
            }
        }
    }
}
