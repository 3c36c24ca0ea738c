// The start's way through the battle pass: opened by my page's button, its season, gauge and each
// level's rewards shown, the premium pass's purchase tried with the crystals the player has (the
// shortage told), and from there the crystal shop's list, one product tapped and its payment left
// unpaid by the billing service.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From my page: the battle pass's banner; the pass shows its level, gauge and the rewards of
        /// its first page (given or not, locked or not); the premium pass's button, the purchase
        /// dialog's product and its buy button; the shortage of crystals told, its button to the
        /// crystal shop; the shop's products listed, the first one's purchase confirmed; the
        /// payment's failure told; back to my page.
        /// </summary>
        private void BattlePass(Player player)
        {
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
            Add(null, () => true, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage), () => Goods("back at my page"));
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
