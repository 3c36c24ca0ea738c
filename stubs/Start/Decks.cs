// The start's way through the deck screens: a new deck made on the deck page, built from the
// edit screen's card list and saved; its deck code made from its detail, and a deck built from
// that code; then back to my page.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.DeckCardEdit;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The copies of a card a deck takes at most.</summary>
        private const int SAME_CARD_MAX = 3;

        /// <summary>
        /// The card page's deck button, the deck page; the new deck's frame, the class chosen and
        /// decided; in the deck editor cards tapped in from the card list, one tapped out of the
        /// deck, the deck saved and the deck page again with it. Then the deck's detail and its
        /// deck code, a new deck from that code, saved; back to my page.
        /// </summary>
        private void Decks(Player player)
        {
            OpenScreen(player, Wizard.Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_deckButton", UIManager.ViewScene.NtDeckPage, false);
            NewDeckFromClass(player);
            BuildDeck(player);
            int deckId = 0;
            SaveDeck(player, () => deckId = DeckCardEditUI.CurrentDeckId);
            string code = null;
            DeckCode(player, () => deckId, shown => code = shown);
            When(() => code != null, () =>
            {
                NewDeckFromCode(player, () => code);
                SaveDeck(player, null);
            });
            Add(null, () => IsAt(UIManager.ViewScene.NtDeckPage) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>The steps added by addSteps taken only when when() holds as they come; else passed by.</summary>
        private void When(Func<bool> when, Action addSteps)
        {
            int first = m_Steps.Count;
            addSteps();
            for (int i = first; i < m_Steps.Count; i++)
            {
                Step step = m_Steps[i];
                m_Steps[i] = new Step
                {
                    Ready = () => !when() || step.Ready(),
                    Do = () =>
                    {
                        if (!when())
                        {
                            return;
                        }
                        if (step.Name != null)
                        {
                            Console.WriteLine("[" + Time.time.ToString("0.0") + " s] " + step.Name);
                        }
                        if (step.Do != null)
                        {
                            step.Do();
                        }
                    },
                };
            }
        }

        private static DeckListMenuUI DeckList()
        {
            DeckListMenuUI decks = UnityEngine.Object.FindObjectOfType<DeckListMenuUI>();
            return decks != null && decks.gameObject.activeInHierarchy ? decks : null;
        }

        /// <summary>The deck page's frame of the deck that matches, once the page shows it.</summary>
        private static UIButton DeckFrame(Func<DeckData, bool> match)
        {
            DeckListMenuUI decks = IsAt(UIManager.ViewScene.NtDeckPage) ? DeckList() : null;
            if (decks == null)
            {
                return null;
            }
            return PrefabBuilder.Get<List<KeyValuePair<UIButton, DeckData>>>(decks, "_frames").Where(frame => frame.Key != null && match(frame.Value)).Select(frame => frame.Key).FirstOrDefault();
        }

        private static bool IsNewDeck(DeckData deck)
        {
            return deck.IsNoCard() && deck.GetDeckClassID() == 0;
        }

        /// <summary>The new deck's frame, the class selection, a class chosen and decided: the deck editor.</summary>
        private void NewDeckFromClass(Player player)
        {
            UIButton frame = null;
            Add("tap on the new deck's frame", () => (frame = DeckFrame(IsNewDeck)) != null, () => player.Tap(frame));
            ClassSelectionButton[] classes = null;
            Add("tap on the first class (the one whose cards the player holds)", () => IsAt(UIManager.ViewScene.NtDeckCreatePage)
                && (classes = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtDeckCreatePage).GetComponentsInChildren<ClassSelectionButton>()).Length > 0,
                () => player.Tap(classes[0].transform));
            Add("tap on _decideButton", () => true, () => player.Tap(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtDeckCreatePage), "_decideButton"));
            Add("deck editor shows", () => IsAt(UIManager.ViewScene.DeckCardEdit),
                () => Console.WriteLine("deck editor: class " + DeckCardEditUI.CurrentClassType + ", format " + DeckCardEditUI.EditDeckFormat));
        }

        private static DeckCardEditUI DeckEditor()
        {
            return IsAt(UIManager.ViewScene.DeckCardEdit) ? (DeckCardEditUI)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.DeckCardEdit) : null;
        }

        /// <summary>The cards of one of the editor's lists ("_pagingCardGrid" to pick from, "_deckCardGrid" the deck's).</summary>
        private static CardListTemplate[] EditorCards(DeckCardEditUI editor, string grid)
        {
            return PrefabBuilder.Get<UIGrid>(editor, grid).GetComponentsInChildren<CardListTemplate>();
        }

        /// <summary>
        /// Each card of the card list tapped until the deck takes no more of it; then the deck's
        /// first card tapped out of the deck, and tapped in again from the list.
        /// </summary>
        private void BuildDeck(Player player)
        {
            DeckCardEditUI editor = null;
            CardListTemplate[] cards = null;
            Add(null, () => (editor = DeckEditor()) != null && (cards = EditorCards(editor, "_pagingCardGrid")).Length > 0,
                () => Console.WriteLine("card list: " + cards.Length + " cards"));
            // one card a second, each tapped until the deck takes no more of it
            int next = 0;
            float tappedAt = 0f;
            Add("each card of the card list tapped until the deck takes no more of it", () =>
            {
                if (next < cards.Length && Time.time - tappedAt >= PACE)
                {
                    tappedAt = Time.time;
                    int before = editor.DeckCardNum;
                    for (int copy = 0; copy < SAME_CARD_MAX && editor.DeckCardNum == before + copy; copy++)
                    {
                        player.Tap(cards[next]._frameSprite.transform);
                    }
                    Console.WriteLine("card " + cards[next].CardId + ": " + (editor.DeckCardNum - before) + " put in, " + editor.DeckCardNum + " cards");
                    next++;
                }
                return next >= cards.Length;
            });
            CardListTemplate[] deck = null;
            int takenOut = 0;
            Add("tap on the deck's first card", () => (deck = EditorCards(editor, "_deckCardGrid")).Length > 0,
                () =>
                {
                    takenOut = deck[0].CardId;
                    player.Tap(deck[0]._frameSprite.transform);
                    Console.WriteLine("card " + takenOut + " taken out: " + editor.DeckCardNum + " cards");
                });
            Add("tap on it in the card list again", () => true,
                () =>
                {
                    player.Tap(cards.First(card => card.CardId == takenOut)._frameSprite.transform);
                    Console.WriteLine("card " + takenOut + " put in again: " + editor.DeckCardNum + " cards");
                });
        }

        /// <summary>The deck editor's save button, the deck saved, then the header's back button to the deck page, which lists it.</summary>
        private void SaveDeck(Player player, Action onSaved)
        {
            DeckCardEditUI editor = null;
            Add("tap on _buttonSave", () => (editor = DeckEditor()) != null && editor.IsEditState, () => player.Tap(editor, "_buttonSave"));
            Add("deck saved", () => !editor.IsSaving && DeckCardEditUI.CurrentDeckId > 0,
                () =>
                {
                    Console.WriteLine("deck " + DeckCardEditUI.CurrentDeckId + " \"" + DeckCardEditUI.CurrentDeckName + "\" saved: " + editor.DeckCardNum + " cards");
                    if (onSaved != null)
                    {
                        onSaved();
                    }
                    Back(player, UIManager.GetInstance()._Footer);
                });
            UIButton frame = null;
            int deckId = 0;
            Add("the deck page lists the deck", () => (deckId = DeckCardEditUI.CurrentDeckId) > 0 && (frame = DeckFrame(deck => deck.GetDeckID() == deckId && !deck.IsNoCard())) != null,
                () => Console.WriteLine("deck list: " + string.Join(", ", PrefabBuilder.Get<List<KeyValuePair<UIButton, DeckData>>>(DeckList(), "_frames")
                    .Select(each => each.Key.GetComponentInChildren<UILabel>().text.Replace("\n", " ")))));
        }

        /// <summary>The first button shown of the dialog.</summary>
        private static Transform DialogButton(DialogBase dialog)
        {
            for (int i = 1; i <= 4; i++)
            {
                Transform button = dialog.transform.Find("ButtonBase/Button" + i);
                if (button != null && button.gameObject.activeInHierarchy)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>
        /// The deck's frame and its detail: for a complete deck its deck code button, the code
        /// shown and its dialog closed; an incomplete deck's code button is greyed, and its
        /// detail is closed. onShown takes the code the dialog shows.
        /// </summary>
        private void DeckCode(Player player, Func<int> deckId, Action<string> onShown)
        {
            UIButton frame = null;
            Add("tap on the deck", () => (frame = DeckFrame(deck => deck.GetDeckID() == deckId() && !deck.IsNoCard())) != null, () => player.Tap(frame));
            NtDeckDetailDialog detail = null;
            DialogBase detailDialog = null;
            bool isComplete = false;
            Add("the deck's detail shows", () => (detailDialog = WaitingDialog()) != null && (detail = detailDialog.GetComponentInChildren<NtDeckDetailDialog>()) != null,
                () =>
                {
                    DeckData deck = PrefabBuilder.Get<DeckData>(detail, "_deck");
                    isComplete = PrefabBuilder.Get<UIButton>(detail, "_deckCodeCreateButton").GetComponent<Collider>().enabled;
                    Console.WriteLine("deck detail: \"" + deck.GetDeckName() + "\", " + deck.GetCardIdList().Count + " cards, " + (isComplete ? "complete" : "not complete: its deck code button is greyed"));
                });
            Add(null, () => true,
                () =>
                {
                    if (isComplete)
                    {
                        player.Tap(detail, "_deckCodeCreateButton");
                        Console.WriteLine("tap on the detail's _deckCodeCreateButton");
                    }
                    else
                    {
                        player.Tap(detailDialog, "CloseButton");
                        Console.WriteLine("tap on the detail's close button");
                    }
                });
            DialogBase shown = null;
            Add(null, () => !isComplete || (shown = WaitingDialog()) != null && shown != detailDialog,
                () =>
                {
                    if (isComplete)
                    {
                        string code = PrefabBuilder.Get<UILabel>(shown, "DetailMsg").text;
                        Console.WriteLine("the deck code shows: " + code + "; close");
                        onShown(code);
                        player.Tap(DialogButton(shown));
                    }
                });
        }

        /// <summary>The new deck's frame, the class selection's deck code button, the code typed and decided: the deck editor with the code's deck.</summary>
        private void NewDeckFromCode(Player player, Func<string> code)
        {
            UIButton frame = null;
            Add("tap on the new deck's frame", () => WaitingDialog() == null && (frame = DeckFrame(IsNewDeck)) != null, () => player.Tap(frame));
            Add("tap on _deckCodeButton", () => IsAt(UIManager.ViewScene.NtDeckCreatePage),
                () => player.Tap(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtDeckCreatePage), "_deckCodeButton"));
            DialogBase input = null;
            Add("deck code typed; decide", () => (input = WaitingDialog()) != null && input.GetComponentInChildren<UIInput>() != null,
                () =>
                {
                    UIInput text = input.GetComponentInChildren<UIInput>();
                    text.isSelected = true;
                    text.value = "";
                    text.Insert(code());
                    text.isSelected = false;
                    player.Tap(input.button1);
                });
            DialogBase found = null;
            Add("the code's deck found: OK", () => (found = WaitingDialog()) != null && found != input,
                () => player.Tap(found.button1));
            Add("deck editor shows", () => DeckEditor() != null,
                () => Console.WriteLine("deck editor: class " + DeckCardEditUI.CurrentClassType + ", " + DeckEditor().DeckCardNum + " cards from the code"));
        }
    }
}
