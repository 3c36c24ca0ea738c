// The start's way through the colosseum's rounds, played by two clients of the same server: the
// first round's runs until both have gone through (the server's client first, then the other on
// its second, paid entry), the server then holding the second round, whose entry, details and run
// go on to its result and reward box.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The seconds the side to lose a battle waits on the colosseum's page before its battle:
        /// the other waits first in the matching, owns the battle and goes second; with both only
        /// ending their turns, the one who went first draws from an empty deck first and loses.
        /// </summary>
        private const float ROUND_LOSER_WAIT = 15f;

        /// <summary>The seconds the server's client waits on my page after its run before the server holds the next round.</summary>
        private const float ROUND_END_WAIT = 5f;

        /// <summary>The seconds the clients wait on my page before they look at the round the server holds next.</summary>
        private const float ROUND_CHANGE_WAIT = 15f;

        /// <summary>
        /// Two clients through the colosseum's rounds: the server holds the first round; the free
        /// entry's run, whose wins the server's client takes, goes through to the second round's
        /// group (its result's banner, the reward box), the other retires its run; a second entry
        /// of each, paid in rupies, whose wins the other client takes, so that both have gone
        /// through. The server then holds the second round: the colosseum card with the round's
        /// period and the player's group, the round's details, its first entry free, the deck,
        /// and its run to the round's result (the server's client through to the final) and the
        /// reward box of each.
        /// </summary>
        private void ColosseumRounds(Player player)
        {
            bool host = Environment.GetEnvironmentVariable(Wizard.LocalServerSetting.ENV_NAME) == null;
            if (host)
            {
                GameServer.Apis.HeldColosseumFormat = GameServer.Apis.COLOSSEUM_DECK_FORMAT;
                GameServer.Apis.HeldColosseumRound = 1;
            }
            ColosseumRound(player, 1, host, false);
            ColosseumRound(player, 1, !host, false, 2);
            // (both wait, so that they come to the second round's battles together)
            float since = -1f;
            Add(null, () => Time.time - (since < 0f ? since = Time.time : since) >= ROUND_CHANGE_WAIT);
            ColosseumRound(player, 2, host, true);
            OtherClientsEnd();
        }

        /// <summary>From my page, the arena page's colosseum card tapped; the arena page it was found on.</summary>
        private Func<MyPageItemArena> ColosseumCard(Player player)
        {
            MyPageItemArena arena = null;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance != null && MyPageMenu.Instance.IsSetupComplete
                && UIManager.GetInstance().NowOpenDialog == null,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Arena));
            Add("tap on the colosseum card", () => IsAt(UIManager.ViewScene.MyPage) && (arena = ArenaPage()) != null
                && Shows(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel"))
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(arena, "_cardMove").IsCardMoving,
                () => player.Tap(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel").transform));
            return () => arena;
        }

        /// <summary>
        /// From my page to the colosseum card, its round, period and the player's place (and the
        /// round's details when asked), its entry and deck, and the run's battles, the player
        /// winning them or not (wins), to the run's end and its reward box, and my page's home.
        /// The server's client, losing its run, then has the server hold the round heldNext (0: the same).
        /// </summary>
        private void ColosseumRound(Player player, int stage, bool wins, bool details, int heldNext = 0)
        {
            Func<MyPageItemArena> arena = ColosseumCard(player);
            ColosseumEntry entry = null;
            Add("the colosseum shows", () => (entry = PrefabBuilder.Get<GameObject>(arena(), "_colosseumEntryRoot").GetComponent<ColosseumEntry>()) != null
                && Shows(entry) && !Cute.Toolbox.NetworkManager.isConnect,
                () =>
                {
                    ArenaColosseum colosseum = Wizard.Data.ArenaData.ColosseumData;
                    Console.WriteLine("colosseum: stage " + (int)colosseum.StageNo + " (round " + colosseum.Round + ", next " + colosseum.NextRound + "); "
                        + PrefabBuilder.Get<UILabel>(entry, "_formatLabel").text + "; " + PrefabBuilder.Get<UILabel>(entry, "_periodLabel").text
                        + "; " + PrefabBuilder.Get<UILabel>(entry, "_ownStatusLabel").text.Replace("\n", " ") + "; " + PrefabBuilder.Get<UILabel>(entry, "_entryStatusLabel").text.Replace("\n", " ")
                        + "; " + colosseum.RetryRemainingNum + " entries left" + (colosseum.IsFreeEntry ? ", free" : ""));
                    if ((int)colosseum.StageNo != stage)
                    {
                        throw new InvalidOperationException("the colosseum holds stage " + (int)colosseum.StageNo + ", not " + stage);
                    }
                });
            if (details)
            {
                Add("tap on the colosseum's details", () => true, () => player.Tap(entry.transform.Find("DetailButton")));
                DialogBase shown = null;
                Add(null, () => (shown = WaitingDialog()) != null && shown.GetComponentInChildren<ColosseumDetail>() != null, () =>
                {
                    Console.WriteLine("colosseum's details: the stage under way " + Wizard.Data.ArenaData.ColosseumData.FocusStageNo + "; " + string.Join("; ",
                        Array.ConvertAll(Wizard.Data.ArenaData.ColosseumData.DetailData, d => (d.GroupName + " " + d.RoundTimeText + " " + d.BreakThroughNum + "/" + d.MaxBattleNum).Trim())));
                    player.Tap(shown.transform.Find("CloseButton"));
                });
            }
            Add("tap on the colosseum's entry", () => UIManager.GetInstance().NowOpenDialog == null && Shows(PrefabBuilder.Get<UIButton>(entry, "_entryButton"))
                && PrefabBuilder.Get<UIButton>(entry, "_entryButton").onClick.Count > 0,
                () => player.Tap(entry, "_entryButton"));
            DialogBase pay = null;
            Add(null, () => (pay = WaitingDialog()) != null, () =>
            {
                Route next = new Route();
                ArenaEntryDialogData fees = pay.GetComponentInChildren<ArenaEntryDialogData>();
                if (fees != null)
                {
                    Console.WriteLine("colosseum's entry dialog: rupies " + fees._rupyHaveNum.text + "; tap on the rupies'");
                    player.Tap(fees._rupyButton.transform);
                    DialogBase confirm = null;
                    next.Add("colosseum: the entry paid in rupies", () => (confirm = WaitingDialog()) != null && confirm != pay && confirm.GetComponentInChildren<ArenaBuyDialog>() != null,
                        () => player.Tap(confirm.transform.Find("ButtonBase/Button1")));
                }
                Wizard.DeckListMenuUI decks = null;
                next.Add("colosseum: tap on the first deck that may be played", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null,
                    () => player.Tap(FirstDeck(decks)));
                m_Steps.InsertRange(m_Next, next.m_Steps);
            });
            ColosseumUI page = null;
            Add("the colosseum's page", () => IsAt(UIManager.ViewScene.Colosseum) && (page = ColosseumUI.GetInstance()) != null
                && page.Step == ColosseumUI.STEP.BATTLE && !UIManager.GetInstance().isFading() && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("colosseum's page of round " + Wizard.Data.ArenaData.ColosseumData.Round + ": deck of class " + Wizard.Data.ArenaData.ColosseumData.DeckList[0].GetDeckClassID()
                    + "; battles " + Wizard.Data.ArenaData.ColosseumData.BattleResultList.Count + "/" + Wizard.Data.ArenaData.ColosseumData.BattleMax
                    + ", " + Wizard.Data.ArenaData.ColosseumData.ClearWinNum + " wins go through; " + PrefabBuilder.Get<UILabel>(page, "_colosseumInfoLabel").text
                    + "; " + PrefabBuilder.Get<UILabel>(page, "_colosseumStatusLabel").text));
            ColosseumBattle(this, this, player, () => page, wins);
            if (Environment.GetEnvironmentVariable(Wizard.LocalServerSetting.ENV_NAME) == null && heldNext != 0 && !wins)
            {
                // the server's client ends the round once both have gone through and taken their
                // boxes (the end of a run tells the round it was of)
                float home = -1f;
                Add(null, () => Time.time - (home < 0f ? home = Time.time : home) >= ROUND_END_WAIT, () =>
                {
                    GameServer.Apis.HeldColosseumRound = heldNext;
                    Console.WriteLine("the server holds the colosseum's round " + heldNext);
                });
            }
        }
    }
}
