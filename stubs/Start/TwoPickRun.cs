// The start's way through a whole take-two run between two clients of one server: take two's entry
// paid (by the colosseum's reward box and the present box's login bonus), its class chosen and its
// pairs of cards picked until the deck is whole, then from its lobby every battle of the run matched
// against the other client and played to its result, back to the lobby with the run's record, and
// after the last the run's reward box by its wins, and my page; then take two entered again, its class
// choice offered anew.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The colosseum's free entry retired for its reward box and the present box's presents
        /// received, which pay take two's entry; then the run from its class to its end.
        /// </summary>
        private void TwoPickWholeRun(Player player)
        {
            Colosseum(player, (route, p, page) => ColosseumPlay(route, p, page, false));
            Presents(player);
            ToNewModeMenu(player);
            ArenaEntry<MyPageTransitionButton2Pick>(player, "TwoPickButton", (route, p) => TwoPickRunPlay(this, route, p));
            // take two entered again in the same session (paid by the run's rupies): its class choice offered anew, a class decided and a few picks
            ToNewModeMenu(player);
            ArenaEntry<MyPageTransitionButton2Pick>(player, "TwoPickButton", TwoPickPlay);
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && Shows(PrefabBuilder.Get<GameObject>(ArenaPage(), "_newModeMenuRoot")),
                () => Back(player, UIManager.GetInstance()._Footer));
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null, () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            Add("my page's home again", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
        }

        /// <summary>
        /// Take two once entered: the first class offered and its decide, the left pair of each
        /// pick until the deck is whole (the client's MAX_PICK_NUM picks of two cards), the lobby;
        /// then the run's battles and its end (the steps go into route; those decided in the lobby
        /// into the way under way).
        /// </summary>
        private static void TwoPickRunPlay(Route way, Route route, Player player)
        {
            TwoPickUI twoPick = null;
            route.Add("take two shows its classes", () => IsAt(UIManager.ViewScene.TwoPick) && (twoPick = TwoPickUI.GetInstance()) != null
                && twoPick.Step == TwoPickUI.STEP.SCENE_CLASS_SEL && twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>().ClassObjs[0].GetComponent<UIPanel>().alpha >= 1f,
                () => player.Tap(twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>().ClassObjs[0].transform));
            route.Add("take two: tap on the class's decide", () => Shows(twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>().ChoiceBaseObject)
                && !UIManager.GetInstance().IsLocked(),
                () => player.Tap(twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>().DecideButton));
            for (int i = 1; i <= TwoPickUI.MAX_PICK_NUM; i++)
            {
                int pick = i;
                Func<UIButton> left = () => twoPick._cardSelectClass.GetComponent<TwoPickCardSelectView>().SelectBtnObjs[0].buttons[0];
                route.Add(pick == 1 || pick == TwoPickUI.MAX_PICK_NUM ? "take two: pick " + pick + " of " + TwoPickUI.MAX_PICK_NUM + ": tap on the left pair" : null,
                    () => twoPick.Step == TwoPickUI.STEP.SCENE_CARD_PICK && Wizard.Data.TwoPickInfo.deckInfo.cardIds.Length == 2 * (pick - 1)
                    && Shows(left()) && !UIManager.GetInstance().IsLocked() && !Cute.Toolbox.NetworkManager.isConnect,
                    () => player.Tap(left()));
            }
            route.Add("take two: the deck is whole; the lobby", () => TwoPickLobbyAt(TwoPickUI.STEP.SCENE_BATTLE_OK)
                && PrefabBuilder.Get<UIPanel>(TwoPickUI.GetInstance(), "MatchingPanel").alpha >= 1f, () =>
            {
                Console.WriteLine("take two: class " + Wizard.Data.TwoPickInfo.deckInfo.classId + ", " + Wizard.Data.TwoPickInfo.deckInfo.cardIds.Length + " cards picked; the lobby's "
                    + TwoPickLobbyRecord() + "; its battle button: " + PrefabBuilder.Get<NguiObjs>(TwoPickUI.GetInstance(), "BattleBtnObj").labels[0].text);
                Route next = new Route();
                TwoPickRunBattles(next, player);
                way.m_Steps.InsertRange(way.m_Next, next.m_Steps);
            });
        }

        /// <summary>
        /// The run's battles, as many as the run's entry gives it (its max battle count, the
        /// lobby's rule), each from the lobby's battle button matched against another player of a
        /// take-two run and played to its result (its wins shown), whose retry button goes back
        /// to the lobby with the run's record; after the last the lobby shows the run's result:
        /// its reward button opens the box of its wins, the rewards received, and my page.
        /// </summary>
        private static void TwoPickRunBattles(Route route, Player player)
        {
            for (int i = 1; i <= Wizard.Data.TwoPickInfo.entryInfo.maxBattleCount; i++)
            {
                int number = i;
                route.Add("take two: tap on the battle (" + number + " of " + Wizard.Data.TwoPickInfo.entryInfo.maxBattleCount + ")",
                    () => TwoPickLobbyAt(TwoPickUI.STEP.SCENE_BATTLE_OK) && PrefabBuilder.Get<UIPanel>(TwoPickUI.GetInstance(), "MatchingPanel").alpha >= 1f
                    && PrefabBuilder.Get<NguiObjs>(TwoPickUI.GetInstance(), "BattleBtnObj").buttons[0].isEnabled,
                    () => player.Tap(PrefabBuilder.Get<NguiObjs>(TwoPickUI.GetInstance(), "BattleBtnObj").buttons[0]));
                route.Add("take two: matching", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.RankMatch);
                route.Add("take two: battle " + number, () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle,
                    () => Console.WriteLine("take two: matched, battle " + Wizard.Data.DoMatchingDetail.data.battleId));
                int played = route.m_Steps.Count;
                route.PlayBattle(player, UIManager.ViewScene.TwoPick, true);
                int missions = route.m_Steps.FindIndex(played, step => step.Name == "tap on the result's missions button");
                Route result = new Route();
                BattleResultUIController shown = null;
                result.Add(null, () => (shown = Battle.BattleResultControl) != null && shown.IsResultOn && shown.resultReporter is ArenaResultReporter
                    && Wizard.Data.ArenaBattleFinish != null && Wizard.Data.ArenaBattleFinish.data.IsProcessed,
                    () => Console.WriteLine("take two's result screen: " + (shown.IsWin ? "win" : "lose") + ", class experience +" + shown.resultReporter.ClassExp
                        + ", the run's wins " + shown.resultReporter.WinCount));
                route.m_Steps.InsertRange(missions, result.m_Steps);
                route.Add("take two: the lobby after battle " + number, () => TwoPickLobbyAt(number < Wizard.Data.TwoPickInfo.entryInfo.maxBattleCount ? TwoPickUI.STEP.SCENE_BATTLE_OK : TwoPickUI.STEP.SCENE_RESULT)
                    && PrefabBuilder.Get<UIPanel>(TwoPickUI.GetInstance(), "MatchingPanel").alpha >= 1f,
                    () => Console.WriteLine("take two: the lobby's " + TwoPickLobbyRecord()));
            }

            // the run's end: the lobby's reward button opens the box of its wins
            NguiObjs reward = null;
            route.Add("take two: the run is over; tap on its reward", () => TwoPickLobbyAt(TwoPickUI.STEP.SCENE_RESULT)
                && Shows(reward = PrefabBuilder.Get<NguiObjs>(TwoPickUI.GetInstance(), "RewardGetBtnObj")) && reward.buttons[0].isEnabled, () =>
                {
                    Console.WriteLine("take two: the run over after " + Wizard.Data.TwoPickInfo.battleResult.resultList.Count + " battles, wins " + Wizard.Data.TwoPickInfo.battleResult.winCount
                        + "; tap on " + reward.labels[0].text);
                    player.Tap(reward.buttons[0]);
                });
            // the box opened, its rewards received (their dialog answered by the player)
            route.Add("take two: the run's rewards", () => Wizard.Data.TwoPickInfo.entryRewardList.Count > 0, () =>
                Console.WriteLine("take two: rewards " + string.Join(", ", Wizard.Data.TwoPickInfo.entryRewardList.ConvertAll(r => r.reward_type + "x" + r.reward_count))
                    + "; rupies " + PlayerStaticData.UserRupyCount + ", red ether " + PlayerStaticData.UserRedEtherCount));
            route.Add("take two: my page", () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance != null && MyPageMenu.Instance.IsSetupComplete
                && UIManager.GetInstance().NowOpenDialog == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            route.Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
        }

        /// <summary>Take two's lobby at its step, laid out for it (its battles' or its result's), still and waiting for a tap.</summary>
        private static bool TwoPickLobbyAt(TwoPickUI.STEP step)
        {
            TwoPickUI twoPick = TwoPickUI.GetInstance();
            return IsAt(UIManager.ViewScene.TwoPick) && twoPick != null && twoPick.Step == step && UIManager.GetInstance().NowOpenDialog == null
                && PrefabBuilder.Get<bool>(twoPick, step == TwoPickUI.STEP.SCENE_RESULT ? "isResult" : "isBattleReady") && !Cute.Toolbox.NetworkManager.isConnect;
        }

        /// <summary>The lobby's record: its orbs (won, lost, or to come) and its wins label.</summary>
        private static string TwoPickLobbyRecord()
        {
            TwoPickUI twoPick = TwoPickUI.GetInstance();
            return "orbs " + string.Join(" ", Array.ConvertAll(PrefabBuilder.Get<NguiObjs[]>(twoPick, "BattleOrbs"), orb => orb.sprites[0].spriteName))
                + ", wins " + PrefabBuilder.Get<UILabel>(twoPick, "WinLabel").text + " (the run's " + Wizard.Data.TwoPickInfo.battleResult.winCount + " of "
                + Wizard.Data.TwoPickInfo.battleResult.resultList.Count + ")";
        }
    }
}
