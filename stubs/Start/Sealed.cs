// The start's sealed run, once its entry is paid (Arena.cs): the lobby, left and resumed from
// the arena page, its class chosen and the packs it opens, the deck built of them and saved,
// the matching reached and cancelled, the run retired with a card chosen of those offered and
// its rewards, and back to my page.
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
        /// Sealed once entered: its lobby's class choice, left by the header for the arena page and
        /// the run resumed by the sealed button; a class chosen, the packs opened, the deck built
        /// and saved, the matching and its cancel, the retirement, a card chosen and the rewards
        /// (or from the battle's tap on, its battle: battle).
        /// </summary>
        private static void SealedPlay(Route route, Player player)
        {
            SealedPlay(route, player, null);
        }

        private static void SealedPlay(Route route, Player player, Action<Route, Player> battle)
        {
            SealedUI lobby = null;
            Func<SealedUI.STEP, bool> lobbyAt = step => IsAt(UIManager.ViewScene.Sealed) && (lobby = SealedUI.GetInstance()) != null && lobby.Step == step
                && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect;
            route.Add("sealed: the lobby's class choice", () => lobbyAt(SealedUI.STEP.CLASS_SELECT) && Shows(PrefabBuilder.Get<GameObject>(lobby, "_classSelectRoot")), () =>
            {
                Console.WriteLine("sealed: entered; rupies " + PlayerStaticData.UserRupyCount + "; the lobby offers " + PrefabBuilder.Get<NguiObjs[]>(lobby, "_classObjs").Length + " classes; back to the arena page");
                Back(player, UIManager.GetInstance()._Footer);
            });
            route.ToNewModeMenu(player);
            MyPageTransitionButtonSealed button = null;
            route.Add("tap on SealedButton again", () => (button = PrefabBuilder.Get<GameObject>(ArenaPage(), "_newModeMenuRoot").GetComponentInChildren<MyPageTransitionButtonSealed>()) != null
                && Shows(button) && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(button, "_button"));
            DialogBase resume = null;
            route.Add("sealed: its resume offered and taken", () => (resume = WaitingDialog()) != null && resume.GetTitleLabelStr() == "Sealed_Resume_0001",
                () => player.Tap(resume.transform.Find("ButtonBase/Button1")));

            // the class: its row's button, and the choice confirmed
            NguiObjs firstClass = null;
            route.Add("sealed: tap on the first class", () => lobbyAt(SealedUI.STEP.CLASS_SELECT) && Shows(firstClass = PrefabBuilder.Get<NguiObjs[]>(lobby, "_classObjs")[0]),
                () => player.Tap(firstClass.buttons[0]));
            DialogBase confirm = null;
            route.Add(null, () => (confirm = WaitingDialog()) != null, () =>
            {
                Console.WriteLine("sealed: the class \"" + confirm.GetTitleLabelStr() + "\" confirmed");
                player.Tap(confirm.transform.Find("ButtonBase/Button1"));
            });

            // the packs: the box touched, the cards laid out, the rest skipped to the deck edit
            CardPackManager opening = null;
            route.Add("sealed: the packs' box shows: touch it", () => IsAt(UIManager.ViewScene.SealedCardPackOpen)
                && (opening = PrefabBuilder.Get<CardPackManager>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.SealedCardPackOpen), "_cardPackManager")) != null
                && PrefabBuilder.Get<NguiObjs>(opening, "TouchObj").gameObject.activeInHierarchy,
                () =>
                {
                    Console.WriteLine("sealed: class " + Wizard.Data.ArenaData.SealedData.SelectedClassId + "; " + Wizard.Data.ArenaData.SealedData.GachaCardList.Count + " cards drawn, "
                        + Wizard.Data.ArenaData.SealedData.SortedOwnSealedCardList.Count + " sealed cards owned");
                    Input.SetMouseButton(0, true);
                });
            route.Add(null, () => true, () => Input.SetMouseButton(0, false));
            // the cards laid out face down: the rest of the opening skipped
            route.Add("sealed: the packs' cards show: tap on skip", () => IsAt(UIManager.ViewScene.SealedCardPackOpen) && PrefabBuilder.Get<int>(opening, "animCnt") == 6
                && PrefabBuilder.Get<UIButton>(opening, "SkipBtn").gameObject.activeInHierarchy,
                () => player.Tap(PrefabBuilder.Get<UIButton>(opening, "SkipBtn")));

            // the deck edit: the cards drawn shown, the supplies, then every card put in and the deck saved
            DialogBase drawn = null;
            route.Add("sealed: the cards drawn", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.SealedDeckEdit
                && (drawn = WaitingDialog()) != null && drawn.GetComponentInChildren<CardGroupDialog>() != null,
                () => player.Tap(drawn.transform.Find("ButtonBase/Button1")));
            SealedDeckEdit deckEdit = null;
            DeckCardEditUI editor = null;
            Func<bool> editing = () => IsAt(UIManager.ViewScene.SealedDeckEdit) && UIManager.GetInstance().NowOpenDialog == null
                && (deckEdit = (SealedDeckEdit)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.SealedDeckEdit)) != null
                && (editor = PrefabBuilder.Get<DeckCardEditUI>(deckEdit, "_deckEdit")) != null && editor.IsEditState;
            route.Add("sealed: the supplies' dialog closed", () => editing() || WaitingDialog() != null,
                () => { if (WaitingDialog() != null) { player.Tap(WaitingDialog().transform.Find("ButtonBase/Button1")); } });
            route.Add("sealed: tap on insert all", editing, () => player.Tap(deckEdit, "_insertAllButton"));
            route.Add("sealed: tap on save", () => editing() && editor.DeckCardNum == Wizard.Data.ArenaData.SealedData.DeckCardNumMax, () =>
            {
                Console.WriteLine("sealed: the deck holds " + editor.DeckCardNum + " cards of " + Wizard.Data.ArenaData.SealedData.SortedOwnSealedCardList.Count);
                player.Tap(editor, "_buttonSave");
            });
            route.Add("sealed: the deck saved; back to the lobby", () => Wizard.Data.ArenaData.SealedData.IsDeckCompleted && !Cute.Toolbox.NetworkManager.isConnect,
                () => Back(player, UIManager.GetInstance()._Footer));

            // the battle: the matching reached and cancelled, back to the lobby
            route.Add("sealed: tap on the battle", () => lobbyAt(SealedUI.STEP.BATTLE) && Shows(PrefabBuilder.Get<GameObject>(lobby, "_runRoot")), () =>
            {
                Console.WriteLine("sealed: the lobby: class " + PrefabBuilder.Get<UILabel>(lobby, "_classNameLabel").text + ", deck " + PrefabBuilder.Get<UILabel>(lobby, "_cardNumLabel").text
                    + ", wins " + PrefabBuilder.Get<UILabel>(lobby, "_winLabel").text + ", losses " + PrefabBuilder.Get<UILabel>(lobby, "_loseLabel").text);
                player.Tap(lobby, "_battleButton");
            });
            if (battle != null)
            {
                battle(route, player);
                return;
            }
            RankMatchUI matching = null;
            route.Add("sealed: matching", () => IsAt(UIManager.ViewScene.RankMatch) && (matching = UnityEngine.Object.FindObjectOfType<RankMatchUI>()) != null
                && Shows(PrefabBuilder.Get<UIButton>(matching, "CancelButton")) && Wizard.Data.DoMatchingDetail.data.matchingState != 0,
                () =>
                {
                    Console.WriteLine("sealed: the matching's state " + Wizard.Data.DoMatchingDetail.data.matchingState + "; tap on its cancel");
                    player.Tap(PrefabBuilder.Get<UIButton>(matching, "CancelButton"));
                });

            // the retirement: confirmed, a card chosen of those offered, the rewards, my page
            route.Add("sealed: the matching cancelled; tap on retire", () => lobbyAt(SealedUI.STEP.BATTLE) && Shows(PrefabBuilder.Get<GameObject>(lobby, "_runRoot")),
                () => player.Tap(lobby, "_retireButton"));
            DialogBase retire = null;
            route.Add("sealed: retire", () => (retire = WaitingDialog()) != null, () => player.Tap(retire.transform.Find("ButtonBase/Button1")));
            NguiObjs[] cards = null;
            route.Add("sealed: the cards offered", () => IsAt(UIManager.ViewScene.Sealed) && Shows(PrefabBuilder.Get<GameObject>(lobby, "_rewardCardRoot")), () =>
            {
                cards = PrefabBuilder.Get<NguiObjs[]>(lobby, "_rewardCardObjs");
                Console.WriteLine("sealed: retired; the cards offered: " + string.Join(", ", Array.ConvertAll(cards, card => card.labels[0].text)) + "; tap on the first");
                player.Tap(cards[0].buttons[0]);
            });
            // the rewards (the run's and the card chosen) shown, their dialog answered by the player
            route.Add("sealed: the rewards", () => PrefabBuilder.Get<List<ReceivedReward>>(lobby, "_rewardList").Count > Wizard.Data.ArenaData.SealedData.RewardList.Count
                || !Wizard.Data.ArenaData.SealedData.IsJoin, () =>
                Console.WriteLine("sealed: rewards " + string.Join(", ", PrefabBuilder.Get<List<ReceivedReward>>(lobby, "_rewardList").ConvertAll(r => r.reward_type + "x" + r.reward_count))
                    + "; rupies " + PlayerStaticData.UserRupyCount));
            route.Add("sealed: back to my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && !Wizard.Data.ArenaData.SealedData.IsJoin);
            route.ToNewModeMenu(player);
        }
    }
}
