/*
 * Plays a sealed run to its end through the sealed tasks with a user who holds 200 rupies: entry
 * paid in rupies, a class chosen, packs drawn, a 40-card deck saved and the run retired. The card
 * master is fetched from the server and installed first, and the arena data is set by hand, so
 * card lookups and entry costs resolve during the run. The second test taps the arena page's
 * sealed button with nothing to pay with and checks that the entry dialog disables the ticket and
 * rupy buttons and that its crystal button leads to a tips dialog, leaving the user outside the
 * run.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// A sealed run through the sealed tasks: paid entry, class and packs, a deck of the drawn and
    /// lent cards, and retirement with its reward and the cards offered; and the entry of the arena
    /// page refused to a player who cannot pay it.
    /// </summary>
    public sealed class SealedTests
    {
        [Fact]
        public void ARunIsEnteredBuiltAndRetiredWithItsReward()
        {
            using (var session = new ServerSession(u => u.Rupy = 200))
            {
                // A fresh load detail, so the rupy count checked after each task comes only from
                // the tasks' answers.
                Wizard.Data.Load.data = new LoadDetail();
                var cardMaster = new GetCardMasterTask("");
                session.ConnectOk(cardMaster);
                // The fetched master is installed as the default one, so lookups such as
                // GetSealedCardInfo find the run's cards.
                CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
                // The entry costs 150 rupies.
                Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject(
                    "{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));

                session.ConnectOk(new SealedEntryTask(ArenaData.eARENA_PAY.Rupy));
                SealedData sealedData = Wizard.Data.ArenaData.SealedData;
                Assert.True(sealedData.IsJoin);
                Assert.Equal(40, sealedData.DeckCardNumMax);
                // 200 − 150 = 50, both on the server's user and in the client's loaded crystal
                // count.
                Assert.Equal(50, session.User.Rupy);
                Assert.Equal(50, Wizard.Data.Load.data._userCrystalCount.rupy);

                session.ConnectOk(new SealedSelectClassTask(1));
                Assert.Equal(1, sealedData.SelectedClassId);
                // Class 1 brings 48 drawn cards, and the owned list has 50, two of which are
                // phantom.
                Assert.Equal(48, sealedData.GachaCardList.Count);
                List<int> own = sealedData.SortedOwnSealedCardList;
                Assert.Equal(50, own.Count);
                Assert.Equal(2, own.Count(id => sealedData.GetSealedCardInfo(id).IsPhantom));

                // A deck of the first cards owned, a phantom one among them.
                List<int> deck = own.Where(id => !sealedData.GetSealedCardInfo(id).IsPhantom).Take(39).ToList();
                // 39 non-phantom cards plus one phantom make 40, the run's DeckCardNumMax.
                deck.Add(own.First(id => sealedData.GetSealedCardInfo(id).IsPhantom));
                session.ConnectOk(new SealedUpdateDeckTask(deck));
                Assert.True(sealedData.IsDeckCompleted);
                // Both sides are sorted, so order is ignored while every id and its count must
                // still match.
                Assert.Equal(deck.OrderBy(id => id), session.User.Sealed.DeckCardIds.OrderBy(id => id));

                session.ConnectOk(new SealedRetireTask());
                Assert.True(sealedData.IsRetired);
                Assert.Equal(3, sealedData.RewardCardCandidates.Count);
                // Retiring raises the balance from 50 to 100 and offers 3 reward cards.
                Assert.Equal(100, session.User.Rupy);
                Assert.Equal(100, Wizard.Data.Load.data._userCrystalCount.rupy);
            }
        }

        [Fact]
        public void ThePlayerWhoCannotPayTheEntryIsShownTheWaysToGetCrystals()
        {
            using (var game = new GameAtMyPage())
            {
                var myPage = new MyPageTask();
                myPage.SetParameter();
                game.Session.ConnectOk(myPage);
                // My page's answer must mark sealed as released before its button is tapped.
                Assert.True(Wizard.Data.ArenaData.SealedMyPageResponseData.IsReleased);

                // the arena page's sealed button, as my page shows it
                GameObject arenaPage = PrefabBuilder.Get<GameObject>(
                    Resources.Load<GameObject>(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.MyPage).GetComponent<MyPageMenu>(), "_pagePrefabArena");
                // Only the button's GameObject is copied from the prefab's arena page, and the
                // search includes inactive children.
                MyPageTransitionButtonSealed button = Object.Instantiate(arenaPage.GetComponentInChildren<MyPageTransitionButtonSealed>(true).gameObject)
                    .GetComponent<MyPageTransitionButtonSealed>();
                UICamera.Notify(PrefabBuilder.Get<UIButton>(button, "_button").gameObject, "OnClick", null);
                UIManager ui = UIManager.GetInstance();
                // Any open dialog ends this wait, without waiting for the WAIT scene.
                game.Settle(() => ui.NowOpenDialog != null);
                DialogBase entry = ui.NowOpenDialog;
                ArenaCommonEntryDialog content = entry.GetComponentInChildren<ArenaCommonEntryDialog>();

                // nothing the player holds pays the entry: the ticket and rupy buttons take no taps
                Assert.False(PrefabBuilder.Get<UIButton>(content, "_ticketEntryButton").GetComponent<Collider>().enabled);
                Assert.False(PrefabBuilder.Get<UIButton>(content, "_rupyEntryButton").GetComponent<Collider>().enabled);
                UICamera.Notify(PrefabBuilder.Get<UIButton>(content, "_crystalEntryButton").gameObject, "OnClick", null);
                // The crystal button replaces the entry dialog, and the user ends with no run
                // joined and no crystals.
                game.Settle(() => ui.NowOpenDialog != entry);
                Assert.NotNull(ui.NowOpenDialog.GetComponentInChildren<Zenvalor.NtJumpDialogTips>());
                Assert.False(game.User.Sealed.IsJoin);
                Assert.Equal(0, game.User.Crystal);
            }
        }
    }
}
