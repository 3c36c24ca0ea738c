using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>The card pack screen: a pack bought with rupies through its dialogs, and its opening played to the cards it drew.</summary>
    public sealed class PackOpeningTests
    {
        private const int RUPIES = 100;

        [Fact]
        public void APackBoughtWithRupiesOpensToTheCardsItDrew()
        {
            using (var game = new GameAtMyPage())
            {
                game.Session.Server.Users.Update(game.User, u => u.Rupy = RUPIES);
                game.Session.ConnectOk(new LoadTask());
                // the card master, as the first scene readies it
                bool isReady = false;
                CardMaster.InitializeCardMaster(Wizard.Data.Load.data.CardMasterUpdateInfo, () => isReady = true);
                game.RunUntil(() => isReady);
                // the container the opening's effects go in, made as the boot readies the game data
                GameMgr.GetIns().GetEffectMgr().InitTouchEffect();
                UIManager ui = UIManager.GetInstance();
                // as the shop page's card pack button opens it
                ui.ChangeViewScene(UIManager.ViewScene.Gacha, null, new GachaUIParam());
                game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.Gacha);
                GachaUI gacha = Assert.IsType<GachaUI>(ui.GetUiBaseOfCurrentScene());
                UIButton rupyPurchase = null;
                game.Settle(() => (rupyPurchase = PrefabBuilder.Get<GachaLayoutPurchaseButton>(PrefabBuilder.Get<GachaPackAreaLayout>(gacha, "_packAreaLayout"), "_layoutPurchaseRupyButton")._purchaseButton).gameObject.activeInHierarchy
                    && rupyPurchase.onClick.Count > 0);
                // the cards open by themselves (the screen's toggle), the pack's box waits for a touch
                Tap(PrefabBuilder.Get<UIToggle>(gacha, "_skipToggleBtn").gameObject);

                Tap(rupyPurchase.gameObject);
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetComponentInChildren<GachaSelectBuyNumPopup>() != null);
                Tap(PrefabBuilder.Get<UIButton>(ui.NowOpenDialog.GetComponentInChildren<GachaSelectBuyNumPopup>(), "_buttonPurchase").gameObject);
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetTitleLabelStr() == "Dia_BuyCard_001_Title");
                Tap(ui.NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject);

                CardPackManager opening = PrefabBuilder.Get<CardPackManager>(gacha, "_cardPackManager");
                Assert.True(PlayerLoop.RunUntil(() => PrefabBuilder.Get<NguiObjs>(opening, "TouchObj").gameObject.activeInHierarchy, 20f));
                // a touch, as the game's set-up object reads the input each frame
                Input.SetMouseButton(0, true);
                GameMgr.GetIns().Update();
                PlayerLoop.RunFrame();
                Input.SetMouseButton(0, false);
                GameMgr.GetIns().Update();
                UIButton ok = PrefabBuilder.Get<UIButton>(opening, "OkBtn");
                Assert.True(PlayerLoop.RunUntil(() => ok.isEnabled, 20f));

                var drawn = Wizard.Data.PackOpen.data.pack_list;
                int cost = Wizard.Data.PackInfo.dataList.Single(p => !p.IsSpecialCardPack).ChildGachaInfoList.First(g => g.PackType == GachaUI.CardPackType.RUPY_MULTI).Cost;
                // the cards shown, in the order drawn, each the card drawn at its place
                Assert.Equal(Enumerable.Range(0, drawn.Count), opening.GetCardPackList().Select(c => c.GetComponent<CharIdx>().m_Idx));
                Assert.Equal(drawn.Select(c => c.card_id), opening.GetCardPackList().Select(c => c.GetComponent<CharIdx>().GetCardId()));
                Assert.All(opening.GetCardPackList(), c => Assert.True(c.activeInHierarchy));
                Assert.Equal(RUPIES - cost, game.User.Rupy);
                Assert.Equal(RUPIES - cost, PlayerStaticData.UserRupyCount);
                Assert.All(drawn, c => Assert.True(game.User.Cards[c.card_id] > 0));

                Tap(ok.gameObject);
                game.Settle(() => !gacha.IsDuringPackOpen && !ui.NtIsHasBlackFade());
                // the opening's objects are gone, the screen shows its packs again
                Assert.True(opening.CardPackParent == null);
            }
        }

        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }
    }
}
