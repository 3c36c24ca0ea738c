// The start's way through the arena: the arena page of my page, the entries of take two and
// sealed as far as the player's goods take them (sealed's run in Sealed.cs), and the colosseum: its period and details, its
// free entry, deck, page, matching and retirement.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From the battle page to the arena page: the new mode card, take two's entry (its
        /// class and a few picks if the entry goes through), sealed's entry, then the colosseum's
        /// card with its period and its details, its entry and what follows it; the present box's
        /// presents received, sealed's entry again, paid with what the player now holds, and back
        /// to my page's home.
        /// </summary>
        private void Arena(Player player)
        {
            Footer footer = null;
            MyPageItemArena arena = null;
            Add(null, () => true, () => footer = UIManager.GetInstance()._Footer);
            ToNewModeMenu(player);
            ArenaEntry<MyPageTransitionButton2Pick>(player, "TwoPickButton", TwoPickPlay);
            ArenaEntry<MyPageTransitionButtonSealed>(player, "SealedButton", SealedPlay);
            Add(null, () => (arena = ArenaPage()) != null);
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && Shows(PrefabBuilder.Get<GameObject>(arena, "_newModeMenuRoot")),
                () => Back(player, footer));
            Add("tap on the colosseum card", () => IsAt(UIManager.ViewScene.MyPage) && Shows(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel")),
                () => player.Tap(PrefabBuilder.Get<MyPageCardPanel>(arena, "_colosseumCardPanel").transform));
            ColosseumEntry colosseum = null;
            Add("the colosseum shows", () => (colosseum = PrefabBuilder.Get<GameObject>(arena, "_colosseumEntryRoot").GetComponent<ColosseumEntry>()) != null
                && Shows(colosseum) && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("colosseum: " + PrefabBuilder.Get<UILabel>(colosseum, "_formatLabel").text + "; " + PrefabBuilder.Get<UILabel>(colosseum, "_periodLabel").text
                    + " (stage " + (int)Wizard.Data.ArenaData.ColosseumData.StageNo + " until " + DateTimeOffset.FromUnixTimeSeconds(Wizard.Data.ArenaData.ColosseumData.RemainingUnixTime).ToString("yyyy-MM-dd HH:mm") + " UTC)"
                    + "; entry " + (PrefabBuilder.Get<UIButton>(colosseum, "_entryButton").GetComponent<Collider>().enabled ? "open" : "closed")));
            Add("tap on the colosseum's details", () => true, () => player.Tap(colosseum.transform.Find("DetailButton")));
            DialogBase details = null;
            Add(null, () => (details = WaitingDialog()) != null && details.GetComponentInChildren<ColosseumDetail>() != null, () =>
            {
                ColosseumDetail shown = details.GetComponentInChildren<ColosseumDetail>();
                Console.WriteLine("colosseum's details: " + PrefabBuilder.Get<UILabel>(shown, "_timeLabel").text + "; " + string.Join("; ",
                    Array.ConvertAll(Wizard.Data.ArenaData.ColosseumData.DetailData, d => (d.GroupName + " " + d.RoundTimeText).Trim())));
                player.Tap(details.transform.Find("CloseButton"));
            });
            ColosseumEnter(player, () => colosseum);
            // the colosseum's reward and the day's login bonus of the present box pay sealed's entry now
            Presents(player);
            ToNewModeMenu(player);
            ArenaEntry<MyPageTransitionButtonSealed>(player, "SealedButton", SealedPlay);
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && Shows(PrefabBuilder.Get<GameObject>(ArenaPage(), "_newModeMenuRoot")),
                () => Back(player, footer));
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null, () => player.TapFooter(footer, Footer.Kind.Home));
            Add("my page's home", () => IsAt(UIManager.ViewScene.MyPage) && footer.CurrentIndex == (int)Footer.Kind.Home);
        }

        /// <summary>
        /// The colosseum's entry: free the first time (the entry goes straight on), else its entry
        /// dialog paid as the player can (a refusal answered, and back). An entry goes on to the
        /// deck list of the colosseum's format, the first deck that may be played and its
        /// confirmation, the deck registered, and the colosseum's own page with its battles, where
        /// the way goes on (then; by default a matching cancelled and the run retired).
        /// </summary>
        private void ColosseumEnter(Player player, Func<ColosseumEntry> entry, Action<Route, Player, Func<ColosseumUI>> then = null)
        {
            Add("tap on the colosseum's entry", () => UIManager.GetInstance().NowOpenDialog == null && Shows(PrefabBuilder.Get<UIButton>(entry(), "_entryButton"))
                && PrefabBuilder.Get<UIButton>(entry(), "_entryButton").onClick.Count > 0,
                () =>
                {
                    Console.WriteLine("colosseum's entry: " + PrefabBuilder.Get<UIButton>(entry(), "_entryButton").GetComponentInChildren<UILabel>().text
                        + (Wizard.Data.ArenaData.ColosseumData.IsFreeEntry ? " (free)" : "") + ", " + Wizard.Data.ArenaData.ColosseumData.RetryRemainingNum + " entries left");
                    player.Tap(entry(), "_entryButton");
                });
            Add(null, () => WaitingDialog() != null, () =>
            {
                Route next = new Route();
                DialogBase dialog = WaitingDialog();
                ArenaEntryDialogData pay = dialog.GetComponentInChildren<ArenaEntryDialogData>();
                if (pay != null)
                {
                    // a paid entry: the player holds too little of all, and crystals are tapped
                    Console.WriteLine("colosseum's entry dialog: ticket " + pay._ticketHaveNum.text + ", rupies " + pay._rupyHaveNum.text + ", crystals " + pay._crystalHaveNum.text);
                    player.Tap(pay._crystalButton.transform);
                    DialogBase answer = null;
                    next.Add(null, () => (answer = WaitingDialog()) != null && answer != dialog, () =>
                    {
                        Console.WriteLine("colosseum: the entry refused: \"" + answer.GetTitleLabelStr() + "\"");
                        CloseDialog(player, answer);
                    });
                    next.Add("colosseum: the entry dialog closed", () => WaitingDialog() == dialog, () => CloseDialog(player, dialog));
                    next.Add(null, () => UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
                }
                else
                {
                    Wizard.DeckListMenuUI decks = null;
                    next.Add("colosseum: tap on the first deck that may be played", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null,
                        () => player.Tap(FirstDeck(decks)));
                    ColosseumUI colosseum = null;
                    next.Add("the colosseum's page", () => IsAt(UIManager.ViewScene.Colosseum) && (colosseum = ColosseumUI.GetInstance()) != null
                        && colosseum.Step == ColosseumUI.STEP.BATTLE && !UIManager.GetInstance().isFading() && !Cute.Toolbox.NetworkManager.isConnect,
                        () => Console.WriteLine("colosseum's page: deck of class " + Wizard.Data.ArenaData.ColosseumData.DeckList[0].GetDeckClassID() + ", "
                            + Wizard.Data.ArenaData.ColosseumData.DeckList[0].GetCardIdList().Count + " cards; battles " + Wizard.Data.ArenaData.ColosseumData.BattleResultList.Count
                            + "/" + Wizard.Data.ArenaData.ColosseumData.BattleMax + "; " + PrefabBuilder.Get<UILabel>(colosseum, "_colosseumInfoLabel").text));
                    (then ?? ColosseumPlay)(next, player, () => colosseum);
                }
                m_Steps.InsertRange(m_Next, next.m_Steps);
            });
        }

        /// <summary>
        /// An arena's entry from the new mode menu: its button, then in its entry dialog the first
        /// way of paying the player can afford (a ticket, rupies), else crystals, which the dialog
        /// itself checks. A confirmation goes on to the entry and what follows it (then); a
        /// refusal is answered and the entry dialog closed.
        /// </summary>
        private void ArenaEntry<T>(Player player, string name, Action<Route, Player> then) where T : MyPageTransitionButton
        {
            T button = null;
            Add("tap on " + name, () => (button = PrefabBuilder.Get<GameObject>(ArenaPage(), "_newModeMenuRoot").GetComponentInChildren<T>()) != null && Shows(button),
                () => player.Tap(button, "_button"));
            DialogBase entry = null;
            ArenaCommonEntryDialog content = null;
            Add(null, () => (entry = WaitingDialog()) != null && (content = entry.GetComponentInChildren<ArenaCommonEntryDialog>()) != null,
                () =>
                {
                    string pay = PayButton(content);
                    Console.WriteLine(name + " entry: ticket " + PrefabBuilder.Get<UILabel>(content, "_possessionTicketNumLabel").text + ", rupies "
                        + PrefabBuilder.Get<UILabel>(content, "_possessionRupyNumLabel").text + ", crystals " + PrefabBuilder.Get<UILabel>(content, "_possessionCrystalNumLabel").text
                        + "; tap on " + pay);
                    player.Tap(content, pay);
                });
            DialogBase answer = null;
            Add(null, () => (answer = WaitingDialog()) != null && answer != entry, () =>
            {
                Route next = new Route();
                if (answer.GetComponentInChildren<ArenaBuyDialog>() != null || answer.GetComponentInChildren<SealedEntryConfirmDialog>() != null)
                {
                    Console.WriteLine(name + ": the entry is confirmed");
                    player.Tap(answer.transform.Find("ButtonBase/Button1"));
                    then(next, player);
                }
                else
                {
                    // the entry refused: the shortage's dialog (or the ways to get what lacks) closed, then the entry's own
                    Zenvalor.NtJumpDialogTips ways = answer.GetComponentInChildren<Zenvalor.NtJumpDialogTips>();
                    Console.WriteLine(name + ": the entry refused: \"" + answer.GetTitleLabelStr() + "\" "
                        + (ways != null ? ways.CurrentList.Count + " ways to get crystals" : answer.transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text));
                    next.Add(null, () => true, () => CloseDialog(player, answer));
                    next.Add(name + ": the entry dialog closed", () => WaitingDialog() == entry, () => CloseDialog(player, entry));
                    next.Add(null, () => UIManager.GetInstance().NowOpenDialog == null);
                }
                m_Steps.InsertRange(m_Next, next.m_Steps);
            });
        }

        /// <summary>Take two once entered: its class choice, a few picks of a pair of cards, and back to my page.</summary>
        private static void TwoPickPlay(Route route, Player player)
        {
            TwoPickUI twoPick = null;
            route.Add("take two shows its classes", () => IsAt(UIManager.ViewScene.TwoPick) && (twoPick = TwoPickUI.GetInstance()) != null
                && twoPick.Step == TwoPickUI.STEP.SCENE_CLASS_SEL && twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>().ClassObjs[0].GetComponent<UIPanel>().alpha >= 1f,
                () => player.Tap(twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>().ClassObjs[0].transform));
            route.Add("tap on the class's decide", () => Shows(twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>().ChoiceBaseObject)
                && !UIManager.GetInstance().IsLocked(),
                () => player.Tap(twoPick._classSelectClass.GetComponent<TwoPickClassSelectView>().DecideButton));
            for (int pick = 1; pick <= TWO_PICK_PICKS; pick++)
            {
                route.Add("pick " + pick + ": tap on the left pair", () => twoPick.Step == TwoPickUI.STEP.SCENE_CARD_PICK
                    && Shows(twoPick._cardSelectClass.GetComponent<TwoPickCardSelectView>().SelectBtnObjs[0].buttons[0]) && !UIManager.GetInstance().IsLocked(),
                    () => player.Tap(twoPick._cardSelectClass.GetComponent<TwoPickCardSelectView>().SelectBtnObjs[0].buttons[0]));
            }
            route.Add(null, () => Shows(twoPick._cardSelectClass.GetComponent<TwoPickCardSelectView>().SelectBtnObjs[0].buttons[0]) && !Cute.Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("take two: " + Wizard.Data.TwoPickInfo.deckInfo.cardIds.Length + " cards picked"));
            route.Add(null, () => true, () => Back(player, UIManager.GetInstance()._Footer));
            route.ToNewModeMenu(player);
        }

        /// <summary>
        /// The colosseum's page: its battle button to the matching (the server stand-in has no
        /// second player of the colosseum waiting), the matching cancelled back to the page (unless
        /// not to match), then the run retired: its reward box opened and its rewards, the entries
        /// left, and back to my page.
        /// </summary>
        private static void ColosseumPlay(Route route, Player player, Func<ColosseumUI> page)
        {
            ColosseumPlay(route, player, page, true);
        }

        private static void ColosseumPlay(Route route, Player player, Func<ColosseumUI> page, bool match)
        {
            if (match)
            {
                // the matching's state is this matching's once its first answer has come (each answer is
                // held anew); until then it is the last matching's, or none
                DoMatchingDetail last = null;
                route.Add("tap on the colosseum's battle", () => true, () =>
                {
                    last = Wizard.Data.DoMatchingDetail.data;
                    player.Tap(PrefabBuilder.Get<NguiObjs>(page(), "BattleBtnObj").buttons[0]);
                });
                RankMatchUI matching = null;
                route.Add("colosseum: matching", () => IsAt(UIManager.ViewScene.RankMatch) && (matching = UnityEngine.Object.FindObjectOfType<RankMatchUI>()) != null
                    && Shows(PrefabBuilder.Get<UIButton>(matching, "CancelButton")) && !UIManager.GetInstance().isFading()
                    && Wizard.Data.DoMatchingDetail.data != last && Wizard.Data.DoMatchingDetail.data.matchingState != 0,
                    () =>
                    {
                        Console.WriteLine("colosseum: the matching's state " + Wizard.Data.DoMatchingDetail.data.matchingState + "; tap on its cancel");
                        player.Tap(PrefabBuilder.Get<UIButton>(matching, "CancelButton"));
                    });
            }
            ColosseumUI colosseum = null;
            route.Add("colosseum: the matching cancelled", () => IsAt(UIManager.ViewScene.Colosseum) && (colosseum = ColosseumUI.GetInstance()) != null
                && colosseum.Step == ColosseumUI.STEP.BATTLE && !UIManager.GetInstance().isFading() && !Cute.Toolbox.NetworkManager.isConnect,
                () => player.Tap(PrefabBuilder.Get<UIButton>(colosseum, "_retireButton")));
            DialogBase retire = null;
            route.Add("colosseum: retire", () => (retire = WaitingDialog()) != null, () => player.Tap(retire.transform.Find("ButtonBase/Button1")));
            DialogBase status = null;
            route.Add(null, () => (status = WaitingDialog()) != null && status.GetTitleLabelStr() == "Colosseum_0001", () =>
            {
                Console.WriteLine("colosseum: retired; rewards " + string.Join(", ", Wizard.Data.ArenaData.ColosseumData.RewardList.ConvertAll(r => r.reward_type + "x" + r.reward_count))
                    + "; rupies " + PlayerStaticData.UserRupyCount + "; " + Wizard.Data.ArenaData.ColosseumData.RetryRemainingNum + " entries left");
                player.Tap(status.transform.Find("ButtonBase/Button1"));
            });
            route.Add("colosseum: back to my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        /// <summary>On my page, on to the arena page's new mode menu, where the way goes on.</summary>
        private void ToNewModeMenu(Player player)
        {
            MyPageItemArena arena = null;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && MyPageMenu.Instance.IsSetupComplete, () =>
            {
                Footer footer = UIManager.GetInstance()._Footer;
                if (footer.CurrentIndex != (int)Footer.Kind.Arena)
                {
                    player.TapFooter(footer, Footer.Kind.Arena);
                }
            });
            // the card panels take taps once they are laid out and still
            Add("tap on the new mode card", () => IsAt(UIManager.ViewScene.MyPage) && (arena = ArenaPage()) != null
                && Shows(PrefabBuilder.Get<UIButton>(arena, "_newModeCardPanelButton")) && PrefabBuilder.Get<UIButton>(arena, "_newModeCardPanelButton").onClick.Count > 0
                && !PrefabBuilder.Get<MyPageCardPanelAnimation>(arena, "_cardMove").IsCardMoving,
                () => player.Tap(arena, "_newModeCardPanelButton"));
        }

        /// <summary>My page's arena page (made anew each time my page is).</summary>
        private static MyPageItemArena ArenaPage()
        {
            return MyPageMenu.Instance != null ? PrefabBuilder.Get<MyPageItemArena>(MyPageMenu.Instance, "_pageItemArena") : null;
        }

        /// <summary>The picks of take two the way makes.</summary>
        private const int TWO_PICK_PICKS = 3;

        /// <summary>The way of paying the entry dialog's player can afford first, else crystals.</summary>
        private static string PayButton(ArenaCommonEntryDialog content)
        {
            foreach (string pay in new[] { "_ticketEntryButton", "_rupyEntryButton" })
            {
                if (PrefabBuilder.Get<UIButton>(content, pay).GetComponent<Collider>().enabled)
                {
                    return pay;
                }
            }
            return "_crystalEntryButton";
        }

        /// <summary>The dialog on top once it waits for a tap.</summary>
        private static DialogBase WaitingDialog()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog : null;
        }

        /// <summary>A dialog closed by its cancel button, the second, or its only one, the close.</summary>
        private static void CloseDialog(Player player, DialogBase dialog)
        {
            Transform cancel = dialog.transform.Find("ButtonBase/Button2");
            player.Tap(cancel != null && cancel.gameObject.activeInHierarchy ? cancel : dialog.transform.Find("ButtonBase/Button1"));
        }

        private static bool Shows(Component part)
        {
            return part != null && part.gameObject.activeInHierarchy;
        }

        private static bool Shows(GameObject part)
        {
            return part != null && part.activeInHierarchy;
        }
    }
}
