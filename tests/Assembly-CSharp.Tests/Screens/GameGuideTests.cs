using System;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// The other page's game guide: the deck introduction opens on the first class that has
    /// decks and lists the decks the server introduces for it.
    /// </summary>
    public sealed class GameGuideTests
    {
        [Fact]
        public void TheGameGuideListsTheFirstClassesIntroducedDecks()
        {
            using (var game = new GameAtMyPage())
            {
                // the card master the decks' rows read their cards from
                var cardMaster = new GetCardMasterTask("");
                game.Session.ConnectOk(cardMaster);
                CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));

                // my page, turned to its other page, whose buttons are tapped
                MyPageMenu menu = game.Open<MyPageMenu>(UIManager.ViewScene.MyPage);
                UIManager ui = UIManager.GetInstance();
                UICamera.Notify(ui._Footer._underButtons[(int)Footer.Kind.Other].gameObject, "OnClick", null);
                game.Settle(() => menu.OtherMenu.gameObject.activeInHierarchy);
                MyPageOtherButtons buttons = PrefabBuilder.Get<MyPageOtherButtons>(menu.OtherMenu, "_otherButtons");
                UICamera.Notify(PrefabBuilder.Get<UIButton>(buttons, "_btnGameGuide").gameObject, "OnClick", null);
                DeckIntroduction guide = null;
                Func<DeckIntroductionItem[]> items = () => Array.FindAll(
                    PrefabBuilder.Get<UIGrid>(guide, "_deckListGrid").GetComponentsInChildren<DeckIntroductionItem>(), item => item.gameObject.activeInHierarchy);
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT
                    && (guide = menu.OtherMenu.GetComponentInChildren<DeckIntroduction>()) != null && items().Length > 0);

                DeckIntroductionItem[] shown = items();
                Assert.Single(shown);
                Assert.Equal(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(1)._className, PrefabBuilder.Get<UILabel>(guide, "_className").text);
                Assert.Equal("Default deck", PrefabBuilder.Get<UILabel>(shown[0], "_deckName").text);
                ui.dialogAllClear();
            }
        }
    }
}
