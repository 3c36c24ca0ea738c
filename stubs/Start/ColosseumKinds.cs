// The start's way through the colosseums of other kinds than the unlimited deck's: the server
// stand-in holds each in turn (take two, the hall of fame, the windfall), and the player enters
// each, gets its deck as the colosseum gives it, reaches its page and its matching, and retires.
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The kinds of colosseum the way enters, by their deck format, with their names.</summary>
        private static readonly System.Tuple<int, string>[] ColosseumKindsHeld =
        {
            System.Tuple.Create(GameServer.Apis.COLOSSEUM_FORMAT_TWO_PICK, "take two"),
            System.Tuple.Create(GameServer.Apis.COLOSSEUM_FORMAT_HOF, "hall of fame"),
            System.Tuple.Create(GameServer.Apis.COLOSSEUM_FORMAT_WINDFALL, "windfall"),
        };

        /// <summary>
        /// For each kind in turn, from my page: the server holds a colosseum of the kind; the
        /// arena page's colosseum card and its format, the free entry; take two's class chosen of
        /// the three offered and its pairs of cards picked until the deck is whole; the hall of
        /// fame's and the windfall's decks shown, the first one chosen, confirmed and registered;
        /// the colosseum's page with the deck, its matching and its cancel, the run retired for
        /// its reward box, and my page's home.
        /// </summary>
        private void ColosseumKinds(Player player)
        {
            foreach (System.Tuple<int, string> kind in ColosseumKindsHeld)
            {
                Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance != null && MyPageMenu.Instance.IsSetupComplete
                    && UIManager.GetInstance().NowOpenDialog == null, () =>
                    {
                        GameServer.Apis.HeldColosseumFormat = kind.Item1;
                        Console.WriteLine("the server holds a colosseum of " + kind.Item2 + " (deck format " + kind.Item1 + ")");
                    });
                ColosseumOfKind(player, kind.Item1, ColosseumPlay);
                Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance != null && MyPageMenu.Instance.IsSetupComplete
                    && UIManager.GetInstance().NowOpenDialog == null,
                    () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Home));
                Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance()._Footer.CurrentIndex == (int)Footer.Kind.Home);
            }
        }

        /// <summary>
        /// A colosseum of the kind (its deck format) played by two clients of the same server: the
        /// server holds the kind from the start, before the second client comes; the entry, the
        /// deck as the kind gives it, and from the colosseum's page the battles of the pair to the
        /// run's end and its reward box, as the unlimited colosseum's run goes.
        /// </summary>
        private void ColosseumKind(Player player, int format)
        {
            GameServer.Apis.HeldColosseumFormat = format;
            ColosseumOfKind(player, format, (route, p, page) => ColosseumBattle(this, route, p, page));
            OtherClientsEnd();
        }

        /// <summary>
        /// At the end of a way of two clients, the client whose process holds the server keeps it
        /// up a while, for the other client's last requests.
        /// </summary>
        private void OtherClientsEnd()
        {
            float over = -1f;
            Add(null, () => Environment.GetEnvironmentVariable(Wizard.LocalServerSetting.ENV_NAME) != null
                || Time.time - (over < 0f ? over = Time.time : over) >= OTHER_CLIENT_GRACE);
        }

        /// <summary>The seconds the server's client waits at its way's end for the other client to end its own.</summary>
        private const float OTHER_CLIENT_GRACE = 15f;

        /// <summary>
        /// From the arena page to the colosseum's card and its format; its entry and deck as the
        /// kind gives them (take two's draft, else the decks the colosseum offers), and its page,
        /// where the way goes on (then).
        /// </summary>
        private void ColosseumOfKind(Player player, int format, Action<Route, Player, Func<ColosseumUI>> then)
        {
            MyPageItemArena arena = null;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance.IsSetupComplete,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Footer.Kind.Arena));
            Add("tap on the colosseum card", () => IsAt(UIManager.ViewScene.MyPage) && (arena = ArenaPage()) != null
                && Shows(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel"))
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(arena, "_cardMove").IsCardMoving,
                () => player.Tap(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel").transform));
            ColosseumEntry colosseum = null;
            Add("the colosseum shows", () => (colosseum = PrefabBuilder.Get<GameObject>(arena, "_colosseumEntryRoot").GetComponent<ColosseumEntry>()) != null
                && Shows(colosseum) && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("colosseum: " + PrefabBuilder.Get<UILabel>(colosseum, "_formatLabel").text + " (rule " + Wizard.Data.ArenaData.ColosseumData.Rule
                    + ", colosseum " + Wizard.Data.ArenaData.ColosseumData.ColosseumId + ")"));
            if (format == GameServer.Apis.COLOSSEUM_FORMAT_TWO_PICK || format == GameServer.Apis.COLOSSEUM_FORMAT_TWO_PICK_CHAOS)
            {
                ColosseumDraft(this, player, () => colosseum, then);
            }
            else
            {
                ColosseumGivenDeck(this, player, () => colosseum, then);
            }
        }

        /// <summary>
        /// Take two in the colosseum: its free entry straight to the colosseum's page, which shows
        /// the three classes offered; the first one chosen and decided, then the left pair of
        /// each pick until the deck is whole; the page with the drafted deck, where the way goes
        /// on (then).
        /// </summary>
        private static void ColosseumDraft(Route route, Player player, Func<ColosseumEntry> entry, Action<Route, Player, Func<ColosseumUI>> then)
        {
            ColosseumFreeEntry(route, player, entry);
            ColosseumUI colosseum = null;
            route.Add("the colosseum shows take two's classes", () => IsAt(UIManager.ViewScene.Colosseum) && (colosseum = ColosseumUI.GetInstance()) != null
                && colosseum.Step == ColosseumUI.STEP.TWOPICK_CLASS_SELECT && !UIManager.GetInstance().isFading()
                && ClassView(colosseum).ClassObjs[0].GetComponent<UIPanel>().alpha >= 1f,
                () =>
                {
                    if (Wizard.Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.TwoPickChaos)
                    {
                        ColosseumChaosOffered(colosseum);
                    }
                    else
                    {
                        Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateClass offered = Wizard.Data.ArenaData.ColosseumData.TwoPickData.CandidateClass;
                        Console.WriteLine("take two's classes: " + offered.classId1 + ", " + offered.classId2 + ", " + offered.classId3 + " ("
                            + string.Join(", ", Array.ConvertAll(ClassView(colosseum).ClassObjs, c => c.labels[0].text)) + "); tap on the first");
                    }
                    player.Tap(ClassView(colosseum).ClassObjs[0].transform);
                });
            route.Add("tap on the class's decide", () => Shows(ClassView(colosseum).ChoiceBaseObject) && !UIManager.GetInstance().IsLocked(),
                () => player.Tap(ClassView(colosseum).DecideButton));
            for (int pick = 1; pick <= GameServer.Apis.TWO_PICK_DECK_CARD_NUM / 2; pick++)
            {
                int n = pick;
                route.Add(null, () => colosseum.Step == ColosseumUI.STEP.TWOPICK_CARD_PICK && Shows(CardView(colosseum).SelectBtnObjs[0].buttons[0])
                    && !UIManager.GetInstance().IsLocked() && !Cute.Toolbox.NetworkManager.isConnect,
                    () =>
                    {
                        Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick.CandidateCardInfo offered = Wizard.Data.ArenaData.ColosseumData.TwoPickData.CandidateCard;
                        Console.WriteLine("pick " + n + ": " + string.Join(" or ", offered.candidateCards.ConvertAll(c => c.cardId1 + "+" + c.cardId2)) + "; tap on the left pair");
                        player.Tap(CardView(colosseum).SelectBtnObjs[0].buttons[0]);
                    });
            }
            route.Add("the colosseum's page", () => IsAt(UIManager.ViewScene.Colosseum) && colosseum.Step == ColosseumUI.STEP.BATTLE && !UIManager.GetInstance().isFading()
                && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("colosseum's page: the drafted deck of class " + Wizard.Data.ArenaData.ColosseumData.DeckList[0].GetDeckClassID() + ", "
                    + Wizard.Data.ArenaData.ColosseumData.DeckList[0].GetCardIdList().Count + " cards (entry " + Wizard.Data.ArenaData.ColosseumData.DeckEntryId + "); battles "
                    + Wizard.Data.ArenaData.ColosseumData.BattleResultList.Count + "/" + Wizard.Data.ArenaData.ColosseumData.BattleMax));
            then(route, player, () => colosseum);
        }

        /// <summary>
        /// A colosseum that gives its decks (the hall of fame's, the windfall's): its free entry
        /// opens the list of the decks it offers, the first one taken (lent: its cards need not be
        /// the player's) and confirmed, the deck registered; the page with the deck, where the way goes on (then).
        /// </summary>
        private static void ColosseumGivenDeck(Route route, Player player, Func<ColosseumEntry> entry, Action<Route, Player, Func<ColosseumUI>> then)
        {
            ColosseumFreeEntry(route, player, entry);
            Wizard.DeckListMenuUI decks = null;
            route.Add("colosseum: the decks it offers", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null,
                () =>
                {
                    DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
                    Console.WriteLine("colosseum's decks (" + (dialog != null ? dialog.GetTitleLabelStr() : "") + "): " + string.Join(", ",
                        PrefabBuilder.Get<List<KeyValuePair<UIButton, DeckData>>>(decks, "_frames").FindAll(f => f.Value != null)
                            .ConvertAll(f => "deck " + f.Value.GetDeckID() + " of class " + f.Value.GetDeckClassID() + " (" + f.Value.GetCardIdList().Count + " cards)"))
                        + "; tap on the first");
                    player.Tap(FirstDeck(decks));
                });
            ColosseumUI colosseum = null;
            route.Add("the colosseum's page", () => IsAt(UIManager.ViewScene.Colosseum) && (colosseum = ColosseumUI.GetInstance()) != null
                && colosseum.Step == ColosseumUI.STEP.BATTLE && !UIManager.GetInstance().isFading() && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("colosseum's page: the deck registered " + Wizard.Data.ArenaData.ColosseumData.DeckEntryId + " of class "
                    + Wizard.Data.ArenaData.ColosseumData.DeckList[0].GetDeckClassID() + ", " + Wizard.Data.ArenaData.ColosseumData.DeckList[0].GetCardIdList().Count
                    + " cards; battles " + Wizard.Data.ArenaData.ColosseumData.BattleResultList.Count + "/" + Wizard.Data.ArenaData.ColosseumData.BattleMax));
            then(route, player, () => colosseum);
        }

        /// <summary>The colosseum's entry button tapped, its entry free.</summary>
        private static void ColosseumFreeEntry(Route route, Player player, Func<ColosseumEntry> entry)
        {
            route.Add("tap on the colosseum's entry", () => UIManager.GetInstance().NowOpenDialog == null && Shows(PrefabBuilder.Get<UIButton>(entry(), "_entryButton"))
                && PrefabBuilder.Get<UIButton>(entry(), "_entryButton").onClick.Count > 0,
                () =>
                {
                    Console.WriteLine("colosseum's entry: " + PrefabBuilder.Get<UIButton>(entry(), "_entryButton").GetComponentInChildren<UILabel>().text
                        + (Wizard.Data.ArenaData.ColosseumData.IsFreeEntry ? " (free)" : "") + ", " + Wizard.Data.ArenaData.ColosseumData.RetryRemainingNum + " entries left");
                    player.Tap(entry(), "_entryButton");
                });
        }

        private static TwoPickClassSelectView ClassView(ColosseumUI colosseum)
        {
            return colosseum._classSelectClass.GetComponent<TwoPickClassSelectView>();
        }

        private static TwoPickCardSelectView CardView(ColosseumUI colosseum)
        {
            return colosseum._cardSelectClass.GetComponent<TwoPickCardSelectView>();
        }
    }
}
