/*
 * Plays a chaos take-two colosseum entry from start to finish against the test server. The card
 * master is fetched and installed, the player enters, a chaos leader is chosen from those offered,
 * and the draft is picked through until the deck is whole. Each step checks what the client's
 * colosseum data records. The held format is a static setting of the test server, so the finally
 * block puts the deck format back for other tests.
 */
using System.Linq;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// Take two's chaos in the colosseum through the colosseum's tasks: three chaos leaders
    /// offered, one chosen and recorded with its class and leader, and the draft's pairs drawn of
    /// its source classes' (and neutral) cards until the deck is whole.
    /// </summary>
    public sealed class ColosseumChaosTests
    {
        [Fact]
        public void AChaosLeaderChosenIsRecordedAndItsDraftDrawsOfItsSourceClasses()
        {
            GameServer.Apis.HeldColosseumFormat = GameServer.Apis.COLOSSEUM_FORMAT_TWO_PICK_CHAOS;
            try
            {
                using (var session = new ServerSession())
                {
                    Wizard.Data.Load.data = new LoadDetail();
                    var cardMaster = new GetCardMasterTask("");
                    session.ConnectOk(cardMaster);
                    // The card master from the server becomes the default instance, so the draft
                    // check below can read each card's class.
                    CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
                    ColosseumRunTests.Enter(session);
                    ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    Assert.Equal(ArenaColosseum.eRule.TwoPickChaos, colosseum.Rule);
                    Assert.Equal(ArenaColosseum.eEntryStatus.TwoPickClassSelect, colosseum.EntryStatus);

                    session.ConnectOk(new ColosseumTwoPickClassInitTask());
                    CandidateChaos.ChaosCharaData[] offered = colosseum.TwoPickData.CandidateChaos.CharaData;
                    // The leaders offered must span CANDIDATE_NUM distinct classes, and each lists
                    // its own class first among its source classes.
                    Assert.Equal(CandidateChaos.CANDIDATE_NUM, offered.Select(c => c.ClassId).Distinct().Count());
                    Assert.All(offered, c => Assert.Equal(c.ClassId, c.SourceClassIds[0]));
                    Assert.All(offered, c => Assert.NotEqual(0, c.CharaId));
                    // The second offer is taken rather than the first, so a record of the wrong
                    // offer would fail the checks.
                    CandidateChaos.ChaosCharaData chosen = offered[1];
                    var classSet = new ColosseumTwoPickClassSetTask();
                    classSet.SetParameterForChaos(chosen.ChaosId);
                    session.ConnectOk(classSet);
                    Assert.Equal(chosen.ClassId, colosseum.DeckList[0].GetDeckClassID());
                    Assert.Equal(chosen.ChaosId, colosseum.TwoPickData.CandidateChaos.SelectedChaosId);
                    Assert.Equal(chosen.CharaId, colosseum.TwoPickData.CandidateChaos.SelectedCharaId);
                    Assert.Equal(chosen.ClassId, colosseum.TwoPickData.CandidateChaos.SelectedClassId);

                    // every pair offered is of the leader's source classes or neutral
                    while (!colosseum.TwoPickData.DeckData.isSelectCompleted)
                    {
                        // Append(0) adds the neutral class to the allowed set for this check only;
                        // the leader's own list is left as it is.
                        Assert.All(colosseum.TwoPickData.CandidateCard.candidateCards.SelectMany(p => new[] { p.cardId1, p.cardId2 }),
                            id => Assert.Contains((int)CardMaster.GetInstance().GetCardParameterFromId(id).Clan, chosen.SourceClassIds.Append(0)));
                        var cardSet = new ColosseumTwoPickCardSetTask();
                        // The first pair is always taken, and the loop ends once the server marks
                        // the selection complete.
                        cardSet.SetParameter(colosseum.TwoPickData.CandidateCard.candidateCards[0].id);
                        session.ConnectOk(cardSet);
                    }
                    Assert.Equal(ArenaColosseum.TWO_PICK_DECK_CARD_NUM, colosseum.TwoPickData.DeckData.cardIds.Length);

                    // the run's page: the deck and the chaos leader chosen
                    session.ConnectOk(new ColosseumEntryInfoTask());
                    Assert.True(colosseum.IsDeckEntry);
                    // A fresh top fetch must still carry the chosen class and leader, so the
                    // choice survives reloading the run's page.
                    session.ConnectOk(new ColosseumTopTask());
                    Assert.Equal(chosen.ClassId, colosseum.DeckList[0].GetDeckClassID());
                    Assert.Equal(chosen.ChaosId, colosseum.TwoPickData.CandidateChaos.SelectedChaosId);
                    Assert.Equal(chosen.CharaId, colosseum.TwoPickData.CandidateChaos.SelectedCharaId);
                }
            }
            finally
            {
                GameServer.Apis.HeldColosseumFormat = GameServer.Apis.COLOSSEUM_DECK_FORMAT;
            }
        }
    }
}
