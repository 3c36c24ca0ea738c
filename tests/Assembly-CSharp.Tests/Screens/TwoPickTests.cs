/*
 * Drives a take-two run against a server session task by task, checking the client's shared
 * Wizard.Data state after each one. The session's user starts with exactly the entry's rupy cost.
 * EntryTask, ClassCharaChooseTask and CardChooseTask must run in that order, because each moves
 * TwoPickInfo's prepare state one step and each card task reads the pairs left by the one before.
 */
using System.Linq;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using Wizard.Scripts.Network.Task.Arena.TwoPick;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// A take-two run through its tasks: an entry the player cannot pay is refused, a paid one
    /// offers three classes, and after the class pairs of cards are picked until the deck is whole.
    /// </summary>
    public sealed class TwoPickTests
    {
        [Fact]
        public void APaidEntryOffersClassesThenPairsOfCardsUntilTheDeckIsWhole()
        {
            // Because the user holds exactly the cost, a paid entry must leave both the server's
            // rupy count and the client's at zero.
            using (var session = new ServerSession(u => u.Rupy = GameServer.Apis.TWO_PICK_RUPY_COST))
            {
                // Fresh load data and TwoPickInfo are set before any task, so the run starts at
                // ENTRY and carries no state from another test.
                Wizard.Data.Load.data = new LoadDetail();
                Wizard.Data.TwoPickInfo = new TwoPickInfo();
                Assert.Equal(TwoPickInfo.PREPARE_STATE.ENTRY, Wizard.Data.TwoPickInfo.GetPrepareState());

                // crystals the player has not: refused, nothing taken
                var refused = new EntryTask();
                refused.SetParameter((int)ArenaData.eARENA_PAY.Crystal);
                session.Connect(refused);
                // Connect, unlike ConnectOk, lets the task fail. An empty Successes list and a
                // false IsJoin show that the refusal left no entry behind.
                Assert.Empty(session.Successes);
                Assert.False(session.User.TwoPick.IsJoin);

                var entry = new EntryTask();
                entry.SetParameter((int)ArenaData.eARENA_PAY.Rupy);
                session.ConnectOk(entry);
                Assert.Equal(0, session.User.Rupy);
                Assert.Equal(0, Wizard.Data.Load.data._userCrystalCount.rupy);
                int[] classes = Wizard.Data.TwoPickEntry.candidateClassIds;
                // Distinct().Count() equal to 3 means three different classes, not just three
                // entries.
                Assert.Equal(3, classes.Distinct().Count());
                Assert.Equal(TwoPickInfo.PREPARE_STATE.CLASS_SELECT, Wizard.Data.TwoPickInfo.GetPrepareState());

                var classChoose = new ClassCharaChooseTask();
                classChoose.SetParameter(classes[1]);
                session.ConnectOk(classChoose);
                Assert.Equal(TwoPickInfo.PREPARE_STATE.CARD_SELECT, Wizard.Data.TwoPickInfo.GetPrepareState());
                Assert.Equal(classes[1], Wizard.Data.TwoPickInfo.deckInfo.classId);

                for (int pick = 0; pick < TwoPickUI.MAX_PICK_NUM; pick++)
                {
                    var offered = Wizard.Data.TwoPickInfo.candidateCardInfo.candidateCards;
                    Assert.Equal(2, offered.Count);
                    // pick % 2 takes the first pair on even picks and the second on odd ones, so
                    // both offered positions get chosen.
                    var pair = offered[pick % 2];
                    var cardChoose = new CardChooseTask();
                    cardChoose.SetParameter(pair.id);
                    session.ConnectOk(cardChoose);
                    // Skip(pick * 2) yields only the cards after the earlier picks. Matching it to
                    // the pair proves the deck grew by exactly these two cards at its end: after
                    // pick 1 the deck must be [a, b, c, d], with c and d from this pair.
                    Assert.Equal(new[] { pair.cardId1, pair.cardId2 }, Wizard.Data.TwoPickInfo.deckInfo.cardIds.Skip(pick * 2));
                }
                Assert.Equal(TwoPickUI.MAX_PICK_NUM * 2, Wizard.Data.TwoPickInfo.deckInfo.cardIds.Length);
                Assert.Equal(TwoPickInfo.PREPARE_STATE.SETTING_COMPLETED, Wizard.Data.TwoPickInfo.GetPrepareState());
            }
        }
    }
}
