// The start's way through the screens my page opens: for each, the footer's page that holds its
// button, the button, the screen shown, then back to my page by the footer.
using System;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>My page's screens, each opened by its button and left by the footer's home.</summary>
        private void Screens(Player player)
        {
            OpenScreen(player, Footer.Kind.Home, () => MyPageMenu.Instance.HomeMenu, "_missionButton", UIManager.ViewScene.Mission);
            OpenScreen(player, Footer.Kind.Home, () => MyPageMenu.Instance.HomeMenu, "_giftButton", UIManager.ViewScene.Mail);
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnProfile", UIManager.ViewScene.Profile);
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnFriend", UIManager.ViewScene.Friend);
            OpenScreen(player, Footer.Kind.Other, OtherButtons, "_btnRanking", UIManager.ViewScene.Ranking);
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_storyButton", UIManager.ViewScene.StorySelectPage);
        }

        private static Component OtherButtons()
        {
            return PrefabBuilder.Get<MyPageOtherButtons>(MyPageMenu.Instance.OtherMenu, "_otherButtons");
        }

        /// <summary>
        /// The footer's page (unless my page shows it), the screen's button there, the screen shown
        /// as the current view, and my page again by the footer's home.
        /// </summary>
        private void OpenScreen(Player player, Footer.Kind kind, Func<Component> holder, string button, UIManager.ViewScene scene)
        {
            Footer footer = null;
            // the footer's taps tell themselves (Player.TapFooter)
            Add(null, () => IsAt(UIManager.ViewScene.MyPage),
                () => { footer = UIManager.GetInstance()._Footer; if (footer.CurrentIndex != (int)kind) { player.TapFooter(footer, kind); } });
            Add("tap on " + button, () => holder() != null && holder().gameObject.activeInHierarchy, () => player.Tap(holder(), button));
            Add(scene + " shows", () => IsAt(scene));
            Add(null, () => true, () => player.TapFooter(footer, Footer.Kind.Home));
        }

        /// <summary>The view shown, its change ended.</summary>
        private static bool IsAt(UIManager.ViewScene scene)
        {
            UIManager ui = UIManager.GetInstance();
            return ui.GetCurrentScene() == scene && !ui.IsLocked() && !ui.isFading();
        }
    }
}
