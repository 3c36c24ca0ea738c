// The start's way through the activity pages my page's banners open: the cheer activity (its
// camps, its own camp's exchange, a prize exchanged for the camp's currency), the beginner
// missions (both tabs, the cleared missions' rewards then received in the present box), the
// share event (told closed where the channel offers no sharing) and the month's vote.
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
        /// From my page: the cheer activity's banner; its screen's camps and currencies; the
        /// player's camp's exchange, its prizes, the first one exchanged and confirmed, the rewards
        /// received told; the exchange closed and back. The beginner missions' banner; the missions
        /// of each tab; back, and the present box's presents received. The share event's banner,
        /// its notice closed. The vote's banner, a vote cast.
        /// </summary>
        private void Activities(Player player)
        {
            Footer footer = null;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage),
                () => { footer = UIManager.GetInstance()._Footer; if (footer.CurrentIndex != (int)Footer.Kind.Home) { player.TapFooter(footer, Footer.Kind.Home); } });
            CheerActivity(player);
            BeginnerMissions(player);
            ShareEvent(player);
            Vote(player);
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null);
        }

        private void CheerActivity(Player player)
        {
            GameObject banner = null;
            Add("tap on the cheer activity's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && (banner = MyPageBannerOf("nt_cheer_activity")) != null,
                () => player.Tap(banner.transform));
            NtActivityPanel panel = null;
            Add("the cheer activity shows", () => IsAt(UIManager.ViewScene.NtActivityPanel) && ActivityCheerInfoTask.ActivityInfo != null
                && (panel = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.NtActivityPanel) as NtActivityPanel) != null, () =>
            {
                ActivityCheerInfo info = ActivityCheerInfoTask.ActivityInfo;
                Console.WriteLine("  " + Text(panel, "_labelTitle1") + " / " + Text(panel, "_labelTitle2") + ": "
                    + Text(panel, "_labelCamp1Name") + " " + Text(panel, "_labelCamp1Currency") + ", " + Text(panel, "_labelCamp2Name") + " " + Text(panel, "_labelCamp2Currency")
                    + "; the player's camp " + info.my_camp + ", its currency " + Text(panel, "_labelMyCurrency"));
                player.Tap(panel, info.my_camp == 1 ? "_camp1ExchangeButton" : "_camp2ExchangeButton");
            });
            NtActivityExchange exchange = null;
            long before = 0;
            Add("the camp's exchange: tap on exchange", () => (exchange = WaitingExchange()) != null && ExchangeItems(exchange).Length > 0, () =>
            {
                foreach (NtActivityExchangeItem item in ExchangeItems(exchange))
                {
                    Console.WriteLine("  " + Text(item, "_labelName") + ": " + Text(item, "_labelPrice")
                        + (PrefabBuilder.Get<UILabel>(item, "_labelLimit").gameObject.activeSelf ? ", " + Text(item, "_labelLimit") + " left" : "")
                        + (PrefabBuilder.Get<GameObject>(item, "_selectedMark").activeSelf ? " (shown)" : ""));
                }
                before = ActivityCheerInfoTask.ActivityInfo.my_currency_count;
                player.Tap(exchange.BtnExchange.transform);
            });
            DialogBase confirm = null;
            Add("the exchange's confirmation: exchange", () => (confirm = Waiting()) != null && confirm.GetTitleLabelStr() == "Nt_Activity_010",
                () => player.Tap(confirm.transform.Find("ButtonBase/Button1")));
            // the player closes the rewards received (Player's answers): the exchange's dialog is on top again
            Add("the exchange's dialog: close", () => !Cute.Toolbox.NetworkManager.isConnect && exchange != null && Waiting() != null && Waiting().GetComponentInChildren<NtActivityExchange>() == exchange
                && ActivityCheerInfoTask.ActivityInfo.my_currency_count != before, () =>
            {
                Console.WriteLine("  currency " + before + " -> " + exchange.TxtCurrency.text + "; the screen shows " + Text(panel, "_labelMyCurrency")
                    + "; rupies " + PlayerStaticData.UserRupyCount);
                player.Tap(Waiting().transform.Find("ButtonBase/Button1"));
            });
            Add(null, () => IsAt(UIManager.ViewScene.NtActivityPanel) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
        }

        private void BeginnerMissions(Player player)
        {
            GameObject banner = null;
            Add("tap on the beginner missions' banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && (banner = MyPageBannerOf("beginner_mission")) != null,
                () => player.Tap(banner.transform));
            BeginnerMission screen = null;
            Add("the beginner missions show: tap on the friend missions' tab", () => IsAt(UIManager.ViewScene.BeginnerMission)
                && (screen = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.BeginnerMission) as BeginnerMission) != null && MissionRows(screen).Length > 0, () =>
            {
                PrintMissions(screen);
                player.Tap(PrefabBuilder.Get<UIButton>(screen, "_tabButtonFriend"));
            });
            Add("the friend missions show", () => PrefabBuilder.Get<BeginnerMission.MissionType>(screen, "_currentType") == BeginnerMission.MissionType.FriendMission && MissionRows(screen).Length > 0, () =>
            {
                PrintMissions(screen);
                Back(player, UIManager.GetInstance()._Footer);
            });
            // the cleared missions' rewards wait in the present box
            PresentBox(player);
        }

        private void ShareEvent(Player player)
        {
            GameObject banner = null;
            Add("tap on the share event's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && (banner = ChannelBannerOf("ntshare_event")) != null,
                () => player.Tap(banner.transform));
            DialogBase notice = null;
            Add(null, () => (notice = Waiting()) != null, () =>
            {
                Console.WriteLine("the share event: \"" + notice.GetTitleLabelStr() + "\" " + notice.transform.Find("ScrollView/DetailMsg").GetComponent<UILabel>().text + "; closed");
                player.Tap(notice.transform.Find("ButtonBase/Button1"));
            });
        }

        private static string Text(Component holder, string label)
        {
            return PrefabBuilder.Get<UILabel>(holder, label).text;
        }

        /// <summary>The exchange of the dialog on top, once it waits for input.</summary>
        private static NtActivityExchange WaitingExchange()
        {
            DialogBase dialog = Waiting();
            return dialog == null ? null : dialog.GetComponentInChildren<NtActivityExchange>();
        }

        /// <summary>The prizes of the exchange's page shown.</summary>
        private static NtActivityExchangeItem[] ExchangeItems(NtActivityExchange exchange)
        {
            return exchange.gridPage2.GetComponentsInChildren<NtActivityExchangeItem>().Where(item => item.gameObject.activeInHierarchy).ToArray();
        }

        private static BeginnerMissionItemPlate[] MissionRows(BeginnerMission screen)
        {
            return PrefabBuilder.Get<UIWrapMuchContent>(screen, "_wrapContent").GetComponentsInChildren<BeginnerMissionItemPlate>()
                .Where(row => row.gameObject.activeInHierarchy && row.GetComponentInChildren<AchievementWindowBase>() != null).ToArray();
        }

        private static void PrintMissions(BeginnerMission screen)
        {
            Console.WriteLine("  " + PrefabBuilder.Get<BeginnerMission.MissionType>(screen, "_currentType") + ", " + Text(screen, "_labelMissionPeriod") + ", " + Text(screen, "_labelClearedNum"));
            foreach (BeginnerMissionItemPlate row in MissionRows(screen))
            {
                AchievementWindowBase window = row.GetComponentInChildren<AchievementWindowBase>();
                Console.WriteLine("    " + Text(window, "_labelMissionName") + " " + Text(window, "_labelProgress")
                    + (PrefabBuilder.Get<UILabel>(row, "_labelClear").gameObject.activeSelf ? " (cleared)" : "")
                    + (PrefabBuilder.Get<UIButton>(row, "_btnFriendAction").gameObject.activeSelf ? " [" + Text(row, "_labelFriendAction") + "]" : ""));
            }
        }

        /// <summary>My page's banner of the click, once its image is in; null before.</summary>
        private static GameObject MyPageBannerOf(string click)
        {
            MyPageBanner banners = MyPageBanner.instance;
            if (banners == null || !banners.gameObject.activeInHierarchy)
            {
                return null;
            }
            MyPageBannerBase.BannerInfo banner = (PrefabBuilder.Get<List<MyPageBannerBase.BannerInfo>>(banners, "_bannerList") ?? new List<MyPageBannerBase.BannerInfo>())
                .FirstOrDefault(b => b.Click == click && b.BannerGameObject != null && b.BannerGameObject.activeInHierarchy && b.BannerGameObject.GetComponent<UITexture>().mainTexture != null);
            return banner == null ? null : banner.BannerGameObject;
        }

        /// <summary>The channel's banner of the click on my page, once its image is in; null before.</summary>
        private static GameObject ChannelBannerOf(string click)
        {
            MyPageItemHome home = MyPageMenu.Instance != null ? MyPageMenu.Instance.HomeMenu : null;
            NtBannerList list = home != null ? PrefabBuilder.Get<NtMyPageBannerListWrap>(home, "_bannerList").ntBannerList : null;
            if (list == null || !list.gameObject.activeInHierarchy)
            {
                return null;
            }
            List<NtBannerList.BannerInfo> banners = PrefabBuilder.Get<List<NtBannerList.BannerInfo>>(list, "_bannerList");
            int index = banners == null ? -1 : banners.FindIndex(b => b.Click == click);
            Transform banner = index < 0 ? null : PrefabBuilder.Get<UIGrid>(list, "GridContents").transform.Find(index.ToString());
            return banner != null && banner.gameObject.activeInHierarchy && banner.GetComponent<UITexture>().mainTexture != null ? banner.gameObject : null;
        }
    }
}
