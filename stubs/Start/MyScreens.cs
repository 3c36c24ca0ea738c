// The start's way through the screens of the player's own things my page opens: the card destruct
// from the card list, the leader skins from the shop, and my page's background change from the
// home page.
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard;
using Wizard.CardDestruct;
using Wizard.DeckCardEdit;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The cards the card destruct picks, one copy of each.</summary>
        private const int DESTRUCT_CARDS = 2;

        /// <summary>
        /// From my page: the deck page and back, the card list, its destruct button and the card
        /// select mode; cards of the page tapped, destructed through the confirmation; back to my
        /// page. Then the presents
        /// (the day's rupies) and the shop's leader skins: a skin paid in crystals refused for
        /// the shortage, another bought in rupies and set as its class's leader skin. Then the
        /// home's background change: a background added to the first slot, saved, my page showing it.
        /// </summary>
        private void MyScreens(Player player)
        {
            CardDestruct(player);
            Presents(player);
            LeaderSkins(player);
            BackgroundChange(player);
        }

        /// <summary>The skin of that id among the skin list's page shown.</summary>
        private static NtSkinSelectListItem SkinItem(NtSkinSelectList list, string skinId)
        {
            return list == null ? null : list.gridPage2.GetComponentsInChildren<NtSkinSelectListItem>()
                .FirstOrDefault(item => item.gameObject.activeInHierarchy && item.Item != null && item.Item.SkinID == skinId);
        }

        private static ClassSkinPurchasePage SkinPage()
        {
            return IsAt(UIManager.ViewScene.ClassSkinPurchasePage) ? (ClassSkinPurchasePage)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSkinPurchasePage) : null;
        }

        /// <summary>The skin's detail the list shows: its name, its prices, owned or not.</summary>
        private static string SkinDetail(NtSkinSelectList list)
        {
            return list.TxtCurSkinName.text + ": " + string.Join(", ", new[] { list.TxtDiamond, list.TxtMoney, list.TxtFree }.Where(l => l.gameObject.activeInHierarchy).Select(l => l.name + " " + l.text))
                + (list.ContainerChange.activeInHierarchy ? ", owned" : ", not owned");
        }

        /// <summary>
        /// The shop's leader skin button; the first class's skins, its skin 101 tapped (its
        /// detail), bought in crystals: the shortage told and closed. The second class's button,
        /// its skin 201 tapped, bought in rupies through the confirmation, then set as the class's
        /// leader skin; back to my page.
        /// </summary>
        private void LeaderSkins(Player player)
        {
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_supplyButton/_buyLeaderSkinButton", UIManager.ViewScene.ClassSkinPurchasePage, false);
            BuySkin(player, 1, "101", "_buttonCrystal");
            BuySkin(player, 2, "201", "_buttonRupy");
            Add("tap on the skin's set", () => SkinPage().SkinSelect.ContainerChange.activeInHierarchy && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(SkinPage().SkinSelect.BtnSwitch.transform));
            Add(null, () => SkinPage() != null && GameMgr.GetIns().GetDataMgr().GetClassPrm(2).skin_id == 201 && !Toolbox.NetworkManager.isConnect && UIManager.GetInstance().NowOpenDialog == null, () =>
            {
                Console.WriteLine("class 2's leader skin: " + GameMgr.GetIns().GetDataMgr().GetClassPrm(2).skin_id);
                Back(player, UIManager.GetInstance()._Footer);
            });
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>
        /// The class's button, the class's skin tapped and its detail shown, the buy button, the
        /// means' button (their prices shown), then the game's answer: the purchase's confirmation
        /// answered buy and the skin owned, or the shortage closed.
        /// </summary>
        private void BuySkin(Player player, int classId, string skinId, string means)
        {
            Add("tap on class " + classId, () => SkinPage() != null && SkinPage().SkinSelect != null,
                () => player.Tap(PrefabBuilder.Get<UIButton[]>(SkinPage(), "_classButtons")[classId - 1]));
            NtSkinSelectListItem item = null;
            Add("tap on skin " + skinId, () => SkinPage().ClassId == classId && UIManager.GetInstance().NowOpenDialog == null && !UIManager.GetInstance().IsLocked()
                && (item = SkinItem(SkinPage().SkinSelect, skinId)) != null, () =>
            {
                Console.WriteLine("class " + classId + "'s skins: " + string.Join(", ", SkinPage().SkinSelect.gridPage2.GetComponentsInChildren<NtSkinSelectListItem>()
                    .Where(i => i.gameObject.activeInHierarchy).Select(i => i.Item.SkinID + (i.Item.CharaPrm.IsAcquired ? " (owned)" : ""))));
                player.Tap(item.transform);
            });
            Add("tap on the skin's buy", () => SkinPage().SkinSelect.CurSkinID.ToString() == skinId, () =>
            {
                Console.WriteLine("the skin's detail: " + SkinDetail(SkinPage().SkinSelect) + "; " + Goods());
                player.Tap(SkinPage().SkinSelect.BtnBuy.transform);
            });
            BaseSelectBuyMeansDialog dialog = null;
            Add("tap on " + means, () => Waiting() != null && (dialog = Waiting().GetComponentInChildren<BaseSelectBuyMeansDialog>()) != null,
                () => { Console.WriteLine("the skin's prices: " + Prices(dialog)); player.Tap(dialog, means); });
            DialogBase answer = null;
            Add("the game answers", () => (answer = Waiting()) != null && answer.GetComponentInChildren<BaseSelectBuyMeansDialog>() == null, () =>
            {
                Console.WriteLine("dialog \"" + answer.GetTitleLabelStr() + "\": " + Text(answer));
                Transform cancel = answer.transform.Find("ButtonBase/Button2");
                bool isShort = answer.GetComponentInChildren<PurchaseConfirm>() == null;
                player.Tap(isShort && cancel != null && cancel.gameObject.activeInHierarchy ? cancel : answer.transform.Find("ButtonBase/Button1"));
            });
            Add(null, () => SkinPage() != null && UIManager.GetInstance().NowOpenDialog == null && !Toolbox.NetworkManager.isConnect,
                () => Console.WriteLine("skin " + skinId + " " + (GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(int.Parse(skinId)).IsAcquired ? "owned" : "not owned") + "; " + Goods()));
        }

        private static string Goods()
        {
            return "crystals " + PlayerStaticData.UserCrystalCount + ", rupies " + PlayerStaticData.UserRupyCount;
        }

        private static CardDestructUI DestructScreen()
        {
            return IsAt(UIManager.ViewScene.CardDestruct) ? (CardDestructUI)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardDestruct) : null;
        }

        private static string Owned(IEnumerable<int> cardIds)
        {
            DataMgr data = GameMgr.GetIns().GetDataMgr();
            return string.Join(", ", cardIds.Select(id => id + " x" + data.GetPossessionCardNum(id, false))) + "; red ether " + PlayerStaticData.UserRedEtherCount;
        }

        /// <summary>
        /// The card list's destruct button, the choice of the mode (card select), the destruct
        /// screen; the first cards of its page tapped in, the destruct button, the confirmation's
        /// destruct, the result closed; back to the card list and my page.
        /// </summary>
        private void CardDestruct(Player player)
        {
            // the card page's guide opens the card list once the deck page has been opened
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_deckButton", UIManager.ViewScene.NtDeckPage);
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_cardListButton", UIManager.ViewScene.CardAllList, false);
            Add("tap on the card list's destruct button", () => IsAt(UIManager.ViewScene.CardAllList) && UIManager.GetInstance().NowOpenDialog == null,
                () => player.Tap(PrefabBuilder.Get<GameObject>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList), "BtnSellAll").transform));
            SelectDestructModeView mode = null;
            Add("tap on the card select mode", () => Waiting() != null && (mode = Waiting().GetComponentInChildren<SelectDestructModeView>()) != null,
                () => player.Tap(mode.transform.Find("_btnCardSelectMode")));
            CardDestructUI screen = null;
            List<CardObject> cards = null;
            Add(null, () => (screen = DestructScreen()) != null && PrefabBuilder.Get<CardBundleControllerBase>(screen, "_cardBundle").IsReady
                && (cards = PrefabBuilder.Get<CardBundleControllerBase>(screen, "_cardBundle").PagingList.CardList).Count >= DESTRUCT_CARDS, () =>
            {
                Console.WriteLine("the destruct's page: " + Owned(cards.Select(c => c.CardId)));
                foreach (CardObject card in cards.Take(DESTRUCT_CARDS))
                {
                    player.Tap(card.CardObj.transform);
                }
            });
            List<int> picked = null;
            Add("tap on the destruct button", () => PrefabBuilder.Get<CardBundleControllerBase>(screen, "_cardBundle").SelectionAreaList.CountSum == DESTRUCT_CARDS, () =>
            {
                picked = PrefabBuilder.Get<CardBundleControllerBase>(screen, "_cardBundle").SelectionAreaList.GetCardIdList();
                Console.WriteLine("picked " + string.Join(", ", picked) + "; red ether after: " + PrefabBuilder.Get<UILabel>(screen, "_labelGetRedetherNum").text);
                player.Tap(screen, "_destructButton");
            });
            DialogBase confirm = null;
            Add("tap on the confirmation's destruct", () => (confirm = Waiting()) != null && confirm.GetComponentInChildren<DestructCardConfirmView>() != null && !screen.IsLoading, () =>
            {
                Console.WriteLine("dialog \"" + confirm.GetTitleLabelStr() + "\": " + string.Join(" / ", confirm.GetComponentInChildren<DestructCardConfirmView>().GetComponentsInChildren<UILabel>()
                    .Where(l => l.gameObject.activeInHierarchy && l.text != "" && l.GetComponentInParent<CardListTemplate>() == null).Select(l => l.text)));
                player.Tap(confirm.transform.Find("ButtonBase/Button1"));
            });
            DialogBase told = null;
            Add(null, () => (told = Waiting()) != null && told != confirm, () =>
            {
                Console.WriteLine("dialog \"" + told.GetTitleLabelStr() + "\": " + Text(told) + "; now " + Owned(picked));
                player.Tap(told.transform.Find("ButtonBase/Button1"));
            });
            Add(null, () => DestructScreen() != null && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add(null, () => IsAt(UIManager.ViewScene.CardAllList), () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>
        /// The home's background change button; the first slot's add button, a background of the
        /// choice (another than my page's) tapped and decided, the change saved; my page showing it.
        /// </summary>
        private void BackgroundChange(Player player)
        {
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () =>
            {
                Footer footer = UIManager.GetInstance()._Footer;
                if (footer.CurrentIndex != (int)Footer.Kind.Home)
                {
                    player.TapFooter(footer, Footer.Kind.Home);
                }
            });
            Add("tap on _bgchangeBtn", () => MyPageMenu.Instance.HomeMenu != null && PrefabBuilder.Get<UIButton>(MyPageMenu.Instance.HomeMenu, "_bgchangeBtn").gameObject.activeInHierarchy,
                () => { Console.WriteLine("my page's background: " + Data.MyPage.data.customMainBgId); player.Tap(MyPageMenu.Instance.HomeMenu, "_bgchangeBtn"); });
            BgModifyUI screen = null;
            List<NtBgChangeItem> slots = null;
            Add("tap on the first slot's add", () => IsAt(UIManager.ViewScene.BGModify) && (screen = (BgModifyUI)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.BGModify)) != null
                && (slots = PrefabBuilder.Get<List<NtBgChangeItem>>(screen, "items")).Count > 0, () =>
            {
                Console.WriteLine("slots: " + string.Join(", ", slots.Select(s => s.bgId + "/" + s.bgmId)));
                player.Tap(slots[0].addButton.activeInHierarchy ? slots[0].addButton.transform : slots[0].changeBgBtn.transform);
            });
            FilteringImageSelection choice = null;
            string background = null;
            Add(null, () => Waiting() != null && (choice = Waiting().GetComponentInChildren<FilteringImageSelection>()) != null
                && ChoiceItem(choice, background = Data.Master.ntCGDatas.Select(cg => cg.id.ToString()).First(id => id != Data.MyPage.data.customMainBgId.ToString())) != null, () =>
            {
                Console.WriteLine("the backgrounds listed: " + string.Join(", ", choice.GetComponentsInChildren<FilteringImageSelectionItem>().Where(i => i.gameObject.activeInHierarchy).Select(i => i.name)) + "; tap on background " + background);
                player.Tap(ChoiceItem(choice, background));
            });
            Add("tap on the background's decision", () => choice.GetSelectedItemKey() == background, () => player.Tap(Waiting().transform.Find("ButtonBase/Button1")));
            Add("tap on doneBtn", () => UIManager.GetInstance().NowOpenDialog == null && slots[0].bgId.ToString() == background,
                () => { Console.WriteLine("slots: " + string.Join(", ", slots.Select(s => s.bgId + "/" + s.bgmId))); player.Tap(PrefabBuilder.Get<GameObject>(screen, "doneBtn").transform); });
            Add(null, () => IsAt(UIManager.ViewScene.MyPage) && Data.MyPage.data.customMainBgId.ToString() == background
                && PrefabBuilder.Get<GameObject>(MyPageMenu.Instance.HomeMenu, "_ntBg") != null,
                () => Console.WriteLine("my page shows background " + Data.MyPage.data.customMainBgId + ": " + PrefabBuilder.Get<GameObject>(MyPageMenu.Instance.HomeMenu, "_ntBg").GetComponentInChildren<UITexture>().mainTexture.name));
        }
    }
}
