/*
 * Opens the real Sealed lobby for a user whose run the server already has joined. The run's
 * ClassId decides where the lobby starts: with no class it starts at class select, and with
 * ClassId 1 it starts at deck edit. Each test first loads the card master and fresh arena data,
 * then opens the screen and clicks through its buttons and dialogs. It checks the server's user
 * alongside the client's SealedData.
 */
using LitJson;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// Sealed's lobby on a run entered: it offers the classes, and the class tapped and confirmed
    /// is the run's on the server, whose packs the pack opening then shows; a run retired from the
    /// lobby gives its rupies and the card chosen of those offered, and is over.
    /// </summary>
    public sealed class SealedLobbyTests
    {
        [Fact]
        public void TheClassChosenInTheLobbyIsTheRunsAndItsPacksOpen()
        {
            using (var game = new GameAtMyPage())
            {
                // The run is joined but has no class, so the lobby should open on class select.
                game.Session.Server.Users.Update(game.User, u => u.Sealed = new GameServer.SealedRun { IsJoin = true });

                LoadCardMaster(game);
                SealedUI lobby = game.Open<SealedUI>(UIManager.ViewScene.Sealed);
                game.Settle(() => lobby.Step == SealedUI.STEP.CLASS_SELECT && PrefabBuilder.Get<GameObject>(lobby, "_classSelectRoot").activeInHierarchy);
                NguiObjs[] classes = PrefabBuilder.Get<NguiObjs[]>(lobby, "_classObjs");
                // The lobby offers eight class slots.
                Assert.Equal(8, classes.Length);

                UIManager ui = UIManager.GetInstance();
                // The slot at index 2 stands for class 3, as the server's ClassId afterwards
                // shows.
                UICamera.Notify(classes[2].buttons[0].gameObject, "OnClick", null);
                game.Settle(() => ui.NowOpenDialog != null);
                UICamera.Notify(ui.NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                // Confirming the class moves the UI to the pack-opening scene, so by then the
                // class and packs have come back.
                game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.SealedCardPackOpen);

                Assert.Equal(3, game.User.Sealed.ClassId);
                Assert.Equal(3, Wizard.Data.ArenaData.SealedData.SelectedClassId);
                // The run holds SEALED_PACK_NUM packs of SEALED_PACK_CARD_NUM cards. For example,
                // 3 packs of 8 cards give 24, and the pack opening lists every one of them.
                Assert.Equal(GameServer.Apis.SEALED_PACK_NUM * GameServer.Apis.SEALED_PACK_CARD_NUM, Wizard.Data.ArenaData.SealedData.GachaCardList.Count);
                Assert.Equal(Wizard.Data.ArenaData.SealedData.GachaCardList.Count, Wizard.Data.PackOpen.data.pack_list.Count);
            }
        }

        [Fact]
        public void TheRunRetiredInTheLobbyGivesItsRupiesAndTheCardChosen()
        {
            using (var game = new GameAtMyPage())
            {
                game.Session.Server.Users.Update(game.User, u =>
                {
                    u.Sealed = new GameServer.SealedRun { IsJoin = true, ClassId = 1 };
                    // Starting from zero rupies means that after the retirement the rupies equal
                    // the base reward exactly.
                    u.Rupy = 0;
                });
                LoadCardMaster(game);
                SealedUI lobby = game.Open<SealedUI>(UIManager.ViewScene.Sealed);
                game.Settle(() => lobby.Step == SealedUI.STEP.DECK_EDIT && PrefabBuilder.Get<GameObject>(lobby, "_runRoot").activeInHierarchy);
                // no whole deck yet: no battle
                Assert.False(PrefabBuilder.Get<UIButton>(lobby, "_battleButton").isEnabled);

                UIManager ui = UIManager.GetInstance();
                UICamera.Notify(PrefabBuilder.Get<UIButton>(lobby, "_retireButton").gameObject, "OnClick", null);
                game.Settle(() => ui.NowOpenDialog != null);
                UICamera.Notify(ui.NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                game.Settle(() => PrefabBuilder.Get<GameObject>(lobby, "_rewardCardRoot").activeInHierarchy);
                // Candidate index 1 is the same card as the reward button at index 1 clicked
                // below. held counts the copies the user already has, or 0 if it has none, so the
                // check is for exactly one more.
                int offered = Wizard.Data.ArenaData.SealedData.RewardCardCandidates[1];
                int held = game.User.Cards.TryGetValue(offered, out int number) ? number : 0;

                UICamera.Notify(PrefabBuilder.Get<NguiObjs[]>(lobby, "_rewardCardObjs")[1].buttons[0].gameObject, "OnClick", null);
                // The Mail_0021 dialog appears once the chosen card has been granted, so the
                // server's state can be checked after it.
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetTitleLabelStr() == "Mail_0021");
                Assert.Equal(held + 1, game.User.Cards[offered]);
                Assert.False(game.User.Sealed.IsJoin);
                // The base reward is all the rupies the retired run gives here, on the server and
                // in the client's static count alike.
                Assert.Equal(GameServer.Apis.SEALED_BASE_REWARD_RUPY, game.User.Rupy);
                Assert.Equal(GameServer.Apis.SEALED_BASE_REWARD_RUPY, PlayerStaticData.UserRupyCount);
                // shown: the run's rupies and the card
                Assert.Equal(2, PrefabBuilder.Get<System.Collections.Generic.List<ReceivedReward>>(lobby, "_rewardList").Count);
            }
        }

        /// <summary>The card master and the arenas of my page, as the boot and my page leave them.</summary>
        private static void LoadCardMaster(GameAtMyPage game)
        {
            // Fetches the card master from the server and installs it as the Default instance that
            // the lobby's cards are read from. It then resets the arena data so that each lobby
            // opens from the replies it gets.
            var cardMaster = new GetCardMasterTask("");
            game.Session.ConnectOk(cardMaster);
            CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
            Wizard.Data.ArenaData = new ArenaData(JsonMapper.ToObject("{\"two_pick\":{\"is_join\":false,\"cost\":150,\"rupy_cost\":150,\"ticket_cost\":1}}"));
        }
    }
}
