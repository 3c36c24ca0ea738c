// The start's way through the game's own notices around the title and my page: what the title's
// login queue and anti-addiction check were answered; a card's craft with too little red ether,
// whose ways to get it are listed and one taken, to the missions; and my page's newer guide, its
// missions, a mission's guide and its step taken, to the deck page.
using System;
using System.Linq;
using NtAas;
using UnityEngine;
using Wizard;
using Zenvalor;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The jump the ways to get red ether offer to the missions.</summary>
        private const int JUMP_TO_MISSIONS = 10005;

        /// <summary>The copies of a card held below which it may be crafted.</summary>
        private const int CRAFT_HELD_MAX = 3;

        /// <summary>
        /// The login queue's and the anti-addiction check's answers told; then the card list's
        /// card the player cannot pay for, its craft, the ways to get red ether listed, the way to
        /// the missions taken, and back to my page; then my page's newer guide banner, its
        /// missions listed, the first one's guide and its step to the deck page, and back.
        /// </summary>
        private void Events(Player player)
        {
            Add("the title's login queue and anti-addiction check", () => IsAt(UIManager.ViewScene.MyPage), () =>
            {
                LoginQueueManager queue = LoginQueueManager.Current;
                Console.WriteLine("login queue: " + (queue == null ? "not asked" : queue.IsCanceled ? "left" : "let in (" + queue.m_QueueResult + ")"));
                NtAasManager aas = NtAasManager.GetInstance();
                Console.WriteLine("anti-addiction check: " + (!aas.IsAAsFlagOpen() ? "off" : aas.AASInfo == null ? "no answer"
                    : (aas.IsNeedAasControl() ? aas.AASInfo.online_time_left + " s of play left today" : "no limit for the account")
                        + ", " + aas.AASInfo.online_time_sum + " min played today"));
            });

            // a new player's card page guides to the deck page first, the card list comes after it
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_deckButton", UIManager.ViewScene.NtDeckPage);
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_cardListButton", UIManager.ViewScene.CardAllList, false);
            Wizard.CardListTemplate card = null;
            Add(null, () => (card = DearCard()) != null, () =>
            {
                CardParameter param = CardMaster.GetInstance().GetCardParameterFromId(card.CardId);
                Console.WriteLine("tap on " + param.CardName + " (crafted for " + param.UseRedEther + " red ether, " + PlayerStaticData.UserRedEtherCount + " held)");
                player.PressAndTap(card.transform);
            });
            UIButton craft = null;
            Add("the card's detail: tap on craft", () => (craft = CraftButton()) != null, () => player.Tap(craft));
            NtJumpDialogTips tips = null;
            Add("the ways to get red ether", () => (tips = JumpTips()) != null && JumpItems(tips).Length > 0, () =>
            {
                foreach (NtJumpItem item in JumpItems(tips))
                {
                    Console.WriteLine("  " + PrefabBuilder.Get<UILabel>(item, "_titleLabel").text
                        + (PrefabBuilder.Get<UIButton>(item, "_forwardButton").gameObject.activeSelf ? " [" + PrefabBuilder.Get<UILabel>(item, "_buttonLabel").text + "]" : ""));
                }
                NtJumpItem missions = JumpItems(tips).First(item => PrefabBuilder.Get<ZenvalorJumpTipsData>(item, "mCurData").jump_id == JUMP_TO_MISSIONS);
                player.Tap(PrefabBuilder.Get<UIButton>(missions, "_forwardButton"));
            });
            Add("the missions show", () => IsAt(UIManager.ViewScene.Mission) && UIManager.GetInstance().NowOpenDialog == null,
                () => Back(player, UIManager.GetInstance()._Footer));

            // my page's banner of the newer guide: its missions, the first one's guide and its step to the deck page
            GameObject banner = null;
            Add("tap on the newer guide's banner", () => IsAt(UIManager.ViewScene.MyPage) && UIManager.GetInstance().NowOpenDialog == null && (banner = NewerGuideBanner()) != null,
                () => player.Tap(banner.transform));
            NtNewerGuideItem[] missions = null;
            Add("the newer guide's missions", () => (missions = NewerGuideMissions()).Length > 0, () =>
            {
                foreach (NtNewerGuideItem mission in missions)
                {
                    Console.WriteLine("  " + PrefabBuilder.Get<UILabel>(mission, "description").text + " " + PrefabBuilder.Get<UILabel>(mission, "gaugeText").text
                        + ", reward " + PrefabBuilder.Get<UILabel>(mission, "rewardText").text);
                }
                player.Tap(PrefabBuilder.Get<UIButton>(missions[0], "guideBtn"));
            });
            DialogTaskItem1 step = null;
            Add("the mission's guide", () => (step = GuideStep()) != null, () =>
            {
                Console.WriteLine("  step: " + PrefabBuilder.Get<UILabel>(step, "_titleLabel").text);
                player.Tap(PrefabBuilder.Get<UIButton>(step, "_forwardButton"));
            });
            // the step closes its own dialog and the latest one (its own again): the guide's stays open over the screen
            Add("the step's screen shows", () => IsAt(UIManager.ViewScene.NtDeckPage) && (UIManager.GetInstance().NowOpenDialog == null
                    || UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT),
                () =>
                {
                    DialogBase guide = UIManager.GetInstance().NowOpenDialog;
                    if (guide != null)
                    {
                        Console.WriteLine("the newer guide's dialog stays over it: closed");
                        player.Tap(guide.transform.Find("CloseButton"));
                    }
                });
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>My page's banner of the newer guide, once its picture is in.</summary>
        private static GameObject NewerGuideBanner()
        {
            MyPageItemHome home = MyPageMenu.Instance != null ? MyPageMenu.Instance.HomeMenu : null;
            NtBannerList list = home != null ? PrefabBuilder.Get<NtMyPageBannerListWrap>(home, "_bannerList").ntBannerList : null;
            if (list == null || !list.gameObject.activeInHierarchy)
            {
                return null;
            }
            System.Collections.Generic.List<NtBannerList.BannerInfo> banners = PrefabBuilder.Get<System.Collections.Generic.List<NtBannerList.BannerInfo>>(list, "_bannerList");
            int index = banners == null ? -1 : banners.FindIndex(b => b.Click == "nt_newer_guide");
            Transform banner = index < 0 ? null : PrefabBuilder.Get<UIGrid>(list, "GridContents").transform.Find(index.ToString());
            return banner != null && banner.gameObject.activeInHierarchy && banner.GetComponent<UITexture>().mainTexture != null ? banner.gameObject : null;
        }

        /// <summary>The newer guide's missions listed, once its dialog waits for input.</summary>
        private static NtNewerGuideItem[] NewerGuideMissions()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog == null || dialog.GetNowScene() != DialogBase.DialogScene.WAIT ? new NtNewerGuideItem[0]
                : dialog.GetComponentsInChildren<NtNewerGuideItem>().Where(item => item.gameObject.activeInHierarchy).ToArray();
        }

        /// <summary>The first step of a mission's guide shown.</summary>
        private static DialogTaskItem1 GuideStep()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog == null || dialog.GetNowScene() != DialogBase.DialogScene.WAIT ? null
                : dialog.GetComponentsInChildren<DialogTaskItem1>().FirstOrDefault(item => item.gameObject.activeInHierarchy);
        }

        /// <summary>A card of the card list the player may craft but whose red ether it lacks.</summary>
        private static Wizard.CardListTemplate DearCard()
        {
            UIBase list = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList);
            if (list == null || !IsAt(UIManager.ViewScene.CardAllList))
            {
                return null;
            }
            return PrefabBuilder.Get<Component>(list, "AllCardGrid").GetComponentsInChildren<Wizard.CardListTemplate>()
                .Where(c => c.gameObject.activeInHierarchy)
                .FirstOrDefault(c =>
                {
                    CardParameter param = CardMaster.GetInstance().GetCardParameterFromId(c.CardId);
                    return !param.IsFoil && !param.IsNotCraftDestruct && param.UseRedEther > PlayerStaticData.UserRedEtherCount
                        && GameMgr.GetIns().GetDataMgr().GetPossessionCardNum(c.CardId, false) < CRAFT_HELD_MAX;
                });
        }

        /// <summary>The card detail's craft button, once it shows and may be tapped.</summary>
        private static UIButton CraftButton()
        {
            CardDetailUI detail = PrefabBuilder.Get<CardDetailUI>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList), "CardDetail");
            if (detail == null || !detail.gameObject.activeInHierarchy || !detail.IsEnableShowDetail)
            {
                return null;
            }
            UIButton craft = PrefabBuilder.Get<UIButton>(PrefabBuilder.Get<CardCraftPanel>(detail, "_craftPanel"), "_createButton");
            return craft.gameObject.activeInHierarchy && craft.isEnabled ? craft : null;
        }

        /// <summary>The ways to get what the player lacks, once their dialog waits for input.</summary>
        private static NtJumpDialogTips JumpTips()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog.GetComponentInChildren<NtJumpDialogTips>() : null;
        }

        private static NtJumpItem[] JumpItems(NtJumpDialogTips tips)
        {
            return tips.GetComponentsInChildren<NtJumpItem>().Where(item => item.gameObject.activeInHierarchy).ToArray();
        }
    }
}
