// The start's way to a colosseum's run: the colosseum's entry and deck, then from its page the
// matching against another client of the same server, the battles, their results and the run's
// record, until the run's end and its reward box.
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
            ColosseumEnter(player, () => colosseum, then ?? ((route, p, page) => ColosseumBattle(this, route, p, page)));
            if (then == null)
            {
                OtherClientsEnd();
            }
        }

        /// <summary>
        /// The colosseum's page: its battle button to the matching, paired by the server with
        /// another player of the colosseum; the battle to its result, reported, the colosseum's
        /// result screen (the battle's title, the class's experience, the banner of the round the
        /// run goes on to when its wins go through) and its button back to the colosseum (its
        /// retry) to the colosseum's page with the run's record. The pair plays on while neither
        /// has the wins that go through (each side's losses are the other's wins); then the run
        /// over (its wins through, or its battles played) takes its reward box by the page's
        /// button, a run still under way is retired for its box; the rewards, the entries left and
        /// my page, and my page's home. (The steps go into route; those decided as the run goes
        /// into the way under way.) A side not to win (wins false) lets the other wait first in the
        /// matching; runOver is done as the run is over, before its end.
        /// </summary>
        private static void ColosseumBattle(Route way, Route route, Player player, Func<ColosseumUI> page, bool wins = true, Action<ArenaColosseum> runOver = null)
        {
            float ready = -1f;
            route.Add(wins ? "tap on the colosseum's battle" : "tap on the colosseum's battle, the other waiting first",
                () => wins || Time.time - (ready < 0f ? ready = Time.time : ready) >= ROUND_LOSER_WAIT,
                () => player.Tap(PrefabBuilder.Get<NguiObjs>(page(), "BattleBtnObj").buttons[0]));
            route.Add("colosseum: matching", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.RankMatch);
            route.Add("colosseum: battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle,
                () => Console.WriteLine("colosseum: matched, battle " + Wizard.Data.DoMatchingDetail.data.battleId));
            int played = route.m_Steps.Count;
            route.PlayBattle(player, UIManager.ViewScene.Colosseum, true);
            // the colosseum's own result screen, before its missions' button is tapped
            int missions = route.m_Steps.FindIndex(played, step => step.Name == "tap on the result's missions button");
            Route result = new Route();
            ColosseumResult(result);
            route.m_Steps.InsertRange(missions, result.m_Steps);
            ColosseumUI colosseum = null;
            route.Add("the colosseum's page again", () => IsAt(UIManager.ViewScene.Colosseum) && (colosseum = ColosseumUI.GetInstance()) != null
                && (colosseum.Step == ColosseumUI.STEP.BATTLE || colosseum.Step == ColosseumUI.STEP.RESULT) && !UIManager.GetInstance().isFading()
                && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("colosseum's page: round " + Wizard.Data.ArenaData.ColosseumData.Round + " (next " + Wizard.Data.ArenaData.ColosseumData.NextRound + "), battles "
                    + string.Join(" ", Wizard.Data.ArenaData.ColosseumData.BattleResultList.ConvertAll(won => won ? "won" : "lost"))
                    + " (" + Wizard.Data.ArenaData.ColosseumData.BattleResultList.Count + "/" + Wizard.Data.ArenaData.ColosseumData.BattleMax + ", wins "
                    + Wizard.Data.ArenaData.ColosseumData.WinBattleNum + "); " + PrefabBuilder.Get<UILabel>(colosseum, "_colosseumInfoLabel").text
                    + "; " + PrefabBuilder.Get<UILabel>(colosseum, "_colosseumStatusLabel").text + "; its button: " + PrefabBuilder.Get<NguiObjs>(colosseum, "BattleBtnObj").labels[0].text));
            route.Add(null, () => PrefabBuilder.Get<UIPanel>(colosseum, "MainUIRoot").alpha >= 1f, () =>
            {
                ArenaColosseum run = Wizard.Data.ArenaData.ColosseumData;
                int won = run.WinBattleNum;
                int lost = run.BattleResultList.Count - won;
                Route next = new Route();
                if (!run.IsFinish && won < run.ClearWinNum && lost < run.ClearWinNum && run.BattleResultList.Count < run.BattleMax)
                {
                    ColosseumBattle(way, next, player, () => colosseum, wins, runOver);
                }
                else
                {
                    if (runOver != null)
                    {
                        runOver(run);
                    }
                    ColosseumEnd(next, player, colosseum);
                }
                way.m_Steps.InsertRange(way.m_Next, next.m_Steps);
            });
        }

        /// <summary>
        /// The result screen of a colosseum battle: its title and the class's experience; when
        /// the run's wins go through, the banner of the round it goes on to; its retry button's
        /// label, back to the colosseum.
        /// </summary>
        private static void ColosseumResult(Route route)
        {
            BattleResultUIController result = null;
            route.Add(null, () => (result = Battle.BattleResultControl) != null && result.IsResultOn && result.resultReporter is ColosseumResultReporter
                && Wizard.Data.ColosseumBattleFinish != null && Wizard.Data.ColosseumBattleFinish.data != null,
                () => Console.WriteLine("colosseum's result screen (" + result.name + "): " + (result.IsWin ? "win" : "lose") + ", class experience +"
                    + Wizard.Data.ColosseumBattleFinish.data.get_class_chara_experience + "; the run " + (Wizard.Data.ArenaData.ColosseumData.IsFinish ? "over" : "goes on")
                    + ", its next round " + Wizard.Data.ArenaData.ColosseumData.NextRound));
            route.Add(null, () => IsResultShown() || (Wizard.Data.ArenaData.ColosseumData.ResultEffect != ArenaColosseum.eResultEffect.None && result.TitleMatch.alpha > 0.5f),
                () =>
                {
                    if (Wizard.Data.ArenaData.ColosseumData.ResultEffect != ArenaColosseum.eResultEffect.None)
                    {
                        Console.WriteLine("colosseum's result: the banner " + result.TitleMatch.spriteName + " (" + Wizard.Data.ArenaData.ColosseumData.ResultEffect + ")");
                    }
                });
            route.Add(null, () => IsResultShown(),
                () => Console.WriteLine("colosseum's result: its buttons " + result.MissionBtnObj.labels[0].text + ", " + result.HomeBtnObj.labels[0].text + ", " + result.RetryBtnObj.labels[0].text));
        }

        /// <summary>
        /// The run's end on the colosseum's page: a run over takes its reward box by the page's
        /// button, one under way is retired (and confirmed) for its box; the box opened, the
        /// rewards received, the entries left, and my page with its home (the final's box goes
        /// straight to my page).
        /// </summary>
        private static void ColosseumEnd(Route route, Player player, ColosseumUI colosseum)
        {
            if (Wizard.Data.ArenaData.ColosseumData.IsFinish)
            {
                route.Add("colosseum: the run is over; tap on its button for the reward box", () => UIManager.GetInstance().NowOpenDialog == null,
                    () => player.Tap(PrefabBuilder.Get<NguiObjs>(colosseum, "BattleBtnObj").buttons[0]));
            }
            else
            {
                route.Add("colosseum: the other's run is over; tap on the retire button", () => UIManager.GetInstance().NowOpenDialog == null,
                    () => player.Tap(PrefabBuilder.Get<UIButton>(colosseum, "_retireButton")));
                DialogBase retire = null;
                route.Add("colosseum: retire", () => (retire = WaitingDialog()) != null, () => player.Tap(retire.transform.Find("ButtonBase/Button1")));
            }
            if (Wizard.Data.ArenaData.ColosseumData.IsFinalRound())
            {
                // the final's box: its rewards (their dialog closed as the start closes it), then straight to my page
                route.Add(null, () => !PrefabBuilder.Get<NguiObjs>(colosseum, "BattleBtnObj").buttons[0].isEnabled && !Cute.Toolbox.NetworkManager.isConnect
                    && Wizard.Data.ArenaData.ColosseumData.RewardList.Count > 0,
                    () => Console.WriteLine("colosseum's final: the reward box of " + Wizard.Data.ArenaData.ColosseumData.WinBattleNum + " wins, "
                        + (Wizard.Data.ArenaData.ColosseumData.BattleResultList.Count - Wizard.Data.ArenaData.ColosseumData.WinBattleNum) + " losses: "
                        + string.Join(", ", Wizard.Data.ArenaData.ColosseumData.RewardList.ConvertAll(r => r.reward_type + "x" + r.reward_count)) + "; rupies " + PlayerStaticData.UserRupyCount
                        + (Wizard.Data.ArenaData.ColosseumData.IsClear ? "; the champion of " + Wizard.Data.ArenaData.ColosseumData.Name : "; out of the final")));
                route.Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance != null && MyPageMenu.Instance.IsSetupComplete);
            }
            else
            {
                DialogBase status = null;
                route.Add(null, () => (status = WaitingDialog()) != null && status.GetTitleLabelStr() == "Colosseum_0001", () =>
                {
                    // (the received rewards' dialog before it is closed as the start closes it)
                    Console.WriteLine("colosseum: the reward box of " + Wizard.Data.ArenaData.ColosseumData.WinBattleNum + " wins: "
                        + string.Join(", ", Wizard.Data.ArenaData.ColosseumData.RewardList.ConvertAll(r => r.reward_type + "x" + r.reward_count)) + "; rupies " + PlayerStaticData.UserRupyCount
                        + "; " + Wizard.Data.ArenaData.ColosseumData.RetryRemainingNum + " entries left, next round " + Wizard.Data.ArenaData.ColosseumData.NextRound
                        + "; " + status.transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text.Replace("\n", " "));
                    player.Tap(status.transform.Find("ButtonBase/Button1"));
                });
            }
            route.Add("colosseum: back to my page", () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance != null && MyPageMenu.Instance.IsSetupComplete
                && UIManager.GetInstance().NowOpenDialog == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
            route.Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
        }
    }
}
