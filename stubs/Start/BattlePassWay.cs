// The start's way through the battle pass: opened by my page's banner, its season, gauge and each
// level's rewards shown, the premium pass's appeal, the premium pass's purchase tried with the
// crystals the player has (the shortage told, its way to the crystal shop), and the crystal shop
// from my page's header: its list, one product tapped and its payment left unpaid by the billing
// service.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From my page: a practice played (its points); the battle pass's banner; the pass shows its level, gauge and the rewards of
        /// its first page (given or not, locked or not); the premium pass's button, the purchase
        /// dialog's product and its buy button; the shortage of crystals told, its button to the
        /// crystal shop; the shop's products listed, the first one's purchase confirmed; the
        /// payment's failure told; back to my page.
        /// </summary>
        private void BattlePass(Player player)
        {
            // a practice first: its finish brings the battle pass's points
            Practice(player);
            Footer footer = null;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage),
                () => { footer = UIManager.GetInstance()._Footer; if (footer.CurrentIndex != (int)Footer.Kind.Home) { player.TapFooter(footer, Footer.Kind.Home); } });
            GameObject banner = null;
            Add("tap on the battle pass's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && (banner = BattlePassBanner()) != null,
                () => player.Tap(banner.transform));
            Add(UIManager.ViewScene.BattlePass + " shows", () => IsAt(UIManager.ViewScene.BattlePass));
            Wizard.BattlePass pass = null;
            Add("the battle pass shows its rewards", () => IsAt(UIManager.ViewScene.BattlePass) && (pass = UnityEngine.Object.FindObjectOfType<Wizard.BattlePass>()) != null
                && pass.GetComponentsInChildren<BattlePassRewardItem>().Length > 0,
                () => Console.WriteLine(BattlePassShown(pass)));
            PremiumAppeal(player);
            PremiumPurchase(player, () => pass);
            Add(null, () => IsAt(UIManager.ViewScene.BattlePass) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page: tap on the header's crystals", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && Shows(MyPageMenu.Instance.TopBar.BuyCrystalButton),
                () => { Goods("back at my page"); player.Tap(MyPageMenu.Instance.TopBar.BuyCrystalButton); });
            CrystalShop(player);
        }

        /// <summary>
        /// The premium pass's button; the purchase dialog's product (its price, the crystals held)
        /// and its buy button; the shortage told, its button to the crystal shop; the crystal
        /// shop's products, the first one's buy button, its confirmation's buy; the payment's
        /// failure told and closed; the crystal shop closed, the crystals as before.
        /// </summary>
        private void PremiumPurchase(Player player, Func<Wizard.BattlePass> pass)
        {
            Add("tap on the premium pass's purchase", () => UIManager.GetInstance().NowOpenDialog == null && Shows(PrefabBuilder.Get<UIButton>(pass(), "_premiumPassPurchaseButton")),
                () => player.Tap(pass(), "_premiumPassPurchaseButton"));
            BattlePassPurchaseProductView product = null;
            Add("tap on the premium pass's buy", () => Waiting() != null && (product = Waiting().GetComponentsInChildren<BattlePassPurchaseProductView>().FirstOrDefault(v => v.gameObject.activeInHierarchy)) != null, () =>
            {
                BattlePassPurchaseDialog purchase = Waiting().GetComponentInChildren<BattlePassPurchaseDialog>();
                Console.WriteLine("the premium pass: " + PrefabBuilder.Get<UILabel>(purchase, "_descriptionLabel").text.Replace("\n", " ") + "; price "
                    + PrefabBuilder.Get<UILabel>(product, "_priceLabel").text + " crystals, held " + PrefabBuilder.Get<UILabel>(purchase, "_haveCrystalNumLabel").text);
                player.Tap(product, "_buyBtn");
            });
            DialogBase shortage = null;
            Add("the shortage: tap on its way to the crystal shop", () => (shortage = Waiting()) != null && shortage.GetComponentInChildren<BattlePassPurchaseDialog>() == null, () =>
            {
                Console.WriteLine("dialog \"" + shortage.GetTitleLabelStr() + "\": " + Text(shortage));
                player.Tap(shortage.transform.Find("ButtonBase/Button1"));
            });
            DialogBase shop = null;
            Add("the crystal shop shown, closed", () => (shop = Waiting()) != null && shop.GetComponentInChildren<NtShopCrystalBuy>() != null
                && !Cute.Toolbox.NetworkManager.isConnect && !UIManager.GetInstance().IsLocked(), () =>
            {
                Console.WriteLine("the crystal shop from the shortage: " + Listed(shop) + " products listed");
                player.Tap(shop.transform.Find("CloseButton"));
            });
        }

        /// <summary>
        /// The premium pass's appeal the pass opens with at a level it urges the pass at: its text,
        /// poster and the premium rewards of the levels reached; closed.
        /// </summary>
        private void PremiumAppeal(Player player)
        {
            BattlePassAppealDialog appeal = null;
            Add("the premium pass's appeal, closed", () => Waiting() != null && (appeal = Waiting().GetComponentInChildren<BattlePassAppealDialog>()) != null
                && PrefabBuilder.Get<UILabel>(appeal, "_labelDescription").gameObject.activeSelf && !UIManager.GetInstance().IsLocked(), () =>
            {
                Console.WriteLine("dialog \"" + Waiting().GetTitleLabelStr() + "\": " + PrefabBuilder.Get<UILabel>(appeal, "_labelDescription").text + "; the premium rewards reached: "
                    + string.Join(", ", appeal.GetComponentsInChildren<BattlePassAppealRewardItem>().Select(item => PrefabBuilder.Get<UILabel>(item, "_labelCount").text)));
                player.Tap(Waiting().transform.Find("CloseButton"));
            });
        }

        private static int Listed(DialogBase shop)
        {
            return shop.GetComponentsInChildren<NtShopCrystalBuyItem>().Count(i => i.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// The crystal shop from my page's header once its products are in: each product's name, crystals and price; the
        /// first one's buy button, its confirmation's buy; the payment's failure told and closed;
        /// the shop closed.
        /// </summary>
        private void CrystalShop(Player player)
        {
            DialogBase shop = null;
            NtShopCrystalBuyItem first = null;
            Add("the crystal shop: tap on the first product's buy", () => (shop = Waiting()) != null && shop.GetComponentInChildren<NtShopCrystalBuy>() != null
                && (first = shop.GetComponentsInChildren<NtShopCrystalBuyItem>().FirstOrDefault(i => i.gameObject.activeInHierarchy)) != null, () =>
            {
                Console.WriteLine("the crystal shop: held " + shop.GetComponentInChildren<NtShopCrystalBuy>().txtCurCrystalNum.text + "; " + string.Join("; ", shop.GetComponentsInChildren<NtShopCrystalBuyItem>()
                    .Where(i => i.gameObject.activeInHierarchy).Select(i => i.txtName.text + " " + i.txtNum.text + " for " + i.txtPrice.text)));
                player.Tap(first.btnBuy.transform);
            });
            DialogBase confirm = null;
            Add("tap on the crystals' buy", () => (confirm = Waiting()) != null && confirm != shop, () =>
            {
                Console.WriteLine("dialog \"" + confirm.GetTitleLabelStr() + "\": " + Text(confirm));
                player.Tap(confirm.transform.Find("ButtonBase/Button1"));
            });
            DialogBase told = null;
            Add("the payment answered", () => (told = Waiting()) != null && told != shop && told != confirm, () =>
            {
                Console.WriteLine("dialog \"" + told.GetTitleLabelStr() + "\": " + Text(told));
                player.Tap(told.transform.Find("ButtonBase/Button1"));
            });
            Add("the crystal shop closed", () => Waiting() == shop, () => player.Tap(shop.transform.Find("CloseButton")));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null, () => Console.WriteLine("crystals after the crystal shop: " + PlayerStaticData.UserCrystalCount));
        }

        /// <summary>My page's battle pass banner once its image is in; null before.</summary>
        private static GameObject BattlePassBanner()
        {
            MyPageBanner banners = MyPageBanner.instance;
            if (banners == null || !banners.gameObject.activeInHierarchy)
            {
                return null;
            }
            MyPageBannerBase.BannerInfo banner = (PrefabBuilder.Get<System.Collections.Generic.List<MyPageBannerBase.BannerInfo>>(banners, "_bannerList") ?? new System.Collections.Generic.List<MyPageBannerBase.BannerInfo>())
                .FirstOrDefault(b => b.Click == "battlepass" && b.BannerGameObject != null && b.BannerGameObject.activeInHierarchy && b.BannerGameObject.GetComponent<UITexture>().mainTexture != null);
            return banner == null ? null : banner.BannerGameObject;
        }

        /// <summary>The pass's header (season, level, points to the next, the week's points) and each reward item shown.</summary>
        private static string BattlePassShown(Wizard.BattlePass pass)
        {
            BattlePassHeader header = PrefabBuilder.Get<BattlePassHeader>(pass, "_battlePassHeader");
            string head = PrefabBuilder.Get<UILabel>(header, "_seasonName").text + ", level " + PrefabBuilder.Get<UILabel>(header, "_level").text
                + ", " + PrefabBuilder.Get<UILabel>(header, "_nextLevelPoint").text + " points to the next, this week's " + PrefabBuilder.Get<UILabel>(header, "_labelWeeklyPoint").text;
            string items = string.Join("; ", pass.GetComponentsInChildren<BattlePassRewardItem>().Select(item =>
            {
                string track = item.GetComponentInParent<BattlePassUnitData>().name;
                bool given = PrefabBuilder.Get<UILabel>(item, "_labelObtained").gameObject.activeSelf;
                bool locked = PrefabBuilder.Get<GameObject>(item, "_lockObject").activeSelf;
                return track + " " + item.name + " " + PrefabBuilder.Get<UILabel>(item, "_labelCount").text + (given ? " given" : "") + (locked ? " locked" : "");
            }));
            return "the battle pass: " + head + "; " + items;
        }
    }
}
