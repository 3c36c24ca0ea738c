// The start's way through a whole sealed run between two clients of one server: entered and built
// as in the sealed-match way, then every battle of the run played from its lobby, the deck edit
// visited again between them, and after the last battle the run's finish: a card chosen of those
// offered, the run's rewards by its wins, and back to my page.
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.DeckCardEdit;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// Sealed's entry paid as in sealed-match, the run's class, packs and deck (Sealed.cs), then
        /// its battles to the last and the run's finish.
        /// </summary>
        private void SealedRun(Player player)
        {
            Colosseum(player, (route, p, page) => ColosseumPlay(route, p, page, false));
            Presents(player);
            ToNewModeMenu(player);
            ArenaEntry<MyPageTransitionButtonSealed>(player, "SealedButton", (route, p) => SealedPlay(route, p, SealedRunBattles));
        }

        /// <summary>
        /// The run's battles, as many as the lobby's rules give a run, each matched against another
        /// player of a sealed run and played to its result, whose retry button goes back to the
        /// lobby with the run's record; after the first, the deck edit seen again (without the cards
        /// drawn shown again). After the last the lobby ends the run: the cards it offers, one
        /// chosen, the rewards, and my page.
        /// </summary>
        private static void SealedRunBattles(Route route, Player player)
        {
            SealedUI lobby = null;
            Func<SealedUI.STEP, bool> lobbyAt = step => IsAt(UIManager.ViewScene.Sealed) && (lobby = SealedUI.GetInstance()) != null && lobby.Step == step
                && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect;
            for (int i = 1; i <= SealedUI.BATTLE_NUM_MAX; i++)
            {
                int number = i;
                route.Add("sealed: matching (battle " + number + " of " + SealedUI.BATTLE_NUM_MAX + ")", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.RankMatch);
                route.Add("sealed: battle " + number, () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle,
                    () => Console.WriteLine("sealed: matched, battle " + Wizard.Data.DoMatchingDetail.data.battleId));
                route.PlayBattle(player, UIManager.ViewScene.Sealed, true);
                if (number == SealedUI.BATTLE_NUM_MAX)
                {
                    break;
                }
                route.Add("sealed: the lobby after battle " + number, () => lobbyAt(SealedUI.STEP.BATTLE) && Shows(PrefabBuilder.Get<GameObject>(lobby, "_runRoot")), () =>
                    Console.WriteLine("sealed: the lobby: wins " + PrefabBuilder.Get<UILabel>(lobby, "_winLabel").text + ", losses " + PrefabBuilder.Get<UILabel>(lobby, "_loseLabel").text
                        + " (the run's " + Wizard.Data.ArenaData.SealedData.WinCount + " : " + Wizard.Data.ArenaData.SealedData.LoseCount + ")"));
                if (number == 1)
                {
                    SealedDeckEditAgain(route, player);
                }
                route.Add("sealed: tap on the battle", () => lobbyAt(SealedUI.STEP.BATTLE) && Shows(PrefabBuilder.Get<GameObject>(lobby, "_runRoot")),
                    () => player.Tap(lobby, "_battleButton"));
            }

            // the run's finish: its battles played, the lobby offers its cards
            NguiObjs[] cards = null;
            route.Add("sealed: the run's finish: the cards offered", () => IsAt(UIManager.ViewScene.Sealed) && (lobby = SealedUI.GetInstance()) != null
                && lobby.Step == SealedUI.STEP.RESULT && Shows(PrefabBuilder.Get<GameObject>(lobby, "_rewardCardRoot")), () =>
            {
                cards = PrefabBuilder.Get<NguiObjs[]>(lobby, "_rewardCardObjs");
                Console.WriteLine("sealed: the run is over after " + SealedUI.BATTLE_NUM_MAX + " battles: wins " + Wizard.Data.ArenaData.SealedData.WinCount
                    + ", losses " + Wizard.Data.ArenaData.SealedData.LoseCount + "; the cards offered: "
                    + string.Join(", ", Array.ConvertAll(cards, card => card.labels[0].text)) + "; tap on the first");
                player.Tap(cards[0].buttons[0]);
            });
            // the rewards (the run's and the card chosen) shown, their dialog answered by the player
            route.Add("sealed: the run's rewards", () => PrefabBuilder.Get<List<ReceivedReward>>(lobby, "_rewardList").Count > Wizard.Data.ArenaData.SealedData.RewardList.Count
                || !Wizard.Data.ArenaData.SealedData.IsJoin, () =>
                Console.WriteLine("sealed: rewards " + string.Join(", ", PrefabBuilder.Get<List<ReceivedReward>>(lobby, "_rewardList").ConvertAll(r => r.reward_type + "x" + r.reward_count))
                    + "; rupies " + PlayerStaticData.UserRupyCount));
            route.Add("sealed: the run over; my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && !Wizard.Data.ArenaData.SealedData.IsJoin);
            route.Add(null, () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            route.Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
        }

        /// <summary>
        /// The lobby's deck edit button: the deck edit shows the run's deck again (the cards drawn
        /// were shown once, on the first), and the header's back button returns to the lobby.
        /// </summary>
        private static void SealedDeckEditAgain(Route route, Player player)
        {
            route.Add("sealed: tap on the deck edit", () => true, () => player.Tap(SealedUI.GetInstance(), "_deckEditButton"));
            DeckCardEditUI editor = null;
            route.Add("sealed: the deck edit again", () =>
            {
                DialogBase dialog = WaitingDialog();
                if (dialog != null && dialog.GetComponentInChildren<CardGroupDialog>() != null)
                {
                    Console.WriteLine("sealed: the cards drawn shown again");
                    player.Tap(dialog.transform.Find("ButtonBase/Button1"));
                    return false;
                }
                SealedDeckEdit deckEdit = null;
                return IsAt(UIManager.ViewScene.SealedDeckEdit) && UIManager.GetInstance().NowOpenDialog == null
                    && (deckEdit = (SealedDeckEdit)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.SealedDeckEdit)) != null
                    && (editor = PrefabBuilder.Get<DeckCardEditUI>(deckEdit, "_deckEdit")) != null && editor.IsEditState;
            }, () =>
            {
                Console.WriteLine("sealed: the deck edit again: its deck " + editor.DeckCardNum + " cards; back to the lobby");
                Back(player, UIManager.GetInstance()._Footer);
            });
        }
    }
}
