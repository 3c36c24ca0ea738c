// The start's way to a sealed battle between two clients of one server: sealed's entry paid (by the
// colosseum's reward box and the present box's login bonus), the run's class, packs and deck, then
// from its lobby the matching against the other client, the battle, its result and the run's record.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The colosseum's free entry retired for its reward box and the present box's presents
        /// received, which pay sealed's entry; sealed's run to its deck (Sealed.cs), then its
        /// battle against another player of the same server and back to my page.
        /// </summary>
        private void SealedMatch(Player player)
        {
            Colosseum(player, (route, p, page) => ColosseumPlay(route, p, page, false));
            Presents(player);
            ToNewModeMenu(player);
            ArenaEntry<MyPageTransitionButtonSealed>(player, "SealedButton", (route, p) => SealedPlay(route, p, SealedBattle));
        }

        /// <summary>
        /// Sealed's battle from the lobby's battle button: the matching, paired by the server with
        /// another player of a sealed run; the battle to its result, reported, the result screen and
        /// its button back to the run (its retry) to the lobby with the run's record; by its
        /// header's back button to the arena page, and my page's home.
        /// </summary>
        private static void SealedBattle(Route route, Player player)
        {
            route.Add("sealed: matching", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.RankMatch);
            route.Add("sealed: battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle,
                () => Console.WriteLine("sealed: matched, battle " + Wizard.Data.DoMatchingDetail.data.battleId));
            route.PlayBattle(player, UIManager.ViewScene.Sealed, true);
            SealedUI lobby = null;
            route.Add("the sealed lobby again", () => IsAt(UIManager.ViewScene.Sealed) && (lobby = SealedUI.GetInstance()) != null && lobby.Step == SealedUI.STEP.BATTLE
                && Shows(PrefabBuilder.Get<GameObject>(lobby, "_runRoot")) && UIManager.GetInstance().NowOpenDialog == null && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("sealed: the lobby: wins " + PrefabBuilder.Get<UILabel>(lobby, "_winLabel").text + ", losses " + PrefabBuilder.Get<UILabel>(lobby, "_loseLabel").text
                    + " (the run's " + Wizard.Data.ArenaData.SealedData.WinCount + " : " + Wizard.Data.ArenaData.SealedData.LoseCount + ")"));
            route.Add(null, () => true, () => Back(player, UIManager.GetInstance()._Footer));
            route.Add(null, () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            route.Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
        }
    }
}
