// The start's way through the card exchanges: packs bought for their pack points and a card
// exchanged for them from the card pack screen, a card exchanged for spot card points, and the
// leader skins of a class chosen from and bought in the profile.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From my page: the presents received (the day's rupies); the card packs, the most packs
        /// the rupies pay bought and opened; the game's offer of the pack point exchange left; the
        /// exchange opened by the pack's point button, its class tabs and cards, a class's tab, a
        /// card exchanged through its dialogs; back to my page; the shop page's spot card exchange,
        /// its cards, one exchanged through its dialogs, closed; back to my page; the profile's
        /// leader skins; the select-skin pack's choice of cards and its purchase.
        /// </summary>
        private void Exchanges(Player player)
        {
            Presents(player);
            OpenPack(player, true);
            PackPointExchange(player);
            Add(null, () => IsAt(UIManager.ViewScene.Gacha) && UIManager.GetInstance().NowOpenDialog == null,
                () => { Goods("pack points exchanged"); Back(player, UIManager.GetInstance()._Footer); });
            SpotCardExchange(player);
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null, () => Goods("back at my page"));
            SkinSelection(player);
            SelectSkinPack(player);
        }

        /// <summary>
        /// The card packs: the select-skin pack chosen on the drum, its crystal purchase tapped; the
        /// game asks which of its skin cards' skins the player owns and shows its choice of cards,
        /// its class tabs (those without a card greyed) and the cards of the first class with one;
        /// the next class with cards, then back; the choice confirmed, and the game's own check of the
        /// crystals ten packs cost refuses it, showing the ways to get crystals, or (the crystals
        /// held) the purchase's confirmation shows the price and the cards chosen, cancelled;
        /// closed, back to my page.
        /// </summary>
        private void SelectSkinPack(Player player)
        {
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_cardButton/_buyCardPackButton", UIManager.ViewScene.Gacha, false);
            int index = -1;
            List<GameObject> items = null;
            Add("tap on the select-skin pack", () => IsAt(UIManager.ViewScene.Gacha) && UIManager.GetInstance().NowOpenDialog == null && !UIManager.GetInstance().IsLocked()
                && (index = Data.PackInfo.dataList.FindIndex(p => p.ChildGachaInfoList.Any(c => c.PackType == GachaUI.CardPackType.CRYSTAL_SELECT_SKIN))) >= 0
                && (items = PrefabBuilder.Get<ShopDrumrollScrollManager>(Gacha(), "_drumrollManager").ItemList).Count > index,
                () => player.Tap(items[index].transform));
            UIButton buy = null;
            Add("tap on its crystal purchase", () => PrefabBuilder.Get<PackConfig>(Gacha(), "m_CurrentPackConfig") == Data.PackInfo.dataList[index]
                && (buy = CrystalPurchase()) != null,
                () =>
                {
                    GachaLayoutPurchaseButton layout = PrefabBuilder.Get<GachaLayoutPurchaseButton>(PrefabBuilder.Get<GachaPackAreaLayout>(Gacha(), "_packAreaLayout"), "_layoutPurchaseCrystalButton");
                    Console.WriteLine("the pack " + Data.PackInfo.dataList[index].PackId + ": " + PrefabBuilder.Get<UILabel>(PrefabBuilder.Get<GachaPackAreaLayout>(Gacha(), "_packAreaLayout"), "_labelPackDescription").text
                        + "; price " + layout._buyCostLabel.text + ", crystals held " + (PlayerStaticData.UserCrystalCount + PlayerStaticData.UserGachaCrystalCount));
                    player.Tap(buy);
                });
            SelectSkinCardDialog choice = null;
            DialogBase choiceDialog = null;
            Add(null, () => (choiceDialog = Waiting()) != null && (choice = choiceDialog.GetComponentInChildren<SelectSkinCardDialog>()) != null
                && PrefabBuilder.Get<CardBasePrm.ClanType>(choice, "_displayClassType") != CardBasePrm.ClanType.MAX && SkinPlates(choice).Any() && !UIManager.GetInstance().IsLocked(),
                () => SkinChoice(choice, "the select-skin pack's choice"));
            CardBasePrm.ClanType first = CardBasePrm.ClanType.NONE;
            CardBasePrm.ClanType other = CardBasePrm.ClanType.NONE;
            Add(null, () => true, () =>
            {
                first = PrefabBuilder.Get<CardBasePrm.ClanType>(choice, "_displayClassType");
                other = PrefabBuilder.Get<Dictionary<CardBasePrm.ClanType, List<SelectSkinCardInfo>>>(choice, "_selectSkinCardListInClassDic")
                    .Where(c => c.Key > first && c.Value.Count > 0).Select(c => c.Key).DefaultIfEmpty(first).First();
                Console.WriteLine("tap on the tab of class " + other);
                player.Tap(SkinTab(choice, other));
            });
            Add(null, () => PrefabBuilder.Get<CardBasePrm.ClanType>(choice, "_displayClassType") == other && SkinPlates(choice).Any() && !UIManager.GetInstance().IsLocked(), () =>
            {
                SkinChoice(choice, "class " + other);
                Console.WriteLine("tap on the tab of class " + first);
                player.Tap(SkinTab(choice, first));
            });
            Add("confirm the choice", () => PrefabBuilder.Get<CardBasePrm.ClanType>(choice, "_displayClassType") == first && SkinPlates(choice).Any() && !UIManager.GetInstance().IsLocked(),
                () => { SkinChoice(choice, "class " + first); player.Tap(choiceDialog.transform.Find("ButtonBase/Button1")); });
            // the game's answer: refused for the crystals lacked, else the purchase to confirm
            Zenvalor.NtJumpDialogTips tips = null;
            SelectCardPurchaseConfirmDialog confirm = null;
            bool refused = false;
            Add(null, () => (tips = JumpTips()) != null || Waiting() != null && Waiting() != choiceDialog && (confirm = Waiting().GetComponentInChildren<SelectCardPurchaseConfirmDialog>()) != null,
                () => refused = tips != null);
            When(() => refused, () => Add("the game refuses: the ways to get crystals", () => true, () =>
            {
                Console.WriteLine("  " + string.Join(", ", JumpItems(tips).Select(item => PrefabBuilder.Get<UILabel>(item, "_titleLabel").text)));
                player.Tap(PrefabBuilder.Get<UIButton>(Waiting(), "CloseButton"));
            }));
            When(() => !refused, () => Add("the purchase to confirm: cancel", () => true, () =>
            {
                Console.WriteLine("dialog \"" + Waiting().GetTitleLabelStr() + "\": " + Text(PrefabBuilder.Get<PurchaseConfirm>(confirm, "_objPurchaseConfirm"), "_labelMessage")
                    + "; crystals " + Text(PrefabBuilder.Get<PurchaseConfirm>(confirm, "_objPurchaseConfirm"), "_labelUseNum") + " of " + Text(PrefabBuilder.Get<PurchaseConfirm>(confirm, "_objPurchaseConfirm"), "_labelHaveNum")
                    + "; the cards to exchange: " + Text(confirm, "_labelSelectCardList").Replace("\n", ", "));
                player.Tap(Waiting().transform.Find("ButtonBase/Button2"));
            }));
            Add(null, () => IsAt(UIManager.ViewScene.Gacha) && Waiting() == choiceDialog, () => player.Tap(PrefabBuilder.Get<UIButton>(choiceDialog, "CloseButton")));
            Add(null, () => IsAt(UIManager.ViewScene.Gacha) && UIManager.GetInstance().NowOpenDialog == null,
                () => { Goods(refused ? "select-skin pack refused" : "select-skin pack not bought"); Back(player, UIManager.GetInstance()._Footer); });
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        private static UIButton CrystalPurchase()
        {
            GachaLayoutPurchaseButton layout = PrefabBuilder.Get<GachaLayoutPurchaseButton>(PrefabBuilder.Get<GachaPackAreaLayout>(Gacha(), "_packAreaLayout"), "_layoutPurchaseCrystalButton");
            UIButton button = layout == null ? null : layout._purchaseButton;
            return button != null && button.gameObject.activeInHierarchy && button.isEnabled && button.onClick.Count > 0 ? button : null;
        }

        private static IEnumerable<SelectSkinCardPlate> SkinPlates(SelectSkinCardDialog choice)
        {
            return Plates<SelectSkinCardPlate>(choice, "_cardListScrollView");
        }

        /// <summary>The choice's class tab (index 0 the first class).</summary>
        private static Transform SkinTab(SelectSkinCardDialog choice, CardBasePrm.ClanType clan)
        {
            return PrefabBuilder.Get<List<Wizard.UI.Common.Tab>>(PrefabBuilder.Get<Wizard.UI.Common.TabList>(choice, "_tabListClass"), "_tabList")[clan - CardBasePrm.ClanType.MIN].transform;
        }

        /// <summary>The choice's class tabs (those greyed marked), the cards shown with their skins, those chosen, and its OK and exclude buttons.</summary>
        private static void SkinChoice(SelectSkinCardDialog choice, string shown)
        {
            List<Wizard.UI.Common.Tab> tabs = PrefabBuilder.Get<List<Wizard.UI.Common.Tab>>(PrefabBuilder.Get<Wizard.UI.Common.TabList>(choice, "_tabListClass"), "_tabList");
            Dictionary<int, bool> chosen = PrefabBuilder.Get<Dictionary<int, bool>>(choice, "_selectCardStateDict");
            Console.WriteLine(shown + ": class tabs " + string.Join(", ", tabs.Select((t, i) => (CardBasePrm.ClanType.MIN + i) + (Greyed(t.gameObject) ? " (greyed)" : "")))
                + "; cards " + string.Join(", ", SkinPlates(choice).Select(p => PrefabBuilder.Get<UILabel>(p, "_labelCardName").text + " (" + PrefabBuilder.Get<UILabel>(p, "_labelCardPossessionNum").text
                    + (PrefabBuilder.Get<UILabel>(p, "_labelAcquired").gameObject.activeSelf ? ", skin owned" : "") + (Greyed(PrefabBuilder.Get<UIToggle>(p, "_toggleSelect").gameObject) ? ", toggle greyed" : "") + ")"))
                + "; chosen " + string.Join(", ", chosen.Where(c => c.Value).Select(c => Param(c.Key).CardName))
                + "; exclude " + (Greyed(PrefabBuilder.Get<UIButton>(choice, "_btnExclude").gameObject) ? "greyed" : "open"));
        }

        /// <summary>
        /// The profile from the other page: the first class's page, its leader skin change; the
        /// skins listed (those owned, then all), the skin on sale chosen and its purchase tapped,
        /// its crystal price tapped and the game's answer (the player holds no crystals) closed;
        /// the skins closed, back to my page.
        /// </summary>
        private void SkinSelection(Player player)
        {
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnProfile", UIManager.ViewScene.Profile, false);
            Wizard.UI.Profile.NtProfileUI page = null;
            List<GameObject> tabs = null;
            Add("tap on the first class's tab", () => IsAt(UIManager.ViewScene.Profile) && (page = UnityEngine.Object.FindObjectOfType<Wizard.UI.Profile.NtProfileUI>()) != null
                && (tabs = PrefabBuilder.Get<List<GameObject>>(page, "itemTabList")) != null && tabs.Count > 0,
                () => player.Tap(tabs[0].transform));
            Add("tap on the skin change", () => page.BtnChangeSkin.activeInHierarchy, () => player.Tap(page.BtnChangeSkin.transform));
            NtSkinSelectList skins = null;
            Add("the leader skins show", () => Waiting() != null && (skins = Waiting().GetComponentInChildren<NtSkinSelectList>()) != null && !UIManager.GetInstance().IsLocked(),
                () => { Skins(skins); player.Tap(skins.btnTab2.transform); });
            NtSkinSelectListItem onSale = null;
            Add("tap on the skin on sale", () => (onSale = skins.GetComponentsInChildren<NtSkinSelectListItem>().FirstOrDefault(i => i.Item != null && i.Item.productInfo != null && !i.Item.CharaPrm.IsAcquired)) != null,
                () => player.Tap(onSale.transform));
            Add("tap on its purchase", () => skins.ContainerBuy.activeInHierarchy && skins.BtnBuy.activeInHierarchy,
                () => { Skins(skins); player.Tap(skins.BtnBuy.transform); });
            BaseSelectBuyMeansDialog means = null;
            DialogBase meansDialog = null;
            Add("tap on the crystal purchase", () => (meansDialog = Waiting()) != null && (means = meansDialog.GetComponentInChildren<BaseSelectBuyMeansDialog>()) != null,
                () => { Console.WriteLine("the skin's prices: " + Prices(means)); player.Tap(means, "_buttonCrystal"); });
            DialogBase answer = null;
            Add("the game answers", () => (answer = Waiting()) != null && answer != meansDialog,
                () => { Console.WriteLine("dialog \"" + answer.GetTitleLabelStr() + "\": " + Text(answer)); player.Tap(PrefabBuilder.Get<UIButton>(answer, "CloseButton")); });
            Add("close the leader skins", () => Waiting() != null && Waiting().GetComponentInChildren<NtSkinSelectList>() == skins,
                () => player.Tap(PrefabBuilder.Get<UIButton>(Waiting(), "CloseButton")));
            Add(null, () => IsAt(UIManager.ViewScene.Profile) && UIManager.GetInstance().NowOpenDialog == null,
                () => { Goods("leader skins seen"); Back(player, UIManager.GetInstance()._Footer); });
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>
        /// The game's offer of the exchange once the points suffice, cancelled; the pack's point
        /// button; the exchange's tabs and its list of every class, a class's tab and its list;
        /// the first card's exchange, its confirmation and its success told (which closes the exchange).
        /// </summary>
        private void PackPointExchange(Player player)
        {
            DialogBase offer = null;
            Add("the game offers the exchange: cancel", () => (offer = Titled("Shop_0171")) != null,
                () => player.Tap(offer.transform.Find("ButtonBase/Button2")));
            UIButton button = null;
            Add("tap on the pack's point exchange", () => IsAt(UIManager.ViewScene.Gacha) && UIManager.GetInstance().NowOpenDialog == null
                && (button = PointButton()) != null && button.gameObject.activeInHierarchy && button.isEnabled,
                () => { Console.WriteLine("the pack's points: " + PrefabBuilder.Get<UILabel>(PointLayout(), "_labelPoint").text); player.Tap(button); });
            GachaPointExchange exchange = null;
            Add(null, () => Waiting() != null && (exchange = Waiting().GetComponentInChildren<GachaPointExchange>()) != null
                && Plates<GachaPointExchangePlate>(exchange, "_gachaPointScrollView").Any() && !UIManager.GetInstance().IsLocked(),
                () => { Tabs(exchange); PointCards(exchange, "every class"); });
            CardBasePrm.ClanType shown = CardBasePrm.ClanType.NONE;
            Add(null, () => true, () =>
            {
                shown = PrefabBuilder.Get<Dictionary<CardBasePrm.ClanType, List<GachaPointExchangeInfo>>>(exchange, "_exchangableRewardListInClassDict")
                    .Where(c => c.Key != CardBasePrm.ClanType.ALL && c.Value.Count > 0).Select(c => c.Key).First();
                Console.WriteLine("tap on the tab of class " + shown);
                player.Tap(TabTransform(exchange, shown));
            });
            Add(null, () => PrefabBuilder.Get<CardBasePrm.ClanType>(exchange, "_displayClassType") == shown
                && Plates<GachaPointExchangePlate>(exchange, "_gachaPointScrollView").Any() && !UIManager.GetInstance().IsLocked(),
                () => PointCards(exchange, "class " + shown));
            Add("tap on the first card's exchange", () => true,
                () => player.Tap(PrefabBuilder.Get<UIButton>(Plates<GachaPointExchangePlate>(exchange, "_gachaPointScrollView").First(), "_btnExchangeCard")));
            Confirm(player, "Shop_0173");
        }

        /// <summary>
        /// The shop page's spot card exchange: its list of every class and the points held, the
        /// first card the points pay exchanged, its confirmation, its success told; the exchange
        /// closed by its close button.
        /// </summary>
        private void SpotCardExchange(Player player)
        {
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_cardButton/_exchangeSpotCardButton", UIManager.ViewScene.MyPage, false);
            Wizard.SpotCardExchange exchange = null;
            Add(null, () => Waiting() != null && (exchange = Waiting().GetComponentInChildren<Wizard.SpotCardExchange>()) != null
                && Plates<SpotCardExchangePlate>(exchange, "_spotCardScrollView").Any() && !UIManager.GetInstance().IsLocked(),
                () => { Tabs(exchange); SpotCards(exchange); });
            Add("tap on the first card the points pay", () => true,
                () => player.Tap(PrefabBuilder.Get<UIButton>(Plates<SpotCardExchangePlate>(exchange, "_spotCardScrollView")
                    .First(p => !Greyed(PrefabBuilder.Get<UIButton>(p, "_btnExchangeSpotCard").gameObject)), "_btnExchangeSpotCard")));
            Confirm(player, "Shop_0153");
            Add(null, () => Plates<SpotCardExchangePlate>(exchange, "_spotCardScrollView").Any() && !UIManager.GetInstance().IsLocked(),
                () => { SpotCards(exchange); player.Tap(PrefabBuilder.Get<UIButton>(Waiting(), "CloseButton")); });
        }

        /// <summary>The exchange's confirmation (its title's key) answered exchange, and the success dialog closed.</summary>
        private void Confirm(Player player, string title)
        {
            DialogBase confirm = null;
            Add("the confirmation: exchange", () => (confirm = Titled(title)) != null,
                () => { Console.WriteLine("dialog \"" + confirm.GetTitleLabelStr() + "\": " + Text(confirm)); player.Tap(confirm.transform.Find("ButtonBase/Button1")); });
            DialogBase told = null;
            Add("the exchange is told: OK", () => (told = Titled("Common_0021")) != null,
                () => { Console.WriteLine("dialog \"" + told.GetTitleLabelStr() + "\": " + Text(told)); Goods("card exchanged"); player.Tap(told.transform.Find("ButtonBase/Button1")); });
        }

        /// <summary>The dialog waiting whose title is the system text of the key.</summary>
        private static DialogBase Titled(string key)
        {
            DialogBase dialog = Waiting();
            return dialog != null && dialog.GetTitleLabelStr() == Data.SystemText.Get(key) ? dialog : null;
        }

        /// <summary>The skins the list holds (of the class and those of every class), those owned marked, and the one shown.</summary>
        private static void Skins(NtSkinSelectList list)
        {
            Dictionary<string, NtSkinItem> all = PrefabBuilder.Get<Dictionary<string, NtSkinItem>>(list, "allSkinItemList");
            Dictionary<string, NtSkinItem> owned = PrefabBuilder.Get<Dictionary<string, NtSkinItem>>(list, "getSkinItemList");
            Console.WriteLine("the leader skins (" + owned.Count + " owned of " + all.Count + "): " + string.Join(", ", all.Values.Select(s => s.SkinID + " " + s.CharaPrm.chara_name
                + (owned.ContainsKey(s.SkinID) ? " (owned)" : s.productInfo != null ? " (on sale)" : ""))) + "; shown: " + list.TxtCurSkinName.text
                + ", buy " + list.ContainerBuy.activeSelf + ", change " + list.ContainerChange.activeSelf + ", rupies " + list.TxtMoney.text + ", crystals " + list.TxtDiamond.text);
        }

        /// <summary>Greyed out by the game (UIManager.SetObjectToGrey): its colliders off, its pictures grey.</summary>
        private static bool Greyed(GameObject obj)
        {
            return obj.GetComponentsInChildren<Collider>(true).Any(c => !c.enabled) || obj.GetComponentsInChildren<UIWidget>(true).Any(w => !(w is UILabel) && w.color.r < 1f);
        }

        private static GachaPackPointLayout PointLayout()
        {
            GachaUI gacha = Gacha();
            return gacha == null ? null : PrefabBuilder.Get<GachaPackPointLayout>(PrefabBuilder.Get<GachaPackAreaLayout>(gacha, "_packAreaLayout"), "_packPointLayout");
        }

        private static UIButton PointButton()
        {
            GachaPackPointLayout layout = PointLayout();
            return layout == null ? null : PrefabBuilder.Get<UIButton>(layout, "_buttonExchange");
        }

        /// <summary>The plates the exchange's list shows.</summary>
        private static IEnumerable<TPlate> Plates<TPlate>(Component exchange, string list) where TPlate : Component
        {
            return PrefabBuilder.Get<Component>(exchange, list).GetComponentsInChildren<TPlate>().Where(p => p.gameObject.activeInHierarchy);
        }

        private static Transform TabTransform(Component exchange, CardBasePrm.ClanType clan)
        {
            return PrefabBuilder.Get<List<Wizard.UI.Common.Tab>>(PrefabBuilder.Get<Wizard.UI.Common.TabList>(exchange, "_tabListClass"), "_tabList")[(int)clan].transform;
        }

        /// <summary>The exchange's class tabs, those greyed (no card) marked.</summary>
        private static void Tabs(Component exchange)
        {
            List<Wizard.UI.Common.Tab> tabs = PrefabBuilder.Get<List<Wizard.UI.Common.Tab>>(PrefabBuilder.Get<Wizard.UI.Common.TabList>(exchange, "_tabListClass"), "_tabList");
            Console.WriteLine("the exchange's class tabs: " + string.Join(", ", tabs.Select((t, i) => (i == (int)CardBasePrm.ClanType.ALL ? "ALL" : ((CardBasePrm.ClanType)i).ToString()) + (Greyed(t.gameObject) ? " (greyed)" : ""))));
        }

        /// <summary>The cards the pack point exchange lists on the tab shown, each with the copies held.</summary>
        private static void PointCards(GachaPointExchange exchange, string tab)
        {
            List<GachaPointExchangeInfo> cards = PrefabBuilder.Get<Dictionary<CardBasePrm.ClanType, List<GachaPointExchangeInfo>>>(exchange, "_exchangableRewardListInClassDict")[PrefabBuilder.Get<CardBasePrm.ClanType>(exchange, "_displayClassType")];
            Console.WriteLine("the pack point exchange's cards of " + tab + " (" + Plates<GachaPointExchangePlate>(exchange, "_gachaPointScrollView").Count() + " shown): "
                + string.Join(", ", cards.Select(c => Param(c.CardId).CardName + " (" + Owned(c.CardId) + " held" + (c.IsReceived ? ", exchanged" : "") + ")")));
        }

        /// <summary>The cards the spot card exchange lists on the tab shown, each with its points and whether it was exchanged.</summary>
        private static void SpotCards(Wizard.SpotCardExchange exchange)
        {
            List<SpotCardExchangeInfo> cards = PrefabBuilder.Get<Dictionary<CardBasePrm.ClanType, List<SpotCardExchangeInfo>>>(exchange, "_spotCardListInClassDict")[PrefabBuilder.Get<CardBasePrm.ClanType>(exchange, "_displayClassType")];
            Console.WriteLine("the spot card exchange's cards (points held " + PrefabBuilder.Get<UILabel>(exchange, "_labelSpotCardPoint").text + ", " + Plates<SpotCardExchangePlate>(exchange, "_spotCardScrollView").Count() + " shown): "
                + string.Join(", ", cards.Select(c => Param(c.CardId).CardName + " for " + c.ExchangePoint + " (" + Owned(c.CardId) + " held" + (c.SpotCardExchangeStatus == SpotCardExchangeInfo.ExchangeStatus.AlreadyExchange ? ", exchanged" : "") + ")")));
        }
    }
}
