// The start's way through the screens my page opens: for each, the footer's page that holds its
// button, the button, the screen shown, then back to my page; last the story's sections, and a
// section's summary.
using System;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>My page's screens, each opened by its button and left by its header's back button.</summary>
        private void Screens(Player player)
        {
            OpenScreen(player, Footer.Kind.Home, () => MyPageMenu.Instance.HomeMenu, "_missionButton", UIManager.ViewScene.Mission);
            OpenScreen(player, Footer.Kind.Home, () => MyPageMenu.Instance.HomeMenu, "_giftButton", UIManager.ViewScene.Mail);
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnProfile", UIManager.ViewScene.Profile);
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnFriend", UIManager.ViewScene.Friend);
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnRanking", UIManager.ViewScene.Ranking);
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_deckButton", UIManager.ViewScene.NtDeckPage);
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_cardListButton", UIManager.ViewScene.CardAllList, false);
            CardDetail(player);
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_cardButton/_buyCardPackButton", UIManager.ViewScene.Gacha);
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_cardButton/_buyDeckButton", UIManager.ViewScene.BuildDeckPurchasePage);
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_supplyButton/_buyCardSleeveButton", UIManager.ViewScene.CardSleevePurchasePage);
            // last: a new player's first story shows only its first section's way on
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_storyButton", UIManager.ViewScene.StorySelectPage, false);
            SectionSummary(player);
        }

        /// <summary>The first story section's summary button, its dialog (the section's title, text and its lines) shown and closed.</summary>
        private void SectionSummary(Player player)
        {
            UIButton button = null;
            Add("tap on a section's summary", () => IsAt(UIManager.ViewScene.StorySelectPage) && (button = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<StorySectionBtn>(), b => PrefabBuilder.Get<UIButton>(b, "_btnSectionSummary"))
                    .FirstOrDefault(b => b.gameObject.activeInHierarchy)) != null,
                () => player.Tap(button));
            StorySectionSummaryDialog summary = null;
            Add("the section's summary shows", () => OpenDialog() != null && (summary = OpenDialog().GetComponentInChildren<StorySectionSummaryDialog>()) != null && !UIManager.GetInstance().IsLocked()
                && !UIManager.GetInstance().LoadingViewManager.IsEnableInSceneCenterObj(),
                () =>
                {
                    Console.WriteLine("summary \"" + OpenDialog().GetTitleLabelStr() + "\": " + PrefabBuilder.Get<UILabel>(summary, "_labelSectionSummary").text.Replace("\n", "") + " ("
                        + PrefabBuilder.Get<UIGrid>(summary, "_gridSummaryDetailLines").transform.childCount + " line(s))");
                    player.Tap(OpenDialog().transform.Find("CloseButton"));
                });
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null);
        }

        /// <summary>The card list's first card tapped, its detail shown and closed by its return button, then back.</summary>
        private void CardDetail(Player player)
        {
            Component list = null;
            Component card = null;
            Add("tap on the first card", () => (list = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList)) != null
                && (card = PrefabBuilder.Get<Component>(list, "AllCardGrid").GetComponentInChildren<Wizard.CardListTemplate>()) != null,
                () => player.PressAndTap(card.transform));
            CardDetailUI detail = null;
            Add("the card detail shows", () => (detail = PrefabBuilder.Get<CardDetailUI>(list, "CardDetail")) != null && detail.gameObject.activeInHierarchy && detail.IsEnableShowDetail,
                () => player.Tap(PrefabBuilder.Get<GameObject>(detail, "ReturnButton").transform));
            CardFilter(player);
            Add(null, () => !detail.gameObject.activeSelf, () => Back(player, UIManager.GetInstance()._Footer));
        }

        /// <summary>
        /// The card list's filter menu from its sorting button: the class row's neutral button
        /// tapped, the list showing neutral cards alone, then its all button and the menu closed.
        /// </summary>
        private void CardFilter(Player player)
        {
            Func<Component> list = () => UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList);
            DialogBase dialog = null;
            Wizard.FilterController filter = null;
            Add("tap on the card list's filter", () => true, () => player.Tap(PrefabBuilder.Get<GameObject>(list(), "CardSortingButton").transform));
            Add("tap on the neutral class", () => (dialog = UIManager.GetInstance().NowOpenDialog) != null && (filter = dialog.GetComponentInChildren<Wizard.FilterController>()) != null,
                () => player.Tap(filter.transform.Find("Class1")));
            Add(null, () => !PrefabBuilder.Get<bool>(list(), "isLoading") && ListedClasses(list()).Count > 0, () =>
            {
                Console.WriteLine("the card list shows the classes " + string.Join(", ", ListedClasses(list())));
                player.Tap(filter.transform.Find("Class0"));
            });
            Add(null, () => !PrefabBuilder.Get<bool>(list(), "isLoading"), () =>
            {
                Console.WriteLine("the card list shows the classes " + string.Join(", ", ListedClasses(list())));
                player.Tap(dialog.transform.Find("ButtonBase/Button1"));
            });
            Add(null, () => UIManager.GetInstance().NowOpenDialog == null);
        }

        private static System.Collections.Generic.List<CardBasePrm.ClanType> ListedClasses(Component list)
        {
            System.Collections.Generic.List<CardBasePrm.ClanType> classes = new System.Collections.Generic.List<CardBasePrm.ClanType>();
            foreach (Wizard.CardListTemplate card in PrefabBuilder.Get<Component>(list, "AllCardGrid").GetComponentsInChildren<Wizard.CardListTemplate>())
            {
                CardBasePrm.ClanType clan = CardMaster.GetInstance().GetCardParameterFromId(card.CardId).Clan;
                if (card.gameObject.activeInHierarchy && !classes.Contains(clan))
                {
                    classes.Add(clan);
                }
            }
            return classes;
        }

        private static Component OtherButtons()
        {
            return PrefabBuilder.Get<MyPageOtherButtons>(MyPageMenu.Instance.OtherMenu, "_otherButtons");
        }

        /// <summary>
        /// The footer's page (unless my page shows it), the screen's button there (or the buttons of
        /// its menus, "menu/button"), the screen shown as the current view, and back to my page
        /// unless told otherwise.
        /// </summary>
        private void OpenScreen(Player player, Footer.Kind kind, Func<Component> holder, string buttons, UIManager.ViewScene scene, bool back = true)
        {
            Footer footer = null;
            // the footer's taps tell themselves (Player.TapFooter)
            Add(null, () => IsAt(UIManager.ViewScene.MyPage),
                () => { footer = UIManager.GetInstance()._Footer; if (footer.CurrentIndex != (int)kind) { player.TapFooter(footer, kind); } });
            foreach (string each in buttons.Split('/'))
            {
                string name = each;
                Add("tap on " + name, () => holder() != null && holder().gameObject.activeInHierarchy && PrefabBuilder.Get<Component>(holder(), name).gameObject.activeInHierarchy,
                    () => player.Tap(holder(), name));
            }
            Add(scene + " shows", () => IsAt(scene));
            if (back)
            {
                Add(null, () => true, () => Back(player, footer));
            }
        }

        /// <summary>Back from the screen: its header's back button, or the footer's home where it has none.</summary>
        private static void Back(Player player, Footer footer)
        {
            TopBar header = UIManager.GetInstance().GetUiBaseOfCurrentScene().GetComponentInChildren<TopBar>();
            if (header != null && header.BackButton != null && header.BackButton.gameObject.activeInHierarchy)
            {
                player.TapBack(header);
                return;
            }
            player.TapFooter(footer, Footer.Kind.Home);
        }

        /// <summary>The view shown, its change ended.</summary>
        private static bool IsAt(UIManager.ViewScene scene)
        {
            UIManager ui = UIManager.GetInstance();
            return ui.GetCurrentScene() == scene && !ui.IsLocked() && !ui.isFading();
        }
    }
}
