// The start's way to a colosseum battle: the colosseum's entry and deck, then from its page the
// matching against another client of the same server, the battle, its result and the run's record.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From the battle page to the arena page's colosseum card: its entry (free the first
        /// time), the first deck that may be played registered, the colosseum's page; then its
        /// battle against another player of the same server and back to my page (or what the page
        /// goes on to: then).
        /// </summary>
        private void Colosseum(Player player, Action<Route, Player, Func<ColosseumUI>> then = null)
        {
            MyPageItemArena arena = null;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance.IsSetupComplete,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Arena));
            // the card panels take taps once they are laid out and still
            Add("tap on the colosseum card", () => IsAt(UIManager.ViewScene.MyPage) && (arena = ArenaPage()) != null
                && Shows(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel"))
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(arena, "_cardMove").IsCardMoving,
                () => player.Tap(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel").transform));
            ColosseumEntry colosseum = null;
            Add("the colosseum shows", () => (colosseum = PrefabBuilder.Get<GameObject>(arena, "_colosseumEntryRoot").GetComponent<ColosseumEntry>()) != null
                && Shows(colosseum) && !Cute.Toolbox.NetworkManager.isConnect);
            ColosseumEnter(player, () => colosseum, then ?? ColosseumBattle);
        }

        /// <summary>
        /// The colosseum's page: its battle button to the matching, paired by the server with
        /// another player of the colosseum; the battle to its result, reported, the result screen
        /// and its button back to the colosseum (its retry) to the colosseum's page with the run's record; by its header's
        /// back button to the arena page, and my page's home.
        /// </summary>
        private static void ColosseumBattle(Route route, Player player, Func<ColosseumUI> page)
        {
            route.Add("tap on the colosseum's battle", () => true, () => player.Tap(PrefabBuilder.Get<NguiObjs>(page(), "BattleBtnObj").buttons[0]));
            route.Add("colosseum: matching", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.RankMatch);
            route.Add("colosseum: battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle,
                () => Console.WriteLine("colosseum: matched, battle " + Wizard.Data.DoMatchingDetail.data.battleId));
            route.PlayBattle(player, UIManager.ViewScene.Colosseum, true);
            ColosseumUI colosseum = null;
            route.Add("the colosseum's page again", () => IsAt(UIManager.ViewScene.Colosseum) && (colosseum = ColosseumUI.GetInstance()) != null
                && colosseum.Step == ColosseumUI.STEP.BATTLE && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("colosseum's page: battles " + string.Join(" ", Wizard.Data.ArenaData.ColosseumData.BattleResultList.ConvertAll(won => won ? "won" : "lost"))
                    + " (" + Wizard.Data.ArenaData.ColosseumData.BattleResultList.Count + "/" + Wizard.Data.ArenaData.ColosseumData.BattleMax + ", wins "
                    + Wizard.Data.ArenaData.ColosseumData.WinBattleNum + "); " + PrefabBuilder.Get<UILabel>(colosseum, "_colosseumInfoLabel").text));
            route.Add(null, () => true, () => Back(player, UIManager.GetInstance()._Footer));
            route.Add(null, () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            route.Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
        }
    }
}
