/*
 * Runs the game UI headless from my page through GameAtMyPage. OpenGuide loads the card master
 * from the server, opens the Other footer tab, clicks the game guide button and waits for the
 * guide dialog to settle with at least one visible deck row. The tests then click dialog buttons
 * with UICamera.Notify and use game.Settle to poll until the expected dialog or deck name appears.
 * Decks and DeckName read the rendered grid, so they see only the rows that are currently active.
 * The last test skips the UI and sends a series number outside the list straight to the server.
 */
using System;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Guide
{
    /// <summary>
    /// The game guide's deck introduction beyond its first list: a series picked from its list
    /// shows that series' decks, and the beginner's picks show decks of the player's own cards.
    /// </summary>
    public sealed class GuideSeriesTests
    {
        /// <summary>The game guide opened from my page's other page, once it lists its decks.</summary>
        private static DeckIntroduction OpenGuide(GameAtMyPage game)
        {
            // the card master the decks' rows read their cards from
            var cardMaster = new GetCardMasterTask("");
            // The card master is fetched through the game's own task and registered as the Default
            // instance before any screen opens, because deck rows look their cards up in it.
            game.Session.ConnectOk(cardMaster);
            CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
            MyPageMenu menu = game.Open<MyPageMenu>(UIManager.ViewScene.MyPage);
            UIManager ui = UIManager.GetInstance();
            // Picks the footer button by its Footer.Kind.Other index. Notify sends the click
            // message straight to the object, so no input events are needed.
            UICamera.Notify(ui._Footer._underButtons[(int)Footer.Kind.Other].gameObject, "OnClick", null);
            // The Other menu's buttons are only looked up after Settle has seen the menu active.
            game.Settle(() => menu.OtherMenu.gameObject.activeInHierarchy);
            MyPageOtherButtons buttons = PrefabBuilder.Get<MyPageOtherButtons>(menu.OtherMenu, "_otherButtons");
            UICamera.Notify(PrefabBuilder.Get<UIButton>(buttons, "_btnGameGuide").gameObject, "OnClick", null);
            DeckIntroduction guide = null;
            // Waits until three conditions hold together: a dialog in its WAIT scene, a
            // DeckIntroduction under the Other menu, and at least one active deck row. Because &&
            // short-circuits, guide is only assigned once a dialog has settled, and it is
            // reassigned on each poll until all three hold.
            game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT
                && (guide = menu.OtherMenu.GetComponentInChildren<DeckIntroduction>()) != null && Decks(guide).Length > 0);
            return guide;
        }

        private static DeckIntroductionItem[] Decks(DeckIntroduction guide)
        {
            // Filtering on activeInHierarchy drops inactive rows left in the grid, so Length
            // counts only the rows shown.
            return Array.FindAll(PrefabBuilder.Get<UIGrid>(guide, "_deckListGrid").GetComponentsInChildren<DeckIntroductionItem>(), item => item.gameObject.activeInHierarchy);
        }

        private static string DeckName(DeckIntroduction guide)
        {
            // Reads the first visible row and throws if there is none. That is why every Settle
            // condition checks Decks(...).Length > 0 before calling it.
            return PrefabBuilder.Get<UILabel>(Decks(guide)[0], "_deckName").text;
        }

        [Fact]
        public void TheUnlimitedSeriesPickedShowsItsDecksInUnlimited()
        {
            using (var game = new GameAtMyPage())
            {
                DeckIntroduction guide = OpenGuide(game);
                UIManager ui = UIManager.GetInstance();
                DialogBase dialog = ui.NowOpenDialog;
                // Btn1 of the guide dialog opens the series picker. The wait needs a different
                // dialog to be current and settled.
                UICamera.Notify(dialog.Btn1GameObject, "OnClick", null);
                game.Settle(() => ui.NowOpenDialog != dialog && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT);
                DialogBase series = ui.NowOpenDialog;
                Assert.Equal("OtherTop_0066", series.GetTitleLabelStr());
                UIEventListener[] rows = series.GetComponentsInChildren<UIEventListener>();
                // The picker's rows come in this order, so rows[1] is the unlimited series.
                Assert.Equal(new[] { "Default decks", "Default decks (unlimited)" }, Array.ConvertAll(rows, row => row.GetComponent<UILabel>().text));

                // Clicking the row selects it and Btn1 confirms the pick. The wait ends when the
                // guide dialog is current again and its first row shows the unlimited deck name.
                UICamera.Notify(rows[1].gameObject, "OnClick", null);
                UICamera.Notify(series.Btn1GameObject, "OnClick", null);
                game.Settle(() => ui.NowOpenDialog == dialog && Decks(guide).Length > 0 && DeckName(guide) == "Default deck (unlimited)");
                Assert.Equal("btn_unlimited_on", PrefabBuilder.Get<UIButton>(guide, "_btnUnlimited").normalSprite);
                // Closes every open dialog before the using block disposes the game.
                ui.dialogAllClear();
            }
        }

        [Fact]
        public void TheBeginnersPicksAreDecksOfThePlayersOwnCards()
        {
            using (var game = new GameAtMyPage())
            {
                DeckIntroduction guide = OpenGuide(game);
                // the player holds two copies of one card of the second class, none of the first
                int held = CardMaster.GetInstance().GetAllCardIds().Find(id => CardMaster.GetInstance().GetCardParameterFromId(id).Clan == CardBasePrm.ClanType.ROYAL);
                // Replaces the server-side collection with two copies of that one card before the
                // beginner button sends its request.
                game.User.Cards.Clear();
                game.User.Cards[held] = 2;
                UIManager ui = UIManager.GetInstance();
                // Button3 is found by its path under the dialog's ButtonBase.
                UICamera.Notify(ui.NowOpenDialog.transform.Find("ButtonBase/Button3").gameObject, "OnClick", null);
                game.Settle(() => Decks(guide).Length > 0 && DeckName(guide) == "Deck of your cards");
                // The class label must show the ROYAL class's name from DataMgr, which shows the
                // pick followed the player's only cards.
                Assert.Equal(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId((int)CardBasePrm.ClanType.ROYAL)._className,
                    PrefabBuilder.Get<UILabel>(guide, "_className").text);
                ui.dialogAllClear();
            }
        }

        [Fact]
        public void ASeriesNotInTheListIsRefused()
        {
            using (var game = new GameAtMyPage())
            {
                DeckIntroductionTask task = new DeckIntroductionTask();
                // Bypasses the picker and sends 99 directly. Exactly one error, INVALID_PARAMETER,
                // must come back.
                task.SetParameter(99);
                game.Session.Connect(task);
                Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, game.Session.ErrorCodes);
            }
        }
    }
}
